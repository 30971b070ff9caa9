/*
 * Runs the weapon tutorial screens and the out-of-ammo hints as a singleton that is created on
 * first use, and its Update must be called every frame. ShowTutorialScreen either just unlocks
 * weapons for a tutorial seen before, or opens the screen, pauses time and aims a blur hole at the
 * target; HideTutorialScreen undoes this per screen type. A restart hides the screen and queues a
 * show, which Update_DelayedShowTutorialScreen performs once no UI screen is current. All timers
 * use unscaled time so they advance while Time.timeScale is zero. OnWeaponOutOfAmmo counts empty
 * events per weapon and raises HUD hints that the per-weapon update methods clear after three
 * seconds.
 */
using UnityEngine;

public class TutorialScreenManager
{
    /// <summary>
    /// The three setters notify PlayerWeaponControl only when set to true; setting false just
    /// stores the flag. IsATutorialActive ORs all three.
    /// </summary>
    public bool TutorialDefaultWeaponScrnActive { get{ return m_TutorialDefaultWeaponScreenIsActive; }
        set { if (value) { PlayerWeaponControl.GetInstance().OnTutorialScreenEnabled(); } m_TutorialDefaultWeaponScreenIsActive = value; } }
    public bool TutorialCannonWeaponScrnActive { get { return m_TutorialCannonWeaponScreenIsActive; } 
        set { if (value) { PlayerWeaponControl.GetInstance().OnTutorialScreenEnabled(); } m_TutorialCannonWeaponScreenIsActive = value; } }
    public bool TutorialCarapaceWeaponScrnActive { get { return m_TutorialCarapaceWeaponScreenIsActive; }
        set { if (value) { PlayerWeaponControl.GetInstance().OnTutorialScreenEnabled(); } m_TutorialCarapaceWeaponScreenIsActive = value; } }

    private bool m_TutorialDefaultWeaponScreenIsActive = false;
    private bool m_TutorialCannonWeaponScreenIsActive = false;
    private bool m_TutorialCarapaceWeaponScreenIsActive = false;
    /// <summary>
    /// Captured when the cannon screen opens. It is compared every frame so the screen refreshes if
    /// the touch mode changes, and it decides which cannon seen-flag is saved on close.
    /// </summary>
    private bool m_cannonTutorialIsInPressureMode = false;

    private TutorialScreen m_delayedTutorialScreen;
    /// <summary>
    /// Set by DelayedShowTutorialScreen and cleared once Update_DelayedShowTutorialScreen has
    /// called ShowTutorialScreen; only one show can be pending.
    /// </summary>
    private bool m_delayedTutorialScreenQueued = false;
    /// <summary>
    /// Seconds left before a queued restart fires. Update_DelayedRestartTutorialScreen counts it
    /// down with unscaled time.
    /// </summary>
    private float m_delayRestartTutorialScreen = 0;
    private bool m_delayedRestartTutorialWaiting = false;
    private TutorialScreen m_delayedRestartTutorialScreen;

    /// <summary>
    /// True during the default tutorial's second stage, while
    /// m_timeDefaultTutorialSecondStageActivated counts up to c_timeShowingTutorialTexts (3 s)
    /// before the screen closes.
    /// </summary>
    private bool m_bDefaultTutorialSecondStageActive = false;
    private float m_timeDefaultTutorialSecondStageActivated;

    /// <summary>
    /// Seconds since the cannon screen opened or its second stage began. It is compared with
    /// c_timeShowingTutorialTexts - 1, which is 2 s, to choose between closing now and deferring
    /// the close.
    /// </summary>
    private float m_timeCannonTutorialScreenActivated;
    private bool m_delayedCannonTutorialScreenDeactivation = false;
    /// <summary>
    /// Target of the last shown tutorial; the ID is reused when a screen is restarted.
    /// </summary>
    private AttackableObjectReference m_LastTargetRef = null;
    private string m_LastTargetID = string.Empty;
    /// <summary>
    /// While true, the cannon update pushes m_CrossHairCanvasPosition, which SetCrosshairPosition
    /// stores, to the screen every frame.
    /// </summary>
    private bool m_UpdateCrossHairPositionToTouch = false;
    private Vector2 m_CrossHairCanvasPosition = Vector2.zero;
    /// <summary>
    /// A world point half the target's ApproxHeight above its transform, projected to the screen
    /// for the blur hole.
    /// </summary>
    private Vector3 m_tutorialTargetPosition = Vector3.zero;

    /// <summary>
    /// Per-weapon empty-event counts, hint display timers and shown-hint counts. Only the first two
    /// hints per weapon ask the player to buy ammo.
    /// </summary>
    private int m_defaultWeaponOutOfAmmoCount = 0;
    private int m_cannonWeaponOutOfAmmoCount = 0;
    private int m_carapaceWeaponOutOfAmmoCount = 0;
    private float m_defaultWeaponOutOfAmmoTimer = 0f;
    private float m_cannonWeaponOutOfAmmoTimer = 0f;
    private float m_carapaceWeaponOutOfAmmoTimer = 0f;
    private bool m_cannonHintActive = false;
    private bool m_carapaceHintActive = false;
    private int m_defaultWeaponOutOfAmmoHintShownCount = 0;
    private int m_cannonWeaponOutOfAmmoHintShownCount = 0;
    private int m_carapaceWeaponOutOfAmmoHintShownCount = 0;
    /// <summary>
    /// Shared by all three weapons: every third hint shown, whatever the weapon, also shows the
    /// try-alternative-weapons prompt and then resets to zero.
    /// </summary>
    private int m_TryOtherWeaponCounter = 0;
    /// <summary>
    /// Loaded from settings in Init, so the RS01 stubber overheat message appears once across
    /// sessions. m_fStubberOutOfAmmoHintTimer counts down how long it stays visible.
    /// </summary>
    private bool m_bStubberOutOfAmmoDuring_RS01_Triggered = false;
    private float m_fStubberOutOfAmmoHintTimer = 0f;


    private static TutorialScreenManager s_Instance = null;
    /// <summary>
    /// Indexed by (int)TutorialScreen and (int)TutorialAmmoHint, so each entry's position must
    /// match the enum's integer value.
    /// </summary>
    private string[] tutorialScreens = { "Tutorial_WeaponDefault", "Tutorial_WeaponCannon", "Tutorial_WeaponCarapace" };
    private string[] tutorialAmmoHints = { "Tutorial_WeaponDefault_AmmoHint", "Tutorial_WeaponCannon_AmmoHint", "Tutorial_WeaponCarapace_AmmoHint" };
    private const int c_maxOutOfAmmoBeforeShowingAmmoHint = 3;
    private const float c_timeShowingTutorialTexts = 3f;
    private const float c_timeShowingAmmoHint = 3f;
    /// <summary>
    /// Set to false in Init when the level named by StopShowingAmmoHintLevel is unlocked; while
    /// false, OnWeaponOutOfAmmo returns at once.
    /// </summary>
    bool m_allowedToShowOutOfAmmoHint = true;
    private const string c_RS01_LevelID = "RS01";
    private const string c_RS01_ChallengeID = "Story";

    /// <summary>
    /// Screen-space centre of the blur hole. CheckInputIsInsideFocusCircle measures touches against
    /// it.
    /// </summary>
    private Vector2 m_TargetHoleScreenPos = Vector2.zero;

    /// <summary>
    /// Created and initialised on the first call; later calls return the same instance.
    /// </summary>
    public static TutorialScreenManager GetInstance()
    {
        if (s_Instance == null)
        {
            s_Instance = new TutorialScreenManager();
            s_Instance.Init();
        }

        return s_Instance;
    }

    /// <summary>
    /// Reads persisted settings and level data, so GameData must be ready before the first
    /// GetInstance call.
    /// </summary>
    void Init()
    {
        GameDataSettings settings = GameData.GetInstance().GetSettings();
        m_bStubberOutOfAmmoDuring_RS01_Triggered = settings.StubberOverheatDialogShown;
        m_allowedToShowOutOfAmmoHint = !GameDataUnlocking.GetLevelUnlocked( GameData.GetInstance().GetLevelIndexByID( CoreValues.Get().Tutorials.StopShowingAmmoHintLevel ) );
    }

    #region Public Tutorial Screens Functionality

    //This function can be called to restart a tutorial screen
    public void RestartTutorialScreen(TutorialScreen tutorialScreen, float delay)
    {
        // Time resumes at once even when the restart is delayed. Only one delayed restart is kept,
        // so a later call replaces both the screen and the delay.
        Time.timeScale = 1f;
        if (delay <= 0)
        {
            RestartTutorialScreen(tutorialScreen);
        }
        else
        {
            m_delayRestartTutorialScreen = delay;
            m_delayedRestartTutorialScreen = tutorialScreen;
            m_delayedRestartTutorialWaiting = true;
        }
    }
    public void RestartTutorialScreen(TutorialScreen tutorialScreen)
    {
        // The show is queued instead of called directly. It waits until no UI screen is current,
        // so the screen exited by HideTutorialScreen is gone before the new one opens.
        Time.timeScale = 1f;

        // Hide the its parent tutorial first
        HideTutorialScreen(tutorialScreen);
        // Reuses the target ID from the last show, so the restarted screen points at the same
        // target.
        DelayedShowTutorialScreen(tutorialScreen, m_LastTargetID);

        Analytics.GetCastedInstance().GetStatsTracker().OnTutorialStarted();
        // Tutorial started
        Analytics.GetCastedInstance().RecordEvent_TutorialStarted(tutorialScreen.ToString());
    }

    /// <summary>
    /// A second call before the queue is served replaces both the screen and the target ID.
    /// </summary>
    private void DelayedShowTutorialScreen(TutorialScreen tutorialScreen, string m_TargetID)
    {
        m_delayedTutorialScreen = tutorialScreen;
        m_LastTargetID = m_TargetID;
        m_delayedTutorialScreenQueued = true;
    }

    // shows the tutorial message
    public void ShowTutorialScreen(TutorialScreen tutorialScreen, string targetID)
    {
        // The method returns early in three cases: the tutorial was shown before (the weapons are
        // only unlocked), the player is dead, or the stubber has already been fired long enough.
        GameDataTutorials tutorialData = GameData.GetInstance().GetTutorials();

        // If the data had seen this weapon tutorial before, then make sure that the necessary weapons are available.
        if (tutorialScreen == TutorialScreen.DefaultWeapon && tutorialData.WeaponTutorial_StubberTutorialShowCount >= 1
            || tutorialScreen == TutorialScreen.CannonWeapon && tutorialData.WeaponTutorial_BattleCannonTutorialShowCount >= 1
            || tutorialScreen == TutorialScreen.CarapaceWeapon && tutorialData.WeaponTutorial_CarapaceTutorialShowCount >= 1)
        {
            switch (tutorialScreen)
            {
                case TutorialScreen.DefaultWeapon:
                    GameFeatures.GetInstance().SetWeaponAvailability(SelectedWeaponType.Default, true);
                    break;
                case TutorialScreen.CannonWeapon:
                    GameFeatures.GetInstance().SetWeaponAvailability(SelectedWeaponType.Default, true);
                    GameFeatures.GetInstance().SetWeaponAvailability(SelectedWeaponType.PrimaryCannon, true);
                    break;
                case TutorialScreen.CarapaceWeapon:
                    GameFeatures.GetInstance().SetWeaponAvailability(SelectedWeaponType.CarapaceWeapon, true);
                    GameFeatures.GetInstance().SetWeaponAvailability(SelectedWeaponType.Default, true);
                    GameFeatures.GetInstance().SetWeaponAvailability(SelectedWeaponType.PrimaryCannon, true);
                    break;
            }

            return;
        }

        // could happen that due to delay since tutorial checking the trigger, player is dead
        if (Game.GetInstance().GetPlayer().IsDead())
        {
            return;
        }

        if (tutorialScreen == TutorialScreen.DefaultWeapon)
        {
            if (PlayerWeaponControl.GetInstance().HasPlayerShotLongEnoughDefaultTutorial())
            {
                return;
            }
        }

        // Stored before the target lookup, so a later restart uses this ID even if no valid target
        // was found here.
        m_LastTargetID = targetID;        

        // Get the attackableObject first
        AttackableObjectReference regularObjectRef = AttackableObjectManager.GetFirstActiveObjectRefWithID(targetID);
        // Show the tutorial if the has where to show
        if ( regularObjectRef != null && regularObjectRef.IsValid() )
        {
            // Nothing below runs when the target is missing or invalid, so the pause button stays
            // enabled then.
            Game.GetInstance().GetHUD().GetPauseButton().ToggleButton(false);
            // The activated screen is read back through GetNextScreen below, so at this point it
            // is the next screen rather than the current one.
            PTUIScreenManager.ActivateScreen(tutorialScreens[(int)tutorialScreen], PTUIScreenActivate.Normal, false, false);

            switch (tutorialScreen)
            {
                case TutorialScreen.DefaultWeapon:
                    TutorialDefaultWeaponScrnActive = true;

                    // It is needed after the first stage, to activate its second stage
                    // after a while
                    m_bDefaultTutorialSecondStageActive = false;
                    GameFeatures.GetInstance().SetWeaponAvailability(SelectedWeaponType.Default, true);
                    break;
                case TutorialScreen.CannonWeapon:
                    TutorialCannonWeaponScrnActive = true;

                    m_cannonTutorialIsInPressureMode = PT.ControlsManager.State.TouchPressureActive();
                    GameFeatures.GetInstance().SetWeaponAvailability(SelectedWeaponType.PrimaryCannon, true);
                    GameFeatures.GetInstance().SetWeaponAvailability(SelectedWeaponType.Default, true);
                    // Removed again when the cannon screen closes, either in HideTutorialScreen or
                    // in the deferred close in Update_CannonWeaponTutorial.
                    Game.GetInstance().GetPlayer().OnWeaponPress += OnWeaponPressed;
                    break;
                case TutorialScreen.CarapaceWeapon:
                    // Carapace disables Default and cannon so only the carapace weapon can be
                    // used; HideTutorialScreen enables them again.
                    TutorialCarapaceWeaponScrnActive = true;
                    GameFeatures.GetInstance().SetWeaponAvailability(SelectedWeaponType.CarapaceWeapon, true);
                    GameFeatures.GetInstance().SetWeaponAvailability(SelectedWeaponType.Default, false);
                    GameFeatures.GetInstance().SetWeaponAvailability(SelectedWeaponType.PrimaryCannon, false);
                    break;
                default:
                    break;
            }

            // Pauses gameplay. Every hide branch, the second stage of the default tutorial and
            // every restart set timeScale back to 1.
            Time.timeScale = 0f;
            // fix-up: unset crosshair
            ((UIScreen_Tutorial_Weapon)PTUIScreenManager.GetInstance().GetNextScreen()).ResetCrosshairPosition();

            // For a target 4 units high at (10, 0, 5), the hole is centred on (10, 2, 5).
            Vector3 sizeOffset = Vector3.up * (regularObjectRef.Attackable.ApproxHeight / 2f);
            m_tutorialTargetPosition = regularObjectRef.Attackable.transform.position + sizeOffset;
            m_LastTargetRef = regularObjectRef;

            // Places the hole at once, before the first Update, so it does not show at a stale
            // position.
            UpdateBlurHolePosition();
        }
    }
    #endregion

    #region Tutorial Ammo Hint Functionality
    // shows the ammo hint tutorial message
    public void ShowTutorialAmmoHint(TutorialAmmoHint m_tutorialAmmoHintScreen)
    {
        // The enum value indexes tutorialAmmoHints directly, so it must be 0 to 2.
        PTUIScreenManager.ActivateScreen(tutorialAmmoHints[(int)m_tutorialAmmoHintScreen], PTUIScreenActivate.Normal, false, false);
    }
    #endregion

    #region Update Functionality
    // this function should be called every update
    public void Update()
    {
        // The restart step runs before the delayed-show step, so a restart whose delay ends this
        // frame can be shown in the same frame if no screen is current.
        Update_DelayedRestartTutorialScreen();

        Update_DelayedShowTutorialScreen();

        Update_DefaultWeaponOverheat();

        Update_DefaultWeaponScreen();

        Update_CannonWeaponTutorial();

        Update_CarapaceWeaponTutorial();

        Update_DefaultWeaponAmmoHint();

        Update_CannonWeaponAmmoHint();

        Update_CarapaceWeaponAmmoHint();
    }

    private void Update_DelayedRestartTutorialScreen()
    {
        // Unscaled time keeps the countdown moving while timeScale is 0. For example, a 1.5 s
        // delay at 60 fps fires after about 90 frames.
        if (m_delayedRestartTutorialWaiting && m_delayRestartTutorialScreen > 0)
        {
            m_delayRestartTutorialScreen -= Time.unscaledDeltaTime;
        }
        if (m_delayedRestartTutorialWaiting && m_delayRestartTutorialScreen <= 0)
        {
            RestartTutorialScreen(m_delayedRestartTutorialScreen);
            m_delayedRestartTutorialWaiting = false;
        }
        
    }

    private void Update_DelayedShowTutorialScreen()
    {
        // Holding the show until no screen is current keeps it from opening over another UI
        // screen.
        if (m_delayedTutorialScreenQueued && PTUIScreenManager.GetInstance().GetCurrentScreen() == null)
        {
            ShowTutorialScreen(m_delayedTutorialScreen, m_LastTargetID);
            m_delayedTutorialScreenQueued = false;
        }
    }

    private void Update_DefaultWeaponScreen()
    {
        // Unscaled time lets this finish even if time were paused again during the stage.
        if (m_bDefaultTutorialSecondStageActive)
        {
            m_timeDefaultTutorialSecondStageActivated += Time.unscaledDeltaTime;
            if (m_timeDefaultTutorialSecondStageActivated >= c_timeShowingTutorialTexts)
            {
                OnDefaultTutorialSecondStageFinished();
            }
        }
    }

    private void Update_DefaultWeaponOverheat()
    {
        // Starting off by updating the timer as long as there is still time left
        if (m_bStubberOutOfAmmoDuring_RS01_Triggered && m_fStubberOutOfAmmoHintTimer > 0)
        {
            m_fStubberOutOfAmmoHintTimer -= Time.unscaledDeltaTime;
        }

        // Once the overheating message timer has run out, hide the message
        if (m_bStubberOutOfAmmoDuring_RS01_Triggered && m_fStubberOutOfAmmoHintTimer <= 0)
        {
            Game.GetInstance().GetHUD().ToggleWeaponOverheating(false);
        }
    }

    private void Update_CannonWeaponTutorial()
    {
        // While the cannon screen is up, the crosshair follows the touch during the second stage,
        // and the screen is refreshed when pressure mode switches.
        if (TutorialCannonWeaponScrnActive)
        {
            m_timeCannonTutorialScreenActivated += Time.unscaledDeltaTime;
            if (m_UpdateCrossHairPositionToTouch)
            {
                ((UIScreen_Tutorial_Weapon)PTUIScreenManager.GetInstance().GetCurrentScreen()).SetCrossHairPosition(m_CrossHairCanvasPosition);
            }
            if (m_cannonTutorialIsInPressureMode != PT.ControlsManager.State.TouchPressureActive())
            {
                //Refresh the screen
                ((UIScreen_Tutorial_Weapon)PTUIScreenManager.GetInstance().GetCurrentScreen()).RefreshScreen();
                m_cannonTutorialIsInPressureMode = PT.ControlsManager.State.TouchPressureActive();
            }
            UpdateBlurHolePosition();
        }
        // Deferred close: HideTutorialScreen set this flag because it ran within 2 s of
        // activation. The timer keeps counting because the active flag stayed true. Once 2 s have
        // passed, the screen closes if the target is gone or dead; otherwise the cannon tutorial
        // restarts.
        if (m_delayedCannonTutorialScreenDeactivation && m_timeCannonTutorialScreenActivated >= c_timeShowingTutorialTexts - 1)
        {
            if (m_LastTargetRef.IsValid() == false || (m_LastTargetRef.IsValid() && m_LastTargetRef.Attackable.IsDead()))
            {
                UIScreen_Tutorial_Weapon tutorialScreen = (UIScreen_Tutorial_Weapon)PTUIScreenManager.GetInstance().GetCurrentScreen();
                if ( null != tutorialScreen )
                {
                    tutorialScreen.ResetCrosshairPosition();
                }
                PTUIScreenManager.ActivateScreen(null, PTUIScreenActivate.ExitUI, false, false);
                TutorialCannonWeaponScrnActive = false;
                m_delayedCannonTutorialScreenDeactivation = false;
                Game.GetInstance().GetPlayer().OnWeaponPress -= OnWeaponPressed;

                // mark the right thing as seen
                if (m_cannonTutorialIsInPressureMode)
                {
                    if (ForceTouchProcessor.IsPencilInUse)
                    {
                        GameData.GetInstance().GetSettings().SeenTutorial_Cannon_Pencil = true;
                    }
                    else
                    {
                        GameData.GetInstance().GetSettings().SeenTutorial_Cannon_3DTouch = true;
                    }
                }
                else
                {
                    GameData.GetInstance().GetSettings().SeenTutorial_Cannon_TwoFingers = true;
                }
            }
            else
            {
                m_delayedCannonTutorialScreenDeactivation = false;
                // With a zero delay the restart runs now. HideTutorialScreen takes its close-now
                // branch because the timer is at or past 2 s, and the show is queued for a later
                // Update.
                RestartTutorialScreen(TutorialScreen.CannonWeapon, 0);
            }
        }
    }

    public void OnWeaponPressed(bool insideLargeFocusCircle)
    {
    }
    #endregion
    #region Carapace Weapon Tutorial Update
    private void Update_CarapaceWeaponTutorial()
    {
        if (TutorialCarapaceWeaponScrnActive)
        {
            UpdateBlurHolePosition();
        }
    }
    #endregion
    #region Blur Hole Position Update
    /// <summary>
    /// Only the next screen is positioned. When there is none, m_TargetHoleScreenPos keeps its last
    /// value, which touch checks still use.
    /// </summary>
    private void UpdateBlurHolePosition()
    {
        if (PTUIScreenManager.GetInstance().GetNextScreen() != null)
        {
            m_TargetHoleScreenPos = Game.GetInstance().GetCameraManager().GetMainCamera().WorldToScreenPoint(m_tutorialTargetPosition);
            ((UIScreen_Tutorial_Weapon)PTUIScreenManager.GetInstance().GetNextScreen()).SetTargetScreenPos(m_TargetHoleScreenPos, ETutorialBackgroundHoleScale.Big, false);
        }
    }
    #endregion


    #region Hide Tutorial Screens Functionality
    //Only hides the requested tutorial if it is the one currently active
    public void HideTutorialScreen(TutorialScreen tutorialScreenType)
    {
        // Only the branch that matches both the requested type and an active flag runs. The pause
        // button is enabled again in every case, even when nothing was hidden.
        if (TutorialDefaultWeaponScrnActive && tutorialScreenType == TutorialScreen.DefaultWeapon)
        {
            PTUIScreenManager.ActivateScreen(null, PTUIScreenActivate.ExitUI, false, false);
            TutorialDefaultWeaponScrnActive = false;
            Time.timeScale = 1f;
            GameFeatures.GetInstance().SetWeaponAvailability(GetWeaponTypeFromScreenType(TutorialScreen.DefaultWeapon), true);
        }
        else if (TutorialCannonWeaponScrnActive && tutorialScreenType == TutorialScreen.CannonWeapon)
        {
            ((UIScreen_Tutorial_Weapon)PTUIScreenManager.GetInstance().GetCurrentScreen()).HideWeaponKnightImage();
            // Within the first 2 s the close is handed to Update_CannonWeaponTutorial and the
            // screen stays up. After that it exits now. Either way time resumes and the background
            // fades.
            if (m_timeCannonTutorialScreenActivated < c_timeShowingTutorialTexts - 1)
            {
                ((UIScreen_Tutorial_Weapon)PTUIScreenManager.GetInstance().GetCurrentScreen()).HideFingers();
                m_delayedCannonTutorialScreenDeactivation = true;
            }
            else
            {
                ((UIScreen_Tutorial_Weapon)PTUIScreenManager.GetInstance().GetCurrentScreen()).HideFingers();
                PTUIScreenManager.ActivateScreen(null, PTUIScreenActivate.ExitUI, false, false);
                TutorialCannonWeaponScrnActive = false;
                Game.GetInstance().GetPlayer().OnWeaponPress -= OnWeaponPressed;
            }
            m_UpdateCrossHairPositionToTouch = false;
            Time.timeScale = 1f;
            TutorialBackgroundWithHole.GetInstance().FadeOut();
        }
        else if (TutorialCarapaceWeaponScrnActive && tutorialScreenType == TutorialScreen.CarapaceWeapon)
        {            
            // Enables the two weapons that ShowTutorialScreen disabled for the carapace tutorial.
            GameFeatures.GetInstance().SetWeaponAvailability(SelectedWeaponType.Default, true);
            GameFeatures.GetInstance().SetWeaponAvailability(SelectedWeaponType.PrimaryCannon, true);
            PTUIScreenManager.ActivateScreen(null, PTUIScreenActivate.ExitUI, false, false);
            TutorialCarapaceWeaponScrnActive = false;
            Time.timeScale = 1f;
        }
        Game.GetInstance().GetHUD().GetPauseButton().ToggleButton(true);
    }
    #endregion
    #region Tutorial Second Stage Activation Functionality
    /// <summary>
    /// The crosshair stops following the touch and is reset while the first-stage text and fingers
    /// show.
    /// </summary>
    public void OnCannonTutorialFirstStageStarted()
    {
        m_UpdateCrossHairPositionToTouch = false;
        ((UIScreen_Tutorial_Weapon)PTUIScreenManager.GetInstance().GetCurrentScreen()).ShowInfoText(0);
        ((UIScreen_Tutorial_Weapon)PTUIScreenManager.GetInstance().GetCurrentScreen()).ShowFingers();
        ((UIScreen_Tutorial_Weapon)PTUIScreenManager.GetInstance().GetCurrentScreen()).ResetCrosshairPosition();
    }

    public void OnCannonTutorialSecondStageStarted()
    {
        // Resetting the timer makes the 2 s deferred-close window count from the start of the
        // second stage.
        m_timeCannonTutorialScreenActivated = 0;
        m_UpdateCrossHairPositionToTouch = true;
        ((UIScreen_Tutorial_Weapon)PTUIScreenManager.GetInstance().GetCurrentScreen()).HideFingers();
    }

    public void OnDefaultTutorialSecondStageStarted()
    {
        // Repeat calls are ignored, and so is any call while the current screen is not the default
        // weapon screen. Otherwise the stage resumes time and starts a 3 s timer that
        // Update_DefaultWeaponScreen checks.
        if (m_bDefaultTutorialSecondStageActive)
            return;

        if ( PTUIScreenManager.GetInstance().GetCurrentScreen() == null
            || PTUIScreenManager.GetInstance().GetCurrentScreen().GetName() != tutorialScreens[(int)TutorialScreen.DefaultWeapon] )
            return;

        ((UIScreen_Tutorial_Weapon)PTUIScreenManager.GetInstance().GetCurrentScreen()).ShowInfoText(1);
        ((UIScreen_Tutorial_Weapon)PTUIScreenManager.GetInstance().GetCurrentScreen()).HideFingers();
        ((UIScreen_Tutorial_Weapon)PTUIScreenManager.GetInstance().GetCurrentScreen()).HideWeaponKnightImage();
        TutorialBackgroundWithHole.GetInstance().FadeOut();
        Time.timeScale = 1f;
        m_bDefaultTutorialSecondStageActive = true;
        m_timeDefaultTutorialSecondStageActivated = 0f;
    }

    void OnDefaultTutorialSecondStageFinished()
    {
        // Stage state is cleared first so Update_DefaultWeaponScreen does not call this again.
        // Completion is recorded and the screen hidden only if the default screen is still
        // current.
        m_bDefaultTutorialSecondStageActive = false;
        m_timeDefaultTutorialSecondStageActivated = 0f;

        if (PTUIScreenManager.GetInstance().GetCurrentScreen() == null ||
            PTUIScreenManager.GetInstance().GetCurrentScreen().GetName() != tutorialScreens[(int)TutorialScreen.DefaultWeapon])
            return;
        
        Analytics analyticsTracker = Analytics.GetCastedInstance();

        // Call the Tracker
        analyticsTracker.GetStatsTracker().OnTutorialCompleted();
        analyticsTracker.RecordEvent_Tutorial(TutorialScreen.DefaultWeapon.ToString());

        HideTutorialScreen(TutorialScreen.DefaultWeapon);
    }
    #endregion

    #region Out Of Ammo Functions
    public void OnWeaponOutOfAmmo(SelectedWeaponType weaponType)
    {
        // Ignored while any tutorial screen is active or once the stop-hint level is unlocked.
        if (IsATutorialActive() || !m_allowedToShowOutOfAmmoHint)
        {
            return;
        }

        switch (weaponType)
        {
            case SelectedWeaponType.Default:
                // The RS01 overheat message is shown once. The flag is set here and also saved to
                // settings, so it stays off in later sessions.
                if (!m_bStubberOutOfAmmoDuring_RS01_Triggered
                    && GameData.GetInstance().GetSelectedChallenge().GetID() == c_RS01_ChallengeID
                    && GameData.GetInstance().GetSelectedLevel().GetID() == c_RS01_LevelID)
                {
                    m_fStubberOutOfAmmoHintTimer = c_timeShowingAmmoHint;
                    Game.GetInstance().GetHUD().ToggleWeaponOverheating(true);
                    m_bStubberOutOfAmmoDuring_RS01_Triggered = true;
                    GameDataSettings settings = GameData.GetInstance().GetSettings();
                    settings.StubberOverheatDialogShown = true;
                }
                // The default weapon's count keeps rising past 3 while its hint is up. Each
                // further empty event shows the hint again and restarts its 3 s timer, so events
                // 3, 4 and 5 within 3 s keep it visible until 3 s after event 5.
                m_defaultWeaponOutOfAmmoCount++;
                if (m_defaultWeaponOutOfAmmoCount >= c_maxOutOfAmmoBeforeShowingAmmoHint)
                {
                    m_defaultWeaponOutOfAmmoHintShownCount++;
                    bool showPromtToBuy = false;
                    // Hints 1 and 2 ask the player to buy; from the third hint on, showPromtToBuy
                    // stays false.
                    if (m_defaultWeaponOutOfAmmoHintShownCount <= 2)
                    {
                        //First and Second Time showing the prompt suggests buying more
                        showPromtToBuy = true;
                    }
                    Game.GetInstance().GetHUD().ToggleCooldownSetOutOfAmmo(SelectedWeaponType.Default, true, showPromtToBuy);
                    m_TryOtherWeaponCounter++;
                    // For example, a default hint, a cannon hint and then a default hint, in any
                    // order, make the third show the alternative-weapons prompt.
                    if (m_TryOtherWeaponCounter == 3)
                    {
                        Game.GetInstance().GetHUD().ToggleTryAlternativeWeapons(true);
                        m_TryOtherWeaponCounter = 0;
                    }
                    m_defaultWeaponOutOfAmmoTimer = 0f;
                }
                break;
            case SelectedWeaponType.PrimaryCannon:
                // Cannon and carapace count only while their hint is hidden and stop at 3, so one
                // hint shows per three empty events. m_cannonHintActive then blocks counting until
                // Update_CannonWeaponAmmoHint clears it.
                if (m_cannonWeaponOutOfAmmoCount < c_maxOutOfAmmoBeforeShowingAmmoHint && !m_cannonHintActive)
                {
                    m_cannonWeaponOutOfAmmoCount++;
                    if (m_cannonWeaponOutOfAmmoCount == c_maxOutOfAmmoBeforeShowingAmmoHint)
                    {
                        m_cannonWeaponOutOfAmmoHintShownCount++;
                        bool showPromtToBuy = false;
                        if (m_cannonWeaponOutOfAmmoHintShownCount <= 2)
                        {
                            //First and Second Time showing the prompt suggests buying more
                            showPromtToBuy = true;
                        }
                        Game.GetInstance().GetHUD().ToggleCooldownSetOutOfAmmo(SelectedWeaponType.PrimaryCannon, true, showPromtToBuy);
                        m_TryOtherWeaponCounter++;
                        if (m_TryOtherWeaponCounter == 3)
                        {
                            Game.GetInstance().GetHUD().ToggleTryAlternativeWeapons(true);
                            m_TryOtherWeaponCounter = 0;
                        }
                        m_cannonWeaponOutOfAmmoTimer = 0f;
                        m_cannonHintActive = true;
                    }
                }
                break;
            case SelectedWeaponType.CarapaceWeapon:
                // Same rule as the cannon: three empty events give one hint, and no counting
                // happens while m_carapaceHintActive is set.
                if (m_carapaceWeaponOutOfAmmoCount < c_maxOutOfAmmoBeforeShowingAmmoHint && !m_carapaceHintActive)
                {
                    m_carapaceWeaponOutOfAmmoCount++;
                    if (m_carapaceWeaponOutOfAmmoCount == c_maxOutOfAmmoBeforeShowingAmmoHint)
                    {
                        m_carapaceWeaponOutOfAmmoHintShownCount++;
                        bool showPromtToBuy = false;
                        if (m_carapaceWeaponOutOfAmmoHintShownCount <= 2)
                        {
                            //First and Second Time showing the prompt suggests buying more
                            showPromtToBuy = true;
                        }
                        Game.GetInstance().GetHUD().ToggleCooldownSetOutOfAmmo(SelectedWeaponType.CarapaceWeapon, true, showPromtToBuy);
                        m_TryOtherWeaponCounter++;
                        if (m_TryOtherWeaponCounter == 3)
                        {
                            Game.GetInstance().GetHUD().ToggleTryAlternativeWeapons(true);
                            m_TryOtherWeaponCounter = 0;
                        }
                        m_carapaceWeaponOutOfAmmoTimer = 0f;
                        m_carapaceHintActive = true;
                    }
                }
                break;
            default:
                break;
        }
    }

    private void Update_DefaultWeaponAmmoHint()
    {
        // The hint stays up for c_timeShowingAmmoHint (3 s) of unscaled time. Clearing it sets the
        // count to 0, so three new empty events are needed before the next hint.
        if (m_defaultWeaponOutOfAmmoCount >= c_maxOutOfAmmoBeforeShowingAmmoHint)
        {
            if (m_defaultWeaponOutOfAmmoTimer < c_timeShowingAmmoHint)
            {
                m_defaultWeaponOutOfAmmoTimer += Time.unscaledDeltaTime;
            }
            else
            {
                Game.GetInstance().GetHUD().ToggleCooldownSetOutOfAmmo(SelectedWeaponType.Default, false, false);
                Game.GetInstance().GetHUD().ToggleTryAlternativeWeapons(false);
                m_defaultWeaponOutOfAmmoCount = 0;
            }
        }
    }

    private void Update_CannonWeaponAmmoHint()
    {
        // When the 3 s end, the hint and the shared alternative-weapons prompt are hidden, and
        // counting can start again.
        if (m_cannonHintActive)
        {
            if (m_cannonWeaponOutOfAmmoTimer < c_timeShowingAmmoHint)
            {
                m_cannonWeaponOutOfAmmoTimer += Time.unscaledDeltaTime;
            }
            else
            {
                Game.GetInstance().GetHUD().ToggleCooldownSetOutOfAmmo(SelectedWeaponType.PrimaryCannon, false, false);
                Game.GetInstance().GetHUD().ToggleTryAlternativeWeapons(false);
                m_cannonWeaponOutOfAmmoCount = 0;
                m_cannonHintActive = false;
            }
        }
    }

    private void Update_CarapaceWeaponAmmoHint()
    {
        // Same 3 s lifetime as the cannon hint. Hiding also removes the alternative-weapons
        // prompt, even if another weapon raised it.
        if (m_carapaceHintActive)
        {
            if (m_carapaceWeaponOutOfAmmoTimer < c_timeShowingAmmoHint)
            {
                m_carapaceWeaponOutOfAmmoTimer += Time.unscaledDeltaTime;
            }
            else
            {
                Game.GetInstance().GetHUD().ToggleCooldownSetOutOfAmmo(SelectedWeaponType.CarapaceWeapon, false, false);
                Game.GetInstance().GetHUD().ToggleTryAlternativeWeapons(false);
                m_carapaceWeaponOutOfAmmoCount = 0;
                m_carapaceHintActive = false;
            }
        }
    }
    #endregion
    #region Utilities
    // checks if there already is an active tutorial
    public bool IsATutorialActive()
    {
        bool result = TutorialDefaultWeaponScrnActive || TutorialCannonWeaponScrnActive || TutorialCarapaceWeaponScrnActive;
        return result;
    }

    public bool CheckInputIsInsideFocusCircle(Vector2 screenPos, ETutorialBackgroundHoleScale eholeScale)
    {
        bool result = false;

        // Squared distances are compared, so no square root is needed. The radius is 15% of screen
        // width for Big and 7% otherwise. On a 1000-pixel-wide screen, a Big hole accepts touches
        // under 150 pixels from its centre, and a point exactly on the edge counts as outside.
        float sizeScale = eholeScale == ETutorialBackgroundHoleScale.Big ? 0.15f : 0.07f;

        if (Mathf.Pow(screenPos.x - m_TargetHoleScreenPos.x, 2f) + Mathf.Pow(screenPos.y - m_TargetHoleScreenPos.y, 2f)
            < Mathf.Pow(Screen.width * sizeScale, 2f))
        {
            result = true;
        }

        return result;
    }

    private SelectedWeaponType GetWeaponTypeFromScreenType(TutorialScreen tutorialScreen)
    {
        // Any value not listed falls back to Default.
        SelectedWeaponType type = SelectedWeaponType.Default;
        switch (tutorialScreen)
        {
            case TutorialScreen.DefaultWeapon:
                type = SelectedWeaponType.Default;
                break;
            case TutorialScreen.CannonWeapon:
                type = SelectedWeaponType.PrimaryCannon;
                break;
            case TutorialScreen.CarapaceWeapon:
                type = SelectedWeaponType.CarapaceWeapon;
                break;
        }
        return type;
    }

    public void SetCrosshairPosition(Vector2 pos)
    {
        // Converts to HUD canvas coordinates. Update_CannonWeaponTutorial applies the value only
        // while m_UpdateCrossHairPositionToTouch is true.
        Vector2 canvasCoord = Game.GetInstance().GetHUD().ScreenCoordsToCanvasCoords(pos);

        m_CrossHairCanvasPosition = canvasCoord;
    }

    public void SetCrosshairColor(bool isValid)
    {
        // Casts the current screen, so a UIScreen_Tutorial_Weapon must be current when this is
        // called.
        if (isValid)
        {
            ((UIScreen_Tutorial_Weapon)PTUIScreenManager.GetInstance().GetCurrentScreen()).SetCrossHairColor(ECrossHairColor.Original);
        }
        else
        {
            ((UIScreen_Tutorial_Weapon)PTUIScreenManager.GetInstance().GetCurrentScreen()).SetCrossHairColor(ECrossHairColor.GrayedOut);
        }
    }

    public void SetTargetHolePos(Vector2 targetHolePos)
    {
        // Sets the centre used by CheckInputIsInsideFocusCircle. UpdateBlurHolePosition replaces
        // it whenever a next screen exists.
        m_TargetHoleScreenPos = targetHolePos;
    }

    public Vector2 GetTargetHolePos()
    {
        return m_TargetHoleScreenPos;
    }
    #endregion
}
