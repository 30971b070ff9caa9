/*
 * Plays sound effects by ID on a pool of AudioSources. Awake fills an ID-to-PTSoundEffect
 * dictionary, and LoadAudioBank adds entries with a bank-name prefix. Each ID-based play looks up
 * the ID, applies tag muting and a per-effect minimum interval measured on the component's own
 * clock, picks a random clip, volume and pitch, and then configures a source, usually one taken
 * from GetSource. Played sources are recorded with their baseline pitch and volume and with their
 * tag if they have one. Looping sources also go into a reserved list that GetSource skips until
 * the loop is stopped or faded out. A static mute flag and a master volume drive
 * AudioListener.volume, which Update can ramp toward a target.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

// sound effect data container
[Serializable]
public class PTSoundEffect
{
	/// <summary>
	/// Key in the playback dictionary. Awake adds it as it stands, while LoadAudioBank prefixes it
	/// with the bank name and an underscore; a duplicate key throws from SortedDictionary.Add.
	/// </summary>
	public string ID;
	/// <summary>
	/// Optional group name, checked against the muted and ignore-listener tag lists. In the volume
	/// overload of Play, a tagged effect skips the global SFX mute check and is blocked only when
	/// its tag is muted.
	/// </summary>
	public string Tag;
	/// <summary>
	/// One clip is picked uniformly at random on each play; an empty array makes the ID-based play
	/// calls do nothing.
	/// </summary>
	public AudioClip[] Sounds = null;
	/// <summary>
	/// Bounds for the float Random.Range, which is inclusive, so with both at 1 the volume is
	/// exactly 1. The first Play overload uses the draw as the volume, while the others multiply it
	/// into the caller's volume.
	/// </summary>
	public float VolumeMin = 1f;
	public float VolumeMax = 1f;
	/// <summary>
	/// Pitch is 1 plus a draw from [-PitchRandomness, PitchRandomness], so 0.1 gives pitches
	/// between 0.9 and 1.1.
	/// </summary>
	public float PitchRandomness;
	/// <summary>
	/// Copied to the source's maxDistance on each ID-based play; newly created pool sources start
	/// at 10 to 150 with logarithmic rolloff.
	/// </summary>
	public float MaxDistance = 150f;
    /// <summary>
    /// Throttle in seconds: a play is dropped unless PTAudio's clock has moved at least this far
    /// past LastPlayedTime. For example, 0.5 with a last play at 3.2 blocks plays until 3.7.
    /// </summary>
    public float MinIntervalBetween;
	/// <summary>
	/// Copied to the source's bypassEffects, except in the volume overload of Play, where the
	/// caller's bBypassEffects is written afterwards and wins.
	/// </summary>
	public bool BypassEffects;
	/// <summary>
	/// Scales the volume by the music master volume and sets ignoreListenerVolume, so listener
	/// fades and the listener mute do not affect the sound.
	/// </summary>
	public bool ActAsMusic = false;
    /// <summary>
    /// Runtime-only timestamp on PTAudio's clock, reset to 0 whenever the effect is registered.
    /// </summary>
    [NonSerialized]
    public float LastPlayedTime;

    /// <summary>
    /// 0 is fully 2D and 1 fully 3D; the ID-based plays copy it to the source, but the raw-clip
    /// Play leaves the pooled value.
    /// </summary>
    [Range(0.0f, 1.0f)]
    public float SpatialBlend = 1f;

    /// <summary>
    /// When true the source's dopplerLevel is set to 0, otherwise to 1.
    /// </summary>
    public bool BypassDoppler = true;
};

/// <summary>
/// Per-source baseline of pitch and volume that Update_Pitch scales from, plus any fade-up
/// coroutine started for that source so it can be stopped later.
/// </summary>
public class PTStoredAudioValues
{
	public System.Collections.IEnumerator iEnum;
	public AudioSource audioSrc;
	public float pitch = 1f;
	public float volume = 1f;
}

/// <summary>
/// Pairs a source with the tag of the effect it last played, so tag mute and ignore-listener
/// toggles reach sources already playing. GetSource and PlayOnAudioSource drop the pairing when a
/// source is reused.
/// </summary>
public class TaggedAudioSource
{
	public string Tag = String.Empty;
	public AudioSource src;
}

/// <summary>
/// Only the first instance to run Awake becomes the one GetInstance returns; later instances still
/// build their own dictionaries.
/// </summary>
public class PTAudio : MonoBehaviour
{
	/// <summary>
	/// Index into s_aUISoundNames. EDefaultUI_Num counts the sound entries and None shares its
	/// value, which maps to the final empty name, so Play rejects it and nothing sounds.
	/// </summary>
	public enum EUIButtonAudio
	{
		Nav = 0,
		Select,
		Continue,
		Back,
		Denied,
		SoftCurrencySpent,
		HardCurrencySpent,
		EDefaultUI_Num,

		None = EDefaultUI_Num
	};
	
	/// <summary>
	/// Ordered to match the EUIButtonAudio values; each ID must exist in m_Dict, otherwise Play
	/// does nothing.
	/// </summary>
	private static string[] s_aUISoundNames =
	{
		"UI_Nav",
		"UI_Select",
		"UI_Continue",
		"UI_Back",
		"UI_Denied",
		"UI_SpendSoftCurrency",
		"UI_SpendHardCurrency",
		String.Empty
	};
	
	private static PTAudio s_Instance = null;
	private static PTModuleLog s_Log = null;
	/// <summary>
	/// Multiplies every listener volume set through SetAudioListenerVolume; changing it has no
	/// effect on the listener until the next such call.
	/// </summary>
	private static float s_fMasterVolume = 1f;
    /// <summary>
    /// Global SFX mute shared by all instances. MuteSoundEffects sets it, and it is also forced on
    /// when the master volume is set to zero or below.
    /// </summary>
    private static bool s_bSFXMuted = false;

    /// <summary>
    /// Budget checked by CheckAudioCount. Callers use AddToAudioCount to take a slot, and Update
    /// releases one slot each time m_AudioResetTimer seconds pass.
    /// </summary>
    public int m_MaxAudioCount = 5;
    public float m_AudioResetTimer = 2f;
    public List<PTSoundEffect> m_Sounds = new List<PTSoundEffect>();
    
    /// <summary>
    /// Running clock summed from Time.deltaTime, so it stops when timeScale is 0 and
    /// MinIntervalBetween checks follow scaled time.
    /// </summary>
    private float m_fTime;
    private int m_AudioCount;
    private float m_fAudioTimer;
    /// <summary>
    /// Decides the cutoff of the filter on each newly created source: 6000 Hz when enabled, 22000
    /// Hz otherwise.
    /// </summary>
    private bool m_bLowPassFilterEnabled = false;
    /// <summary>
    /// Set by IncreaseListenerVolume and DecreaseListenerVolume; Update ramps the listener at one
    /// unit per second until the target is reached, then clears the flag.
    /// </summary>
    private bool m_bListenerVolIncrease;
    private bool m_bListenerVolDecrease;
    private float m_fTargetListenerVolume = 1f;
    private float m_fCurrentListenerVolume = 1f;

    
    /// <summary>
    /// Holds inspector sounds under their bare ID and bank sounds under bankName_ID.
    /// </summary>
    private SortedDictionary<string, PTSoundEffect> m_Dict = new SortedDictionary<string, PTSoundEffect>();
    private SortedDictionary<string, PTAudioBank> m_LoadedAudioBanks = new SortedDictionary<string, PTAudioBank>();
    /// <summary>
    /// Every source GetSource has created. Nothing here removes entries, and GetSource's null check
    /// skips sources whose object was destroyed.
    /// </summary>
    private List<AudioSource> m_Sources = new List<AudioSource>();
    /// <summary>
    /// Sources started with Looping. GetSource will not hand these out while they are flagged loop,
    /// even when paused, so a loop stays reserved until StopLoopingSound or a fade-out removes it.
    /// </summary>
    private List<AudioSource> m_LoopingAudioSourceList = new List<AudioSource>();
    /// <summary>
    /// At most one entry per source; later calls update that entry in place.
    /// </summary>
    private List<PTStoredAudioValues> m_StoredAudioValues = new List<PTStoredAudioValues>();
    /// <summary>
    /// Holds the sources paused by OnEnterPause, so OnExitPause resumes only those and not sources
    /// that had already stopped.
    /// </summary>
    private List<AudioSource> m_PausedAudio = new List<AudioSource>();
    private List<String> m_mutedTags = new List<string>();
    private List<String> m_ignoreListenerTags = new List<string>();
    private List<TaggedAudioSource> m_taggedAudioSources = new List<TaggedAudioSource>();

    private const float k_fLowPassCutOffEnabledFrequency = 6000f;
    private const float k_fLowPassCutOffDisabledFrequency = 22000f;


    /// <summary>
    /// Sentinel meaning no override in PlayOnAudioSource. It is compared by exact equality, so
    /// passing -1 explicitly also means no override.
    /// </summary>
    private const float k_fVolumeOverrideDefault = -1f;
    
    public static PTAudio GetInstance()
    {
        return s_Instance;
    }

    /// <summary>
    /// Rebuilds m_Dict from m_Sounds each time. A duplicate ID throws from Add and stops the
    /// remaining sounds from registering.
    /// </summary>
    void Awake()
    {
        if (s_Log == null) {
            s_Log = PTModuleLog.Create("PTAudio");
        }
        if (s_Instance == null) {
            s_Instance = this;
        }
        
        m_Dict.Clear();
        foreach(PTSoundEffect sound in m_Sounds)
        {
            sound.LastPlayedTime = 0f;
            m_Dict.Add(sound.ID, sound);
        }
        // Resetting the clock together with each LastPlayedTime keeps the interval checks
        // consistent.
        m_fTime = 0;
        m_LoopingAudioSourceList.Clear();
        m_StoredAudioValues.Clear();
    }

    void Update()
    {
        m_fTime += Time.deltaTime;

        Update_AudioSourceTransforms();
        m_fAudioTimer += Time.deltaTime;
        // Each time the accumulated time passes m_AudioResetTimer, one slot is released. With 2 s,
        // three AddToAudioCount calls are released over about 6 s.
        if (m_fAudioTimer > m_AudioResetTimer)
        {
            m_AudioCount--;
            m_fAudioTimer = 0f;
        }

        // Each ramp steps once per frame, then snaps to the exact target once it reaches or passes
        // it. For example, from 0.48 toward 0.5 a 0.03 step lands at 0.51 and is set back to 0.5.
        if (m_bListenerVolIncrease)
        {
            Update_IncreaseListenerVolume();
            if (m_fCurrentListenerVolume >= m_fTargetListenerVolume)
            {
                m_fCurrentListenerVolume = m_fTargetListenerVolume;
                SetAudioListenerVolume(m_fCurrentListenerVolume);
                m_bListenerVolIncrease = false;
            }
        }
        // Both flags can be set at once, since each setter only sets its own flag; each then steps
        // against the shared target.
        if (m_bListenerVolDecrease)
        {
            Update_DecreaseListenerVolume();
            if (m_fCurrentListenerVolume <= m_fTargetListenerVolume)
            {
                m_fCurrentListenerVolume = m_fTargetListenerVolume;
                SetAudioListenerVolume(m_fCurrentListenerVolume);
                m_bListenerVolDecrease = false;
            }
        }
    }

    /// <summary>
    /// Scales each stored source from its baseline rather than from its current values, so repeated
    /// calls do not compound. Volume falls twice as fast as the time scale: timeScale 0.8 gives
    /// pitch x0.8 and volume x0.6, and 0.5 gives volume 0.
    /// </summary>
    void Update_Pitch(float timeScale)
    {
        // make sure the game instance is not null
        if (Game.GetInstance() != null)
        {
            // make sure player instance is also not null
            if (Game.GetInstance().GetPlayer() != null)
            {
                // only update the pitch if the player is in melee mode
                if (Game.GetInstance().GetPlayer().IsInMeleeMode())
                {
                    foreach (PTStoredAudioValues aStoredValues in m_StoredAudioValues)
                    {
                        // Sources with bypassEffects are left untouched, as are entries whose
                        // source was destroyed.
                        if (aStoredValues.audioSrc != null && !aStoredValues.audioSrc.bypassEffects)
                        {
                            aStoredValues.audioSrc.pitch = aStoredValues.pitch * timeScale;
                            aStoredValues.audioSrc.volume = aStoredValues.volume * (1 - (2 * (1 - timeScale)));
                        }
                    }
                }
            }
        }
    }

    void Update_DecreaseListenerVolume()
    {
        // Substitutes 0.03 s when deltaTime is 0, as it is with timeScale 0, so the ramp still
        // moves. At one unit per second a full fade from 1 to 0 takes about one second.
        float fDeltaTime = (Time.deltaTime != 0f) ? Time.deltaTime : 0.03f; // in case the fps is horrendous
        m_fCurrentListenerVolume -= (1f * fDeltaTime);
        m_fCurrentListenerVolume = Mathf.Clamp01(m_fCurrentListenerVolume);
        SetAudioListenerVolume(m_fCurrentListenerVolume);
    }

    void Update_IncreaseListenerVolume()
    {
        // Same step as the decrease ramp, applied upward and clamped to the 0 to 1 range.
        float fDeltaTime = (Time.deltaTime != 0f) ? Time.deltaTime : 0.03f; // in case the fps is horrendous
        m_fCurrentListenerVolume += (1f * fDeltaTime);
        m_fCurrentListenerVolume = Mathf.Clamp01(m_fCurrentListenerVolume);
        SetAudioListenerVolume(m_fCurrentListenerVolume);
    }

    void Update_AudioSourceTransforms()
    {
    }

    // UI Button Audio
    public void PlayUIButtonSound (EUIButtonAudio uiAudio)
    {
        // Casts the enum to an index and plays at the world origin; the effect's SpatialBlend
        // decides whether that position is heard.
        Play(s_aUISoundNames[(int)uiAudio], Vector3.zero);
    }

    /// <summary>
    /// Fire-and-forget play at a world position. bAlwaysPlay gets past the global mute but is still
    /// blocked when the saved SFX volume setting is 0. It also makes the source ignore listener
    /// volume, so muting the listener does not silence it.
    /// </summary>
    public void Play(string strID, Vector3 vPos, bool bAlwaysPlay = false)
	{
        if(strID == null || strID == string.Empty) {
            return;
        }
        
		if (s_bSFXMuted && !bAlwaysPlay) {
			return;
		}
        
		if (bAlwaysPlay && GameData.GetInstance().GetSettings().SfxVolume == 0f) {
			return;
		}


		PTSoundEffect aSoundEffect = null;
		if(m_Dict.TryGetValue(strID, out aSoundEffect))
        {
            // A muted tag blocks the play outright rather than starting it muted.
            if (!String.IsNullOrEmpty(aSoundEffect.Tag) && m_mutedTags.Contains(aSoundEffect.Tag)) {
                return;
            }
            
            if (m_fTime >= aSoundEffect.LastPlayedTime + aSoundEffect.MinIntervalBetween)
            {
                // An empty clip array skips playback without updating LastPlayedTime.
                if (aSoundEffect.Sounds.Length > 0)
                {
                    //play sound
                    float fVolume = UnityEngine.Random.Range(aSoundEffect.VolumeMin, aSoundEffect.VolumeMax);
                    // The int overload of Random.Range excludes the upper bound, so the result is
                    // always a valid index.
                    int id = UnityEngine.Random.Range(0, aSoundEffect.Sounds.Length);
                    // A pooled source may still carry playOnAwake from an earlier looping use.
                    // Only this overload leaves it unset.
                    AudioSource aSource = GetSource(null);                    
                    // GetSource(null) parents the source under PTAudio, and this places it at the
                    // requested world position.
                    aSource.gameObject.transform.position = vPos;
                    aSource.clip = aSoundEffect.Sounds[id];

					if (!aSoundEffect.ActAsMusic) {
						aSource.volume = fVolume;
					}
                    else {
						aSource.volume = fVolume * PTMusic.GetMasterVolume();
					}

                    if (aSoundEffect.BypassDoppler)
                    {
                        aSource.dopplerLevel = 0f;
                    }
                    else
                    {
                        aSource.dopplerLevel = 1f;
                    }
                    
                    aSource.pitch = 1 + UnityEngine.Random.Range(-aSoundEffect.PitchRandomness, aSoundEffect.PitchRandomness);
                    aSource.maxDistance = aSoundEffect.MaxDistance;
                    aSource.bypassEffects = aSoundEffect.BypassEffects;

                    // Any of three conditions makes the source ignore AudioListener.volume. For an
                    // untagged effect, the empty or null tag is passed to Contains, which matches
                    // only if such an entry was added.
                    aSource.ignoreListenerVolume = aSoundEffect.ActAsMusic || bAlwaysPlay || m_ignoreListenerTags.Contains(aSoundEffect.Tag);
                    aSource.spatialBlend = aSoundEffect.SpatialBlend;
                    // Recorded after pitch and volume are final, so Update_Pitch scales from these
                    // values.
                    UpdateStoredAudioValues(aSource);
                    aSource.Play();
                    // Only an actual play updates the timestamp, so throttled or empty calls do
                    // not extend the interval.
                    aSoundEffect.LastPlayedTime = m_fTime;

                    if (!string.IsNullOrEmpty(aSoundEffect.Tag)) {
                        AddTaggedASToList(aSoundEffect.Tag, aSource);
                    }
                }
            }
        }
    }

	/// <summary>
	/// Plays at a caller volume, optionally looping or attached to a parent, and returns the
	/// source, or null when nothing played. An untagged effect under the global mute plays only if
	/// looping: it starts at volume 0, and a coroutine raises it after 0.4 s toward its intended
	/// volume at one unit per second.
	/// </summary>
	public AudioSource Play(string strID, Vector3 vPos, float fVol, bool Looping = false, Transform AudioSourceParentTransform = null, bool bBypassEffects = false)
	{
        // Not scaled by the music master volume. After the random factor it becomes the stored
        // baseline and the fade-up target.
        float originalVolume = fVol;

        // make sure we are not playing an empty sound
        if (strID == null || strID == string.Empty) {
            return null;
        }
        
		PTSoundEffect aSoundEffect;
		if(m_Dict.TryGetValue(strID, out aSoundEffect))
        {
            if (!string.IsNullOrEmpty(aSoundEffect.Tag)) {
                if (m_mutedTags.Contains(aSoundEffect.Tag))
                {
                    return null;
                }
            }
            else {
                if (s_bSFXMuted) {
					if (!Looping) {
	                    return null;
	                }
	                // Only the source volume is zeroed; originalVolume keeps the caller's value
	                // for the fade-up.
	                fVol = 0f;
				}
            }
            
            
            if (m_fTime >= aSoundEffect.LastPlayedTime + aSoundEffect.MinIntervalBetween)
            {
				if (aSoundEffect.Sounds.Length > 0)
                {
                    // play sound
                    int id = UnityEngine.Random.Range(0, aSoundEffect.Sounds.Length);
                    // With an active parent the source is attached to it; with an inactive one it
                    // stays under PTAudio but at the parent's position.
                    AudioSource aSource = GetSource(AudioSourceParentTransform);

					// if source's parent is not set
					if (AudioSourceParentTransform == null) {
						aSource.gameObject.transform.position = vPos;
					}

                    aSource.clip = aSoundEffect.Sounds[id];

					if (!aSoundEffect.ActAsMusic) {
						aSource.volume = fVol;
					}
                    else {
						aSource.volume = fVol * PTMusic.GetMasterVolume();
					}

					// The random draw multiplies both the applied volume and the baseline. fVol
					// 0.5, a draw of 0.8 and music master 0.5 with ActAsMusic give 0.2 on the
					// source and 0.4 stored.
					float fVolume = UnityEngine.Random.Range(aSoundEffect.VolumeMin, aSoundEffect.VolumeMax);
                    aSource.volume *= fVolume;
                    originalVolume *= fVolume;

                    if (aSoundEffect.BypassDoppler)
                    {
                        aSource.dopplerLevel = 0f;
                    }
                    else
                    {
                        aSource.dopplerLevel = 1f;
                    }
                    
                    aSource.pitch = 1 + UnityEngine.Random.Range(-aSoundEffect.PitchRandomness, aSoundEffect.PitchRandomness);
                    aSource.maxDistance = aSoundEffect.MaxDistance;
                    aSource.bypassEffects = aSoundEffect.BypassEffects;
					
					// make sure the music type sounds play normally as they won't mute
					// when the application is set to !silentAudioWhenBackground
					
					aSource.ignoreListenerVolume = aSoundEffect.ActAsMusic || m_ignoreListenerTags.Contains(aSoundEffect.Tag);
                    // playOnAwake follows Looping, and the caller's bBypassEffects is written
                    // last, replacing the effect's BypassEffects setting.
                    aSource.loop = Looping;
                    aSource.playOnAwake = Looping;
                    aSource.bypassEffects = bBypassEffects;
                    aSource.spatialBlend = aSoundEffect.SpatialBlend;
                    
                    aSource.Play();
                    aSoundEffect.LastPlayedTime = m_fTime;

                    System.Collections.IEnumerator ienum = null;

                    // The coroutine is kept in the stored values so FadeOutLoopingSound and
                    // StopCoroutineOnAudioSourceDestroy can stop this fade-up.
                    if(s_bSFXMuted && Looping)
                    {
                        // if muted, start fadeup delayed
                        ienum = FadeUpOverTime(aSource, 1.0f, aSource.volume, originalVolume, 0.4f);

                        StartCoroutine(ienum);
                    }

                    UpdateStoredAudioValues(aSource, originalVolume, ienum);

                    if(Looping)
                    {
                        // Registering the loop keeps GetSource from reusing the source until it is
                        // stopped or faded out.
                        m_LoopingAudioSourceList.Add(aSource);
                    }

                    if (!String.IsNullOrEmpty(aSoundEffect.Tag)) {
                        AddTaggedASToList(aSoundEffect.Tag, aSource);
                    }

                    return aSource;
                }
            }
        }
        else {
            return null;
        }

        return null;
    }

    // For playing sounds with control over which audio source
    public void PlayOnAudioSource(AudioSource ASToUse, string strID, float fVol = 1.0f, float volumeOverride = k_fVolumeOverrideDefault)
    {
        // Plays on a caller-owned source instead of the pool and does not check the global mute. A
        // volumeOverride other than -1 replaces both fVol and the music scaling, but is still
        // multiplied by the random volume draw. A null source returns at once.
        if(null == ASToUse) return;

        float originalVolume = fVol;
        
        PTSoundEffect aSoundEffect;
        if (m_Dict.TryGetValue(strID, out aSoundEffect))
        {
            if ( !String.IsNullOrEmpty(aSoundEffect.Tag)
                && m_mutedTags.Contains(aSoundEffect.Tag))
            {
                return;
            }

            if (m_fTime >= aSoundEffect.LastPlayedTime + aSoundEffect.MinIntervalBetween)
            {
                if (aSoundEffect.Sounds.Length > 0)
                {
                    // play sound
                    int id = UnityEngine.Random.Range(0, aSoundEffect.Sounds.Length);

                    ASToUse.clip = aSoundEffect.Sounds[id];

                    if(volumeOverride != k_fVolumeOverrideDefault)
                    {
                        ASToUse.volume = volumeOverride;
                    }
                    else if(!aSoundEffect.ActAsMusic)
                    {
                        ASToUse.volume = fVol;
                    }
                    else
                    {
                        ASToUse.volume = fVol * PTMusic.GetMasterVolume();
                    }
                    
                    float fVolume = UnityEngine.Random.Range(aSoundEffect.VolumeMin, aSoundEffect.VolumeMax);
                    ASToUse.volume *= fVolume;
                    originalVolume *= fVolume;
                    
                    if (aSoundEffect.BypassDoppler)
                    {
                        ASToUse.dopplerLevel = 0f;
                    }
                    else
                    {
                        ASToUse.dopplerLevel = 1f;
                    }
                    
                    ASToUse.pitch = 1 + UnityEngine.Random.Range(-aSoundEffect.PitchRandomness, aSoundEffect.PitchRandomness);
                    ASToUse.maxDistance = aSoundEffect.MaxDistance;
                    ASToUse.bypassEffects = aSoundEffect.BypassEffects;
                    
                    // make sure the music type sounds play normally as they won't mute
                    // when the application is set to !silentAudioWhenBackground
                    
                    ASToUse.ignoreListenerVolume = aSoundEffect.ActAsMusic || m_ignoreListenerTags.Contains(aSoundEffect.Tag);

                    // Always one-shot; loop and playOnAwake are cleared even if the source was set
                    // up otherwise.
                    ASToUse.loop = false;
                    ASToUse.playOnAwake = false;
                    
                    ASToUse.Play();

                    aSoundEffect.LastPlayedTime = m_fTime;

                    // The earlier tag pairing is removed first because AddTaggedASToList keeps an
                    // existing pairing; this way the source carries the tag of the effect now
                    // playing.
                    TryRemoveASFromTaggedAudioSources(ASToUse);

                    if (!String.IsNullOrEmpty(aSoundEffect.Tag)) {
                        AddTaggedASToList(aSoundEffect.Tag, ASToUse);
                    }

                    // The baseline is the source's final volume, including any override, music
                    // scaling and random draw.
                    UpdateStoredAudioValues(ASToUse);
                }
            }
        }
    }
    
    /// <summary>
    /// Uses the volume overload at the world origin with no parent and discards the returned
    /// source; whether it sounds 2D depends on the effect's SpatialBlend.
    /// </summary>
    public void Play2D(string strID, float fVol = 1.0f)
    {
        Play(strID, Vector3.zero, fVol, false);
    }
    
    /// <summary>
    /// Plays a raw clip with no throttle, tag or randomness. Spatial blend and doppler stay
    /// whatever the pooled source last had.
    /// </summary>
    public void Play(AudioClip clip, Vector3 vPos, float fVol = 1f, float fMaxDistance = 200f, bool bBypassEffects = false)
    {
		// No tag, throttle or bAlwaysPlay path here; the global mute blocks it whenever it is set.
		if (s_bSFXMuted) {
			return;
		}

        AudioSource aSource = GetSource(null);
        aSource.gameObject.transform.position = vPos;
        aSource.clip = clip;
        aSource.volume = fVol;
        // Pitch is reset to 1 because pooled sources keep the randomised pitch from their last
        // use.
        aSource.pitch = 1f;
        aSource.maxDistance = fMaxDistance;
        aSource.bypassEffects = bBypassEffects;
        aSource.Play();
            
        UpdateStoredAudioValues(aSource);
    }

    /// <summary>
    /// Stops the first looping source whose current clip is any of the effect's clips, so with two
    /// loops of the same effect one call stops only one, in list order. The source returns to
    /// PTAudio's origin and leaves the looping list, after which GetSource can reuse it.
    /// </summary>
    public void StopLoopingSound(string soundID)
    {
        PTSoundEffect aSound;

        if (!m_Dict.TryGetValue(soundID, out aSound))
        {
            return;
        }

        bool clipFound = false;

        // find the correct audio source
        AudioSource aSource = null;
        foreach (AudioSource audioSrc in m_LoopingAudioSourceList)
        {
            foreach(AudioClip clip in aSound.Sounds)
            {
                if(audioSrc.clip.Equals(clip))
                {
                    aSource = audioSrc;
                    clipFound = true;
                    break;
                }
            }
            
            if(clipFound)
                break;
        }
        
        // make sure the audio source isn't null
        if(!clipFound)
        {
            return;
        }

        aSource.Stop();
        aSource.transform.parent = transform;
        aSource.transform.localPosition = Vector3.zero;
        m_LoopingAudioSourceList.Remove(aSource);
    }

	/// <summary>
	/// Same stop as the ID overload but matched by source identity; a source not in the looping
	/// list keeps playing.
	/// </summary>
	public void StopLoopingSound(AudioSource src)
	{
        if (null == src) return;
        
		AudioSource aSource = null;
        foreach (AudioSource audioSrc in m_LoopingAudioSourceList)
        {
            if(audioSrc.Equals(src))
            {
                aSource = audioSrc;
                break;
            }
        }

        if (null == aSource)
        {
            return;
        }
        else {
            aSource.Stop();
            aSource.transform.parent = transform;
            aSource.transform.localPosition = Vector3.zero;
            m_LoopingAudioSourceList.Remove(aSource);
			return;
        }
	}

	/// <summary>
	/// Reparents to PTAudio at once but leaves the source in the looping list until
	/// FadeDownOverTime finishes, so the pool cannot take it mid-fade. Any fade-up recorded for the
	/// source is passed along to be stopped first.
	/// </summary>
	public void FadeOutLoopingSound(AudioSource src)
    {
        if (null == src) return;

        // find the correct audio source
        AudioSource aSource = null;
        foreach (AudioSource audioSrc in m_LoopingAudioSourceList)
        {
            if(audioSrc.Equals(src))
            {
                aSource = audioSrc;
                break;
            }
        }
        
        if (null == aSource)
        {
            return;
        }

        System.Collections.IEnumerator ienum = null;

        foreach(PTStoredAudioValues aStoredValues in m_StoredAudioValues)
        {
            if(aStoredValues.audioSrc == src)
            {
                ienum = aStoredValues.iEnum;
                break;
            }
        }

        aSource.transform.parent = transform;

        // At a rate of 2 per second, a fade from volume 0.8 lasts about 0.4 s.
        StartCoroutine(FadeDownOverTime(aSource, 2, aSource.volume, 0f, ienum));
    }

    /// <summary>
    /// Steps the live volume down by fadeRate per second until it is at or below endVolume, then
    /// stops the source and drops it from the looping list. If the source is destroyed mid-fade,
    /// every destroyed entry is purged from the list instead.
    /// </summary>
    System.Collections.IEnumerator FadeDownOverTime(AudioSource src, float fadeRate, float startVolume, float endVolume, System.Collections.IEnumerator iEnum)
	{
        if (null != src)
        {
            if (iEnum != null)
            {
                // Stopping the fade-up first keeps it from raising the volume while this loop
                // lowers it.
                StopCoroutine(iEnum);
            }
            while (src != null && src.volume > endVolume)
            {
                src.volume -= (fadeRate * Time.deltaTime);
                yield return null;
            }

            if (src != null)
            {
                m_LoopingAudioSourceList.Remove(src);

                src.Stop();
                // The parent is already PTAudio from FadeOutLoopingSound, so this moves the source
                // to PTAudio's position.
                src.transform.localPosition = Vector3.zero;
            }
            else 
            {
                // The lambda uses UnityEngine.Object equality on an AudioSource, so destroyed
                // sources compare equal to null and are removed.
                m_LoopingAudioSourceList.RemoveAll(new Predicate<AudioSource>((AudioSource aSrc)=> 
                {
                    return aSrc == null;
                }));
            }
        }        
	}

    /// <summary>
    /// Waits delay seconds of scaled time, then raises the volume by fadeRate per second until it
    /// reaches endVolume. At rate 1 from 0 to 0.6 this takes about 0.6 s after the wait.
    /// </summary>
    System.Collections.IEnumerator FadeUpOverTime(AudioSource src, float fadeRate, float startVolume, float endVolume, float delay)
    {
        if (null != src)
        {
            yield return new WaitForSeconds(delay);

            while (src != null && src.volume < endVolume)
            {
                src.volume += (fadeRate * Time.deltaTime);
                yield return null;
            }
        }
    }

    /// <summary>
    /// Returns the first pooled source that is neither playing nor a reserved loop, or creates a
    /// new one. An inactive target parent supplies only the position, so the source is not disabled
    /// along with it. A reused source has loop and mute cleared and its tag pairing dropped; pitch,
    /// spatial blend, doppler and similar settings keep their last values.
    /// </summary>
    public AudioSource GetSource(Transform targetParentTransform)
    {
        Transform parentTransform = transform;
        Vector3 parentTransformPosition = transform.position;

        if(null != targetParentTransform)
        {
            if(targetParentTransform.gameObject.activeInHierarchy)
            {
                parentTransform = targetParentTransform;
            }
            parentTransformPosition = targetParentTransform.position;
            
        }


        // count also names a new object, so a pool of 5 busy sources yields Source_5.
        int count = m_Sources.Count;
        for(int i=0; i<count; i++)
        {
            if(null != m_Sources[i])
            {
                if(!m_Sources[i].isPlaying)
                {
                    // Looping sources still in the looping list are skipped even when paused, so a
                    // paused loop is never taken by another sound.
                    if(!m_Sources[i].loop || !m_LoopingAudioSourceList.Contains(m_Sources[i]))
                    {
                        m_Sources[i].loop = false;
                        m_Sources[i].transform.parent = parentTransform;
                        m_Sources[i].transform.position = parentTransformPosition;

                        TryRemoveASFromTaggedAudioSources(m_Sources[i]);
                        m_Sources[i].mute = false;

                        return m_Sources[i];
                    }
                }
            }
        }
     
        // generate a new source
        GameObject obj = new GameObject("Source_"+count.ToString());
        obj.transform.parent = parentTransform;
        obj.transform.position = parentTransformPosition;
        AudioSource src = obj.AddComponent<AudioSource>();
        src.playOnAwake = false;
        src.rolloffMode = AudioRolloffMode.Logarithmic;
        src.minDistance = 10f;
        src.maxDistance = 150f;

        AudioLowPassFilter LowFilter = obj.AddComponent<AudioLowPassFilter>();
        // A new filter takes the current cutoff immediately, while existing filters are ramped by
        // coroutines.
        LowFilter.cutoffFrequency = m_bLowPassFilterEnabled ? k_fLowPassCutOffEnabledFrequency : k_fLowPassCutOffDisabledFrequency;
        
        m_Sources.Add(src);

        return src;
    }

    /// <summary>
    /// Records the source's current pitch and volume as the baseline for Update_Pitch, updating the
    /// existing entry if there is one.
    /// </summary>
    public void UpdateStoredAudioValues(AudioSource aSrc)
    {
        if(aSrc == null)
            return;
        
        int count = m_StoredAudioValues.Count;
        for(int i = 0; i < count; i++)
        {
            if(m_StoredAudioValues[i].audioSrc == aSrc)
            {
                m_StoredAudioValues[i].pitch = aSrc.pitch;
                m_StoredAudioValues[i].volume = aSrc.volume;
                return;
            }
        }
        
        PTStoredAudioValues aStoredVal = new PTStoredAudioValues();
        aStoredVal.audioSrc = aSrc;
        aStoredVal.pitch = aSrc.pitch;
        aStoredVal.volume = aSrc.volume;
        m_StoredAudioValues.Add(aStoredVal);
    }

    /// <summary>
    /// An existing entry gets fVol as its volume and keeps its old coroutine. A new entry takes the
    /// source's current volume and the given coroutine, and when that coroutine is not null a
    /// PTAudioStopCoroutineOnDestroy component is added and set up with the source.
    /// </summary>
    public void UpdateStoredAudioValues(AudioSource aSrc, float fVol, System.Collections.IEnumerator iEnum)
    {
        int count = m_StoredAudioValues.Count;
        for (int i = 0; i < count; i++)
        {
            if (m_StoredAudioValues[i].audioSrc == aSrc)
            {
                m_StoredAudioValues[i].pitch = aSrc.pitch;
                m_StoredAudioValues[i].volume = fVol;
                return;
            }
        }

        PTStoredAudioValues aStoredVal = new PTStoredAudioValues();
        aStoredVal.audioSrc = aSrc;
        aStoredVal.pitch = aSrc.pitch;
        aStoredVal.volume = aSrc.volume;
        aStoredVal.iEnum = iEnum;


        m_StoredAudioValues.Add(aStoredVal);

        if (iEnum != null)
        {
			PTAudioStopCoroutineOnDestroy script = aSrc.gameObject.AddComponent<PTAudioStopCoroutineOnDestroy>();
            script.Setup(aSrc);
        }
    }

    /// <summary>
    /// Stops the coroutine stored in the first entry for the source; the entry itself stays in the
    /// list.
    /// </summary>
    public void StopCoroutineOnAudioSourceDestroy(AudioSource src)
    {
        int count = m_StoredAudioValues.Count;
        for (int i = 0; i < count; i++)
        {
            if (m_StoredAudioValues[i].audioSrc == src)
            {
                if (m_StoredAudioValues[i].iEnum != null)
                {
                    StopCoroutine(m_StoredAudioValues[i].iEnum);
                }
                break;
            }
        }
    }

    /// <summary>
    /// True while fewer than m_MaxAudioCount slots are taken; callers pair it with AddToAudioCount.
    /// </summary>
    public bool CheckAudioCount()
    {
        if (m_AudioCount < m_MaxAudioCount)
        {
            return true;
        }
        return false;
    }

    public void AddToAudioCount()
    {
        m_AudioCount++;
    }

    public int GetAudioCount()
    {
        return m_MaxAudioCount;
    }

    /// <summary>
    /// Zero or below also turns on the SFX mute, but a positive value does not lift it. The
    /// listener picks up the new master value only on the next SetAudioListenerVolume call.
    /// </summary>
    public static void SetMasterVolume(float fVolume)
    {
        s_fMasterVolume = fVolume;
        if (s_fMasterVolume <= 0)
        {
            MuteSoundEffects(true);
        }
    }

    public static float GetMasterVolume()
    {
        return s_fMasterVolume;
    }

    /// <summary>
    /// Mute sets the listener to 0 and unmute sets it to 1 times the master volume, replacing any
    /// level a ramp reached. Sources with ignoreListenerVolume keep playing at their own volume.
    /// </summary>
    public static void MuteSoundEffects(bool mute)
    {
        if(mute)
        {
            s_bSFXMuted = true;
            SetAudioListenerVolume(0f);
        }
        else
        {
            s_bSFXMuted = false;
            SetAudioListenerVolume(1f);
        }
    }

    //#############################################################
    // LOW PASS FILTER CODE
    public void EnableLowPassFilter()
    {
        m_bLowPassFilterEnabled = true;
        UpdateAllExistingAudioLowPassFilters();
    }

    public void DisableLowPassFilter()
    {
        m_bLowPassFilterEnabled = false;
        UpdateAllExistingAudioLowPassFilters();
    }

    /// <summary>
    /// Starts one ramp coroutine per pooled source toward the cutoff chosen by
    /// m_bLowPassFilterEnabled.
    /// </summary>
    private void UpdateAllExistingAudioLowPassFilters()
    {
        int count = m_Sources.Count;
        for(int i=0; i<count; i++)
        {
            if(m_bLowPassFilterEnabled)
            {
                EnableLowPassFilter(m_Sources[i].gameObject.GetComponent<AudioLowPassFilter>());
            }
            else
            {
                DisableLowPassFilter(m_Sources[i].gameObject.GetComponent<AudioLowPassFilter>());
            }
        }

    }

    public void EnableLowPassFilter(AudioLowPassFilter aAudioLowPassFilter)
    {
        StartCoroutine(EnableLowPassFilterFreq(aAudioLowPassFilter));
    }

    public void DisableLowPassFilter(AudioLowPassFilter aAudioLowPassFilter)
    {
        StartCoroutine(DisableLowPassFilterFreq(aAudioLowPassFilter));
    }

    /// <summary>
    /// Lowers the cutoff by 16000 Hz per second, so from 22000 Hz the ramp to 6000 Hz takes about
    /// one second, then snaps to exactly 6000.
    /// </summary>
    private System.Collections.IEnumerator EnableLowPassFilterFreq(AudioLowPassFilter aAudioLowPassFilter)
    {
        float rate = 16000f;

        while(aAudioLowPassFilter != null && aAudioLowPassFilter.cutoffFrequency > k_fLowPassCutOffEnabledFrequency)
        {
            aAudioLowPassFilter.cutoffFrequency -= rate * Time.deltaTime;
            yield return null;
        }

        if(aAudioLowPassFilter != null)
        {
            aAudioLowPassFilter.cutoffFrequency = k_fLowPassCutOffEnabledFrequency;
        }
    }

    /// <summary>
    /// Raises the cutoff at the same rate, taking about one second from 6000 to 22000 Hz, then
    /// snaps to 22000.
    /// </summary>
    private System.Collections.IEnumerator DisableLowPassFilterFreq(AudioLowPassFilter aAudioLowPassFilter)
    {
        float rate = 16000f;

        while(aAudioLowPassFilter != null && aAudioLowPassFilter.cutoffFrequency < k_fLowPassCutOffDisabledFrequency)
        {
            aAudioLowPassFilter.cutoffFrequency += rate * Time.deltaTime;
            yield return null;
        }

        if(aAudioLowPassFilter != null)
        {
            aAudioLowPassFilter.cutoffFrequency = k_fLowPassCutOffDisabledFrequency;
        }
    }

    /// <summary>
    /// Registers each bank sound under bankName_ID and resets its LastPlayedTime; a bank whose name
    /// is already loaded is skipped as a whole. The dictionary holds references to the bank's own
    /// PTSoundEffect objects, so Play writes timestamps onto them.
    /// </summary>
    public void LoadAudioBank(PTAudioBank audioBank)
    {
        if (!m_LoadedAudioBanks.ContainsKey(audioBank.m_AudioBankName))
        {
            foreach (PTSoundEffect sound in audioBank.m_Sounds)
            {
                sound.LastPlayedTime = 0f;
                m_Dict.Add(audioBank.m_AudioBankName+"_"+sound.ID, sound);
            }
            m_LoadedAudioBanks.Add(audioBank.m_AudioBankName, audioBank);
        }
    }

    /// <summary>
    /// Removes entries by the same bankName_ID keys; sources already playing those sounds keep
    /// playing.
    /// </summary>
    public void UnloadAudioBank(PTAudioBank audioBank)
    {
        if (m_LoadedAudioBanks.ContainsKey(audioBank.m_AudioBankName))
        {
            foreach (PTSoundEffect sound in audioBank.m_Sounds)
            {
                m_Dict.Remove(audioBank.m_AudioBankName + "_" + sound.ID);
            }

            m_LoadedAudioBanks.Remove(audioBank.m_AudioBankName);
        }
    }

    /// <summary>
    /// Returns the live dictionary field itself, so changes made through it affect later lookups.
    /// </summary>
    public IDictionary<string, PTAudioBank> GetLoadedAudioBanks()
    {
        return m_LoadedAudioBanks;
    }

    /// <summary>
    /// Returns the live ID lookup that every ID-based play reads.
    /// </summary>
    public IDictionary<string, PTSoundEffect> GetLoadedSounds()
    {
        return m_Dict;
    }

    /// <summary>
    /// Pauses every playing pooled source, then any tagged source still playing, which covers
    /// caller-owned sources from PlayOnAudioSource. Pooled sources no longer report playing by
    /// then, so none is added twice.
    /// </summary>
    public void OnEnterPause()
    {
        foreach(AudioSource src in m_Sources)
        {
            if (src != null && src.isPlaying)
            {
                m_PausedAudio.Add(src);
                src.Pause();
            }
        }

        foreach(var aTaggedAS in m_taggedAudioSources)
        {
            if (aTaggedAS.src != null && aTaggedAS.src.isPlaying)
            {
                m_PausedAudio.Add(aTaggedAS.src);
                aTaggedAS.src.Pause();
            }
        }
    }

    /// <summary>
    /// Resumes only the sources OnEnterPause paused, skipping destroyed ones, then clears the list.
    /// </summary>
    public void OnExitPause()
    {
        foreach(AudioSource src in m_PausedAudio)
        {
            if (src != null)
            {
                src.UnPause();
            }
        }

        m_PausedAudio.Clear();
    }

    public bool IsMuted()
    {
        return s_bSFXMuted;
    }

    /// <summary>
    /// Every listener volume change goes through here: 0.5 with master 0.8 gives 0.4.
    /// </summary>
    private static void SetAudioListenerVolume(float volume)
    {
        AudioListener.volume = volume * s_fMasterVolume;
    }

    /// <summary>
    /// Starts a ramp in Update from m_fCurrentListenerVolume. A target below the current value is
    /// reached on the next frame, because the first step already passes it.
    /// </summary>
    public void IncreaseListenerVolume(float targetVolume)
    {
        m_fTargetListenerVolume = targetVolume;
        m_bListenerVolIncrease = true;
    }

    /// <summary>
    /// Mirrors the increase: a target above the current value is set on the next frame.
    /// </summary>
    public void DecreaseListenerVolume(float targetVolume)
    {
        m_fTargetListenerVolume = targetVolume;
        m_bListenerVolDecrease = true;
    }

    /// <summary>
    /// Records the mute for future plays and applies it to the tagged sources already known.
    /// GetSource clears mute when it reuses a source.
    /// </summary>
    public void ToggleMuteTaggedAudioSources(string audioTag, bool mute)
    {
        if (m_mutedTags == null) {
            m_mutedTags = new List<string>();
        }

        // add or remove the "tag" from a list of "tags"
        if (mute) {
            if (!m_mutedTags.Contains(audioTag)) {
                m_mutedTags.Add(audioTag);
            }
        }
        else {
            m_mutedTags.Remove(audioTag);
        }
        
        // update all "tagged" Audio Sources in existence.
        foreach (var taggedAS in m_taggedAudioSources) {
            if (taggedAS.Tag == audioTag) {
                taggedAS.src.mute = mute;
            }
        }
    }
    
    /// <summary>
    /// New plays read this list when they set ignoreListenerVolume; sources already tagged are
    /// updated here.
    /// </summary>
    public void ToggleIgnoreListenerTaggedAudioSources(string audioTag, bool ignoreListener)
    {
        if (m_ignoreListenerTags == null) {
            m_ignoreListenerTags = new List<string>();
        }
        
        // add or remove the "tag" from a list of "tags"
        if (ignoreListener) {
            if (!m_ignoreListenerTags.Contains(audioTag)) {
                m_ignoreListenerTags.Add(audioTag);
            }
        }
        else {
            m_ignoreListenerTags.Remove(audioTag);
        }
        
        // update all "tagged" Audio Sources in existence.
        foreach (var taggedAS in m_taggedAudioSources) {
            if (taggedAS.Tag == audioTag) {
                taggedAS.src.ignoreListenerVolume = ignoreListener;
            }
        }
    }
    
    /// <summary>
    /// Removes at most the first pairing; returning right after Remove keeps the foreach from
    /// continuing over the changed list.
    /// </summary>
    private void TryRemoveASFromTaggedAudioSources(AudioSource audioSourceToTryToRemove)
    {
        foreach (var aTaggedAS in m_taggedAudioSources)
        {
            if (aTaggedAS.src == audioSourceToTryToRemove)
            {
                m_taggedAudioSources.Remove(aTaggedAS);
                return;
            }
        }
    }
    
    /// <summary>
    /// One pairing per source: a source already listed keeps its old tag.
    /// </summary>
    private void AddTaggedASToList(string tag, AudioSource src)
    {
        if (String.IsNullOrEmpty(tag) || null == src) {
            return;
        }

        foreach (var taggedAS in m_taggedAudioSources) {
            if (taggedAS.src == src) {
                return;
            }
        }

        TaggedAudioSource aTaggedAudioSource = new TaggedAudioSource();
        aTaggedAudioSource.Tag = tag;
        aTaggedAudioSource.src = src;
        
        m_taggedAudioSources.Add(aTaggedAudioSource);
    }
}

/// <summary>
/// Asset holding a named group of effects; m_AudioBankName is both the key in m_LoadedAudioBanks
/// and the prefix of each sound's dictionary key.
/// </summary>
public class PTAudioBank : ScriptableObject
{
    public string m_AudioBankName = string.Empty;
    public List<PTSoundEffect> m_Sounds = new List<PTSoundEffect>();
}
