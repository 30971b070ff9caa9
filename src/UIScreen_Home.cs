/*
 * Runs the front-end home screen. Entering or resuming the app refreshes the feature buttons,
 * event and sale banners and recommended-activity panels. Each Process call then updates the
 * supply-run timer, the challenge and multiplayer buttons, cloud-save polling and the back-button
 * exit prompt. The first instance to run Awake is stored statically, so other code can ask whether
 * the event and multiplayer buttons are live. A refresh caused by resuming waits until the screen
 * is idle, and the recommended-activity panels are unpaused only after a short idle delay. Unity's
 * Update separately drives the popup manager, server settings download and a once-per-second
 * back-end check.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using System;
using System.Collections.Generic;

public class UIScreen_Home : UIFrontEndScreen
{
	[SerializeField] private UINavButton m_supplyRunButton = null;
	[SerializeField] private UINavButtonTimer m_supplyRunTimer = null;
	[SerializeField] private UINavButtonNotifier m_supplyRunNotifier = null;

	[SerializeField] private UINavButton m_dailyChallengeButton = null;
	[SerializeField] private UINavButtonNotifier m_challengesNotifier = null;

	[SerializeField] private UINavButton m_questsButton = null;

	[SerializeField] private UINavButton m_multiplayerButton = null;

	[SerializeField] private UINavButton m_campaignButton = null;

	[SerializeField] private GameObject m_rightPanel_NewRA = null;

	[SerializeField] private GameObject m_saleBanner = null;

	[SerializeField] private GameObject m_devMenuButton = null;

	[SerializeField] private PTUIDialogDefinition m_confirmExitGameDialogDef = null;

	[SerializeField] private GameObject				m_gwPhotoCompetition = null;
	[SerializeField] private GameObject				m_gwARPhotoCompetition = null;

	/// <summary>
	/// Set by the first instance to run Awake; later instances leave it unchanged, so the static
	/// properties read that first one.
	/// </summary>
	private static UIScreen_Home s_instance = null;
	private bool m_dailyChallengeUnlocked = false;
	/// <summary>
	/// Set when the app resumes while the screen is busy; Process runs the refresh once idle, and
	/// both RefreshOnEnterOrResume and Exit clear it.
	/// </summary>
	private bool m_waitingToRefreshWhenIdle = false;
	/// <summary>
	/// A back press only sets this; the dialog opens on a later idle Process call, not in the same
	/// frame.
	/// </summary>
	private bool m_showConfirmExitDialog = false;

	public static UIScreen_Home GetInstance()
	{
		return s_instance;
	}

	// This controls the popup to remind people to play their challenge (ie event) or try multiplayer
	public static bool EventsButtonIsActive
	{
		get
		{
			// Returns false until a home screen has run Awake.
			if ( s_instance == null ) { return false; }

			// True only when the button is both active and interactable.
			return s_instance.m_dailyChallengeButton.IsActive() && s_instance.m_dailyChallengeButton.IsInteractable();
		}
	}

	public static bool MultiplayerButtonIsActive
	{
		get
		{
			if ( s_instance == null ) { return false; }

			return s_instance.m_multiplayerButton.IsActive() && s_instance.m_multiplayerButton.IsInteractable();
		}
	}

	private bool CurrentScreenIsHomeScreen
	{
		get
		{
			// Compares the screen manager's current screen with this instance.
			return PTUIScreenManager.GetInstance().GetCurrentScreen() == this;
		}
	}

	void Awake()
	{
		if ( s_instance == null )
		{
			s_instance = this;
		}

		// The popup manager must sit on the same GameObject; Update and RefreshOnEnterOrResume use
		// it without a null check.
		m_popupManager = GetComponent<FrontEndPopupManager>();

		// Passing true includes inactive children, so panels are found even while the right panel
		// is disabled.
		m_recommendedActivityPanels.AddRange(m_rightPanel_NewRA.GetComponentsInChildren<PTRecommendedActivityHolder>(true));
	}

	public override void BeginEnter()
	{
		FrontEnd.GetInstance().ChangeCamera("FEScreen_Home", false);
	}

	public override void Enter()
	{
		base.Enter();

		// Knight state is rebuilt from inventory before the buttons and panels read game data.
		GameData.GetInstance().GetMainKnightState().RefreshFromInventoryAndGameData();
		FrontEnd.GetInstance().IsInPhotoCompetitionFlow = false;

		RefreshOnEnterOrResume();
	}

	private void OnApplicationPause ( bool paused )
	{
		// Acts only on resume (paused is false) while this is the current screen; if the screen is
		// busy, the refresh is deferred to Process.
		if ( !paused && CurrentScreenIsHomeScreen )
		{
			if ( IdleOnCurrentScreen )
			{
				RefreshOnEnterOrResume();
			}
			else
			{
				m_waitingToRefreshWhenIdle = true;
			}
		}
	}

	private void RefreshOnEnterOrResume()
	{
		// This is a top level screen, dbg character not in expected state
		m_devMenuButton.SetActive( false );

		// The argument is ignored by InitFeatureButtonsAndTimers.
		InitFeatureButtonsAndTimers(true);
		// Registers the same method as the scrap callback so button states are re-evaluated after
		// items are scrapped; Exit clears it.
		UIActions.SetScrapWorstItemsCallback(InitFeatureButtonsAndTimers);

		m_rightPanel_NewRA.SetActive( true );
		foreach ( PTRecommendedActivityHolder recommendedActivityHolder in m_recommendedActivityPanels )
		{
			recommendedActivityHolder.Refresh( true );
		}
		// Starts the 0.2 second countdown that Process consumes before unpausing the panels.
		m_waitingToActivateRecActivities = true;
		m_timeUntilActivateRecActivities = c_recommendedActivitiesActivationDelay;

		bool gwPhotoCompEvent = DDNACampaignManager.GetInstance().IsServerTimedEventActive(DDNACampaignManager.TimedEventTypes.GWPhotoComp);
		m_gwPhotoCompetition.SetActive(gwPhotoCompEvent);

		// The AR banner is only touched when AR is available; otherwise its active state is left
		// as it was and the flag stays false.
		bool gwARPhotoCompEvent = false;
		if (PhotoModeAR.GetArAvailable())
		{
			gwARPhotoCompEvent = DDNACampaignManager.GetInstance().IsServerTimedEventActive(DDNACampaignManager.TimedEventTypes.GWPhotoCompAR);
			m_gwARPhotoCompetition.SetActive(gwARPhotoCompEvent);
		}

		IAPSale sale;
		// The banner needs a broad, non-themed sale and the RecommendedUpper feature unlocked. It
		// is hidden whenever either photo-competition banner is shown. For example, a broad sale
		// during an active photo competition shows no banner.
		bool displaySaleBanner = IAPSaleManager.GetInstance().GetCurrentBroadSale(out sale) && !sale.IsThemed &&
								 GameData.GetInstance().IsFeatureUnlocked( GameData.FeatureAccess.RecommendedUpper );

		m_saleBanner.SetActive( !gwPhotoCompEvent && !gwARPhotoCompEvent && displaySaleBanner );

		OfferwallProvider.GetInstance().RequestOfferwallCredits();

		m_popupManager.InitOrRefresh();

		// Cleared last so a pending resume refresh does not run again.
		m_waitingToRefreshWhenIdle = false;
	}

	/// <summary>
	/// The bool parameter is ignored; it exists so the method can be handed to
	/// SetScrapWorstItemsCallback.
	/// </summary>
	public void InitFeatureButtonsAndTimers( bool unusedVal )
	{
		// Prevent cheaters and crashes
		bool allowNewSupplyRuns = !GameData.GetInstance().GetInventory().UpdateAndCheckLimitStatus( Inventory.LimitStatus.SuperHard );

		// Special missions
		m_dailyChallengeUnlocked = GameData.GetInstance().IsFeatureUnlocked( GameData.FeatureAccess.DailyChallenge );
		// At the SuperHard inventory limit, the challenge, quest and supply-run buttons are made
		// semi-interactible with false.
		m_dailyChallengeButton.SetSemiInteractible( allowNewSupplyRuns );

		// Reads m_dailyChallengeUnlocked, so that field must be set first.
		Update_EventsTimer();

		// Reserved for special events to draw user attentions (Unlike the notifier on the nav bar, which means unplayed challenges)
		m_challengesNotifier.SetState( false, 1, false);

		// Quest
		bool questsUnlocked = GameData.GetInstance().IsFeatureUnlocked( GameData.FeatureAccess.Quests );
		m_questsButton.SetInteractable(questsUnlocked);
		m_questsButton.SetSemiInteractible( allowNewSupplyRuns );

		// Supply Runs
		bool supplyRunsUnlocked = GameData.GetInstance().IsFeatureUnlocked( GameData.FeatureAccess.SupplyRun );
		m_supplyRunButton.SetInteractable( supplyRunsUnlocked );
		m_supplyRunButton.SetSemiInteractible( allowNewSupplyRuns );
		// Timer and notifier start hidden; if supply runs are unlocked, the next Process call
		// shows whichever applies.
		m_supplyRunTimer.SetState( false, TimeSpan.Zero, false, false);
		m_supplyRunNotifier.SetState( false, 1, false);

		Update_MultiplayerBtnState();
	}

	private void UnpauseRecommendedActivitiesPane() {
		foreach (PTRecommendedActivityHolder recommendedActivityHolder in m_recommendedActivityPanels){
			recommendedActivityHolder.Pause( false );
		}
	}

	public override void Process(float fTimeStep)
	{
		base.Process(fTimeStep);

		bool idle = IdleOnCurrentScreen;

		if ( m_waitingToRefreshWhenIdle && idle )
		{
			RefreshOnEnterOrResume();
		}

		// Supply Run Timer
		if (GameData.GetInstance().IsFeatureUnlocked(GameData.FeatureAccess.SupplyRun))
		{
			TimeSpan left = SupplyRun.GetLeftTime();
			// With free salvage available the notifier shows with a count of 1 and the timer is
			// hidden; otherwise the timer shows the remaining time.
			if (SupplyRun.IsFreeSalvageAvailable())
			{
				m_supplyRunNotifier.SetState( true, 1, true );
				m_supplyRunTimer.SetState( false, TimeSpan.Zero, false, false);
			}
			else
			{
				m_supplyRunNotifier.SetState( false, 1, false);
				m_supplyRunTimer.SetState( true, left, false, false);
			}
		}

		Update_EventsTimer();
		Update_MultiplayerBtnState();

		Update_CloudSaves();

		if ( m_waitingToActivateRecActivities && idle )
		{
			// Uses Time.deltaTime rather than fTimeStep, and counts down only while idle; 0.2
			// seconds at 60 fps is about 12 idle frames.
			m_timeUntilActivateRecActivities -= Time.deltaTime;
			if ( m_timeUntilActivateRecActivities <= 0 )
			{
				// While a new-version notification is required, the delay restarts, so the panels
				// stay paused.
				if ( GameData.GetInstance().NewVersionNotificationRequired())
				{
					m_timeUntilActivateRecActivities = c_recommendedActivitiesActivationDelay;
				}
				else
				{
					UnpauseRecommendedActivitiesPane();
					m_waitingToActivateRecActivities = false;
					m_timeUntilActivateRecActivities = float.MaxValue; // Some nasty timing thing means dbg force state sometimes causes this to toggle back on again - stop it
				}
			}
		}

		if ( idle )
		{
			// The flag is cleared before the dialog opens, so one back press opens one dialog.
			if ( m_showConfirmExitDialog )
			{
				m_showConfirmExitDialog = false;
				DoExitGameDialog();
			}
			else if ( Global.BackButtonPressed() )
			{
				m_showConfirmExitDialog = true;
			}
		}

	}

	private void DoExitGameDialog()
	{
		// Binds the default dialog to the serialized definition before requesting it.
		PTUIDefaultDialog dialog = PTUIDialogManager.GetDefaultDialog();
		m_confirmExitGameDialogDef.SetDialog(dialog);
		UIActions.GetInstance().RequestDialog( m_confirmExitGameDialogDef );
	}

	public void OnConfirmExitGame()
	{
		// Saves before quitting so progress is written.
		GameData.GetInstance().SaveGameNow();
		Application.Quit();
	}

	private void Update()
	{
		// Runs every frame in any screen state; the popup manager receives the state and idle flag
		// to decide what to show.
		m_popupManager.Update_( m_eScreenState, IdleOnCurrentScreen );

		ServerSettingsInterface.GetInstance().DownloadIfDue();

		// The whole-second part of unscaledTime changes about once per second. For example, the
		// previous frame at 4.98 and this one at 5.01 give 4 and 5. So while GameSparks is not
		// active, the back-end update runs about once a second.
		if ( GSManager.ActivationStatus != GameSparksActivationStatus.Active && (int)(Time.unscaledTime) != (int)(Time.unscaledTime - Time.unscaledDeltaTime) )
		{
			BackEnd.GetInstance().UpdateBackEndSupported(false, false);
		}
	}

	/// <summary>
	/// Five minutes.
	/// </summary>
	static readonly TimeSpan s_timeBetweenCloudSavePolls = new TimeSpan(0, 5, 0);

	private void Update_CloudSaves()
	{
		TimeSpan timeSinceLastCloud = DateTime.UtcNow - PTCloudSaveManager.GetLastCloudRetrieval();

		// Requests a read only when more than five minutes have passed since the last retrieval
		// and the player is authenticated.
		if (timeSinceLastCloud > s_timeBetweenCloudSavePolls)
		{
			if (PTGPGServicesManager.GetInstance().IsAuthenticated())
			{
				PTCloudSaveManager.GetInstance().RequestCloudSaveRead();
			}
		}
	}

	private void Update_EventsTimer()
	{
		UINavButton navButton = m_challengesNotifier.GetNavButton();

		// The first branch covers a player who is logged out, not locked out, needs the login
		// popup and is online. The challenges button is highlighted and enabled to prompt login,
		// with the notifier hidden.
		if ( !BackEnd.GetInstance().IsGameSparksLoggedIn && !BackEnd.GetInstance().IsGameSparksLockedOut() && UIScreen_SocialLogin.RequiresLoginPopup() && PTInternet.IsConnected() && m_dailyChallengeUnlocked )
		{
			// Special case if a user has internet with no gamesparks or cloud save at all
			// somewhere, we're logged out - or never logged into - GS, and have internet now. Encourage logging in with a novice notifier that doesn't count against notification quota
			navButton.SetHighlighted(true);
			navButton.SetInteractable( true );
			m_challengesNotifier.SetState( false, 0, false );
		}
		// Special events
		else if (m_dailyChallengeUnlocked && GameData.GetInstance().GetPeriodicChallengeCollection().ChallengeCount() > 0 && BackEnd.GetInstance().IsGameSparksLoggedIn && !BackEnd.GetInstance().IsGameSparksLockedOut())
		{
			// Daily challenge is our dedicated challenges button (It doesn't disappear when character limit hit)
			navButton.SetHighlighted( false );
			navButton.SetInteractable( true );

			// Update notifier box.
			int numAvailableChallenges = GameData.GetInstance().GetPeriodicChallengeCollection().GetNumAvailableUnplayedEvents();

			// A count of zero hides the notifier; for example, 3 unplayed events show it with 3.
			if (numAvailableChallenges == 0)
			{
				m_challengesNotifier.SetState(false, numAvailableChallenges, false);
			}
			else
			{
				m_challengesNotifier.SetState(true, numAvailableChallenges, true);
			}
		}
		else
		{
			// In every other case the button is disabled and not highlighted.
			navButton.SetHighlighted( false );
			navButton.SetInteractable( false );
			m_challengesNotifier.SetState( false, 0, false );
		}
	}

	private void Update_MultiplayerBtnState()
	{
		bool multiplayerUnlocked = GameData.GetInstance().IsFeatureUnlocked( GameData.FeatureAccess.Multiplayer );

		// The tooltip is looked up on each call but only written when multiplayer is locked.
		DrateLinMeshPro tooltipText = m_multiplayerButton.m_toolTip.GetToolTipTextGO().GetComponent<DrateLinMeshPro>();

		if ( multiplayerUnlocked )
		{
			// Same login-prompt condition as the challenges button.
			if ( !BackEnd.GetInstance().IsGameSparksLoggedIn && !BackEnd.GetInstance().IsGameSparksLockedOut() && UIScreen_SocialLogin.RequiresLoginPopup() && PTInternet.IsConnected() )
			{
				// Special case if a user has internet with no gamesparks or cloud save at all
				// somewhere, we're logged out - or never logged into - GS, and have internet now. Encourage logging in with a novice notifier that doesn't count against notification quota
				m_multiplayerButton.SetHighlighted( true );
				m_multiplayerButton.SetInteractable(true);
			}
			else
			{
				// Interactable if event active
				bool bIsMenuEventActive = GameData.GetInstance().GetMultiplayerData().IsEventActive();
				// Otherwise the button is interactable only while a multiplayer event is active.
				m_multiplayerButton.SetInteractable( bIsMenuEventActive );
			}
		}
		else
		{
			m_multiplayerButton.SetInteractable(false);

			int levelsLeftToComplete = GameDataUnlocking.GetAmountOfLevelsLeftToUnlockBeforeMultiplayer();
			// For example, 3 remaining levels fills the plural string with 3; 1 or fewer uses the
			// single string.
			if(levelsLeftToComplete > 1)
			{
				tooltipText.text = string.Format(GameText.Get("STR_MULTIPLAYER_MOREMISSIONS_PLURAL"), levelsLeftToComplete);
			}
			else
			{
				tooltipText.text = GameText.Get("STR_MULTIPLAYER_MOREMISSIONS_SINGLE");
			}
		}
	}

	public void OnMultiplayerBtnPressed()
	{
		// Proceeds when a multiplayer event is active or the login popup is required.
		if ( ( GameData.GetInstance().GetMultiplayerData() != null && GameData.GetInstance().GetMultiplayerData().IsEventActive() ) ||
				UIScreen_SocialLogin.RequiresLoginPopup() )
		{
			GameData.GetInstance().SetActivePeriodicChallenge( GameData.GetInstance().GetMultiplayerData().GetMultiplayerPeriodicChallenge() );

			// Navigates through the inventory-limit check rather than directly.
			UIActions.GetInstance().GoToScreenWithInventoryLimitCheck( "EventDetails" );
		}
	}

	public override void Exit()
	{
		// Unregisters the scrap callback and cancels any deferred refresh before the base exit.
		UIActions.SetScrapWorstItemsCallback(null);
		m_waitingToRefreshWhenIdle = false;
		base.Exit();
	}

	public void ViewKnightButtonPressed()
	{
		// Taps that occur while the camera is being dragged are ignored.
		if( FrontEnd.GetInstance().IsDraggingCamera() )
		{
			return;
		}
		PTAudio.GetInstance().PlayUIButtonSound( PTAudio.EUIButtonAudio.Nav );
		UIActions.GetInstance().GoToScreen( "ViewKnight" );
	}

	public void InviteFBFriends()
	{
		// A logged-in user gets the invite flow; otherwise Facebook login is configured first.
		if ( PTFacebook.IsLoggedIn() )
		{
			PTFacebook.InviteFriends();
		}
		else
		{
			UIActions_GameServices.GetInstance().ConfigureFacebookLogin();
		}
	}

	public void ArPhotoModeAccessedAnalyticsEvent()
	{
		Analytics.GetCastedInstance().RecordEvent_PhotoModeEntered( "ARButton" );
	}

	const float c_recommendedActivitiesActivationDelay = 0.2f;
	private bool m_waitingToActivateRecActivities = false;
	/// <summary>
	/// float.MaxValue is the resting value; RefreshOnEnterOrResume sets the real delay.
	/// </summary>
	private float m_timeUntilActivateRecActivities = float.MaxValue;
	private List<PTRecommendedActivityHolder> m_recommendedActivityPanels = new List<PTRecommendedActivityHolder>();

	/// <summary>
	/// Refs to managers controling which popups can show on the homescreen and their lifetimes.
	/// </summary>
	private FrontEndPopupManager m_popupManager = null;
}
