/*
 * Drives a developer screen whose public methods are button handlers that flip debug flags, grant
 * resources, reset or unlock progress, change rendering settings, and trigger test adverts,
 * notifications, sales, timed events and achievements. Most toggles follow one pattern: negate a
 * setting held on the GameData singleton or PerformanceManager, call the matching Update...Button
 * method to rewrite its label from the new value, and call RequestSaveGame for settings that
 * should persist. Enter calls UpdateUI, which rereads most of these settings so the labels match
 * state when the screen opens or data is reset. Process runs each frame, advancing the counter
 * that gates the quality button and refreshing the language label.
 */
using System.Collections;
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.UI;


using TMPro;


using UnityEngine.SceneManagement;


using DeltaDNA;

using System;

/// <summary>
/// Button labels are rewritten from live settings rather than cached, so any handler that changes a
/// setting must call its Update method afterwards or the label goes stale.
/// </summary>
public class UIScreen_DevMenu : UIScreen
{
	//=========================================================================
	
	//=========================================================================
	[SerializeField] TextMeshProUGUI m_lockToggleText;
	[SerializeField] TextMeshProUGUI m_autoLoadoutButtonText;
	[SerializeField] TextMeshProUGUI m_wargearCheatsButtonText;
	[SerializeField] TextMeshProUGUI m_interventionsButtonText;
	[SerializeField] TextMeshProUGUI m_qualityButton;
	[SerializeField] TextMeshProUGUI m_resolutionButton;
	[SerializeField] TextMeshProUGUI m_bloomButton;
	[SerializeField] TextMeshProUGUI m_lutButton;
	[SerializeField] TextMeshProUGUI m_fakeMissionsButtonText;
	[SerializeField] TextMeshProUGUI m_languageText;
	[SerializeField] TextMeshProUGUI m_hideHUDButtonText;
	[SerializeField] TextMeshProUGUI m_showFPSButtonText;
	[SerializeField] TextMeshProUGUI m_unlockXMissionsText;
	[SerializeField] TextMeshProUGUI m_showTouchesButtonText;
	[SerializeField] TextMeshProUGUI m_showGameplaySafezoneText;
	[SerializeField] TextMeshProUGUI m_meleeDebugButtonText;
	[SerializeField] TextMeshProUGUI m_togglePatrolUnitDespawnDebugButtonText;
	[SerializeField] DrateLinMeshPro m_toggleMigrationPhaseButtonText;
	[SerializeField] DrateLinMeshPro m_toggleAdDebugText;
	/// <summary>
	/// Dialog definitions are reused: each time they are shown they are pointed at the default
	/// dialog and given a fresh message.
	/// </summary>
	[SerializeField] PTUIDialogDefinition m_debugAdvertsDialogDef;
	[SerializeField] PTUIDialogDefinition m_localNotificationDialogDef;

	[SerializeField] TextMeshProUGUI m_abTestOutput;
	[SerializeField] TextMeshProUGUI m_iapSaleOutput;
	[SerializeField] TextMeshProUGUI m_simulateAskToBuyText;

	/// <summary>
	/// These two buttons are interactable only while fake medal counts are on, which is what stops
	/// the increment handlers being used while the counts are off.
	/// </summary>
	[SerializeField] PTUIScreenButton m_incrFakeCampaignMedalBtn;
	[SerializeField] PTUIScreenButton m_incrFakePatrolMedalBtn;

	//Quality Level Fiddling Code
	int		m_iQualityButtonBodge	= 0;
	/// <summary>
	/// Local record of whether the touch display is active; it is never read back from the object,
	/// so the first press after the screen is created always turns the display on.
	/// </summary>
	bool	m_showingTouches		= false;

	// Medal fake counts
	bool m_fakeMedalCounts;
	/// <summary>
	/// Copies of the fake medal values in player data; every change is written back through
	/// SetUseFakeMedalCounts so both stay in step.
	/// </summary>
	int m_fakeCampaignMedalCount;
	int m_fakePatrolMedalCount;

	//-------------------------------------------------------------------------
	public override void Enter()
	{
		// The base screen is entered before labels are refreshed.
		base.Enter();

		UpdateUI();
	}

	//-------------------------------------------------------------------------
	private void UpdateUI()
	{
		// Every label refresh reads its current value from its source, so the order of these calls
		// doesn't matter.
		UpdateAutoLoadoutButton();
		UpdateWargearCheatsButton();
		UpdateQualityButton(PerformanceManager.GetPerformanceLevel());
		UpdateResolutionButton(PerformanceManager.GetOutputResolution());
		UpdateInterventionsButton();
		UpdateFakeMissionsButton();
		UpdateHideHUDButton();
		UpdateUnlockXMissionButton();
		UpdateMeleeDebugButton();
		UpdatePatrolUnitDespawnAssert();
		UpdateGameplaySafeZoneButton();
		UpdateBloomButton();
		UpdateLUTButton();
		UpdateAdDebugButton();
		UpdateCampaignManagerText();
		UpdateIAPSaleText();
		UpdateFakeMedal();
		UpdateSimulateAskToBuyButton();
	}

	/// <summary>
	/// Called every frame while the screen is active; the counter it advances is what
	/// QualityButtonPressed checks before acting.
	/// </summary>
	public override void Process(float ftimeStep)
	{
		//Quality Level Fiddling Code
		m_iQualityButtonBodge++;

		// Rebuilt every frame so the label follows language changes made anywhere, e.g. "English
		// [en-GB]" style text from the language and culture.
		m_languageText.text = PTLanguages.GetCurrentLanguage().ToString() + " [" + PTLanguages.GetCurrentCulture() + "]";
	}
	/// <summary>
	/// Screens are activated by their registered name strings; a wrong name is not caught here.
	/// </summary>
	public void DevFEButtonPressed()
	{
		PTUIScreenManager.ActivateScreen("DevMissions");
	}

	public void RealFEButtonPressed()
	{
		PTUIScreenManager.ActivateScreen("Home");
	}

	//=========================================================================
	
	//-------------------------------------------------------------------------
	public void ResetAchievements()
	{
		AchievementManager.GetInstance().ResetAchievements();
	}

	//=========================================================================

	//-------------------------------------------------------------------------
	public void AwardSimpleCollectionToken(int numType)
	{
	}

	//-------------------------------------------------------------------------
	public void ResetEntireCollectionEvent(int numType)
	{
	}

	//-------------------------------------------------------------------------
	public void ShowInfoPanelForCollection(int numType)
	{
	}

	/// <summary>
	/// Flips a static flag on PlayerCarapaceWeapon, so the change reaches every user of that flag;
	/// the label is set only here, not in UpdateUI.
	/// </summary>
	public void ToggleWeaponControl()
	{
		PlayerCarapaceWeapon.ControlToggle = !PlayerCarapaceWeapon.ControlToggle;

		if(PlayerCarapaceWeapon.ControlToggle)
			m_lockToggleText.text = "Type Locking: Enabled";
		else
			m_lockToggleText.text = "Type Locking: Disabled";
	}

	//-------------------------------------------------------------------------
	void UpdateAutoLoadoutButton()
	{
		// Reads the value fresh each time so the label matches GameData even if something else
		// changed it.
		bool autoLoadoutEnabled = GameData.GetInstance().AutoLoadoutEnabled;
		m_autoLoadoutButtonText.text = (autoLoadoutEnabled) ? "Auto Loadout: ON" : "Auto Loadout: OFF";
	}

	/// <summary>
	/// Toggle handlers read the current value, store its negation, then refresh the label from the
	/// stored value.
	/// </summary>
	public void AutoLoadoutToggle()
	{
		bool autoLoadoutEnabled = GameData.GetInstance().AutoLoadoutEnabled;

		// Change the setting
		GameData.GetInstance().AutoLoadoutEnabled = !autoLoadoutEnabled;

		// And update the button
		UpdateAutoLoadoutButton();
	}

	//-------------------------------------------------------------------------
	void UpdateWargearCheatsButton()
	{
		bool wargearCheats = GameData.GetInstance().WargearCheatButtonsEnabled;
		m_wargearCheatsButtonText.text = (wargearCheats) ? "WARGEAR CHEATS: ON" : "WARGEAR CHEATS: OFF";
	}

	public void WargearCheatsToggle()
	{
		bool wargearCheats = GameData.GetInstance().WargearCheatButtonsEnabled;

		// Change the setting
		GameData.GetInstance().WargearCheatButtonsEnabled = !wargearCheats;

		// And update the button
		UpdateWargearCheatsButton();

		// Wargear cheats enabling should force a game save
		GameData.GetInstance().RequestSaveGame();
	}

	//=========================================================================
	public void AddSoftCurrency(int currency)
	{
		// The amount comes from the button's event argument; a save is requested straight after so
		// the grant survives a restart.
		GameData.GetInstance().GetPlayerData().AddCurrency(currency, ECurrencyType.Soft);
		GameData.GetInstance().RequestSaveGame();
	}

	public void AddHardCurrency(int currency)
	{
		GameData.GetInstance().GetPlayerData().AddCurrency(currency, ECurrencyType.Hard);
		GameData.GetInstance().RequestSaveGame();
	}

	public void AddValourMedalCurrency(int currency)
	{
		GameData.GetInstance().GetPlayerData().AddCurrency(currency, ECurrencyType.ValourMedal);
		GameData.GetInstance().RequestSaveGame();
	}

	public void AddConsumables()
	{
		// Covers EConsumable values 0 to 4, adding 9001 of each; values beyond 4 are not touched.
		for (int i = 0; i < 5; ++i)
		{
			GameData.GetInstance().GetConsumables().AddConsumables((EConsumable)i, 9001);
		}
	}

	//-------------------------------------------------------------------------
	public void ResetGameData()
	{
		// Defaults are restored and saved before anything reads player state, so the knight, back
		// end check and labels below all see the reset data.
		GameData.GetInstance().ResetToDefaults();
		GameData.GetInstance().RequestSaveGame();

		// The player's knight is rebuilt from the reset wargear so its look matches the defaults.
		WargearManagers.Get(KnightInstance.Player).RefreshKnight();

		// Back end support is recomputed because it depends on the progress that was just cleared.
		BackEnd.GetInstance().UpdateBackEndSupported();

		// Labels are refreshed here because the reset also changes the settings they show.
		UpdateUI();

		// Sends the player to first-time name entry; since SetIsRenaming is not called, that
		// screen runs in its first-time mode.
		UIActions.GetInstance().GoToScreen("EnterName");
		FrontEnd.GetInstance().ChangeCamera("FEScreen_ViewKnight");
	}

	public void ResetGameData_NoInterventions()
	{
		// Same sequence as ResetGameData, except interventions are disabled after the reset so the
		// defaults don't turn them back on.
		GameData.GetInstance().ResetToDefaults();
		// Set before saving so the disabled flag is part of the saved reset state.
		GameData.GetInstance().InterventionsDisabled = true;
		UpdateInterventionsButton();
		GameData.GetInstance().RequestSaveGame();

		WargearManagers.Get(KnightInstance.Player).RefreshKnight();

		BackEnd.GetInstance().UpdateBackEndSupported();

		UpdateUI();

		UIActions.GetInstance().GoToScreen("EnterName");
		FrontEnd.GetInstance().ChangeCamera("FEScreen_ViewKnight");
	}

	//=========================================================================
	public void QualityButtonPressed()
	{
		//Quality Level Fiddling Code
		if( m_iQualityButtonBodge > 15 )
		{
			// Reached only when more than 15 Process calls have passed since the last change; e.g.
			// two taps within a few frames change the level once, since the counter restarts at 0
			// here.
			m_iQualityButtonBodge = 0;
			EPerformanceLevel ePerf = PerformanceManager.GetPerformanceLevel();
			// Steps one level up through Low, Medium, High, Higher and Ultra, wrapping from Ultra
			// back to Low.
			if( ePerf == EPerformanceLevel.Low )
				ePerf = EPerformanceLevel.Medium;
			else if(ePerf == EPerformanceLevel.Medium)
				ePerf = EPerformanceLevel.High;
			else if(ePerf == EPerformanceLevel.High)
				ePerf = EPerformanceLevel.Higher;
			else if(ePerf == EPerformanceLevel.Higher)
				ePerf = EPerformanceLevel.Ultra;
			else if(ePerf == EPerformanceLevel.Ultra)
				ePerf = EPerformanceLevel.Low;
			
			// Without explicitly setting this, PerformanceManager.ApplyPerformanceSettings will not do anything
			PerformanceManager.SetPerformanceLevel(ePerf);

			// Settings are applied only after the new level has been stored.
			PerformanceManager.ApplyPerformanceSettings();
			// The player's wargear is reinitialised because it depends on the performance level.
			WargearManagers.Get(KnightInstance.Player).Reinit();
			UpdateUI();
		}
	}

	public void ResolutionButtonPressed()
	{
		// Moves one step along EUserResolutionLevels by adding 1 to its integer value; once at
		// Lowest it wraps to Full.
		EUserResolutionLevels eRes = PerformanceManager.GetOutputResolution();
		if(eRes == EUserResolutionLevels.Lowest)
			eRes = EUserResolutionLevels.Full;
		else
			eRes = (EUserResolutionLevels)((int)eRes + 1);
		
		// Without explicitly setting this, PerformanceManager.ApplyPerformanceSettings will sometimes revert to previous level
		PerformanceManager.SetOutputResolution(eRes);
			
		// The new value is stored before applying so ApplyPerformanceSettings picks it up; the
		// label is set from the local value.
		PerformanceManager.ApplyPerformanceSettings();
		UpdateResolutionButton(eRes);
	}

	/// <summary>
	/// Bloom and colour grading toggles only change PerformanceManager settings and request no
	/// save.
	/// </summary>
	public void ToggleBloom()
	{
		bool bEnabled = PerformanceManager.BloomEnabled();
		PerformanceManager.SetBloomEnabled(!bEnabled);

		UpdateBloomButton();
	}

	public void ToggleLUT()
	{
		bool bEnabled = PerformanceManager.ColorGradingEnabled();
		PerformanceManager.SetColorGradingEnabled(!bEnabled);

		UpdateLUTButton();
	}

	/// <summary>
	/// Flips a static flag on BackEndDebug; this screen has no label for it.
	/// </summary>
	public void ToggleDevText()
	{
		bool devTextVisible = BackEndDebug.ShowBackEndDebug;
		BackEndDebug.ShowBackEndDebug = !devTextVisible;
	}

	/// <summary>
	/// Persisted with a save so the setting survives a restart; no label is shown for it.
	/// </summary>
	public void ToggleShowMPDevMenu()
	{
		GameData.GetInstance().ShowMPDevMenu = !GameData.GetInstance().ShowMPDevMenu;
		GameData.GetInstance().RequestSaveGame();
	}
	
	/// <summary>
	/// Wipes all progress and saves it, then selects mission 0 and challenge 0 before starting the
	/// prologue and leaving the front end.
	/// </summary>
	public void PlayPrologue()
	{
		GameData.GetInstance().ResetToDefaults();	
		GameData.GetInstance().RequestSaveGame();

		UIActions_Missions.GetInstance().SetCurrentMission( 0 );
		UIActions_Missions.GetInstance().SetSelectedChallengeIndex( 0 );

		GameData.GetInstance().BeginPrologue();
		FrontEnd.GetInstance().ExitFE();
	}
	
	//-------------------------------------------------------------------------
	void UpdateQualityButton(EPerformanceLevel ePerf)
	{
		m_qualityButton.text = "Perf: " + ePerf.ToString();
	}

	//-------------------------------------------------------------------------
	void UpdateResolutionButton(EUserResolutionLevels eRes)
	{
		// The trailing newline is part of the label text.
		m_resolutionButton.text = "Resolution: " + eRes.ToString() + "\n";
	}

	void UpdateBloomButton()
	{
		m_bloomButton.text = "Allow Bloom: " + (PerformanceManager.BloomEnabled() ? "YES" : "NO");
	}

	void UpdateLUTButton()
	{
		m_lutButton.text = "Allow Color LUT: " + (PerformanceManager.ColorGradingEnabled() ? "YES" : "NO");
	}

	void UpdateAdDebugButton()
	{
		// The advert debug flag lives on the advertising data in GameData, not on
		// PerformanceManager.
		GameDataAdvertising advertData = GameData.GetInstance().GetAdvertisingData();
		m_toggleAdDebugText.text = "Adverts Debug: " + (advertData.IsDebug() ? "On" : "Off");
	}

	//-------------------------------------------------------------------------
	void UpdateFakeMedal()
	{
		// Loads the stored fake medal state into the local fields so the toggle and increment
		// handlers start from saved values.
		m_fakeMedalCounts = GameData.GetInstance().GetPlayerData().GetUseFakeMedalCount();
		m_fakeCampaignMedalCount = GameData.GetInstance().GetPlayerData().GetFakeCampaignMedalCount();
		// The patrol figure is read through GetNumPatrolMedals, while the campaign figure uses the
		// fake getter.
		m_fakePatrolMedalCount = GameData.GetInstance().GetPlayerData().GetNumPatrolMedals();

		// Increment buttons follow the on or off state so counts can only grow while faking is on.
		m_incrFakeCampaignMedalBtn.SetInteractable(m_fakeMedalCounts);
		m_incrFakePatrolMedalBtn.SetInteractable(m_fakeMedalCounts);

		// Writes the just-read values straight back, keeping player data and the local copies
		// identical.
		GameData.GetInstance().GetPlayerData().SetUseFakeMedalCounts(m_fakeMedalCounts, m_fakeCampaignMedalCount, m_fakePatrolMedalCount);
	}

	//=========================================================================
	public void UnlockAllCustomisation()
	{
		GameData.GetInstance().GetUnlockDefs().UnlockAll();
	}

	/// <summary>
	/// Interventions, HUD, FPS, fake missions and safe zone toggles each save after changing; melee
	/// debug and patrol despawn toggles do not.
	/// </summary>
	public void ToggleInterventions()
	{
		// Toggle the setting
		GameData.GetInstance().InterventionsDisabled = !GameData.GetInstance().InterventionsDisabled;
		UpdateInterventionsButton();

		// Intervention cheats requires a game save
		GameData.GetInstance().RequestSaveGame();
	}

	void UpdateInterventionsButton()
	{
		bool interventionsDisabled = GameData.GetInstance().InterventionsDisabled;
		m_interventionsButtonText.text = "Interventions: " + (interventionsDisabled ? "OFF" : "ON");
	}

	public void ToggleHideHUD()
	{
		GameData.GetInstance().HideHUD = !GameData.GetInstance().HideHUD;
		UpdateHideHUDButton();
		GameData.GetInstance().RequestSaveGame();
	}

	void UpdateHideHUDButton()
	{
		bool hideHUD = GameData.GetInstance().HideHUD;
		m_hideHUDButtonText.text = "HUD: " + (hideHUD ? "HIDDEN" : "ON");
	}

	public void ToggleMeleeDebug()
	{
		GameData.GetInstance().MeleeDebugTextEnabled = !GameData.GetInstance().MeleeDebugTextEnabled;
		UpdateMeleeDebugButton();
	}

	void UpdateMeleeDebugButton()
	{
		bool meleeDebug = GameData.GetInstance().MeleeDebugTextEnabled;
		m_meleeDebugButtonText.text = "Melee Debug Text: " + (meleeDebug ? "ON" : "OFF");
	}

	public void TogglePatrolUnitDespawnAssert()
	{
		GameData.GetInstance().PatrolUnitDespawnAssertEnabled = !GameData.GetInstance().PatrolUnitDespawnAssertEnabled;
		UpdatePatrolUnitDespawnAssert();
	}

	void UpdatePatrolUnitDespawnAssert()
	{
		bool patrolUnitDespawnAssert = GameData.GetInstance().PatrolUnitDespawnAssertEnabled;
		m_togglePatrolUnitDespawnDebugButtonText.text = "Toggle Patrol Unit Despawn: " + (patrolUnitDespawnAssert ? "ON" : "OFF");
	}

	public void ToggleShowFPS()
	{
		GameData.GetInstance().ShowFPS = !GameData.GetInstance().ShowFPS;
		UpdateShowFPSButton();
		GameData.GetInstance().RequestSaveGame();
	}

	void UpdateShowFPSButton()
	{
		bool showFPS = GameData.GetInstance().ShowFPS;
		m_showFPSButtonText.text = "Show FPS: " + (showFPS ? "ON" : "OFF");
		// The FPS display is found under the global root each time and switched on or off with the
		// setting.
		GameObject perfFps = FindGlobalGameObjectByName("Debug_PerformanceCanvas");
		perfFps.SetActive(showFPS);
	}

	public void ToggleFakeMissions()
	{
		GameData.GetInstance().FakeMissionsEnabled = !GameData.GetInstance().FakeMissionsEnabled;
		UpdateFakeMissionsButton();
		GameData.GetInstance().RequestSaveGame();
	}

	void UpdateFakeMissionsButton()
	{
		bool enabled = GameData.GetInstance().FakeMissionsEnabled;
		m_fakeMissionsButtonText.text = "FAKE MISSIONS " + (enabled ? "(ON)" : "(OFF)");
	}

	/// <summary>
	/// Static, so the chosen count is kept across screen instances for the whole session; it starts
	/// at 1.
	/// </summary>
	static int m_unlockMissionCount = 1;
	/// <summary>
	/// Public so the increase and decrease handlers can refresh the label after changing the count.
	/// </summary>
	public void UpdateUnlockXMissionButton()
	{
		m_unlockXMissionsText.text = "Unlock " + m_unlockMissionCount + " Missions";
	}

	public void ShowTouchesToggle()
	{
		// Looked up under the global root on every press rather than cached.
		GameObject mt = FindGlobalGameObjectByName("Debug_MultiTouchDisplay");

		m_showingTouches = !m_showingTouches;
		mt.SetActive(m_showingTouches);

		m_showTouchesButtonText.text = (m_showingTouches) ? "Show Touches: ON" : "Show Touches: OFF";
	}

	public void ShowGameplaySafeZoneToggle()
	{
		GameData.GetInstance().ShowGameplaySafezone = !GameData.GetInstance().ShowGameplaySafezone;
		UpdateGameplaySafeZoneButton();
		GameData.GetInstance().RequestSaveGame();
	}

	void UpdateGameplaySafeZoneButton()
	{
		bool enabled = GameData.GetInstance().ShowGameplaySafezone;
		m_showGameplaySafezoneText.text = "Show Gameplay Safezone In HUD: " + (enabled ? "ON" : "OFF");
	}

	public void RefreshSocialFriendList()
	{
		BackEnd.GetInstance().TestGetFriends();
	}

	public void OpenPatrolSeedTestDialogBtnPressed()
	{
		// The dialog is fetched from the listed dialogs by type name and cast; the cast fails if
		// the listed dialog is of another type.
		UIDialog_DEVSeededPatrolTest dlg = (UIDialog_DEVSeededPatrolTest)PTUIDialogManager.GetListedDialog("UIDialog_DEVSeededPatrolTest");
		
		UIActions.GetInstance().RequestDialog(dlg);
	}

	/// <summary>
	/// Only refreshes the label, which always reads "Not Available" here.
	/// </summary>
	public void ToggleSimulateAskToBuy()
	{
		UpdateSimulateAskToBuyButton();
	}

	void UpdateSimulateAskToBuyButton()
	{
		// This feature only exists on iOS
		m_simulateAskToBuyText.text = "Simulate Ask To Buy: Not Available";
	}

	//-------------------------------------------------------------------------
	public void UnlockAllMissions()
	{
		GameDataUnlocking.UnlockAllMissions();
	}
	
	//-------------------------------------------------------------------------
	public void UnlockAllChallenges()
	{
		GameDataUnlocking.UnlockAllChallenges();
	}
	
	//-------------------------------------------------------------------------
	public void UnlockXAmountMissions()
	{
		// Unlocks the first m_unlockMissionCount missions in order, then recomputes which
		// challenges those unlocks open.
		GameDataUnlocking.UnlockMissionsInOrder(m_unlockMissionCount, true);
		GameDataUnlocking.UpdateChallengeUnlocking();

		// Forces us to update the backend support determination after
		// a 1 second delay without requesting / waiting for callback.
		StartCoroutine(DelayedUpdateBackEndSupported());
	}

	/// <summary>
	/// Runs as a coroutine on this screen, so it stops if the screen's object is disabled or
	/// destroyed within the wait.
	/// </summary>
	IEnumerator DelayedUpdateBackEndSupported()
	{
		// We wait 1 second before checking for backend support in case
		// we need to clear unlocks
		yield return new WaitForSeconds(1.0f);
		// Uses WaitForSeconds, which counts scaled time, so a paused time scale delays this call.
		BackEnd.GetInstance().UpdateBackEndSupported(false, false);
	}

	//-------------------------------------------------------------------------
	public void IncreaseUnlockMissionCount()
	{
		// The count changes by exactly 1 per press and the label is rebuilt from it.
		m_unlockMissionCount += 1;
		UpdateUnlockXMissionButton();
	}

	//-------------------------------------------------------------------------
	public void DecreaseUnlockMissionCount()
	{
		m_unlockMissionCount -= 1;
		UpdateUnlockXMissionButton();
	}

	//-------------------------------------------------------------------------
	public void MarkTestEventCompleted()
	{
		BackEnd.GetInstance().MarkTestEventCompleted();
	}

	//-------------------------------------------------------------------------
	public void RequestGSForPendingRewards()
	{
		ServerRewardManager.GetInstance().RefreshServerRewards();
	}

	public void ToggleAdvertsDebug()
	{
		GameDataAdvertising advertData = GameData.GetInstance().GetAdvertisingData();
		// Flips the flag on the stored advertising data and saves before updating the label.
		advertData.SetIsDebug( !advertData.IsDebug() );
		GameData.GetInstance().RequestSaveGame();

		UpdateAdDebugButton();
	}
	
	/// <summary>
	/// Each provider button passes a fixed name string to SetDebugAdProvider.
	/// </summary>
	public void SetDefaultAds()
	{
		SetDebugAdProvider("Default");
	}
	
	public void SetSupersonicAds()
	{
		SetDebugAdProvider("IronSource");
	}
	
	public void SetAppLovinAds()
	{
		SetDebugAdProvider("AppLovin");
	}

	public void SetChartboostAds()
	{
		SetDebugAdProvider("Chartboost");
	}

	public void SetUnityAdsAds()
	{
		SetDebugAdProvider("UnityAds");
	}

	public void SetAdColonyAds()
	{
		SetDebugAdProvider("AdColony");
	}

	public void SetVungleAds()
	{
		SetDebugAdProvider("Vungle");
	}

	public void SetNoAds()
	{
		SetDebugAdProvider("NoAds");
	}

	/// <summary>
	/// Stores the chosen provider and saves it, then shows a dialog telling the tester the app must
	/// be relaunched for it to apply.
	/// </summary>
	void SetDebugAdProvider( string adProvider )
	{
		GameDataAdvertising advertData = GameData.GetInstance().GetAdvertisingData();
		advertData.SetDebugAdProvider( adProvider );
		GameData.GetInstance().RequestSaveGame();

		PTUIDefaultDialog defaultDialog = PTUIDialogManager.GetDefaultDialog();
		// The reusable definition is bound to the default dialog before its message is set and it
		// is requested.
		m_debugAdvertsDialogDef.SetDialog(defaultDialog);
		m_debugAdvertsDialogDef.SetExtendedMessage("In order to test different advert providers you need to relaunch the app. Press Continue to quit this app.");
		UIActions.GetInstance().RequestDialog(m_debugAdvertsDialogDef);
	}

	public void DisplayRewardedVideoAdvert()
	{
		PTAdvertisingRewardedVideo.DisplayVideoAdvert();
	}

	public void DisplayOfferwall()
	{
		PTAdvertisingOfferwall.DisplayOfferwall();
	}

	public void DisplayInterstitial()
	{
		PTAdvertisingInterstitial.DisplayInterstitialAdvert();
	}

	public void ToggleDailyRewardsDebugUI()
	{
		// Searches loaded objects for the debug panel; if none exists the press does nothing.
		PTDailyRewardsDebugUI dailyRewardDebugUI = UnityEngine.Object.FindObjectOfType<PTDailyRewardsDebugUI>();
		if( dailyRewardDebugUI == null )
		{
			return;
		}

		dailyRewardDebugUI.ToggleVisible();
	}

	public void ExitApplication()
	{
		Application.Quit();
	}

	public void CreateLocalNotification()
	{
		// Generate the display time.
		int numSeconds = 10;
		// Schedules the notification 10 seconds from now in UTC; the same number is used in the
		// confirmation message.
		System.DateTime displayTime = System.DateTime.UtcNow.AddSeconds(numSeconds);

		// Create the extra info.
		Dictionary<string, string> extraInfoDict = new Dictionary<string, string>();
		// The display time as text goes into the extra info, and analytics fields are added under
		// the "TestNotification" name.
		extraInfoDict["Test_Notification"] = displayTime.ToString();
		PTAnalytics.GetInstance().AddAnalyticsToInfoDict( extraInfoDict, "TestNotification" );

		// Make sure there isn't an existing notification in place
		PTNotifications notifications = PTNotifications.GetInstance();
		string notificationTitle = "Test_Notification";
		// Cancels any notification matching this title and time string before creating the new
		// one.
		notifications.CancelNotification(notificationTitle, displayTime.ToString());
		
		// Arguments are id, title, body, a further text, display time, extra info and the title
		// used for cancelling.
		GameData.GetInstance().GetNotifications().CreateNotification(
			"test",
			"TEST NOTIFICATION TITLE",
			"This is a test notification with a longer than average message. Will it display sensibly on Android this time? Will it be expandable, or limited to two lines, or still truncated to a single line???...",
			"test the thing",
			displayTime,
			extraInfoDict,
			notificationTitle );

		// Confirms to the tester, via the reusable dialog definition, how long until the
		// notification appears.
		PTUIDefaultDialog defaultDialog = PTUIDialogManager.GetDefaultDialog();
		m_localNotificationDialogDef.SetDialog(defaultDialog);
		m_localNotificationDialogDef.SetExtendedMessage( System.String.Format( "Local notification will be shown in {0} secs.", numSeconds ) );
		UIActions.GetInstance().RequestDialog(m_localNotificationDialogDef);
	}

	// --- Local IAP Sales Testing ---

	public void KillActiveSales()
	{
		// SaveGameNow is used instead of RequestSaveGame so the sale change is written
		// immediately.
		IAPSaleManager.GetInstance().KillAllSales();

		UpdateIAPSaleText();
		GameData.GetInstance().SaveGameNow();		//Force saving of local sales
	}

	public void CreateFakeSales()
	{
		UpdateIAPSaleText();
		GameData.GetInstance().SaveGameNow();		//Force saving of local sales
	}

	public void CreateMultiplayerSale()
	{
		IAPSaleManager.GetInstance().GenerateMultiplayerIAPSale();

		UpdateIAPSaleText();
		GameData.GetInstance().SaveGameNow();       //Force saving of local sales
	}

	// --- IAP Sales Testing ---
	public void FetchSales()
	{
		// Resuming the campaign manager starts a fetch whose results arrive later, so the label
		// only shows a waiting message.
		DDNACampaignManager.GetInstance().OnResumeApp(); // Force refreshing of campaigns

		// The label is optional here; without it the fetch still runs.
		if (m_iapSaleOutput != null)
		{
			m_iapSaleOutput.text = " IAP SALES STATE:\n" +
				"==========================\n\n" +
				"Fetching sales. Reload screen or hit refresh to see results...";
		}
	}

	/// <summary>
	/// Reloads the sales already held by the manager and shows their state; unlike FetchSales it
	/// does not request new ones.
	/// </summary>
	public void RefreshCurrentSales()
	{
		IAPSaleManager.GetInstance().RefreshLoadedSales();

		UpdateIAPSaleText();
	}

	void UpdateIAPSaleText()
	{
		// Skipped when no output label is assigned.
		if (m_iapSaleOutput != null)
		{
			m_iapSaleOutput.text = IAPSaleManager.GetInstance().DEBUG_GetStateString();
		}
	}

	// --- Timed Environment Testing ---

	public void KillActiveTimedEvents()
	{
		// The campaign log label is updated after each change so it shows the manager's current
		// debug log.
		DDNACampaignManager.GetInstance().KillAllTimedEvents();

		UpdateCampaignManagerText();
	}

	
	public void CreateFakeTimedEvent()
	{
		DDNACampaignManager.GetInstance().DEBUG_GenFakeGWPhotoEvent();

		UpdateCampaignManagerText();
	}
	
	/// <summary>
	/// Starts a refresh like FetchSales; the results appear only after RefreshTimedEvents or
	/// reopening the screen.
	/// </summary>
	public void FetchTimedEvents()
	{
		DDNACampaignManager.GetInstance().OnResumeApp(); // Force refreshing of campaigns

		if (m_abTestOutput != null)
		{
			m_abTestOutput.text = " Fetching Timed Events. Reload screen or hit refresh to see results...";
		}
	}

	public void RefreshTimedEvents()
	{
		DDNACampaignManager.GetInstance().RefreshTimedEvents();

		UpdateCampaignManagerText();
	}

	void UpdateCampaignManagerText()
	{
		m_abTestOutput.text = DDNACampaignManager.GetInstance().DEBUG_GetLog();
	}

	//-------------------------------------------------------------------------
	GameObject FindGlobalGameObjectByName(string gameObjectName)
	{
		// Finds the "[Global]" object by name, then searches its children recursively for the
		// named object.
		return SceneUtil.FindChildGameObjectRecursive(GameObject.Find("[Global]"), gameObjectName);
	}

	public void ToggleFakeMedalCounts()
	{
		// Turning fake counts off also zeroes both counts, so turning them back on starts from 0
		// and 0.
		m_fakeMedalCounts = !m_fakeMedalCounts;
		if( !m_fakeMedalCounts )
		{
			m_fakeCampaignMedalCount = 0;
			m_fakePatrolMedalCount = 0;
		}
				
		m_incrFakeCampaignMedalBtn.SetInteractable( m_fakeMedalCounts );
		m_incrFakePatrolMedalBtn.SetInteractable( m_fakeMedalCounts );

		GameData.GetInstance().GetPlayerData().SetUseFakeMedalCounts(m_fakeMedalCounts, m_fakeCampaignMedalCount, m_fakePatrolMedalCount);
	}

	public void IncreaseFakeCampaignMedalCount()
	{
		// Raises the count by 1 and pushes all three values to player data; e.g. from 2 campaign
		// medals it stores 3 with the current patrol count.
		m_fakeCampaignMedalCount++;
		GameData.GetInstance().GetPlayerData().SetUseFakeMedalCounts(m_fakeMedalCounts, m_fakeCampaignMedalCount, m_fakePatrolMedalCount);
	}

	public void IncreaseFakePatrolMedalCount()
	{
		m_fakePatrolMedalCount++;
		GameData.GetInstance().GetPlayerData().SetUseFakeMedalCounts(m_fakeMedalCounts, m_fakeCampaignMedalCount, m_fakePatrolMedalCount);
	}

	public void ReportPurchaseToAppsFlyer()
	{
		// Builds a test purchase event with fixed values: USD currency, revenue 13.37, quantity 1
		// and a test content id.
		Dictionary<string, string> eventValues = new Dictionary<string, string>();
		eventValues.Add("af_currency", "USD");
		eventValues.Add("af_revenue", "13.37");
		eventValues.Add("af_quantity", "1");                                                     // currently only affects iOS
		eventValues.Add("af_content_id", "purchase_test_item_af");

		// Sends the values as an "af_purchase" event through the attribution library.
		AppsFlyer.trackRichEvent("af_purchase", eventValues);
	}

	public void CycleThroughCloudMigrationPhases()
	{
	}

	private void UpdateMigrationButton()
	{
	}

	//-------------------------------------------------------------------------
	public void UnlockAchievement()
	{
		// Walks the achievements in list order and unlocks only the first one still locked; if all
		// are unlocked nothing is reported.
		AchievementManager am = AchievementManager.GetInstance();

		foreach (Achievement a in am.Achievements)
		{
			if (!a.IsUnlocked)
			{
				a.ReportUnlockedAchievementOnline(true);

				// We've unlocked one
				break;
			}
		}
	}

    public void LogFBAchievements()
    {
        // The callback logs the title and url of each returned achievement when the request
        // succeeds; on failure it logs nothing.
        PTFacebookInterface.RequestAchievementsDelegate achievementsDelegate = delegate (bool success, List<Dictionary<string, object>> result)
        {
			if (success)
			{
				foreach (Dictionary<string, object> achievement in result)
				{
					Debug.Log("Achievement Unlocked: " + achievement["title"] + " url: " + achievement["url"]);
				}
			}
        };

        // The request is asynchronous, so the log lines appear when the callback runs, not when
        // this method returns.
        PTFacebookInterface.GetInstance().GetAchievements(achievementsDelegate);
    }

	public void TestPromotedPurchaseWithRelaunch()
	{
	}

	public void TestPromotedPurchaseNoRelaunch()
	{
	}
}
