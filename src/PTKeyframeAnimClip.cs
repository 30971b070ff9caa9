/*
 * Stores one clip: keyframe meshes, duration, looping flag, per-frame footstep flags and tracked
 * bone transforms.
 */
using UnityEngine;

public class PTKeyframeAnimClip : ScriptableObject{

    [SerializeField] float Duration = 1.0f;
    [SerializeField] bool Looping = true;
    [SerializeField] Mesh[] Keyframes;
    [SerializeField] PTKeyframeAnimBoneTranform[] TrackedBones;
    [SerializeField] bool[] FootstepFrames;

    /// <summary>
    /// Copies into a new array one longer, so a null Keyframes array starts a list of one.
    /// </summary>
    public void AddKeyframe(Mesh m)
    {
		int iIdx = Keyframes == null ? 0 : Keyframes.Length;
		Mesh[] frames = new Mesh[iIdx + 1];
		for (int i = 0; i < iIdx; i++) {
			frames[i] = Keyframes[i];
		}
		
		frames[iIdx] = m;
		Keyframes = frames;
    }

	public void SetLooping(bool bLooping) {
		Looping = bLooping;
	}
	
	public bool GetLooping() {
		return Looping;
	}

	public void SetDuration(float fDuration) {
		Duration = fDuration;
	}
	
	public float GetDuration() {
		return Duration;
	}

    public int GetNumFrames()
    {
        return Keyframes.Length;
    }

    public Mesh GetFrame(int iIdx)
    {
        return Keyframes[iIdx];
    }

    /// <summary>
    /// Returns false when there are no flags or the index is beyond them.
    /// </summary>
    public bool FootstepAudio(int iIdx) {
        if (FootstepFrames != null) {
            if (iIdx < FootstepFrames.Length) {
                return FootstepFrames [iIdx];
            }
            return false;
        }
        return false;
    }

    public PTKeyframeAnimBoneTranform GetBoneTransform(int iTrackedBoneID, int iKeyframeIdx, float fLerp)
    {
        PTKeyframeAnimBoneTranform outTrans;
        // Each bone owns Keyframes.Length + 1 entries, so the last frame can blend with the next
        // entry without reaching into the following bone. For example, with 8 frames, bone 2 at
        // frame 3 reads entries 21 and 22.
        int iArrayIdx = iKeyframeIdx + (iTrackedBoneID * (Keyframes.Length + 1));
        
        outTrans.vPos = Vector3.Lerp(TrackedBones[iArrayIdx].vPos, TrackedBones[iArrayIdx + 1].vPos, fLerp);
        outTrans.qOrient = Quaternion.Slerp(TrackedBones[iArrayIdx].qOrient, TrackedBones[iArrayIdx + 1].qOrient, fLerp);
        return outTrans;
    }
}
