/*
 * Plays background music from a list of ID-to-clip entries through one AudioSource, with a state
 * machine in Update driving volume changes frame by frame. PlayMusic either re-fades the clip
 * already playing to a new level, or queues a new clip that is swapped in once the current one has
 * faded to zero. IncreaseVolume and DecreaseVolume only set request flags, which the Playing state
 * turns into ramp states, and StopCurrentMusic fades to zero and stops. A static master volume
 * scales every volume written to the source. In melee mode, pitch and low-pass cutoff follow the
 * time scale, and coroutines fade the cutoff on request.
 */
using System.Collections.Generic;
using System.Collections;
using System;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// ID and clip pair searched by PlayMusic; the first entry with a matching ID wins.
/// </summary>
[Serializable]
public class PTMusicData
{
    public string ID;
    public AudioClip MusicClip;
}

public class PTMusic : MonoBehaviour
{
    // Constant
    private const string k_sDefaultMusicID = "Music 1";
    /// <summary>
    /// Floor for fade times so the rate divisions never divide by zero. A requested fade of 0 gives
    /// a rate of 1000 per second at full volume, which empties the volume in one frame.
    /// </summary>
    private const float k_sMinimumFadeOutTime = 0.001f;
    private const float k_fLowPassCutOffEnabledFrequency = 6000f;
    /// <summary>
    /// The filter's off cutoff. Reset and DisableLowPassFilter return to it, and melee mode scales
    /// it by the time scale.
    /// </summary>
    private const float k_fLowPassCutOffDisabledFrequency = 22000f;

    // Components
    private AudioSource m_aAudioSource;
	private AudioLowPassFilter m_aAudioLowPassFilter;
    private Coroutine m_cLowPassFilterCoroutine;

    public string m_sDefaultMusicID = string.Empty;
    public List<PTMusicData> m_lMusics = new List<PTMusicData>();
    private float m_fTargetVolume = 1f;
    /// <summary>
    /// Last volume passed to PlayMusic with storeVolume set. It is only returned by GetStoredVolume
    /// and is never applied to the source.
    /// </summary>
    private float m_fStoredVolume = 1f;

	// Music playback states
    private enum EMusicPlay { Stopped, Playing, FadingOutForNewClip, EMusicPlay_FadingOut, Increase, Decrease, FadeCurrentClip, MAX}
    private EMusicPlay m_eCurrentMusicPlayState = EMusicPlay.Stopped;

	// Properties of the next and current clip
    private float m_fNextClipVolume = 1f;
    private string m_sNextClipID = string.Empty;

    private string m_sCurrentClipID = string.Empty; 
	private float m_fCurrentClipVolume = 1f;
    /// <summary>
    /// Level that FadeCurrentClip fades the current clip down to.
    /// </summary>
    private float m_fNewCurrentClipVolume = 1f;

	// Pending clip state
    private bool m_bNextClipLooping = false;
    private AudioClip m_aNextClip = null;
    /// <summary>
    /// Start offset in seconds for the queued clip.
    /// </summary>
    private float m_fNextClipProgressTime = 0.0f;

    /// <summary>
    /// Volume units per second used by fades that call Update_DecreaseVolume(true). It is set so
    /// the current volume reaches zero in about m_fTimeToFadeOut seconds.
    /// </summary>
    private float m_fFadeOutRate = 1f;
    private float m_fTimeToFadeOut = 1f;
    /// <summary>
    /// Volume units per second for IncreaseVolume and DecreaseVolume ramps.
    /// </summary>
    private float m_fVolumeChangeRate = 1f;
    private bool m_bRequestIncrease = false;
    private bool m_bRequestDecrease = false;
    /// <summary>
    /// Cached from the player and refreshed only when melee mode toggles.
    /// </summary>
    private float m_fInvMeleeTimeScale = 1f;
    /// <summary>
    /// Set by every fade or ramp request and cleared when its state ends. IsVolumeChanging exposes
    /// it.
    /// </summary>
    private bool m_bVolumeChanging = false;
    private bool m_bMelee = false;

    private static float s_fMasterVolume = 1f;
    /// <summary>
    /// Static, so SetMasterVolume works without an instance. The next Update of the instance
    /// reapplies the volume.
    /// </summary>
    private static bool s_bMasterVolumeChanged = false;
    private static PTModuleLog s_Log;

    // Singleton pattern
    private static PTMusic s_Instance;

    void Awake()
    {
        if(s_Log == null)
        {
            s_Log = PTModuleLog.Create("PTMusic");
        }

        // Only the first PTMusic becomes the instance; later ones still run their own Update on
        // their own source.
        if (s_Instance == null)
        {
            s_Instance = this;
        }

        m_bMelee = false;
        // Mute the music while external audio is playing
        ExternalAudioHandler.RegisterUnityExternalAudioCallbackListener();

        // Music starts muted if external audio is already active. ExternalAudioNotification
        // changes the master volume later.
        if (ExternalAudioHandler.Active)
        {
            SetMasterVolume(0f);
        }
    }

    void Start()
    {
        // Needs an AudioSource and an AudioLowPassFilter on the same object, because Reset and
        // Update use both. ignoreListenerVolume keeps music independent of AudioListener.volume,
        // and spatialBlend 0 makes it 2D.
        m_aAudioSource = GetComponent<AudioSource>();
        m_aAudioSource.ignoreListenerVolume = true;
        m_aAudioSource.spatialBlend = 0f;

		m_aAudioLowPassFilter = GetComponent<AudioLowPassFilter>();

        Reset();
    }

    /// <summary>
    /// Stops every coroutine on this component, including filter fades, and restores pitch and
    /// cutoff. Volume and play state are left as they are.
    /// </summary>
    public void Reset()
    {
        StopAllCoroutines();
        m_aAudioSource.pitch = 1f;
        m_aAudioLowPassFilter.cutoffFrequency = k_fLowPassCutOffDisabledFrequency;
    }

    void Update()
    {
        // Pitch changed by time scale (effectively a slow motion effect)
        UpdatePitch(Time.timeScale);

        // Reapplies the master volume once after a change, using the current clip volume.
        if (s_bMasterVolumeChanged)
        {
            SetAudioSourceVolume(m_fCurrentClipVolume);

            s_bMasterVolumeChanged = false;
        }

        switch (m_eCurrentMusicPlayState)
        {
            case EMusicPlay.Playing:
                // If both requests are pending in the same frame, Decrease wins because it is
                // checked second.
                if (m_bRequestIncrease)
                {
                    m_eCurrentMusicPlayState = EMusicPlay.Increase;
                    m_bRequestIncrease = false;
                }

                if (m_bRequestDecrease)
                {
                    m_eCurrentMusicPlayState = EMusicPlay.Decrease;
                    m_bRequestDecrease = false;
                }
                break;

            // For fading in sounds
            case EMusicPlay.Increase:
                // A ramp restarts the source if it is not playing, for example when a non-looping
                // clip ended while in Playing.
                if (!m_aAudioSource.isPlaying)
                {
                    m_aAudioSource.Play();
                }

                Update_IncreaseVolume();

                // The ramp ends on reaching the target. Example: from 0.2 to 0.8 at rate 1 and 60
                // fps takes about 36 frames. A target below the current volume snaps to the target
                // on the first frame.
                if (m_fCurrentClipVolume >= m_fTargetVolume)
                {
                    m_fCurrentClipVolume = m_fTargetVolume;
                    SetAudioSourceVolume(m_fCurrentClipVolume);
                    m_eCurrentMusicPlayState = EMusicPlay.Playing;
                    m_bVolumeChanging = false;
                }
                break;

			// Same as above but for reducing sound.
            case EMusicPlay.Decrease:
                if (!m_aAudioSource.isPlaying)
                {
                    m_aAudioSource.Play();
                }

                Update_DecreaseVolume();

                if (m_fCurrentClipVolume <= m_fTargetVolume)
                {
                    m_fCurrentClipVolume = m_fTargetVolume;
                    SetAudioSourceVolume(m_fCurrentClipVolume);
                    m_eCurrentMusicPlayState = EMusicPlay.Playing;
                    m_bVolumeChanging = false;
                }
                break;

			// Another state to avoid cutting abruptly.
            case EMusicPlay.FadingOutForNewClip:
                // The fade rate is the starting volume divided by the fade time, so the old clip
                // reaches zero in about that time at any starting level. Example: 0.8 over 2 s is
                // 0.4 per second.
                Update_DecreaseVolume(true);

                // An exact zero test works here because Update_DecreaseVolume clamps to 0..1.
                if (m_fCurrentClipVolume == 0f)
                {
                    // IncreaseVolume calls made inside StartPlayingNewClip only set a request,
                    // which the Playing state acts on next frame.
                    StartPlayingNewClip();
                    m_eCurrentMusicPlayState = EMusicPlay.Playing;
                    m_fCurrentClipVolume = m_fNextClipVolume;
                    m_sCurrentClipID = m_sNextClipID;
                    m_bVolumeChanging = false;
                }
                break;

			// This state fades the current audio clip.
            case EMusicPlay.FadeCurrentClip:
                Update_DecreaseVolume(true);

                // This state only lowers the volume. If the new level is above the current one,
                // the check passes on the first frame and the volume jumps up. Example: current
                // 0.3, new 0.8.
                if (m_fCurrentClipVolume <= m_fNewCurrentClipVolume)
                {
                    m_fCurrentClipVolume = m_fNewCurrentClipVolume;
                    SetAudioSourceVolume(m_fCurrentClipVolume);
                    m_eCurrentMusicPlayState = EMusicPlay.Playing;
                    m_bVolumeChanging = false;
                }
                break;

			// Stopping the music entirely
            case EMusicPlay.EMusicPlay_FadingOut:
                Update_DecreaseVolume(true);

                if (m_fCurrentClipVolume == 0f)
                {
                    m_aAudioSource.Stop();
                    m_eCurrentMusicPlayState = EMusicPlay.Stopped;
                    m_bVolumeChanging = false;
                }
                break;

            default:
                break;
        }
    }

    private void UpdatePitch(float timeScale)
    {
        // Pitch and cutoff change only while the player is in melee mode. Outside it they keep
        // whatever was last set.
        if (Game.GetInstance() != null && Game.GetInstance().GetPlayer() != null)
        {
            bool bNewMelee = Game.GetInstance().GetPlayer().IsInMeleeMode();
            if (bNewMelee != m_bMelee)
            {
                m_fInvMeleeTimeScale = Game.GetInstance().GetPlayer().InvMeleeTimeScale();
                m_bMelee = bNewMelee;
            }
            if (Game.GetInstance().GetPlayer().IsInMeleeMode())
            {
                // Example: time scale 0.25 with an inverse melee scale of 4 gives pitch 1. The
                // cutoff becomes 22000 × 0.25 = 5500 Hz.
                m_aAudioSource.pitch = timeScale * m_fInvMeleeTimeScale;
                m_aAudioLowPassFilter.cutoffFrequency = k_fLowPassCutOffDisabledFrequency * timeScale;
            }
        }
    }

    public static PTMusic GetInstance()
    {
        return s_Instance;
    }

    /// <summary>
    /// Volumes are 0..1 before the master scale. fTimeToFadeOut controls how fast the current clip
    /// fades out. ClipProgressionTime is the start offset of a new clip.
    /// </summary>
    public void PlayMusic(string sMusicID, bool bLoop, float fVolume, float fTimeToFadeOut, float ClipProgressionTime = 0f, bool storeVolume = true, float pitch = 1f)
    {
        if(null == m_aAudioSource)
        {
            return;
        }

        if (string.IsNullOrEmpty(sMusicID))
        {
            // An empty ID falls back to the default music ID, forcing offset 0, storing the volume
            // and using pitch 1.
            PlayMusic(k_sDefaultMusicID, bLoop, fVolume, fTimeToFadeOut, 0f, true, 1f);
            return;
        }

        // For the clip already set: while playing or ramping, it re-fades to fVolume, ignoring
        // loop, offset and pitch. In any other state it sets the volume and pitch and plays, then
        // continues to the lookup below, which queues the same clip again.
        if (sMusicID == m_sCurrentClipID)
        {
            if (m_eCurrentMusicPlayState == EMusicPlay.Playing
                || m_eCurrentMusicPlayState == EMusicPlay.Increase
                || m_eCurrentMusicPlayState == EMusicPlay.Decrease)
            {
                m_fNewCurrentClipVolume = fVolume;
                if (storeVolume)
                {
                    m_fStoredVolume = m_fNewCurrentClipVolume;
                }
                m_fTimeToFadeOut = Mathf.Max(fTimeToFadeOut, k_sMinimumFadeOutTime);
                // The rate is measured from the current volume down to zero, so the fade reaches a
                // non-zero target sooner. Example: 1 to 0.5 with a 2 s fade gives 0.5 per second,
                // taking 1 s.
                m_fFadeOutRate = m_fCurrentClipVolume / m_fTimeToFadeOut;
                m_eCurrentMusicPlayState = EMusicPlay.FadeCurrentClip;
                m_bVolumeChanging = true;
                return;
            }
            else
            {
                m_fCurrentClipVolume = fVolume;
                if (storeVolume)
                {
                        m_fStoredVolume = m_fCurrentClipVolume;
                }
                SetAudioSourceVolume(m_fCurrentClipVolume);
                m_aAudioSource.pitch = pitch;
                m_aAudioSource.Play();
            }
        }

		// gets clip and stores as structure members
        AudioClip aMusicClip = null;

        // First match wins. An unknown ID leaves every state unchanged.
        foreach (PTMusicData aMusic in m_lMusics)
        {
            if (aMusic.ID == sMusicID)
            {
                aMusicClip = aMusic.MusicClip;
                break;
            }
        }

        if (null != aMusicClip)
        {
            m_sNextClipID = sMusicID;
            m_fNextClipProgressTime = ClipProgressionTime;
            m_fNextClipVolume = fVolume;
            if (storeVolume)
            {
                m_fStoredVolume = m_fNextClipVolume;
            }

            m_fTimeToFadeOut = Mathf.Max(fTimeToFadeOut, k_sMinimumFadeOutTime);
            // If the current volume is already 0, the rate is 0, and the next Update swaps at once
            // because the zero check passes.
            m_fFadeOutRate = m_fCurrentClipVolume / m_fTimeToFadeOut;

            m_bNextClipLooping = bLoop;
            m_aNextClip = aMusicClip;
            m_eCurrentMusicPlayState = EMusicPlay.FadingOutForNewClip;
            m_bVolumeChanging = true;
        }
    }

    private void Update_DecreaseVolume(bool fadeOut = false)
    {
         // With deltaTime 0 (paused game), fades still advance as if 0.03 s had passed each frame.
         float fTimeDelta = Time.deltaTime != 0 ? Time.deltaTime : 0.03f;

        float fVolumeChangeRate = fadeOut ? m_fFadeOutRate : m_fVolumeChangeRate;

        m_fCurrentClipVolume -= (fVolumeChangeRate * fTimeDelta);
        m_fCurrentClipVolume = Mathf.Clamp01(m_fCurrentClipVolume);

        SetAudioSourceVolume(m_fCurrentClipVolume);
    }

    private void Update_IncreaseVolume()
    {
        float fTimeDelta = Time.deltaTime != 0 ? Time.deltaTime : 0.03f;
        m_fCurrentClipVolume += (m_fVolumeChangeRate * fTimeDelta);
        m_fCurrentClipVolume = Mathf.Clamp01(m_fCurrentClipVolume);

        SetAudioSourceVolume(m_fCurrentClipVolume);
    }

    private void StartPlayingNewClip()
    {
        SetAudioSourceVolume(m_fNextClipVolume);

        m_aAudioSource.loop = m_bNextClipLooping;
        m_aAudioSource.clip = m_aNextClip;
        // Clamped to just under the clip length so a stored offset past the end stays inside the
        // clip. Example: length 120 and offset 200 gives 119.99.
        m_aAudioSource.time = Mathf.Min(m_fNextClipProgressTime, m_aNextClip.length - 0.01f);

        // Only clips resumed at an offset get an IncreaseVolume request: to 0.5 in melee mode,
        // otherwise to the next clip volume. The fade rate is also reset for later fades.
        if (m_fNextClipProgressTime > 0f)
        {
            if(Global.IsInGame() && null!= Game.GetInstance().GetPlayer() && Game.GetInstance().GetPlayer().IsInMeleeMode() == true)
            {
                IncreaseVolume(0.5f, 1f);
                m_fFadeOutRate = (0.5f / m_fTimeToFadeOut);
            }
            else
            {
                IncreaseVolume(m_fNextClipVolume, 1f);
                m_fFadeOutRate = (1f / m_fTimeToFadeOut);
            }
           
        }
        m_aAudioSource.Play();
    }

    public void StopCurrentMusic()
    {
        // A zero time is raised to the minimum, so the music reaches zero within one frame and
        // stops.
        StopCurrentMusic(0f);
    }

    public void StopCurrentMusic(float fFadeoutTime)
    {
        m_eCurrentMusicPlayState = EMusicPlay.EMusicPlay_FadingOut;
        m_bVolumeChanging = true;
        fFadeoutTime = Mathf.Max(fFadeoutTime, k_sMinimumFadeOutTime);
        // If the volume is already 0, the rate is 0, but the zero check still passes next frame
        // and the source stops.
        m_fFadeOutRate = m_fCurrentClipVolume / fFadeoutTime;
    }

	// Sets volume
    private void SetAudioSourceVolume(float volume)
    {
        // Example: clip volume 0.8 with master 0.5 writes 0.4.
        m_aAudioSource.volume = volume * s_fMasterVolume;
    }

    public static void SetMasterVolume(float fVolume)
    {
        s_fMasterVolume = fVolume;
        s_bMasterVolumeChanged = true;
    }

    public static float GetMasterVolume()
    {
        return s_fMasterVolume;
    }

    public void EnableLowPassFilter()
    {
        StartLowPassFilterFade(EnableLowPassFilterFreq());
    }

    public void DisableLowPassFilter()
    {
        StartLowPassFilterFade(DisableLowPassFilterFreq());
    }

    private void StartLowPassFilterFade(IEnumerator fade)
    {
        // Any running filter fade is stopped first, so enable and disable never pull against
        // each other.
        if (m_cLowPassFilterCoroutine != null)
        {
            StopCoroutine(m_cLowPassFilterCoroutine);
        }
        // The handle is kept so the next filter fade can stop this one.
        m_cLowPassFilterCoroutine = StartCoroutine(fade);
    }

    private IEnumerator EnableLowPassFilterFreq()
    {
        // At 16000 Hz per second, fading between 22000 and 6000 takes about one second.
        float rate = 16000f;
        while (m_aAudioLowPassFilter.cutoffFrequency > k_fLowPassCutOffEnabledFrequency)
        {
            m_aAudioLowPassFilter.cutoffFrequency -= rate * Time.deltaTime;
            yield return null;
        }
        // Snaps to the exact cutoff after the last step overshoots it.
        m_aAudioLowPassFilter.cutoffFrequency = k_fLowPassCutOffEnabledFrequency;
    }

    private IEnumerator DisableLowPassFilterFreq()
    {
        float rate = 16000f;
        while (m_aAudioLowPassFilter.cutoffFrequency < k_fLowPassCutOffDisabledFrequency)
        {
            m_aAudioLowPassFilter.cutoffFrequency += rate * Time.deltaTime;
            yield return null;
        }
        m_aAudioLowPassFilter.cutoffFrequency = k_fLowPassCutOffDisabledFrequency;
    }

    public void IncreaseVolume(float targetVolume, float volumeChangeRate = 1f)
    {
        // Only a request: it takes effect when the state is Playing. A second call before then
        // overwrites the target and rate.
        m_fTargetVolume = targetVolume; 
        m_fVolumeChangeRate = volumeChangeRate;
        m_bRequestIncrease = true;
        m_bVolumeChanging = true;
    }

    public void DecreaseVolume(float targetVolume, float volumeChangeRate = 1f)
    {
        m_fTargetVolume = targetVolume;
        m_fVolumeChangeRate = volumeChangeRate;
        m_bRequestDecrease = true;
        m_bVolumeChanging = true;
    }

    public float GetCurrentClipTime()
    {
        return m_aAudioSource.time;
    }

    public string GetCurrentClipMusicID()
    {
        return m_sCurrentClipID;
    }

    public float GetStoredVolume()
    {
        return m_fStoredVolume;
    }

    public float GetCurrentPitch()
    {
        return m_aAudioSource.pitch;
    }


    public bool IsMusicPlaying()
    {
        return m_aAudioSource.isPlaying;
    }

    public bool IsVolumeChanging()
    {
        return m_bVolumeChanging;
    }

    public float GetCurrentVolume()
    {
        // Reads the source volume, which already includes the master volume.
        return m_aAudioSource.volume;
    }

    public void ExternalAudioNotification(string message)
    {
        float userMusicSetting = GameData.GetInstance().GetSettings().MusicVolume;
        switch (message)
        {
            case "Playing":
                SetMasterVolume(0f);
                break;
            // Any message other than "Playing" restores the master volume from the user's music
            // setting.
            default:
                SetMasterVolume(userMusicSetting);
                break;
        }
    }
}
