using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;


/// <summary>
/// Base for the daily rewards flow; subclasses supply connectivity checks, save-game storage and
/// the dialog, while this class decides the mode and when to query or claim.
/// </summary>
public abstract class PTDailyRewardsManager : MonoBehaviour
{
	public enum ClaimRewardErrorTypes
	{
		UnknownOrOther,
		ConnectivityOrServer
	}

	public enum OnlineServiceErrorTypes
	{
		NoError,
		ServiceDisabled, // the games control consolde doesn't allow the feature
		ClientUpgradeRequired,
		GameProgressRequired, // eg level
		OtherError = 10, // otherwise unspecified reason
		CheaterOrBanned = 20, // no-no's
		Unknown = 99 // not known currently the reason
	}

	protected enum Modes
	{
		Unknown,
		/// <summary>
		/// Mode transitions never go backwards here; only a reset or Init from a save can return to
		/// StarterWeek.
		/// </summary>
		StarterWeek, // when local rewards are active, eg. day by day countdown; the client must have clicked the button that day
		StarterWeekEnded, // start waiting until we are sure that their cheating but localy stored day count hasn't fooled us
		Connected // rewards are directly via online service; much harder to cheat system.
	}


	public int DEV_AdditionalHours
	{
		get { return m_dev_additionalHours; }
		set
		{
			m_dev_additionalHours = value;
			// Persisted immediately so the shift survives a reload, since Init reads it back from
			// the save.
			SaveGame_DEV_SetTimeshift(m_dev_additionalHours);
		}
	}

	public int DEV_NotificationDelayMins
	{
		get { return m_notificationDelayMins; }
		set { m_notificationDelayMins = value; }
	}


	[SerializeField]
	private PTDailyRewardsList m_starterWeekRewardsList = null; // for a brand new installation of the game, what to sequentially serve to the user
	[SerializeField]
	private int m_starterWeekDuration = 7; // eg 1 week in this case
	[SerializeField]
	private int m_connectReminderCooldownHrs = 24; // reminders offering to logon
	[SerializeField]
	private int DEV_FramesDelayOfflineRewards = 5; // mimic a bit of latency via a yield before results
	[SerializeField]
	private bool DEV_ServerSuccessOfflineRewards = true; // mimic a system/service failure


	private int m_dev_additionalHours = 0; // for dev testing only
	/// <summary>
	/// Left at float.MaxValue when no claim is in flight so the timeout check in Update never fires
	/// by accident.
	/// </summary>
	private float m_claimAbortTime = float.MaxValue;
	private bool m_awaitingFirstRefresh = true;
	private bool m_waitingForDataResponse = false;
	private bool m_waitingForClaimResponse = false;
	private bool m_showSocialOverlayNextTime = false;
	private string m_regRewardPendingClaim = string.Empty;
	private string m_vipRewardPendingClaim = string.Empty;


	/// <summary>
	/// Counts from 1; GetCurrentDesiredReward clamps with Mathf.Max, so a save index of -1 or 0
	/// still yields 1.
	/// </summary>
	protected int m_currentDesiredReward = -1; // local cache of what we currently expect the user to be able to claim NOW

	protected Modes m_mode = Modes.Unknown;
	protected DailyRewardResponse m_latestServerData = null;

	protected static PTModuleLog s_log = PTModuleLog.Create("DailyRewards");


	protected abstract bool IsInternetConnected();
	protected abstract bool IsOnlineServiceLoggedIn();
	protected abstract bool IsOnlineServiceAvailable(out OnlineServiceErrorTypes errorType);
	protected abstract bool FeatureEnabledInServerSettings();
	protected abstract bool IsDaiyRewardsFeatureUnlocked();
	protected abstract void TryShowDailyRewardsDialog(UIDialog_DailyRewards.DisplayModes displayMode);
	protected abstract bool IsPlayerVIP();
	protected abstract void CloseDialogAndGiveRewards(string regularRewardID, string vipRewardID, int rewardIndexForAnalytics);
	protected abstract void AbortClaimAndCloseDialog(ClaimRewardErrorTypes abortReason);
	protected abstract bool SaveGame_GetServerRewardsActive(); // have we permanently switched over to using game sparks service?
	protected abstract void SaveGame_SetServerRewardsActive(bool value);
	protected abstract int SaveGame_GetIndexOfLastReward();
	protected abstract void SaveGame_SetIndexOfLastReward(int dayIndex);
	protected abstract int SaveGame_GetIndexOfLastVIPReward();
	protected abstract void SaveGame_SetIndexOfLastVIPReward(int dayIndex);
	protected abstract int SaveGame_GetNextQueryTime(); // for efficiency when switching focus/'reservice on state resume'
	protected abstract void SaveGame_SetNextQueryTime(int secondsSinceEpoch);
	protected abstract int SaveGame_GetNextConnectReminderTime();
	protected abstract void SaveGame_SetNextConnectReminderTime(int secondsSinceEpoch);
	protected abstract int SaveGame_DEV_GetTimeshift();
	protected abstract void SaveGame_DEV_SetTimeshift(int timeshiftHours);


	public void OnLoadNewSaveGame()
	{
		Init();
	}


	public virtual void OnHitTriggerPoint()
	{
		Refresh(false);
	}


	public virtual void UserPressed_Claim(float timeToWaitForResponse)
	{
		CloseDialogAndGrantRewards(timeToWaitForResponse);
	}
	

	public virtual void UserPressed_NotNow()
	{
		// The NotNow cooldown only matters while local rewards have run out; in Connected mode the
		// reminders are switched off for good.
		if (m_mode == Modes.StarterWeekEnded) // only in this mode are the reminders overridden temporarily
		{
			// Example: with the default of 24 hours this pushes the next reminder 86400 seconds
			// past now.
			SaveGame_SetNextConnectReminderTime(DeviceCurrentDateTimeInSeconds + m_connectReminderCooldownHrs * 60 * 60);
		}
		else if (m_mode == Modes.Connected) // this flag variable is disregarded if they are running in offline mode
		{
			SaveGame_SetNextConnectReminderTime(int.MaxValue); // ie. never show reminders about upblocked account
		}
	}

	public virtual void UserPressed_Never()
	{
		if (m_mode == Modes.StarterWeekEnded) // only in this mode are the reminders overridden temporarily
		{
			SaveGame_SetNextConnectReminderTime(int.MaxValue);
		}
		else if (m_mode == Modes.Connected) // this flag variable is disregarded if they are running in offline mode
		{
			SaveGame_SetNextConnectReminderTime(int.MaxValue); // ie. never show reminders about upblocked account
		}
	}


	public virtual void UserPressed_Connect()
	{
		UserPressed_NotNow();
	}


	public virtual void RequestReshowDialogImmediately() // request (off of Unity engine) to see if there is an active reward for us and pop open dialog if so
	{
		Refresh(true);
	}

	
	protected virtual void Awake()
	{
		Init();
	}
	

	protected virtual void Start()
	{
	}
	

	protected virtual void OnApplicationPause(bool paused)
	{
		if (paused && m_pendingLocalNotification)
		{
			CreateOrRescheduleLocalNotification(true);
		}
	}


	protected virtual void Update()
	{
		// Realtime is used so the timeout still runs when Time.timeScale is zero, for example
		// while a dialog pauses the game.
		if (m_waitingForClaimResponse && Time.realtimeSinceStartup >= m_claimAbortTime)
		{
			// Cleared before aborting so a late server reply is ignored by
			// OnReceiveClaimRewardResponse.
			m_waitingForClaimResponse = false;
			AbortClaimAndCloseDialog(ClaimRewardErrorTypes.ConnectivityOrServer);
		}
	}
	

	protected virtual void Init()
	{
		m_awaitingFirstRefresh = true;
		m_waitingForClaimResponse = false;
		m_waitingForDataResponse = false;
		// Any notification pending from the previous save is dropped along with its date.
		m_pendingLocalNotification = false;
		m_pendingNotificationDate = DateTime.MaxValue;
		// Must run before the mode is chosen; it reads the saved index and the next query time.
		m_currentDesiredReward = GetCurrentDesiredReward();
		m_dev_additionalHours = SaveGame_DEV_GetTimeshift();

		if (SaveGame_GetServerRewardsActive())
		{
			m_mode = Modes.Connected;
		}
		else if (SaveGame_GetIndexOfLastReward() >= m_starterWeekDuration)
		{
			m_mode = Modes.StarterWeekEnded;
		}
		else
		{
			m_mode = Modes.StarterWeek;
		}
	}
	

	protected virtual void Refresh(bool ignoreCooldown = false) // check server for this player/ show dialog; this API call gets called by an external Unity object
	{
		if (! IsDaiyRewardsFeatureUnlocked())
			return;

		// The first refresh after Init skips the new-day check so a dialog can appear on launch
		// even before the saved cooldown expires.
		if (m_awaitingFirstRefresh) // first update will always trigger the check
		{
			m_awaitingFirstRefresh = false;
			ignoreCooldown = true;
		}

		if (!ignoreCooldown && !ItsANewDay())
			return;

		// Recomputed on each pass because the day may have rolled over since the last one.
		m_currentDesiredReward = GetCurrentDesiredReward();
		
		if (m_mode == Modes.StarterWeek)
		{
			// keep our local days-index up to date
			if (m_currentDesiredReward > m_starterWeekDuration)
				m_mode = Modes.StarterWeekEnded;
		}

		if (m_mode == Modes.Connected)
		{
			if (! IsInternetConnected())
				return;

			if (! FeatureEnabledInServerSettings())
				return;
			
			// While logged out in Connected mode, local starter data is shown with the login
			// overlay instead of server data.
			if (! IsOnlineServiceLoggedIn()) // we are in server mode, but not logged in; show overlay promt and/or fallback to local cached version
			{
				OnlineServiceErrorTypes err;
				bool loginPromptAvailable = IsOnlineServiceAvailable(out err);
				if (loginPromptAvailable)
				{
					m_showSocialOverlayNextTime = true;
					StartCoroutine(Async_RequestNextRewards_LOCAL(true));
				}
			}
			else // ok we are logged in to the game sparks servers
				Async_RequestNextRewards_SERVER();
		}
		else if (m_mode == Modes.StarterWeek) // always begin in this mode for a new save file, and return to it always in debug
		{
			StartCoroutine(Async_RequestNextRewards_LOCAL(false));
		}
		else if (m_mode == Modes.StarterWeekEnded) 
		{
			if (!FeatureEnabledInServerSettings())
				return;

			if (IsOnlineServiceLoggedIn()) // if user manually handshake & authenticates with game sparks
			{
				SaveGame_SetServerRewardsActive(true);
				// Zero puts the reminder time in the past, so reminders become due again straight
				// away.
				SaveGame_SetNextConnectReminderTime(0); // reset the reminders & nagging
				m_mode = Modes.Connected;
				Async_RequestNextRewards_SERVER();
			}
			else // try showing the login overlay prompt (depending on user's past choices to connect)
			{
				OnlineServiceErrorTypes err;
				bool loginPromptAvailable = IsOnlineServiceAvailable(out err);
				if (loginPromptAvailable)
				{
					StartCoroutine(Async_RequestNextRewards_LOCAL(true));
				}
			}
		}
	}


	private void CloseDialogAndGrantRewards(float timeToWaitForResponse)
	{
		if (m_latestServerData == null)
		{
			AbortClaimAndCloseDialog(ClaimRewardErrorTypes.UnknownOrOther);
			return;
		}

		// Once the starter week has ended nothing is claimable until the player connects.
		if (m_mode == Modes.StarterWeekEnded)
		{
			AbortClaimAndCloseDialog(ClaimRewardErrorTypes.UnknownOrOther);
			return;
		}

		m_regRewardPendingClaim = string.Empty;
		if (m_latestServerData.RegRewardIsAvailable)
		{
			int lastRewardIndex = SaveGame_GetIndexOfLastReward();
			// A server index no higher than the saved one means today is already claimed; the
			// claim is refused and no query is made until the next day.
			if (m_latestServerData.IndexOfCurrentReward <= lastRewardIndex)
			{
				StartDailyRewardsQueryCooldown(); // try again next day
				AbortClaimAndCloseDialog(ClaimRewardErrorTypes.UnknownOrOther);
				return;
			}

			// The index is saved only once the claim call answers with success.
			m_regRewardPendingClaim = m_latestServerData.GetTodaysReward().RewardID;
		}

		m_vipRewardPendingClaim = string.Empty;
		if (m_latestServerData.VIPRewardIsAvailable && IsPlayerVIP())
		{
			m_vipRewardPendingClaim = m_latestServerData.GetTodaysVIPRewardID();
		}

		switch (m_mode)
		{
			case Modes.StarterWeek:
				// Switching here only affects later refreshes; this claim still runs locally.
				if (m_currentDesiredReward > m_starterWeekDuration)
					m_mode = Modes.StarterWeekEnded;
				StartCoroutine(Async_ClaimReward_LOCAL(m_regRewardPendingClaim != string.Empty, m_vipRewardPendingClaim != string.Empty, timeToWaitForResponse));
				break;
			case Modes.Connected:
				Async_ClaimReward_SERVER(m_regRewardPendingClaim != string.Empty, m_vipRewardPendingClaim != string.Empty, timeToWaitForResponse);
				break;
			default:
				AbortClaimAndCloseDialog(ClaimRewardErrorTypes.UnknownOrOther);
				break;
		}
	}
	 

	// ========================================================================
	// PROTECTED - OFFLINE

	private IEnumerator Async_RequestNextRewards_LOCAL(bool displaySocialOverlay) // mimic async call to the server; experiments with synchronous vs async
	{
		// While the reminder cooldown runs, nothing is requested at all, not even the reward
		// dialog.
		if (displaySocialOverlay) // if user has our move off the option to bother them for some days
		{
			if (DeviceCurrentDateTimeInSeconds < SaveGame_GetNextConnectReminderTime())
				yield break;
		}

		m_waitingForDataResponse = true;
		m_showSocialOverlayNextTime = displaySocialOverlay;

		int frameDelay = 0;
		// Fixed at five frames; the DEV_FramesDelayOfflineRewards field is not used here.
		while (frameDelay < 5) // forced to a few frames so we can test the async flow
		{
			yield return null;
			frameDelay++;
		}

		OnReceiveRewardsData(GetNextReward_LOCAL());
	}
	
	
	private DailyRewardResponse GetNextReward_LOCAL() // check if next reward data is available
	{
		int rewardIndex = m_currentDesiredReward;
		// A reward is available when the saved index lags behind the desired one, e.g. last 3 and
		// desired 4.
		bool isRegularAvailable = SaveGame_GetIndexOfLastReward() < rewardIndex;
		bool isVIPAvailable = SaveGame_GetIndexOfLastVIPReward() < rewardIndex;
		int secondsUntilTomorrow = DeviceSecondsUntilTomorrow;
			
		return new DailyRewardResponse() {RegRewardIsAvailable = isRegularAvailable, VIPRewardIsAvailable = isVIPAvailable, IndexOfCurrentReward = rewardIndex, SecondsUntilNextDay = secondsUntilTomorrow, RewardsList = m_starterWeekRewardsList};
	}
	
	
	// ========================================================================
	// PROTECTED - ONLINE
	
	private void Async_RequestNextRewards_SERVER() // async
	{
		if (! GSManager.IsInstantiated())
			return;

		m_showSocialOverlayNextTime = false;
		m_waitingForDataResponse = true;
		GSManager.GetInstance().CheckDailyRewards(OnReceiveRewardsData, m_currentDesiredReward, DEV_AdditionalHours);
	}
	
	
	protected virtual void OnReceiveRewardsData(DailyRewardResponse serverResponse)
	{
		// Replies that come when no request is outstanding, such as after Init, are dropped.
		if (!m_waitingForDataResponse)
			return;
		m_waitingForDataResponse = false;

		if (serverResponse == null)
			return;

		m_latestServerData = serverResponse;

		bool showDialog = m_latestServerData.RegRewardIsAvailable || (m_latestServerData.VIPRewardIsAvailable && IsPlayerVIP());
		if (showDialog)
		{
			// The server index wins over the local guess so the claim and analytics use the day
			// that was actually served.
			if (m_latestServerData.IndexOfCurrentReward != m_currentDesiredReward)
				m_currentDesiredReward = m_latestServerData.IndexOfCurrentReward;
			TryShowDailyRewardsDialog(m_showSocialOverlayNextTime ? UIDialog_DailyRewards.DisplayModes.FromInitialStartup : UIDialog_DailyRewards.DisplayModes.NoDeepLinking);
			// Reset after use so a later refresh without the overlay does not open the dialog in
			// startup mode.
			m_showSocialOverlayNextTime = false; // start from the top if we come via the state manager
		}
	}
	

	// ========================================================================
	// PROTECTED - OFFLINE
	
	private IEnumerator Async_ClaimReward_LOCAL(bool claimRegular, bool claimVIP, float timeout)
	{
		m_waitingForClaimResponse = true;
		m_claimAbortTime = Time.realtimeSinceStartup + timeout;

		int framesToWait = DEV_FramesDelayOfflineRewards;
		int frameDelay = 0;
		while (frameDelay < framesToWait) // forced to a frame or two so we can test the async flow
		{
			yield return null;
			frameDelay++;
		}

		OnReceiveClaimRewardResponse(DEV_ServerSuccessOfflineRewards); // can test failures vs hangs
	}

	
	// ========================================================================
	// PROTECTED - ONLINE

	private void Async_ClaimReward_SERVER(bool claimRegular, bool claimVIP , float timeout) // async
	{
		if (! GSManager.IsInstantiated())
			return;

		m_waitingForClaimResponse = true;
		m_claimAbortTime = Time.realtimeSinceStartup + timeout;

		GSManager.GetInstance().ClaimDailyRewardFromServer(OnReceiveClaimRewardResponse, claimRegular, claimVIP);
	}
	
	
	protected virtual void OnReceiveClaimRewardResponse (bool success)
	{
		// Guards against a reply arriving after the Update timeout has already aborted the claim.
		if (! m_waitingForClaimResponse)
			return;
		m_waitingForClaimResponse = false;
		
		if (success)
		{
			if (m_regRewardPendingClaim != string.Empty)
				SaveGame_SetIndexOfLastReward(m_latestServerData.IndexOfCurrentReward);
			if (m_vipRewardPendingClaim != string.Empty)
				SaveGame_SetIndexOfLastVIPReward(m_latestServerData.IndexOfCurrentReward);
			CloseDialogAndGiveRewards(m_regRewardPendingClaim, m_vipRewardPendingClaim, m_latestServerData.IndexOfCurrentReward);
			// Only a regular reward reschedules the reminder; a VIP-only claim leaves it
			// unchanged.
			if (m_regRewardPendingClaim != string.Empty)
				CreateOrRescheduleLocalNotification();
			// The next server query waits until the day boundary reported with the rewards data.
			StartDailyRewardsQueryCooldown();
		}
		else
		{
			AbortClaimAndCloseDialog(ClaimRewardErrorTypes.ConnectivityOrServer);
		}
	}
	

	// ========================================================================
	// PROTECTED


	private void StartDailyRewardsQueryCooldown()
	{
		// Example: 3600 seconds left in the day pushes the next query one hour past now.
		int cooldownExpiresInSeconds = DeviceCurrentDateTimeInSeconds + m_latestServerData.SecondsUntilNextDay; // valid until midnight tomorrow, despite timezone
		SaveGame_SetNextQueryTime(cooldownExpiresInSeconds);
	}


	protected void CreateOrRescheduleLocalNotification(bool isADelayedRetry = false)
	{
		PTNotifications.GetInstance().CancelNotification("Daily_Reward", null);

		DateTime futureDateTime;
		// On backgrounding, the stored date is reused so the reminder time does not slide forward
		// with every pause.
		if (isADelayedRetry && m_pendingNotificationDate != DateTime.MaxValue) // app to background and we are about to exit, so we have to create a local notification even if hasn't fully updated yet
			futureDateTime = m_pendingNotificationDate;
		else
			futureDateTime = PTAntiCheatTime.GetDeviceDateTimeUTC().AddMinutes(m_notificationDelayMins);

		// With isReady false the notification is only remembered as pending and is not created
		// here.
		bool isReady = false; // flip to schedule the local notification right away
		if (isReady)
		{
			var userInfo = new Dictionary<string, string>();
			userInfo["Daily_Reward"] = futureDateTime.ToString();
			userInfo["AnalyticsID"] = "GameOpenedWith_DailyRewardNotif";
			PTAnalytics.GetInstance().AddAnalyticsToInfoDict(userInfo, "DailyReward");
			PTNotifications.GetInstance().CreateNotification("dailyreward", GameText.Get("STR_NOTIF_TITLE_DAILYREWARD", false), GameText.Get("STR_DAILYREWARD_PUSHNOTIF", false), GameText.Get("STR_NOTIFICATION_SLIDETO_GIFT", false), futureDateTime, userInfo, "Daily_Reward"); 
			m_pendingLocalNotification = false;
			m_pendingNotificationDate = DateTime.MaxValue;

			string analyticsID = Analytics.GenerateID(); // server and client logs for this notification event can be paired up afterwards by id
			PTAnalytics.GetInstance().RecordEvent_NotificationSentLocal("DailyReward", analyticsID);
		}
		else
		{
			m_pendingLocalNotification = true;
			m_pendingNotificationDate = futureDateTime;
		}
	}


	protected int DeviceCurrentDateInDays
	{
		get { return GetDaysSinceEpoch(DeviceDateTime); }
	}


	protected int DeviceCurrentDateTimeInSeconds
	{
		get { return GetSecondsSinceEpoch(DeviceDateTime); }
	}


	protected DateTime EPOCH
	{
		// Seconds since this epoch fit in an int until about 2068.
		get { return new DateTime(EPOCH_YEAR, 1, 1); } // jan 1 2000
	}
	private const int EPOCH_YEAR = 2000;


	protected int DeviceSecondsUntilTomorrow
	{
		get
		{
			var now = DeviceDateTime;
			// Date gives midnight at the start of today; the next line moves it to the next
			// midnight.
			var tonight = now.Date; // midnight next day
			tonight = tonight.AddDays(1);
			var remaining = tonight - now;
			return (int)remaining.TotalSeconds;
		}
	}


	protected DateTime DeviceDateTime
	{
		// The dev shift is added in whole hours, so skipping ahead 24 hours acts as a new day.
		get { return DateTime.UtcNow + new TimeSpan(0, DEV_AdditionalHours, 0, 0); } // UTC
	}


	private int GetDaysSinceEpoch(DateTime dateTime)
	{
		return (int)(dateTime - EPOCH).TotalDays;
	}
	

	private int GetSecondsSinceEpoch(DateTime dateTime)
	{
		return (int)(dateTime - EPOCH).TotalSeconds;
	}


	private bool ItsANewDay()
	{
		return DeviceCurrentDateTimeInSeconds >= SaveGame_GetNextQueryTime();
	}


	private int GetCurrentDesiredReward()
	{
		int lastRewardDayIndex = SaveGame_GetIndexOfLastReward();
		// Before the cooldown expires the player stays on the last claimed index; after it, the
		// next one.
		return Mathf.Max(1, ItsANewDay() ? lastRewardDayIndex + 1 : lastRewardDayIndex); // counts upwards from 1
	}


	// =======================================================================
	// DEV

	public void DEV_ResetAllHistory()
	{
		SaveGame_SetIndexOfLastReward(-1);
		SaveGame_SetIndexOfLastVIPReward(-1);
		// int.MinValue makes ItsANewDay true at once.
		SaveGame_SetNextQueryTime(int.MinValue);
		SaveGame_SetServerRewardsActive(false);
		SaveGame_SetNextConnectReminderTime(0);

		if (! BackEnd.GetInstance().IsGameSparksLoggedIn)
		{
		}
		else
		{
			GSManager.GetInstance().ResetDailyRewardValuesOnServer();
		}

		DEV_AdditionalHours = 0;
		// Init runs last so the reset values and the zero timeshift are read back together.
		Init();
	}


	private DateTime m_pendingNotificationDate = DateTime.MaxValue;
	private bool m_pendingLocalNotification = false;
	private int m_notificationDelayMins = 24 * 60; // 1 days
}
