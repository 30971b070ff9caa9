/*
 * Plays keyframed mesh animation by swapping the MeshFilter's mesh. The blend fraction between
 * frames goes to the materials as "_AnimBlend". Play chooses a clip from m_AnimSet and sets the
 * timer, and LateUpdate advances the timer by deltaTime × Speed × direction. Set then turns the
 * time into a frame index and a fraction. Looping clips wrap around, while other clips clamp and
 * clear m_CurrentClip at their end, which stops playback. GetTrackedBoneTransform reuses the frame
 * and fraction that Set last stored.
 */
using UnityEngine;

public class PTKeyframeAnim : MonoBehaviour {

    public PTKeyframeAnimClip m_CurrentClip;
    public PTKeyframeAnimSet m_AnimSet;
    public bool ManuallySetMaterials;
    public string m_FootstepAudioID;

    public float Speed = 1.0f;
    /// <summary>
    /// Index into m_AnimSet.Clips of the playing clip, or -1 when nothing plays.
    /// </summary>
    public int CurrentIndex = -1; 

    MeshRenderer m_Renderer;
    MeshFilter m_Filter;
    Material[] m_MtlInstances;
    float m_fTimer;
    /// <summary>
    /// Either 1 or -1; reversed play counts the timer down.
    /// </summary>
    float m_fDirection = 1.0f;
    int m_iFrame;
    float m_fLerp;
    bool m_bPaused;

    void Awake() {
        m_Renderer = GetComponent<MeshRenderer> ();
        m_Filter = GetComponent<MeshFilter> ();
        if (!ManuallySetMaterials) { 
            // Per-renderer copies mean the "_AnimBlend" writes in Set affect only this object.
            m_MtlInstances = m_Renderer.materials; // instances
        }
    }

    /// <summary>
    /// Needed when ManuallySetMaterials is set, because Awake then leaves m_MtlInstances empty and
    /// Set skips the material step.
    /// </summary>
    public void SetMaterials(Material[] mtls) {
        m_MtlInstances = mtls;
    }

    /// <summary>
    /// A reversed play starts the timer at the clip duration, so it begins from the end of the
    /// clip.
    /// </summary>
    public void Play(int iClipIdx, bool bReversed = false) {
        CurrentIndex = iClipIdx;
        m_CurrentClip = m_AnimSet.Clips[iClipIdx];
        if (m_bPaused) {
            m_bPaused = false;
        }

        if (!bReversed) {
            m_fDirection = 1.0f;
            m_fTimer = 0.0f;
        }
        else {
            m_fDirection = -1.0f;
            m_fTimer = m_CurrentClip.GetDuration();
        }

        // Applying the start frame at once shows the right mesh before the next LateUpdate.
        Set (m_CurrentClip, m_fTimer);
    }

    /// <summary>
    /// Only the timer moves; the mesh follows on the next LateUpdate. Nothing happens when no clip
    /// is set.
    /// </summary>
    public void JumpToRandomPos() {
        if (m_CurrentClip != null) {
            m_fTimer = Random.Range(0.0f, m_CurrentClip.GetDuration());
        }
    }

    /// <summary>
    /// A linear search that returns -1 when the ID is absent; the assert is compiled only when
    /// DEBUG is defined.
    /// </summary>
    public int FindClip(string strID, bool bAssertIfNotFound = false) {
        for (int i = 0; i < m_AnimSet.ClipIDs.Length; i++) {
            if (m_AnimSet.ClipIDs [i] == strID) {
                return i;
            }
        }

        if (bAssertIfNotFound) {
            System.Diagnostics.Debug.Assert (false);
        }
        return -1;
    }

    public int FindTrackedBone(string strID, bool bAssertIfNotFound = false) {
        for (int i = 0; i < m_AnimSet.TrackedBoneIDs.Length; i++) {
            if (m_AnimSet.TrackedBoneIDs [i] == strID) {
                return i;
            }
        }
        
        if (bAssertIfNotFound) {
            System.Diagnostics.Debug.Assert (false);
        }
        return -1;
    }

    /// <summary>
    /// Needs a current clip, so call this only while IsPlaying is true.
    /// </summary>
    public PTKeyframeAnimBoneTranform GetTrackedBoneTransform(int iBoneIdx) {
        return m_CurrentClip.GetBoneTransform (iBoneIdx, m_iFrame, m_fLerp);
    }

    public void Stop() {
        CurrentIndex = -1;
        // LateUpdate skips a null clip, so the mesh stays on its last frame.
        m_CurrentClip = null;
    }

    public void Pause(bool bPaused) {
        // Pausing freezes the timer, but LateUpdate still calls Set each frame.
        m_bPaused = bPaused;
    }

    public bool IsPlaying() {
        return m_CurrentClip != null;
    }

    void LateUpdate() {

        if (m_CurrentClip != null) {
            if(!m_bPaused ) {
                m_fTimer += Time.deltaTime * Speed * m_fDirection;
            }
            
            Set(m_CurrentClip, m_fTimer);
        }
    }

    public float GetTimeAsPercentage() {

        if (m_CurrentClip != null) {
            // The timer of a looping clip is never wrapped, so this keeps rising past 1. For
            // example, after two and a half loops it returns 2.5.
            return m_fTimer / m_CurrentClip.GetDuration();
        }

        return 0.0f;
    }

    void Set(PTKeyframeAnimClip clip, float fTime)
    {
        float fDuration = clip.GetDuration();
        bool bLooping = clip.GetLooping();
        int iNumFrames = clip.GetNumFrames();
        int iFrameIdx = 0;
        float fLerp = 0.0f;
        
        if (bLooping)
        {
            // Example: duration 2, 8 frames, time 5 gives 0.5 normalized, t 4.0, frame 4, lerp 0.
            // A negative time is wrapped back into the clip range, so the index is never negative.
            float normalizedTIme = (((fTime % fDuration) + fDuration) % fDuration) / fDuration;
            float t = normalizedTIme * iNumFrames;
            iFrameIdx = Mathf.FloorToInt(t);
            fLerp = t - iFrameIdx;
        } else
        {
            // Example: duration 2, 8 frames, time 1 gives 0.5, t 4, frame 4, lerp 0; any time of 2
            // or more takes the branch below and gives frame 7, lerp 1.
            float normalizedTime = Mathf.Clamp(fTime/fDuration, 0.0f, 1.0f);
            float t = normalizedTime * iNumFrames;
            if (normalizedTime == 1.0f)
            {
                // Add special case here to make sure index
                // doesn't go off the end of the array
                iFrameIdx = iNumFrames - 1;
                fLerp = 1.0f;
            } else
            {
                iFrameIdx = Mathf.FloorToInt(t);
                fLerp = t - iFrameIdx;
            }

            // The end frame is still applied below because the local clip is used, but the next
            // LateUpdate finds no clip.
            if ((normalizedTime >= 1.0f && m_fDirection > 0.0f) || (normalizedTime <= 0.0f && m_fDirection < 0.0f))
            {
                m_CurrentClip = null;
            }
        }

        Mesh m = clip.GetFrame(iFrameIdx);
        if(clip.FootstepAudio(iFrameIdx)) {
            PTAudio.GetInstance ().Play (m_FootstepAudioID, transform.position, false);
        }
        // The mesh is assigned only when the frame changes.
        if (m != m_Filter.sharedMesh)
        {
            m_Filter.sharedMesh = m;
        }

        // set material params
        if (m_MtlInstances != null)
        {
            int iNumMats = m_MtlInstances.Length;
            for (int i = 0; i < iNumMats; i++)
            {
                m_MtlInstances[i].SetFloat("_AnimBlend", fLerp);
            }
        }

        // Stored for GetTrackedBoneTransform.
        m_iFrame = iFrameIdx;
        m_fLerp = fLerp;
    }
}
