/*
 * Turns game happenings into named DeltaDNA events, each a dictionary of parameter names and
 * values; a few store and multiplayer results also go to AppsFlyer. Most RecordEvent_ methods pass
 * alternating names and values to Record, which builds the dictionary and hands it to RecordEvent.
 * RecordEvent, every upload and every AppsFlyer call are skipped while IsInitialised is false. The
 * shared AnalyticsStatsTracker supplies durations and counts, and pause, resume and advert calls
 * keep it up to date. The mission-attempt count survives restarts through the save handlers
 * registered with GameData.
 */
using System;
using System.Collections.Generic;
using DeltaDNA;

/// <summary>
/// The game's analytics: turns what happens in the game into events and records them with
/// DeltaDNA; store purchases and multiplayer results also go to AppsFlyer. The one instance is
/// made by the boot (CreateInstance, Init) and is the PTAnalytics instance as well.
/// </summary>
public class Analytics : PTAnalytics
{
	/// <summary>
	/// Only one system exists; GetAnalyticsServiceState takes a value of it, but its answer does
	/// not depend on which.
	/// </summary>
	public enum AnalyticsSystems
	{
		ddna
	}

	public enum BlockedState
	{
		/// <summary>Not started yet, so nothing is recorded.</summary>
		NotStarted,
		/// <summary>
		/// Returned once this instance is initialised and the DeltaDNA SDK reports that it has
		/// started.
		/// </summary>
		Available
	}

	/// <summary>
	/// Sent as text, under the name offerwallAction, by RecordEvent_OfferwallState.
	/// </summary>
	public enum EOfferwallType
	{
		View,
		Reward
	}

	/// <summary>
	/// Sent as text, under the name supportType, by RecordEvent_Support.
	/// </summary>
	public enum ESupportType
	{
		FAQ
	}

	// The project's AppsFlyer keys are not part of these scripts.
	private const string k_appsFlyerDevKey = "";
	private const string k_appsFlyerAppIDiOS = "";
	private const string k_appsFlyerAppIDAndroid = "";

	/// <summary>
	/// Save key for m_missionAttempts; LoadGame falls back to 0 when the key is absent.
	/// </summary>
	private const string k_missionAttemptsKey = "Analytics.MissionAttempts";

	/// <summary>
	/// The key of a notification's name in its info (read back by PTNotificationResponder).
	/// </summary>
	private const string k_notificationNameKey = "AnalyticsName";

	/// <summary>
	/// Created with the instance, so pause, resume and advert calls reach it even before Init.
	/// </summary>
	private AnalyticsStatsTracker m_statsTracker = new AnalyticsStatsTracker();
	/// <summary>
	/// Set by Init and used only behind IsInitialised checks.
	/// </summary>
	private PTAnalyticsDeltaDNA m_deltaDNAManager;
	private PTAnalyticsAppsFlyer m_appsFlyer;
	/// <summary>
	/// Missions started over the whole game, carried across sessions by SaveGame and LoadGame.
	/// </summary>
	private int m_missionAttempts;

	public PTAnalyticsDeltaDNA DeltaDNAManager
	{
		get { return m_deltaDNAManager; }
	}

	public static void CreateInstance()
	{
		// Replaces any instance already held in the base class's s_instance.
		s_instance = new Analytics();
	}

	/// <summary>
	/// The instance, made here if the boot has not made it yet (events are recorded only once Init
	/// has run).
	/// </summary>
	public static Analytics GetCastedInstance()
	{
		if (s_instance == null)
		{
			CreateInstance();
		}
		// Null if s_instance holds a PTAnalytics of some other type.
		return s_instance as Analytics;
	}

	/// <summary>
	/// Starts DeltaDNA and AppsFlyer; events are recorded from here on.
	/// </summary>
	public override void Init()
	{
		// Both wrappers are created before base.Init. RecordEvent and UploadEvents use
		// m_deltaDNAManager as soon as IsInitialised is true, so it has to exist by then.
		m_deltaDNAManager = new PTAnalyticsDeltaDNA();

		m_appsFlyer = new PTAnalyticsAppsFlyer();
		m_appsFlyer.Init(k_appsFlyerDevKey, k_appsFlyerAppIDiOS, k_appsFlyerAppIDAndroid, DDNA.Instance.UserID);

		base.Init();
	}

	public AnalyticsStatsTracker GetStatsTracker()
	{
		return m_statsTracker;
	}

	public BlockedState GetAnalyticsServiceState(AnalyticsSystems system)
	{
		// The && stops DDNA from being asked before Init. Example: after Init, while
		// DDNA.Instance.HasStarted is still false, the result is NotStarted.
		return IsInitialised() && DDNA.Instance.HasStarted ? BlockedState.Available : BlockedState.NotStarted;
	}

	/// <summary>
	/// A new unique ID, to pair up the events of one thing (a craft, a notification).
	/// </summary>
	public static string GenerateID()
	{
		// A random GUID in its default hyphenated text form, so two calls practically never give
		// the same ID.
		return Guid.NewGuid().ToString();
	}

	/// <summary>
	/// The selected level and challenge, e.g. "FD01_Story"; empty before the game data exists or
	/// when nothing is selected.
	/// </summary>
	public static string GetCurrentMissionName()
	{
		if (!GameData.IsInitialised())
		{
			return string.Empty;
		}

		GameDataChallenge challenge = GameData.GetInstance().GetSelectedChallenge();
		if (challenge == null)
		{
			return string.Empty;
		}

		return challenge.GetLevel().GetID() + "_" + challenge.GetID();
	}

	/// <summary>
	/// The number of missions started is kept in the save.
	/// </summary>
	public void RegisterSaveGameHandler()
	{
		// Hooks LoadGame and SaveGame into GameData's save cycle, so m_missionAttempts is read and
		// written along with the rest of the save.
		GameData.GetInstance().RegisterSaveGameHandlers(LoadGame, SaveGame);
	}

	private void LoadGame(RenleRen kvs)
	{
		m_missionAttempts = kvs.GetInt(k_missionAttemptsKey, 0);
	}

	private void SaveGame(RenleRen kvs)
	{
		kvs.SetInt(k_missionAttemptsKey, m_missionAttempts);
	}

	/// <summary>
	/// Hands the event to DeltaDNA once analytics has started.
	/// </summary>
	public override void RecordEvent(string eventName, Dictionary<string, object> eventParams)
	{
		// Events that arrive before Init are dropped, not queued.
		if (IsInitialised())
		{
			m_deltaDNAManager.RecordEvent(eventName, eventParams);
		}
	}

	private void Record(string eventName, params object[] namesAndValues)
	{
		Dictionary<string, object> eventParams = new Dictionary<string, object>();
		// Reads namesAndValues as name, value, name, value, and each name must be a string or the
		// cast throws. A trailing name without a value is ignored, and a repeated name keeps its
		// last value: Record("e", "a", 1, "b", 2, "a", 3, "c") records a = 3, b = 2. With no
		// pairs, the event is recorded with an empty dictionary.
		for (int i = 0; i + 1 < namesAndValues.Length; i += 2)
		{
			eventParams[(string)namesAndValues[i]] = namesAndValues[i + 1];
		}
		RecordEvent(eventName, eventParams);
	}

	private void TrackWithAppsFlyer(string eventName, Dictionary<string, string> eventValues)
	{
		if (IsInitialised())
		{
			// Calls the AppsFlyer SDK directly instead of going through m_appsFlyer, but only
			// after Init.
			AppsFlyer.trackRichEvent(eventName, eventValues);
		}
	}

	// ---------------------------------------------------------------- application

	public void OnApplicationPaused()
	{
		// The tracker is told first. Queued events are then uploaded at once while the app goes to
		// the background.
		m_statsTracker.OnApplicationPaused();
		UploadEvents();
	}

	public void OnApplicationResume()
	{
		m_statsTracker.OnApplicationResumed();
	}

	public void OnApplicationQuit()
	{
		// Sends anything still queued before the process ends.
		UploadEvents();
	}

	private void UploadEvents()
	{
		if (IsInitialised())
		{
			m_deltaDNAManager.UploadNow();
		}
	}

	public void RecordEvent_ApplicationPaused(bool paused)
	{
		Record(paused ? "gamePaused" : "gameResumed", "missionName", GetCurrentMissionName());
	}

	public void RecordEvent_ApplicationQuit()
	{
		// inMission is the tracker's answer to whether a level is under way when the game ends.
		Record("gameEnded", "inMission", m_statsTracker.IsInLevel(), "missionName", GetCurrentMissionName());
	}

	public void RecordEvent_CrashLastSession(string reason, string screen)
	{
		Record("crashLastSession", "crashReason", reason, "screenName", screen);
	}

	public void RecordEvent_FrontEnd()
	{
		Record("frontEndEntered", "secondsSinceStart", m_statsTracker.GetTimeToFrontEnd());
	}

	public void RecordEvent_PrePrologue(int imagesShown)
	{
		Record("prePrologue", "imagesShown", imagesShown);
	}

	public void RecordEvent_UIInteraction(string uiName, bool used)
	{
		// The bool is sent as the text "used" or "shown".
		Record("uiInteraction", "UIName", uiName, "UIAction", used ? "used" : "shown");
	}

	// ---------------------------------------------------------------- tutorials

	public void RecordEvent_TutorialStarted(string tutorialName)
	{
		Record("tutorialStarted", "tutorialName", tutorialName);
	}

	public void RecordEvent_Tutorial(string tutorialName)
	{
		// durationSeconds is read from the stats tracker at the moment the tutorial is completed.
		Record("tutorialCompleted", "tutorialName", tutorialName, "durationSeconds", m_statsTracker.GetTutorialDuration());
	}

	public void RecordEvent_TutorialAborted(string tutorialName, string reason)
	{
		Record("tutorialAborted", "tutorialName", tutorialName, "reason", reason);
	}

	// ---------------------------------------------------------------- missions

	public void RecordEvent_MissionStarted()
	{
		// Incremented before recording, so the first mission ever started reports missionAttempts
		// 1. The new count reaches the save only when GameData next saves.
		m_missionAttempts++;
		Record("missionStarted", "missionName", GetCurrentMissionName(), "missionAttempts", m_missionAttempts);
	}

	public void RecordEvent_MissionCheckpoint()
	{
		// checkpoints is whatever count the tracker holds for Checkpoints at this moment.
		Record("missionCheckpoint", "missionName", GetCurrentMissionName(),
			"checkpoints", m_statsTracker.GetCount(AnalyticsStatsTracker.ECount.Checkpoints));
	}

	public void RecordEvent_MissionCompleted()
	{
		RecordMissionEnd("missionCompleted");
	}

	public void RecordEvent_MissionFailed()
	{
		RecordMissionEnd("missionFailed");
	}

	public void RecordEvent_MissionAbandoned()
	{
		RecordMissionEnd("missionAbandoned");
	}

	/// <summary>
	/// The mission's loading time and frame rate.
	/// </summary>
	public void RecordEvent_MissionBenchmark()
	{
		Record("missionBenchmark", "missionName", GetCurrentMissionName(),
			"loadingSeconds", m_statsTracker.GetMissionLoadingDuration(),
			"averageFPS", m_statsTracker.GetAverageFramerate());
	}

	/// <summary>
	/// Shared by the completed, failed and abandoned events, so the three outcomes carry the same
	/// parameters and differ only in the event name. Every count is read from the tracker while the
	/// event is built.
	/// </summary>
	private void RecordMissionEnd(string eventName)
	{
		AnalyticsStatsTracker t = m_statsTracker;
		Record(eventName, "missionName", GetCurrentMissionName(),
			"durationSeconds", t.GetLevelDuration(),
			"kills", t.GetCount(AnalyticsStatsTracker.ECount.Kills),
			"playerKills", t.GetCount(AnalyticsStatsTracker.ECount.PlayerKills),
			"cannonUses", t.GetCount(AnalyticsStatsTracker.ECount.CannonUses),
			"cannonUsesDualTouch", t.GetCount(AnalyticsStatsTracker.ECount.CannonUsesDualTouch),
			"cannonUsesForceTouch", t.GetCount(AnalyticsStatsTracker.ECount.CannonUsesForceTouch),
			"shieldUses", t.GetCount(AnalyticsStatsTracker.ECount.ShieldUses),
			"carapaceUses", t.GetCount(AnalyticsStatsTracker.ECount.CarapaceUses),
			"overheats", t.GetCount(AnalyticsStatsTracker.ECount.Overheats),
			"shootingBursts", t.GetCount(AnalyticsStatsTracker.ECount.BasicShootingBursts));
	}

	public void RecordEvent_Overheat()
	{
		Record("weaponOverheated", "missionName", GetCurrentMissionName());
	}

	public void RecordEvent_BlessingUsed()
	{
		GameDataConsumables consumables = GameData.GetInstance().GetConsumables();
		List<object> active = new List<object>();
		// Walks the enum values from BoostXP to BoostKnight inclusive, so it relies on the boosts
		// being declared as one run; any consumable declared between them is checked as well.
		for (EConsumable c = EConsumable.BoostXP; c <= EConsumable.BoostKnight; c++)
		{
			if (consumables.IsCurrentlyActive(c))
			{
				active.Add(c.ToString());
			}
		}
		// blessings is a list of the names of the boosts active right now; it is empty if none are
		// active.
		Record("blessingUsed", "missionName", GetCurrentMissionName(), "blessings", active);
	}

	public void RecordEvent_ChallengeEnded(string rewardSource, string timeStampRef, int rankTier, string playerID, int leaderboardRank)
	{
		Record("challengeEnded", "rewardSource", rewardSource, "challengeRef", timeStampRef,
			"rankTier", rankTier, "playerID", playerID, "leaderboardRank", leaderboardRank);
	}

	public void ReportMultiplayerMatchStarted(string difficulty, string opponentIndex, string seasonIndex)
	{
		Record("multiplayerMatchStarted", "opponentDifficulty", difficulty, "opponentIndex", opponentIndex, "seasonIndex", seasonIndex);
	}

	public void ReportMultiplayerMatchResultToAppsFlyer(bool playerWon)
	{
		// The result is sent as the text "won" or "lost".
		Dictionary<string, string> values = new Dictionary<string, string>();
		values.Add("result", playerWon ? "won" : "lost");
		TrackWithAppsFlyer("multiplayer_match_result", values);
	}

	// ---------------------------------------------------------------- progress

	public void RecordEvent_LevelUp(int playerLevel)
	{
		Record("levelUp", "userLevel", playerLevel);
	}

	public void RecordEvent_NameUpdated(string knightName)
	{
		Record("nameUpdated", "knightName", knightName);
	}

	public void RecordEvent_QuestActivated(QuestSlot slot)
	{
		RecordQuest("questActivated", slot);
	}

	public void RecordEvent_QuestCompleted(QuestSlot slot)
	{
		RecordQuest("questCompleted", slot);
	}

	private void RecordQuest(string eventName, QuestSlot slot)
	{
		QuestTypeBase quest = slot.GetQuest();
		// A slot with no quest still records an event, with an empty questID and a targetCount of
		// 0. The slot itself must not be null.
		Record(eventName, "questSlot", slot.GetQuestSlotType().ToString(),
			"questID", quest != null ? quest.GetQuestDefID() : string.Empty,
			"targetCount", quest != null ? quest.GetTargetCount() : 0);
	}

	public void RecordEvent_WargearUpdated(InventoryItem item)
	{
		Record("wargearUpdated", "itemName", item.GetFullStrNameById(), "itemSlot", item.GetSlot().ToString(),
			"itemQuality", item.GetQuality().ToString(), "gearScore", item.CalcGearScore());
	}

	public void RecordEvent_Customisation(KnightState knight)
	{
		Record("customisationUpdated", "livery", knight.CurrentSpecialLivery, "trimColour", knight.CurrentTrimColor,
			"pattern", knight.CurrentPattern, "emblem", knight.CurrentEmblem);
	}

	// ---------------------------------------------------------------- economy

	/// <summary>
	/// What was spent and received, with the transaction's IDs.
	/// </summary>
	public void RecordEvent_Transaction(PTDeltaDNATransaction transaction, bool firstTimePurchase = false)
	{
		// Built directly rather than through Record, because transactorID is added only when
		// present.
		Dictionary<string, object> eventParams = new Dictionary<string, object>();
		eventParams["transactionName"] = transaction.GetTransactionName();
		eventParams["transactionID"] = transaction.GetTransactionID();
		eventParams["transactionType"] = transaction.GetTransactionType().ToString();
		eventParams["productID"] = transaction.GetProductID();
		// A null transactor leaves the key out instead of sending a null value.
		if (transaction.GetTransactorID() != null)
		{
			eventParams["transactorID"] = transaction.GetTransactorID();
		}
		eventParams["productsSpent"] = ProductsToParams(transaction.GetProductsSpent());
		eventParams["productsReceived"] = ProductsToParams(transaction.GetProductsReceived());
		// The firstTimePurchase flag is sent under the name isInitiator.
		eventParams["isInitiator"] = firstTimePurchase;
		RecordEvent("transaction", eventParams);
	}

	public void RecordEvent_PurchaseStarted(PTIAPItem item, PTIAPs.ERestoringState restoreState)
	{
		// A null item still records the event, with an empty productID.
		Record("purchaseStarted", "productID", item != null ? item.StoreConnectID : string.Empty, "restoreState", restoreState.ToString());
	}

	public void RecordEvent_PurchaseEnded(PTIAPItem item, PTIAPs.ERestoringState restoreState)
	{
		Record("purchaseEnded", "productID", item != null ? item.StoreConnectID : string.Empty, "restoreState", restoreState.ToString());
	}

	public void RecordEvent_PurchaseError(string error, string responseCode)
	{
		Record("purchaseError", "error", error, "responseCode", responseCode);
	}

	/// <summary>
	/// A store purchase, for AppsFlyer's revenue reports.
	/// </summary>
	public void ReportIAPPurchaseToAppsFlyer(string transactionID, string receipt, string receiptSignature, string productID, string price, string currencyCode)
	{
		Dictionary<string, string> values = new Dictionary<string, string>();
		// Price and currency are passed on as the strings the caller gave, and the quantity is
		// always one.
		values.Add("af_revenue", price);
		values.Add("af_currency", currencyCode);
		values.Add("af_quantity", "1");
		values.Add("af_content_id", productID);
		values.Add("af_order_id", transactionID);
		TrackWithAppsFlyer("af_purchase", values);
	}

	public void RecordEvent_OfferwallState(EOfferwallType type, string location, int reward, int visits, int successes)
	{
		Record("offerwall", "offerwallAction", type.ToString(), "location", location, "reward", reward,
			"visits", visits, "successes", successes);
	}

	// ---------------------------------------------------------------- video adverts

	public void RecordEvent_AdVideoStarted(string location, string missionName = "")
	{
		// Tells the tracker about the advert and also records the event.
		m_statsTracker.OnVideoAdvertStarted();
		Record("adVideoStarted", "adLocation", location, "missionName", missionName);
	}

	public void RecordEvent_AdVideoFinished(string location, bool rewarded, string missionName = "")
	{
		m_statsTracker.OnVideoAdvertFinished();
		Record("adVideoFinished", "adLocation", location, "adRewarded", rewarded, "missionName", missionName);
	}

	/// <summary>
	/// Tells only the tracker; no event is recorded.
	/// </summary>
	public override void OnVideoAdvertStarted()
	{
		m_statsTracker.OnVideoAdvertStarted();
	}

	public override void OnVideoAdvertFinished()
	{
		m_statsTracker.OnVideoAdvertFinished();
	}

	// ---------------------------------------------------------------- notifications and interventions

	/// <summary>
	/// Names the notification in its info, so the event recorded when it is opened says which it was.
	/// </summary>
	public override void AddAnalyticsToInfoDict(IDictionary<string, string> userInfoDictionary, string notificationName)
	{
		// A null dictionary is left alone. The notification then carries no name, and the event
		// recorded when it is opened reports an empty one.
		if (userInfoDictionary != null)
		{
			userInfoDictionary[k_notificationNameKey] = notificationName;
		}
	}

	public override void RecordEvent_NotificationSentLocal(string notificationName, string notificationID)
	{
		Record("notificationSent", "notificationName", notificationName, "notificationID", notificationID);
	}

	public override void OnLocalNotificationOpened(IDictionary<string, string> userInfoDictionary)
	{
		string notificationName;
		// When the key is missing, TryGetValue leaves notificationName null, and it is recorded as
		// an empty string. A null dictionary would throw here.
		userInfoDictionary.TryGetValue(k_notificationNameKey, out notificationName);
		Record("notificationOpened", "notificationName", notificationName ?? string.Empty);
	}

	public override void RecordEvent_InterventionDealActivated(string dealName)
	{
		Record("interventionDealActivated", "dealName", dealName);
	}

	public override void RecordEvent_InterventionDealExpired(string dealName)
	{
		Record("interventionDealExpired", "dealName", dealName);
	}

	// ---------------------------------------------------------------- social and services

	public void RecordEvent_SocialConnect(PTAnalyticsDeltaDNA.ESocialPlatform platform, string userName, string userID)
	{
		Record("socialConnect", "socialPlatform", platform.ToString(), "socialUserName", userName, "socialUserID", userID);
	}

	public void RecordEvent_SocialReward(PTAnalyticsDeltaDNA.ESocialPlatform platform, PTDeltaDNAReward reward)
	{
		// The reward is nested as its own dictionary, with its products in the layout that
		// ProductsToParams builds.
		Dictionary<string, object> rewardParams = new Dictionary<string, object>();
		rewardParams["rewardName"] = reward.GetRewardName();
		rewardParams["rewardProducts"] = ProductsToParams(reward.GetRewardProducts());
		Record("socialReward", "socialPlatform", platform.ToString(), "reward", rewardParams);
	}

	public void RecordEvent_FacebookInviteFriends(string friendsKind, int count)
	{
		Record("facebookInviteFriends", "friendsKind", friendsKind, "friendCount", count);
	}

	public void RecordEvent_GameSparksConnect(string loginType, string userID)
	{
		Record("gameSparksConnect", "loginType", loginType, "gameSparksUserID", userID);
	}

	public void RecordEvent_CloudConflictDialogShown(string action)
	{
		Record("cloudConflict", "action", action);
	}

	public void RecordEvent_CloudSaveDataLoad(string phase, string store, bool match, string reason, int version)
	{
		// A null reason is sent as an empty string.
		Record("cloudSaveDataLoad", "phase", phase, "store", store, "match", match, "reason", reason ?? string.Empty, "saveVersion", version);
	}

	public void RecordEvent_Support(ESupportType type, string answer)
	{
		Record("support", "supportType", type.ToString(), "helpful", answer);
	}

	// ---------------------------------------------------------------- photo mode

	public void RecordEvent_PhotoModeEntered(string from)
	{
		Record("photoModeEntered", "source", from);
	}

	public void RecordEvent_PhotoModePhotoTaken()
	{
		// With no parameters, the event goes out with an empty dictionary.
		Record("photoModePhotoTaken");
	}

	public void RecordEvent_PhotoModePlayCinematic()
	{
		Record("photoModePlayCinematic");
	}

	public void RecordEvent_PhotoModeARKnightPlaced(float secondsToPlace)
	{
		Record("photoModeARKnightPlaced", "secondsToPlace", secondsToPlace);
	}

	public void RecordEvent_PhotoModePhotoShareInit(string platform)
	{
		Record("photoModeShareStarted", "socialPlatform", platform);
	}

	public void RecordEvent_PhotoModePhotoShareSuccess(string platform)
	{
		Record("photoModeShareSucceeded", "socialPlatform", platform);
	}

	public void RecordEvent_PhotoModePhotoShareFailure(string platform, string error)
	{
		Record("photoModeShareFailed", "socialPlatform", platform, "error", error);
	}

	// ---------------------------------------------------------------- helpers

	/// <summary>
	/// DeltaDNA's products layout: a real currency, a list of virtual currencies and a list of
	/// items, each present only when there is something in it.
	/// </summary>
	private static Dictionary<string, object> ProductsToParams(PTDeltaDNAProducts products)
	{
		Dictionary<string, object> result = new Dictionary<string, object>();
		// A null products gives an empty dictionary, so a transaction with nothing spent or
		// received still has both keys.
		if (products == null)
		{
			return result;
		}

		PTDeltaDNARealCurrency realCurrency = products.GetRealCurrency();
		if (realCurrency != null)
		{
			Dictionary<string, object> real = new Dictionary<string, object>();
			// The real currency type is sent as stored, while the virtual currency type below is
			// turned into text.
			real["realCurrencyType"] = realCurrency.CurrencyType;
			real["realCurrencyAmount"] = realCurrency.CurrencyAmount;
			result["realCurrency"] = real;
		}

		// Both lists are read without a null check, so GetVirtualCurrencies and GetItems must
		// return lists, even if empty.
		if (products.GetVirtualCurrencies().Count > 0)
		{
			List<object> currencies = new List<object>();
			foreach (PTDeltaDNAVirtualCurrency currency in products.GetVirtualCurrencies())
			{
				Dictionary<string, object> virtualCurrency = new Dictionary<string, object>();
				virtualCurrency["virtualCurrencyName"] = currency.CurrencyName;
				virtualCurrency["virtualCurrencyType"] = currency.CurrencyType.ToString();
				virtualCurrency["virtualCurrencyAmount"] = currency.CurrencyAmount;
				// Each entry is wrapped in a one-key dictionary. Two currencies give a list of two
				// {virtualCurrency: {...}} entries, not a flat list of the inner dictionaries.
				currencies.Add(new Dictionary<string, object> { { "virtualCurrency", virtualCurrency } });
			}
			result["virtualCurrencies"] = currencies;
		}

		if (products.GetItems().Count > 0)
		{
			List<object> items = new List<object>();
			foreach (PTDeltaDNAItem item in products.GetItems())
			{
				Dictionary<string, object> itemParams = new Dictionary<string, object>();
				itemParams["itemName"] = item.ItemName;
				itemParams["itemType"] = item.ItemType;
				itemParams["itemAmount"] = item.ItemAmount;
				// Items are wrapped the same way, each under the key item.
				items.Add(new Dictionary<string, object> { { "item", itemParams } });
			}
			result["items"] = items;
		}

		return result;
	}
}
