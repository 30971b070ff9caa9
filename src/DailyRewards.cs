/*
 * Supplies the game-specific hooks of the base daily rewards manager: connectivity and login
 * checks, server feature flags, unlock and VIP state, save-game fields kept in GameDataPlayer, and
 * the dialog flow. TryShowDailyRewardsDialog only records a request. Update then polls every frame
 * until the Home screen is settled, or a VIP screen transition is under way, before it fills and
 * queues the dialog. Claiming closes the dialog, awards the chosen rewards, opens the salvage
 * screen and records an analytics transaction. Aborting closes the dialog, with an error message
 * when the cause is connectivity.
 */
using System;
using System.Collections.Generic;
using UnityEngine;


public class DailyRewards : PTDailyRewardsManager
{
	/// <summary>
	/// Set this to true to pretend we're a VIP level 1
	/// </summary>
	public bool DEV_PretendVIPLevel1;

	/// <summary>
	/// Set this to true to make the game read from DailyRewards.ConnectivityEmulation instead of actual connectivity
	/// </summary>
	public bool DEV_SimulateConnectivity;

	public ConnectivityEmulationState DEV_ConnectivityState = new ConnectivityEmulationState();

	#region private variables
	/// <summary>
	/// Set by TryShowDailyRewardsDialog. It is cleared by Init, by Refresh, when the player leaves
	/// Home or the VIP transition, or once the dialog is populated.
	/// </summary>
	bool m_waitingToShowDialog;
	UIDialog_DailyRewards.DisplayModes m_dialogDisplayMode;
	/// <summary>
	/// Kept so that the claim and abort handlers can close the dialog, and nulled after each close.
	/// </summary>
	UIDialog_DailyRewards m_createdDialog;

	/// <summary>
	/// The first instance to wake up claims this, and later instances never replace it.
	/// </summary>
	static DailyRewards s_instance;
	#endregion private variables

	#region private functions
	/// <summary>
	/// Returns true only when no dialog is queued or active and the current screen exists and is in
	/// the Active state.
	/// </summary>
	bool SatSafelyOnCurrentScreen()
	{
		// Empty screen stack?
		// No dialog on screens?
		// Not in the middle of transitioning screens?
		// Not in the middle of populating a dialog? (extra check, stops the deliciously syncronous nature of the daily reward dialog causing crashes)

		if( PTUIDialogManager.IsDialogQueued() || PTUIDialogManager.IsDialogActive() )
		{
			return false;
		}

		PTUIScreenManager manager = PTUIScreenManager.GetInstance();
        PTUIScreen screen = manager.GetCurrentScreen();

        bool currentScreenIsActive = (screen != null) && (screen.GetState() == PTUIScreenState.Active);
		return currentScreenIsActive;
	}

	/// <summary>
	/// Returns true when the outgoing screen is named "VIP" or the previous screen was "VIP".
	/// </summary>
	bool VIPScreenOutgoing()
	{
		PTUIScreenManager manager = PTUIScreenManager.GetInstance();
		
		// are we closing the vip screen?
		PTUIScreen outgoingOrEnteringScreen = manager.GetOutgoingScreen();
		bool vipAbouttoEnter = (outgoingOrEnteringScreen != null) && outgoingOrEnteringScreen.GetName() == "VIP";
		
		// or have we already left the HomeScreen, but haven't showed our packshot yet
		bool enteredFromVIP = manager.GetPreviousScreenName() == "VIP";
		
		return vipAbouttoEnter || enteredFromVIP;
	}
	#endregion private functions

	#region public functions

	public static DailyRewards GetInstance()
	{
		return s_instance;
	}

	public bool IsInternetConnected_()
	{
		return IsInternetConnected();
	}
	#endregion public functions

	#region PTDailyRewardsManager functions overrides
	protected override void Update()
	{
		if ( m_waitingToShowDialog )
		{
			PTUIScreen currentScreen = PTUIScreenManager.GetInstance().GetCurrentScreen();
			bool onHomeScreen = currentScreen != null && currentScreen.GetName() == "Home";

			bool onVIPScreen = VIPScreenOutgoing();

			// Leaving both Home and the VIP transition drops the request entirely rather than
			// deferring it.
			if ( onHomeScreen == false && onVIPScreen == false )
			{
				// abort - not where we need to be
				m_waitingToShowDialog = false;
			}
			else if ( onVIPScreen || (onHomeScreen && SatSafelyOnCurrentScreen()) )
			{
				m_createdDialog = (UIDialog_DailyRewards)PTUIDialogManager.GetListedDialog("UIDialog_DailyRewards");

				// An already populated dialog leaves the flag set, so the attempt is retried on
				// later frames.
				if ( m_createdDialog.IsPopulated == false )
				{
					m_waitingToShowDialog = false;

					// For example, a saved index of 3 and a server index of 3 count as already
					// received.
					bool alreadyReceivedReward = SaveGame_GetIndexOfLastReward() >= m_latestServerData.IndexOfCurrentReward;
					m_createdDialog.SetupAndQueueDialog( m_dialogDisplayMode, m_latestServerData, IsPlayerVIP(), alreadyReceivedReward );
				}
			}
			else
			{
				// dialog opened while this timer was ticking?
				// don't mess with anything, just wait to be able to show our own dialog
			}
		}

		// The base update runs every frame, whether or not a dialog is pending.
		base.Update();
	}

	protected override void Awake()
	{
		// Later instances still run base.Awake but do not replace the static instance.
		if(s_instance == null)
		{
			s_instance = this;
		}

		base.Awake();
	}

	protected override void Init()
	{
		// Clearing the flag first stops a request made before the reset from showing a dialog.
		m_waitingToShowDialog = false;
		base.Init();
	}

	protected override void Refresh(bool ignoreCooldown = false)
	{
		m_waitingToShowDialog = false;
		base.Refresh(ignoreCooldown);
	}

	protected override bool IsInternetConnected()
	{
		return PTInternet.IsConnected();
	}
	
	protected override bool IsOnlineServiceLoggedIn()
	{
		return BackEnd.GetInstance().IsGameSparksLoggedIn;
	}
	
	protected override bool IsOnlineServiceAvailable(out OnlineServiceErrorTypes errorType)
	{
		GameSparksActivationStatus status = GSManager.ActivationStatus;

		// Active reports no error and returns early. Every other status returns false.
		if ( status == GameSparksActivationStatus.Active )
		{
			errorType = OnlineServiceErrorTypes.NoError;
			return true;
		}

		// The blocked statuses are grouped into the error categories of the base class, and any
		// status not listed maps to Unknown.
		switch ( status )
		{
		case GameSparksActivationStatus.Active: errorType = OnlineServiceErrorTypes.NoError; break;

		case GameSparksActivationStatus.Blocked_FromCurrencyCheating: 
		case GameSparksActivationStatus.Blocked_FromJailBreakCheating: 
		case GameSparksActivationStatus.Blocked_FromReceiptValidationCheating: 
		case GameSparksActivationStatus.Blocked_FromBeingBanned: errorType = OnlineServiceErrorTypes.CheaterOrBanned; break;

		case GameSparksActivationStatus.Blocked_FromServerSettings: 
		case GameSparksActivationStatus.Blocked_ServerMaintenance: errorType = OnlineServiceErrorTypes.ServiceDisabled; break;
		
		case GameSparksActivationStatus.Blocked_ClientTooOld: errorType = OnlineServiceErrorTypes.ClientUpgradeRequired; break;

		case GameSparksActivationStatus.Blocked_FromProgress: errorType = OnlineServiceErrorTypes.GameProgressRequired; break;

		case GameSparksActivationStatus.Blocked_InvalidVersionOrNoServerSettings: 
		case GameSparksActivationStatus.Blocked_ByNewerServerSettingsVersion: 
		case GameSparksActivationStatus.Blocked_FromUsingCachedServerSettings: errorType = OnlineServiceErrorTypes.OtherError; break;

		default: errorType = OnlineServiceErrorTypes.Unknown; break;
		}

		return false;
	}
	
	protected override bool FeatureEnabledInServerSettings()
	{
		// With no server settings available, or no "DailyRewards.Enabled" key, the feature counts
		// as disabled.
		if( ServerSettingsInterface.GetInstance() != null )
		{
			return ServerSettingsInterface.GetInstance().GetBool("DailyRewards.Enabled", false);
		}

		return false;
	}
	
	protected override bool IsDaiyRewardsFeatureUnlocked()
	{
		return GameData.GetInstance().IsFeatureUnlocked(GameData.FeatureAccess.DailyRewards);
	}
	
	protected override bool IsPlayerVIP()
	{
		// Any VIP level above 0 counts as VIP.
		return GameData.GetInstance().GetPlayerData().GetVIPLevel() > 0;
	}
	
	protected override void CloseDialogAndGiveRewards(string regularRewardID, string vipRewardID, int rewardIndexForAnalytics)
	{
		List< string > rewardsToClaim = new List< string >();
		
		// A null or empty ID means that reward was not claimed and is skipped.
		bool regularRewardClaimed = string.IsNullOrEmpty( regularRewardID ) == false;
		bool vipRewardClaimed = string.IsNullOrEmpty( vipRewardID ) == false;
		
		if( regularRewardClaimed )
		{
			rewardsToClaim.Add( regularRewardID );
		}
		
		if( vipRewardClaimed )
		{
			rewardsToClaim.Add( vipRewardID );
		}
		
		if( rewardsToClaim.Count > 0 )
		{
			RewardSystem rewardSystem = GameData.GetInstance().GetRewardSystem();
			int playerLevel = GameData.GetInstance().GetPlayerData().GetCurrentLevel();
			
			List< RewardInstance > claimedRewardInstances = new List< RewardInstance >();
			
			for (int i = 0; i < rewardsToClaim.Count; i++)
			{
				string rewardID = rewardsToClaim[i];
				if ( rewardID != string.Empty )
				{
					// Each reward is created at the player's current level and awarded as a
					// DailyReward crate. Instances that come back null are skipped and left out of
					// analytics.
					RewardInstance instance = rewardSystem.CreateRewardInstance(rewardID, string.Empty, playerLevel, false);
					if (instance != null)
					{
						instance.Award(ItemCrateType.DailyReward);
						claimedRewardInstances.Add( instance );
					}
				}
			}
			
			if( claimedRewardInstances.Count > 0 )
			{
				// set up the screen to return to
				string curScreenName = PTUIScreenManager.GetInstance().GetCurrentScreen().GetName();
				// The salvage screen is entered only when at least one reward was actually
				// awarded.
				UIScreen_OpenSalvage.GetInstance().EnterSalvageScreen(curScreenName, null, curScreenName);
				
				// analytics
				PTDeltaDNAProducts products = AnalyticsHelper.CreateProducts( claimedRewardInstances );
                    
				// For example, index 4 with both rewards claimed gives "DlyRtn_D_4_reg_vip", and
				// index 4 with only the regular reward gives "DlyRtn_D_4_reg".
				string eventId = String.Format("DlyRtn_D_{0}{1}{2}", rewardIndexForAnalytics.ToString(), regularRewardClaimed ? "_reg" : string.Empty, vipRewardClaimed ? "_vip" : string.Empty);
				
                PTDeltaDNATransaction transaction = AnalyticsHelper.CreateReceiveTransaction("Daily Retention", eventId, products);
				
                Analytics.GetCastedInstance().RecordEvent_Transaction( transaction, false );
			}
		}
		
		// The dialog is closed even when nothing was awarded.
		if ( m_createdDialog != null )
		{
			m_createdDialog.Close();
			m_createdDialog = null;
		}
	}
	
	protected override void AbortClaimAndCloseDialog(ClaimRewardErrorTypes abortType)
	{
		if ( m_createdDialog != null )
		{
			// Only connectivity or server failures show the claim error message. Other abort types
			// close the dialog silently, and nothing happens when no dialog exists.
			if ( abortType == ClaimRewardErrorTypes.ConnectivityOrServer )
			{
				m_createdDialog.CloseAndShowClaimErroMsg();
			}
			else
			{
				m_createdDialog.Close();
			}
			
			m_createdDialog = null;
		}

	}
	
	protected override void TryShowDailyRewardsDialog(UIDialog_DailyRewards.DisplayModes displayMode)
	{
		// The dialog is not shown here. Update shows it once the screen conditions allow.
		m_dialogDisplayMode = displayMode;
		m_waitingToShowDialog = true;
	}

	// Saving and loading functions
	
	protected override bool SaveGame_GetServerRewardsActive()
	{
		// Each save hook reads or writes the current player data at call time and caches nothing
		// here. The plain "last reward" index maps to the regular track.
		GameDataPlayer dataPlayer = GameData.GetInstance().GetPlayerData();
		return dataPlayer.DR_GetServerRewardsActive();
	}
	
	protected override void SaveGame_SetServerRewardsActive(bool value)
	{
		GameDataPlayer dataPlayer = GameData.GetInstance().GetPlayerData();
		dataPlayer.DR_SetServerRewardsActive( value );
	}
	
	protected override int SaveGame_GetIndexOfLastReward()
	{
		GameDataPlayer dataPlayer = GameData.GetInstance().GetPlayerData();
		return dataPlayer.DR_GetLastRewardIndex_Reg();
	}
	
	protected override void SaveGame_SetIndexOfLastReward(int dayIndex)
	{
		GameDataPlayer dataPlayer = GameData.GetInstance().GetPlayerData();
		dataPlayer.DR_SetLastRewardIndex_Reg( dayIndex );
	}
	
	protected override int SaveGame_GetIndexOfLastVIPReward()
	{
		GameDataPlayer dataPlayer = GameData.GetInstance().GetPlayerData();
		return dataPlayer.DR_GetLastRewardIndex_VIP();
	}
	
	protected override void SaveGame_SetIndexOfLastVIPReward(int dayIndex)
	{
		GameDataPlayer dataPlayer = GameData.GetInstance().GetPlayerData();
		dataPlayer.DR_SetLastRewardIndex_VIP( dayIndex );
	}
	
	protected override int SaveGame_GetNextQueryTime()
	{
		GameDataPlayer dataPlayer = GameData.GetInstance().GetPlayerData();
		return dataPlayer.DR_GetNextQueryTimeInSeconds();
	}
	
	/// <summary>
	/// The value is stored exactly as given, in seconds since the epoch.
	/// </summary>
	protected override void SaveGame_SetNextQueryTime(int secondsSinceEpoch)
	{
		GameDataPlayer dataPlayer = GameData.GetInstance().GetPlayerData();
		dataPlayer.DR_SetNextQueryTimeInSeconds( secondsSinceEpoch );
	}

	protected override int SaveGame_GetNextConnectReminderTime()
	{
		GameDataPlayer dataPlayer = GameData.GetInstance().GetPlayerData();
		return dataPlayer.DR_GetNextConnectReminderTime();
	}

	protected override void SaveGame_SetNextConnectReminderTime(int timeInSeconds)
	{
		GameDataPlayer dataPlayer = GameData.GetInstance().GetPlayerData();
		dataPlayer.DR_SetNextConnectReminderTime( timeInSeconds );
	}

	protected override int SaveGame_DEV_GetTimeshift()
	{
		GameDataPlayer dataPlayer = GameData.GetInstance().GetPlayerData();
		return dataPlayer.DR_DEV_GetTimeshift();
	}

	/// <summary>
	/// The shift is stored as given, in hours.
	/// </summary>
	protected override void SaveGame_DEV_SetTimeshift(int timeshiftHours)
	{
		GameDataPlayer dataPlayer = GameData.GetInstance().GetPlayerData();
		dataPlayer.DR_DEV_SetTimeshift( timeshiftHours );
	}
	#endregion PTDailyRewardsManager functions overrides

	/// <summary>
	/// Marked [Serializable] so that Unity can show and edit these emulated connectivity values on
	/// the component.
	/// </summary>
	[Serializable]
	public class ConnectivityEmulationState
	{
		public bool InternetConnected;
		public bool GS_LoggedIn;
		public GameSparksActivationStatus GS_NotLoggedInStatus;
	}
}
