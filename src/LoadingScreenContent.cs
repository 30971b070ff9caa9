/*
 * Drives a loading-screen overlay. Callers prepare it with SetUpForLevel or SetUpForFrontEnd,
 * later call Dismiss (and Continue when a continue button was requested), and poll IsFinished to
 * learn when the exit animation has ended. Update steps the legacy Animation by real time even
 * while Time.timeScale is zero. Once every enabled clip reaches normalized time 1, it turns
 * pending "finish" or "hide image" requests into state. For the level with ID FD01 it plays a
 * timed slideshow of PrePrologueImage entries instead, with pan and zoom, caption text, optional
 * narrator voice and looping sounds, lowering and raising music through the PTMusic and PTAudio
 * singletons.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One slide of the pre-prologue slideshow, serialized so the list can be edited in the inspector.
/// </summary>
[Serializable]
public class PrePrologueImage
{
    public string imageFile = string.Empty;
    public string textID = string.Empty;
    /// <summary>
    /// Seconds the slide stays up; the countdown uses RealTime.deltaTime and pauses while a dialog
    /// is open.
    /// </summary>
    public float duration = 3.0f;
    /// <summary>
    /// Offset the image reaches at the end of the slide, interpolated linearly from zero.
    /// </summary>
    public float scrollX = 0.0f;
    public float scrollY = 0.0f;
    /// <summary>
    /// Scale reached at the end of the slide, interpolated from 1.
    /// </summary>
    public float zoom = 1.3f;
    /// <summary>
    /// Each ID is started twice as a looping sound, once on each side transform.
    /// </summary>
    public string[] audioIDs;
}

public class LoadingScreenContent : MonoBehaviour
{
	// Use this for initialization
	private void Awake()
	{
        m_audioSrcs.Clear();

        // m_musicPlaying gates the one-time music drop in Update, so it must start false for every
        // instance.
        m_continueButtonRequired = false;

        m_musicPlaying = false;
	}
	
	// Update is called once per frame
	private void Update()
	{
        // anim ends true if any enabled clip still has normalizedTime below 1.
        bool anim = false;
        float deltaTime = RealTime.deltaTime;
        foreach(AnimationState state in GetComponent<Animation>())
        {
           if (state.enabled)
           {
              anim |= state.normalizedTime < 1.0f;
              // While the game clock is stopped, clip time is advanced by hand with real time and
              // Sample applies the pose, so transitions still play during a pause.
              if (Time.timeScale <= 0f)
              {
                 state.time += deltaTime;
                 GetComponent<Animation>().Sample();
              }
           }
        }

        // A Dismiss or Continue request completes only after all enabled clips end; clearing the
        // request flag makes this fire once.
        if (m_isFinishedWhenAnimEnds && anim == false)
        {
            m_isFinished=true;
            m_isFinishedWhenAnimEnds = false;
        }

        // Used after the half-off transition, so the mission image disappears once that animation
        // ends.
        if (m_hideImageWhenAnimEnds && anim == false)
        {
           m_missionImage.gameObject.SetActive(false);
           m_hideImageWhenAnimEnds = false;
        }
        if (m_isInPrePrologueSequence)
        {
            UpdatePrePrologueSequence();
        }

        if (m_audioSrcVO != null)
        {
            // When the narrator line stops, music is raised back toward the default level;
            // m_VOActive makes this happen once per line.
            if (!m_audioSrcVO.isPlaying && m_VOActive)
            {
                PTMusic.GetInstance().IncreaseVolume(k_musicPrePrologueVolumeDefault, 1.0f);
                m_VOActive = false;
            }
         
        }
        // The first time the pre-prologue track is current, it is lowered to the reduced level;
        // m_musicPlaying blocks repeats until Awake runs again.
        if (PTMusic.GetInstance().GetCurrentClipMusicID() == k_musicPrePrologueID && m_musicPlaying == false)
        {
            PTMusic.GetInstance().DecreaseVolume(k_musicPrePrologueVolumeDecreased, 1.0f);
            m_musicPlaying = true;
        }
    }

    private void BeginPrePrologueSequence()
    {
        // If the narrator bank does not load, slides still show captions but play no voice,
        // because InitPrePrologueImage checks m_audioBankVO.
        m_audioBankVO = Resources.Load("Audio/AudioBanks/VO/VO_Narrator_en_GB", typeof(PTAudioBank)) as PTAudioBank;
        if (m_audioBankVO != null)
        {
            PTAudio.GetInstance().LoadAudioBank(m_audioBankVO);
        }
        PTAudio.GetInstance().LoadAudioBank(m_audioBank);

        m_isInPrePrologueSequence = true;
        // InitPrePrologueImage overwrites this with the first slide's duration. With an empty list
        // it stays 10, and after 10 seconds UpdatePrePrologueSequence sees index 0 >= -1, shows
        // the loading icon and ends the sequence.
        m_prePrologueTimer = 10.0f;
        m_prePrologueImage = 0;
        m_loadingIcon.gameObject.SetActive(false);

        bool forceLateReleaseLanguageEnable = false;
        forceLateReleaseLanguageEnable |= (PTLanguages.GetCurrentLanguage() == PTLanguage.en_GB);
        forceLateReleaseLanguageEnable |= (PTLanguages.GetCurrentLanguage() == PTLanguage.en_US);

        // For en_GB and en_US the stored voice volume is forced to full. The VO-tagged sources are
        // then muted only when the setting is 0.
        if (forceLateReleaseLanguageEnable)
        {
            GameData.GetInstance().GetSettings().VOVolume = 1f;
        }

        PTAudio.GetInstance().ToggleMuteTaggedAudioSources("VO", GameData.GetInstance().GetSettings().VOVolume == 0);
        InitPrePrologueImage();
        ShowVideoAdButton(false);
        ShowButtons(false);

        PTMusic.GetInstance().PlayMusic(k_musicPrePrologueID, true, k_musicPrePrologueVolumeDefault, 1.0f,0.0f,true,1.0f);
    }

    private void ShowButtons(bool show)
    {
        // Searched by name through the whole hierarchy on every call.
        GameObject buttonGroup = SceneUtil.FindChildGameObjectRecursive(this.gameObject, "ContinueButtonGroup");
        buttonGroup.SetActive(show);
    }

    private void InitPrePrologueImage()
    {
        // Once the index is past the end of the list this does nothing, so the last image stays on
        // screen.
        if (m_prePrologueImage < m_prePrologueImages.Count)
        {
            // Set the image .
            PrePrologueImage pong = m_prePrologueImages[m_prePrologueImage];
            m_prePrologueTimer = pong.duration;
            // The previous slide texture is unloaded before the next one loads, so only one slide
            // texture is held at a time.
            UnloadImage();
            LoadImage(pong.imageFile);
            // Set up the audio.
            if (pong.textID != string.Empty)
            {
                // The caption box is only touched when the slide has a text ID; otherwise it keeps
                // its previous state.
                m_tipBox.SetActive(true);
                m_tipText.text = GameText.Get(pong.textID, false);
                if (m_audioBankVO != null)
                {
                    // Play VO.
                    if(PTMusic.GetInstance().IsMusicPlaying())
                    {
                        PTMusic.GetInstance().DecreaseVolume(k_musicPrePrologueVolumeDecreased, 1.0f);
                    }
                    // The voice clip ID is the bank name, an underscore and the text ID. For
                    // example, bank "B" and text "T" give "B_T".
                    m_audioSrcVO = PTAudio.GetInstance().Play( m_audioBankVO.m_AudioBankName + "_" + pong.textID, Vector3.zero, 1.0f, false, this.transform, true);
                    m_VOActive = true;
                }
            }
            // Kill any sound effects
            foreach (AudioSource src in m_audioSrcs)
            {
                // Stops the looping sources started by earlier slides before this slide's sounds
                // begin.
                PTAudio.GetInstance().StopLoopingSound(src);
            }

            if (pong.audioIDs.Length > 0)
            {
                // Play sound(s)
                foreach (string s in pong.audioIDs)
                {
                    AudioSource leftSrc = PTAudio.GetInstance().Play(s, Vector3.zero, 1.0f, true, m_leftAudioTransform, true);
                    AudioSource rightSrc = PTAudio.GetInstance().Play(s, Vector3.zero, 1.0f, true, m_rightAudioTransform, true);
                    m_audioSrcs.Add(leftSrc);
                    m_audioSrcs.Add(rightSrc);
                }
            }
            // reset camera
            m_missionImage.transform.localPosition = Vector3.zero;
            m_missionImage.transform.localScale = Vector3.one;

        }
    }

    private void UpdatePrePrologueSequence()
    {
        // The slideshow timer stands still while any dialog is open.
        if (!PTUIDialogManager.IsDialogActive())
        {
            m_prePrologueTimer -= RealTime.deltaTime;
        }
        if (m_prePrologueImage < m_prePrologueImages.Count)
        {
            PrePrologueImage pong = m_prePrologueImages[m_prePrologueImage];
            // Example: duration 4 with 1 second left gives period 0.75, so the image sits at 75%
            // of (scrollX, scrollY) and zoom 1.3 gives scale 1.225.
            float period = 1.0f - (m_prePrologueTimer / pong.duration);//0 -> 1
            // set the image pos
            m_missionImage.transform.localPosition = Vector3.Lerp(Vector3.zero, new Vector3(pong.scrollX, pong.scrollY, 0.0f), period);
                m_missionImage.transform.localScale = Vector3.one * Mathf.Lerp(1.0f, pong.zoom, period);
        }
        if (m_prePrologueTimer <= 0.0f)
        {
            // On the last slide the sequence ends and the loading icon returns. The index still
            // increments, so InitPrePrologueImage becomes a no-op.
            if (m_prePrologueImage >= (m_prePrologueImages.Count - 1))
            {
                m_loadingIcon.gameObject.SetActive(true);
                m_isInPrePrologueSequence = false;
            }

            m_prePrologueImage++;
            InitPrePrologueImage();
            // Reports the index after the increment, which equals the number of slides shown so
            // far; finishing the first slide reports 1.
            Analytics.GetCastedInstance().RecordEvent_PrePrologue(m_prePrologueImage);
        }
    }

   public bool IsFinished()
   {
      return m_isFinished;
   }
   
   /// <summary>
   /// Same test as in Update, but without advancing any clip.
   /// </summary>
   public bool IsAnimActive()
   {
      bool anim = false;
      foreach(AnimationState state in GetComponent<Animation>())
      {
         if (state.enabled)
         {
            anim |= state.normalizedTime < 1.0f;
         }
      }
      return anim;
   }

   /// <summary>
   /// With false, the full off-transition plays and IsFinished turns true when it ends. With true,
   /// the buttons show, the half-off transition hides the image, and the caller waits for
   /// WasContinueButtonPressed before calling Continue.
   /// </summary>
   public void Dismiss(bool toContinueState = false)
   {
      this.m_continueButtonRequired = toContinueState;
      ShowButtons(this.m_continueButtonRequired);
      if(!this.m_continueButtonRequired )
      {
         GetComponent<Animation>().Play("LoadingScreen_TransitionOff");
         m_isFinishedWhenAnimEnds = true;
      }
      else
      {
         GetComponent<Animation>().Play("LoadingScreen_TransitionHalfOff"); 
         m_hideImageWhenAnimEnds = true;
      }
      
   }

    public void SwitchToMainUILayer()
    {
        int uiLayer = LayerMask.NameToLayer("UI - Main");
        SceneUtil.SetLayerRecursive(gameObject, uiLayer);
    }

    public void ShowVideoAdButton(bool enable)
    {
        // Exactly one of the two button groups is active at a time.
        m_buttonsWithVideoAd.SetActive(enable);
        m_buttonsWithoutVideoAd.SetActive(!enable);
    }

    public void VideoAdButtonPressed()
    {
        // SetVideoAdButtonCallback must have been called before this button can be pressed.
        m_adButtonCallback.Invoke();
    }

    public void SetVideoAdButtonCallback(Action callback)
    {
        m_adButtonCallback = callback;
    }

    public void ContinueButtonPressed()
    {
       // Presses during a running transition are ignored; an accepted press also locks the ad
       // button until SetUpForLevel re-enables it.
       bool anim = IsAnimActive();
       if (!anim)
       {
           m_continueButtonPressed = true;
           m_videoAdButton.SetInteractable(false);
       }
    }

    public void Continue()
    {
        m_continueButtonPressed = false;
        // Plays the rest of the half-off transition, after which Update sets the finished flag.
        GetComponent<Animation>().Play("LoadingScreen_TransitionHalfOffPart2");
        m_isFinishedWhenAnimEnds = true;
    }

    public bool WasContinueButtonPressed()
    {
        return m_continueButtonPressed;
    }

    public bool IsInPrePrologueSequence()
    {
        return m_isInPrePrologueSequence;
    }

   public void UnloadImage()
   {
      //we need to manually unload the texture since unity doesn't automatically flush it out
      Texture old = m_missionImage.texture;
      // The texture is detached from the RawImage before the asset is unloaded.
      m_missionImage.texture = null;
      if (old != null)
      { 
		  Resources.UnloadAsset( old );
		  old = null;
      }
   }


   private void SetupCommon()
   {
      m_isFinished  = false;
      m_isFinishedWhenAnimEnds = false;
      m_hideImageWhenAnimEnds = false;
      m_continueButtonPressed = false;
      // Both setup methods call this last, so the object becomes active only after its content is
      // set.
      gameObject.SetActive(true);

   }
   
   public void SetUpForLevel()
   {
      m_isInPrePrologueSequence = false;
      string image = null;
      GameDataLevel currentLevel = GameData.GetInstance().GetSelectedLevel();
      GameDataChallenge currentChallenge = GameData.GetInstance().GetSelectedChallenge();

      string strDesc = currentChallenge.GetShortDesc();
		// With no selected level, the tip override is treated as empty.
		string strTip = currentLevel == null ? string.Empty : currentLevel.GetTipOverride();

      bool isPeriodic = currentChallenge.IsPeriodicChallenge();
		if (isPeriodic)
		{
			// A periodic challenge shows the event's name and info instead of level text. In
			// multiplayer the tip becomes a random multiplayer tip ID, which is resolved through
			// GameText.Get below.
			GameDataPeriodicChallengeBase periodic = GameData.GetInstance().GetActivePeriodicChallenge();
			if (periodic != null)
			{
				m_missionTitle.text = periodic.GetFormattedEventName();
				m_missionObjectives.gameObject.SetActive(true);
				m_missionObjectives.text = periodic.GetFormattedEventInfo();
			}

			if (GameData.GetInstance().IsMultiplayerActive())
			{
				strTip = GameData.GetInstance().GetRandomMultiplayerTipStrID();
			}
		}
		else
		{
			m_missionTitle.text = currentLevel.GetMissionTitle();
			m_missionObjectives.gameObject.SetActive(true);
			m_missionObjectives.text = GameText.Get(strDesc, false);

			string id = currentChallenge.GetID();
			// Non-story challenges build text keys from the uppercased ID. For example, ID "speed"
			// gives the prefix from "STRL_OBJECTIVE_SPEED" in capitals plus ": ", followed by the
			// text of "STRL_OBJECTIVE_SPEED_DESC_SHORT".
			if (id == "Story")
			{
				m_missionObjectives.text = GameText.Get(currentChallenge.GetShortDesc(), false);
			}
			else
			{
				// What is the name of the challenge?
				string strChallTypeDesc = "STRL_OBJECTIVE_" + id.ToUpper() + "_DESC_SHORT";
				string strChallObjPrefix = GameText.Get("STRL_OBJECTIVE_" + currentChallenge.GetID().ToUpper(), false).ToUpper() + ": ";
				m_missionObjectives.text = strChallObjPrefix + GameText.Get(strChallTypeDesc, false);
			}
		}

      m_bottomOfScreenTitle.gameObject.SetActive(false);
      
      m_loadingIcon.gameObject.SetActive(true);
      // Level FD01 hides the banner, caption and objectives and runs the slideshow instead of a
      // single image.
      if (currentLevel != null && currentLevel.GetID() == "FD01")
      {
         m_tipBox.SetActive(false);
         m_missionObjectives.gameObject.SetActive(false);
         m_missionTitleBanner.SetActive(false);
         image = null;
         BeginPrePrologueSequence();
      }
      else
      {
         m_missionTitleBanner.SetActive(true);
         m_tipBox.SetActive(true);

         // The level's own tip appears only until the challenge has earned a star; after that, or
         // with no override, a random loading tip is used.
         if ((strTip == string.Empty) || (currentChallenge.GetBestStars() > 0))
         {
            m_tipText.text = GameData.GetInstance().GetRandomLoadingTip();
         }
         else
         {
            m_tipText.text = GameText.Get(strTip, true);
         }
         

         image = currentLevel == null ? null : currentLevel.GetImage();

         PTMusic.GetInstance().PlayMusic(k_strLoadingMusicID,true,1.0f,1.0f,0.0f,true, 1.0f);
      }
      // A restart-mission instance skips the image and snaps to the final pose of the half-off
      // animation. It disables every state, plays the clip, sets time 1 and full weight, and
      // samples so the pose applies at once, with the buttons already showing.
      if (m_isRestartMissionInstance)
      {
         m_missionImage.gameObject.SetActive(false);
         ShowButtons(true);

         string animName = "LoadingScreen_TransitionHalfOff";
         foreach (AnimationState state in GetComponent<Animation>())
         {
            state.enabled = false;
         }

         GetComponent<Animation>().Play(animName);
         GetComponent<Animation>()[animName].normalizedTime = 1.0f;
         GetComponent<Animation>()[animName].weight = 1.0f;
         GetComponent<Animation>().Sample();
         
      }
      else
      {
         ShowButtons(false);
         LoadImage(image);
      }     
      SetupCommon();
      // Re-enables the ad button that ContinueButtonPressed disables.
      m_videoAdButton.SetInteractable(true);
   }

   public void SetUpForFrontEnd()
   {
      string frontEndImage = "Fist_of_caliban";
      
      m_bottomOfScreenTitle.gameObject.SetActive(false);
      
      // A returning visit shows only the bottom title; the first visit shows the first-time banner
      // text instead.
      if (GameData.GetInstance().HaveBeenInFrontEnd())
      {
         m_bottomOfScreenTitle.text = GameText.Get("STR_RETURN_TO_FE", false);
         m_missionTitleBanner.gameObject.SetActive(false);
         m_bottomOfScreenTitle.gameObject.SetActive(true);
         m_tipBox.SetActive(false);
      }
      else
      {  
         m_missionTitle.text = GameText.Get("STR_FE_FIRST_TIME", false);
         m_missionObjectives.text = GameText.Get("STR_FE_FIRST_TIME_STORY", false);
         m_missionTitleBanner.gameObject.SetActive(true);
         m_bottomOfScreenTitle.gameObject.SetActive(false);
         m_tipBox.SetActive(false);
      }
      LoadImage(frontEndImage);
      ShowButtons(false);
      SetupCommon();
   }

   private void LoadImage(string name)
   {
      // A null name leaves the current texture and visibility untouched.
      if (name != null)
      {
		  Texture2D mission = (Texture2D)Resources.Load<Texture2D>(name);
          m_missionImage.texture = mission;
         m_missionImage.gameObject.SetActive(true);
      }
   }

   /// <summary>
   /// Inspector flag marking the instance used on mission restart; SetUpForLevel then opens
   /// directly in the half-off state.
   /// </summary>
   [SerializeField]
   private bool m_isRestartMissionInstance;
   [SerializeField]
   private DrateLinMeshPro m_missionTitle;
   [SerializeField]
   private GameObject m_missionTitleBanner;
   [SerializeField]
   private GameObject m_buttonsWithVideoAd;
   [SerializeField]
   private GameObject m_buttonsWithoutVideoAd;
   [SerializeField]
   private UINavButton m_videoAdButton;
   [SerializeField]
   private DrateLinMeshPro m_bottomOfScreenTitle;
   [SerializeField]
   private DrateLinMeshPro m_missionObjectives;
   [SerializeField]
   private DrateLinMeshPro m_tipText;
   [SerializeField]
   private GameObject m_tipBox;
   [SerializeField]
   private RawImage m_missionImage;
   [SerializeField]
   private PTAnimatingSprite m_loadingIcon;
    [SerializeField]
    private DrateLinMeshPro m_continueButtonText;
   /// <summary>
   /// Set by Update once the exit transition ends; read through IsFinished.
   /// </summary>
   private bool m_isFinished;   
   private bool m_isFinishedWhenAnimEnds;
   private bool m_hideImageWhenAnimEnds;
     // Pre prologue
    [SerializeField]
    private List<PrePrologueImage> m_prePrologueImages;

    private AudioSource m_audioSrcVO = new AudioSource();
    /// <summary>
    /// Looping sources from slides, two per audio ID; InitPrePrologueImage stops them before
    /// starting new ones.
    /// </summary>
    private List<AudioSource> m_audioSrcs = new List<AudioSource>();
    private PTAudioBank m_audioBankVO;
    [SerializeField]
    private Transform m_leftAudioTransform;
    [SerializeField]
    private Transform m_rightAudioTransform;
    [SerializeField]
    private PTAudioBank m_audioBank;

    /// <summary>
    /// True from the start of a narrator line until Update sees it has stopped.
    /// </summary>
    private bool m_VOActive;
    private bool m_musicPlaying;

    private bool m_isInPrePrologueSequence;
    private float m_prePrologueTimer = 0.0f;
    /// <summary>
    /// Index of the current slide; after the last slide it equals the list count.
    /// </summary>
    private int m_prePrologueImage = 0;
	private Action m_adButtonCallback = null;

    private const float k_musicPrePrologueVolumeDefault = 0.6f;
    /// <summary>
    /// Music level while narration plays, versus the default level of 0.6.
    /// </summary>
    private const float k_musicPrePrologueVolumeDecreased = 0.2f;
    private const string k_musicPrePrologueID = "CM_Sorrow";
    private const string k_strLoadingMusicID = "FE_Customisation";
    private const float k_TimeToFadeOutGameMusic = 1.0f;
   private bool m_continueButtonRequired;
   private bool m_continueButtonPressed;


}
