using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The player's own progress: level and XP, currencies, VIP tokens, knight name, structural
/// integrity, the supply run and valour chest state, daily reward bookkeeping and one-off flags.
/// Everything is kept in the save game under "Player." keys through the handlers registered with
/// GameData.
/// </summary>
public class GameDataPlayer
{
	public delegate void OnIntegrityCheckOKDelegate();

	private const string k_strDefaultKnightName = "Knight";
	private const int k_iNumSupplyRunRewards = 6;

	private int m_level = 1;
	private int m_xp;
	private int[] m_currency = new int[(int)ECurrencyType.Count];
	/// <summary>
	/// Running totals of every amount added and spent, per currency. A balance that does not match
	/// them was changed outside the game (see CheatDetectionUtil).
	/// </summary>
	private int[] m_currencyEarned = new int[(int)ECurrencyType.Count];
	private int[] m_currencySpent = new int[(int)ECurrencyType.Count];
	private int m_vipTokens;
	private int m_vipLevel;
	private bool m_newVIP;

	private string m_knightName = k_strDefaultKnightName;
	private bool m_doneNameEntry;
	private bool m_doneCrafting;
	private string m_lastSocialLoginType = "None";
	private bool m_hasRecievedFacebookIncentive;
	private bool m_hasSyncedLeaderboards;
	private bool m_hasEverCancelledGPGSLogin;

	private int m_numPatrolMedals;
	private bool m_useFakeMedalCounts;
	private int m_fakeCampaignMedalCount;
	private int m_fakePatrolMedalCount;

	private float m_structuralIntegrity = 1.0f;
	/// <summary>
	/// A reduction shown before it is applied (the pause menu); below 0 when none is shown.
	/// </summary>
	private float m_previewedIntegrity = -1.0f;
	private DateTime m_lastIntegrityUpdate = DateTime.MinValue;

	private bool m_purchasedFirstPremiumCrate;
	private string m_supplyDropCratesToCollect = "-1";
	private int m_salvageSpinCostIndex;
	private int m_supplyRunSeed;
	private DateTime m_lastTimeSupplyRunReseted = DateTime.MinValue;
	private GameDataTimer m_supplyRunTimer = new GameDataTimer();
	private bool m_hasUsedSupplyRunBefore;
	private bool[] m_supplyRunRewardCollected = new bool[k_iNumSupplyRunRewards];
	private int[] m_valourChestsCollectCounts = new int[0];
	private bool[] m_valourChestsFullyCollected = new bool[0];
	private int m_lastValourCrateSeed;
	private int m_offerwallPendingGold;

	private int m_revivesUsed;
	private int m_consecutiveFailures;
	private float m_missionTimePlayed;
	private bool m_firstTimeUseCarapaceDynamicTutShown;
	private List<string> m_everOwnedSubTypes = new List<string>();

	private bool m_drServerRewardsActive;
	private int m_drLastRewardIndexReg = -1;
	private int m_drLastRewardIndexVIP = -1;
	private int m_drNextQueryTime;
	private int m_drNextConnectReminderTime;
	private int m_drDevTimeshift;

	private PlayerStats m_stats = new PlayerStats();

	public bool HasClaimedAValorChest;
	public bool HasReceivedFreeValorMedals;
	public bool HasSeenMultiplayerAdviceLong;
	public DateTime LastTimeSawMultiplayerRecActivity = DateTime.MinValue;
	public DateTime LastTimeStartedMultiplayerMatch = DateTime.MinValue;

	public GameDataPlayer()
	{
		GameData.GetInstance().RegisterSaveGameHandlers(Load, Save);
	}

	#region Level and XP
	public int GetCurrentLevel()
	{
		return m_level;
	}

	public void SetCurrentLevel(int level)
	{
		m_level = Mathf.Clamp(level, 1, GameDataLevelling.GetPlayerLevelCap());
		m_xp = 0;
		GameData.GetInstance().GetMainKnightState().Level = m_level;
	}

	/// <summary>
	/// XP earned inside the current level.
	/// </summary>
	public int GetCurrentXP()
	{
		return m_xp;
	}

	/// <summary>
	/// XP needed to go from this level to the next.
	/// </summary>
	public int GetXPInLevel(int level)
	{
		return GameData.GetInstance().GetLevellingData().GetPlayerScalingData(level, false).iXPToLevel;
	}

	public int CalcCumulativeXP(int level, int xpInLevel)
	{
		return GameData.GetInstance().GetLevellingData().GetPlayerScalingData(level, false).iCumulativeXPToThisLevel + xpInLevel;
	}

	public int GetTotalCumulativeXP()
	{
		return CalcCumulativeXP(m_level, m_xp);
	}

	public int CalcLevelFromCumulativeXP(int cumulativeXP)
	{
		GameDataLevelling levelling = GameData.GetInstance().GetLevellingData();
		int level = 1;
		while (level < GameDataLevelling.GetPlayerLevelCap() && levelling.GetPlayerScalingData(level + 1, false).iCumulativeXPToThisLevel <= cumulativeXP)
		{
			level++;
		}
		return level;
	}

	/// <summary>
	/// Adds XP and moves up as many levels as it covers. At the level cap the XP stays at the cap's
	/// bar. Returns true when the level went up.
	/// </summary>
	public bool AddXPAndCheckForLevelUp(int xp)
	{
		int previousLevel = m_level;
		int cumulativeXP = GetTotalCumulativeXP() + Mathf.Max(0, xp);

		m_level = CalcLevelFromCumulativeXP(cumulativeXP);
		m_xp = cumulativeXP - CalcCumulativeXP(m_level, 0);
		if (m_level == GameDataLevelling.GetPlayerLevelCap())
		{
			m_xp = Mathf.Min(m_xp, GetXPInLevel(m_level));
		}

		GameData.GetInstance().GetMainKnightState().Level = m_level;
		return m_level > previousLevel;
	}
	#endregion

	#region Currency
	public int GetCurrency(ECurrencyType type)
	{
		return m_currency[(int)type];
	}

	public void AddCurrency(int amount, ECurrencyType type)
	{
		if (amount <= 0 || type == ECurrencyType.Count)
		{
			return;
		}

		m_currency[(int)type] += amount;
		m_currencyEarned[(int)type] += amount;
		GameData.GetInstance().RequestSaveGame();
	}

	/// <summary>
	/// Takes the amount off when the player holds enough of it. Returns false, and takes nothing,
	/// when the player is short.
	/// </summary>
	public bool SubtractCurrency(int amount, ECurrencyType type)
	{
		if (amount < 0 || type == ECurrencyType.Count || m_currency[(int)type] < amount)
		{
			return false;
		}

		m_currency[(int)type] -= amount;
		m_currencySpent[(int)type] += amount;
		GameData.GetInstance().RequestSaveGame();
		return true;
	}

	/// <summary>
	/// True when the balance is what the recorded earnings and spending add up to.
	/// </summary>
	public bool IsCurrencyBalanceConsistent(ECurrencyType type)
	{
		return m_currency[(int)type] == m_currencyEarned[(int)type] - m_currencySpent[(int)type];
	}
	#endregion

	#region VIP
	public int GetVIPLevel()
	{
		return m_vipLevel;
	}

	public int GetVIPTokens()
	{
		return m_vipTokens;
	}

	/// <summary>
	/// The VIP level is the highest benefit level whose UnlockAt the tokens reach. Going up a level
	/// raises the new-VIP flag until the VIP screen clears it.
	/// </summary>
	public void AddVIPTokens(int count)
	{
		m_vipTokens += Mathf.Max(0, count);

		int newLevel = CalcVIPLevel(m_vipTokens);
		if (newLevel > m_vipLevel)
		{
			m_newVIP = true;
		}
		m_vipLevel = newLevel;
		GameData.GetInstance().RequestSaveGame();
	}

	private static int CalcVIPLevel(int tokens)
	{
		int level = 0;
		var benefits = CoreValues.Get().VIPBens;
		for (int i = 1; i < benefits.Count; i++)
		{
			if (tokens >= benefits[i].UnlockAt)
			{
				level = i;
			}
		}
		return level;
	}

	public bool GetNewVIP()
	{
		return m_newVIP;
	}

	public void ClearNewVIP()
	{
		m_newVIP = false;
	}
	#endregion

	#region Name, social and one-off flags
	public string GetKnightName()
	{
		return m_knightName;
	}

	public void SetKnightName(string name)
	{
		m_knightName = string.IsNullOrEmpty(name) ? k_strDefaultKnightName : name;
		GameData.GetInstance().RequestSaveGame();
	}

	public string GetDefaultKnightName()
	{
		return k_strDefaultKnightName;
	}

	public bool GetDoneNameEntry()
	{
		return m_doneNameEntry;
	}

	public void SetDoneNameEntry()
	{
		m_doneNameEntry = true;
		GameData.GetInstance().RequestSaveGame();
	}

	public bool GetDoneCrafting()
	{
		return m_doneCrafting;
	}

	public void SetDoneCrafting()
	{
		m_doneCrafting = true;
		GameData.GetInstance().RequestSaveGame();
	}

	public string GetLastSocialLoginType()
	{
		return m_lastSocialLoginType;
	}

	public void SetLastSocialLoginType(string loginType)
	{
		m_lastSocialLoginType = loginType;
		GameData.GetInstance().RequestSaveGame();
	}

	public bool GetHasRecievedFacebookIncentive()
	{
		return m_hasRecievedFacebookIncentive;
	}

	public void SetHasRecievedFacebookIncentive()
	{
		m_hasRecievedFacebookIncentive = true;
	}

	public bool HasSyncedLeaderboards()
	{
		return m_hasSyncedLeaderboards;
	}

	public void SetHasSyncedLeaderboards()
	{
		m_hasSyncedLeaderboards = true;
		GameData.GetInstance().RequestSaveGame();
	}

	public void SetHasEverCancelledGPGSLogin(bool cancelled)
	{
		m_hasEverCancelledGPGSLogin = cancelled;
		GameData.GetInstance().RequestSaveGame();
	}

	public bool GetHasFirstTimeUseCarapaceDynamicTutBeenShown()
	{
		return m_firstTimeUseCarapaceDynamicTutShown;
	}

	public void SetFirsttimeUseCarapaceDynamicTutShown(bool shown)
	{
		m_firstTimeUseCarapaceDynamicTutShown = shown;
	}

	public bool HasEverOwnedAPowerFist()
	{
		return HasEverOwned(ItemSubType.PowerFist);
	}

	public bool HasEverOwnedALightningCannon()
	{
		return HasEverOwned(ItemSubType.LightningCannon);
	}

	public bool HasEverOwnedAGraviton()
	{
		return HasEverOwned(ItemSubType.Graviton);
	}

	private bool HasEverOwned(ItemSubType subType)
	{
		return m_everOwnedSubTypes.Contains(subType.ToString());
	}

	/// <summary>
	/// Called by the inventory for every item it receives, so that the subtypes owned at some point
	/// are remembered after the items are gone.
	/// </summary>
	public void OnItemOwned(InventoryItem item)
	{
		if (!m_everOwnedSubTypes.Contains(item.GetSubType().ToString()))
		{
			m_everOwnedSubTypes.Add(item.GetSubType().ToString());
		}
	}
	#endregion

	#region Stats and gear score
	public PlayerStats GetStats()
	{
		return m_stats;
	}

	public void RecalcStats()
	{
		GameData.GetInstance().GetActiveKnightState().RecalcStats(m_stats);
	}

	/// <summary>
	/// Sum of the gear scores of the items the active knight has equipped.
	/// </summary>
	public int GetGearScore()
	{
		return CalcGearScore(GameData.GetInstance().GetActiveKnightState());
	}

	/// <summary>
	/// As GetGearScore, for the player's own knight even while a loadout swap is active.
	/// </summary>
	public int GetPlayerKnightGearScore()
	{
		return CalcGearScore(GameData.GetInstance().GetMainKnightState());
	}

	private static int CalcGearScore(KnightState knight)
	{
		int gearScore = 0;
		foreach (InventoryItem item in knight.GetEquippedItems())
		{
			gearScore += item.CalcGearScore();
		}
		return gearScore;
	}

	/// <summary>
	/// The share of a blocked attack's damage that gets through: the shield's block value, weakened
	/// when the attacker's level is above the shield's.
	/// </summary>
	public float GetShieldBlockDamageScale(int attackLevel)
	{
		float block = m_stats.m_fShieldBlockValue;
		if (attackLevel > m_stats.m_iShieldBlockLevel)
		{
			block *= (float)m_stats.m_iShieldBlockLevel / attackLevel;
		}
		return Mathf.Clamp01(1.0f - block);
	}
	#endregion

	#region Patrol medals
	public int GetNumPatrolMedals()
	{
		return m_useFakeMedalCounts ? m_fakePatrolMedalCount : m_numPatrolMedals;
	}

	public void IncPatrolMedals()
	{
		m_numPatrolMedals++;
		GameData.GetInstance().RequestSaveGame();
	}

	public void SetUseFakeMedalCounts(bool useFake, int campaignMedals, int patrolMedals)
	{
		m_useFakeMedalCounts = useFake;
		m_fakeCampaignMedalCount = campaignMedals;
		m_fakePatrolMedalCount = patrolMedals;
	}

	public bool GetUseFakeMedalCount()
	{
		return m_useFakeMedalCounts;
	}

	public int GetFakeCampaignMedalCount()
	{
		return m_fakeCampaignMedalCount;
	}
	#endregion

	#region Structural integrity
	/// <summary>
	/// 1 is a whole knight. A previewed reduction is shown in place of the stored value.
	/// </summary>
	public float GetStructuralIntegrity()
	{
		return m_previewedIntegrity >= 0.0f ? m_previewedIntegrity : m_structuralIntegrity;
	}

	/// <summary>
	/// Leaving a mission costs integrity: the most (RAMAXH) with no health left, the least (RAMINH)
	/// at full health.
	/// With previewOnly the result is only shown (GetStructuralIntegrity) until
	/// ResetPreviewedStructuralIntegrity.
	/// </summary>
	public void ReduceStructuralIntegrity(float healthFraction, bool previewOnly = false)
	{
		if (!GameData.GetInstance().IsFeatureUnlocked(GameData.FeatureAccess.IntegrityDegradation))
		{
			return;
		}

		UpdateStructuralIntegrity();
		SI values = CoreValues.Get().StrInt;
		float loss = Mathf.Lerp(values.RAMAXH, values.RAMINH, Mathf.Clamp01(healthFraction));
		float integrity = Mathf.Clamp01(m_structuralIntegrity - loss);

		if (previewOnly)
		{
			m_previewedIntegrity = integrity;
		}
		else
		{
			m_previewedIntegrity = -1.0f;
			m_structuralIntegrity = integrity;
			GameData.GetInstance().RequestSaveGame();
		}
	}

	public void ResetPreviewedStructuralIntegrity()
	{
		m_previewedIntegrity = -1.0f;
	}

	/// <summary>
	/// Integrity repairs itself over real time, one percent every RTPPP seconds. During a mission
	/// (inMission) the time passes without repair.
	/// </summary>
	public void UpdateStructuralIntegrity(bool inMission = false)
	{
		DateTime now = PTAntiCheatTime.GetDeviceDateTimeUTC();
		if (m_lastIntegrityUpdate == DateTime.MinValue || now < m_lastIntegrityUpdate)
		{
			m_lastIntegrityUpdate = now;
			return;
		}

		float seconds = (float)(now - m_lastIntegrityUpdate).TotalSeconds;
		float secondsPerPercent = CoreValues.Get().StrInt.RTPPP;
		if (!inMission && secondsPerPercent > 0.0f && m_structuralIntegrity < 1.0f)
		{
			m_structuralIntegrity = Mathf.Min(1.0f, m_structuralIntegrity + seconds / secondsPerPercent * 0.01f);
		}
		m_lastIntegrityUpdate = now;
	}

	/// <summary>
	/// Below the penalty threshold (TFP) the knight's damage falls off towards LM at no integrity.
	/// Periodic challenges use a whole knight.
	/// </summary>
	public float GetStructuralIntegrityMultiplier()
	{
		if (GameData.GetInstance().IsPeriodicChallengeActive() || !IsStructuralIntegrityBelowPenaltyThreshold())
		{
			return 1.0f;
		}

		SI values = CoreValues.Get().StrInt;
		return Mathf.Lerp(values.LM, 1.0f, m_structuralIntegrity / values.TFP);
	}

	public bool IsStructuralIntegrityBelowPenaltyThreshold()
	{
		return m_structuralIntegrity < CoreValues.Get().StrInt.TFP;
	}

	public bool IsStructuralIntegrityAboveMinimumAllowed()
	{
		return m_structuralIntegrity >= CoreValues.Get().StrInt.MH;
	}

	/// <summary>
	/// A mission may start while the integrity is at or above the minimum (MH); the callback then
	/// runs. Below it the repair dialog offers to repair the knight, and the callback runs once it
	/// has.
	/// </summary>
	public void DoIntegrityCheckForMissionStart(OnIntegrityCheckOKDelegate onIntegrityOK)
	{
		UpdateStructuralIntegrity();
		if (GameData.GetInstance().IsPeriodicChallengeActive() || IsStructuralIntegrityAboveMinimumAllowed())
		{
			onIntegrityOK();
		}
		else
		{
			UIDialog_RepairKnight dialog = (UIDialog_RepairKnight)PTUIDialogManager.GetListedDialog("UIDialog_RepairKnight");
			dialog.SetOnRepaired(onIntegrityOK);
			PTUIDialogManager.QueueDialog(dialog, PTUIDialogManager.BackgroundMode.Blur);
		}
	}

	/// <summary>
	/// The gold that repairs the knight whole: RCPPP for each percentage point missing, at least
	/// RCMin.
	/// </summary>
	public int GetRepairCost()
	{
		SI values = CoreValues.Get().StrInt;
		float points = (1.0f - m_structuralIntegrity) * 100.0f;
		return Mathf.Max(values.RCMin, Mathf.CeilToInt(points * values.RCPPP));
	}

	public void RepairStructuralIntegrity()
	{
		m_structuralIntegrity = 1.0f;
		GameData.GetInstance().RequestSaveGame();
	}
	#endregion

	#region Mission bookkeeping
	/// <summary>
	/// Counts the mission time played.
	/// </summary>
	public void Process(float fTimeStep)
	{
		m_missionTimePlayed += fTimeStep;
	}

	/// <summary>
	/// Counts the missions failed in a row; a success clears the count.
	/// </summary>
	public void UpdateFailureChecker(bool isSuccess)
	{
		m_consecutiveFailures = isSuccess ? 0 : m_consecutiveFailures + 1;
	}

	public bool HasUsedReviveBefore()
	{
		return m_revivesUsed > 0;
	}

	public void UseARevive()
	{
		m_revivesUsed++;
		GameData.GetInstance().RequestSaveGame();
	}
	#endregion

	#region Supply drops, supply run and valour chests
	public bool IsPurchasedFirstPremiumCrate()
	{
		return m_purchasedFirstPremiumCrate;
	}

	public void SetPurchasedFirstPremiumCrate(bool purchased)
	{
		m_purchasedFirstPremiumCrate = purchased;
		GameData.GetInstance().RequestSaveGame();
	}

	public string GetSupplyDropCratesToCollect()
	{
		return m_supplyDropCratesToCollect;
	}

	public void SetSupplyDropCratesToCollect(string crates)
	{
		m_supplyDropCratesToCollect = crates;
		GameData.GetInstance().RequestSaveGame();
	}

	public int GetSalvageSpinCostIndex()
	{
		return m_salvageSpinCostIndex;
	}

	public void SetSalvageSpinCostIndex(int index)
	{
		m_salvageSpinCostIndex = index;
	}

	public int GetSupplyRunSeed()
	{
		return m_supplyRunSeed;
	}

	public void SetSupplyRunSeed(int seed)
	{
		m_supplyRunSeed = seed;
	}

	public DateTime GetLastTimeSupplyRunReseted()
	{
		return m_lastTimeSupplyRunReseted;
	}

	public void SetLastTimeSupplyRunReseted(DateTime time)
	{
		m_lastTimeSupplyRunReseted = time;
	}

	public GameDataTimer GetSupplyRunTimer()
	{
		return m_supplyRunTimer;
	}

	public void RestartSupplyRunTimer(TimeSpan interval)
	{
		m_supplyRunTimer.Begin(interval);
		m_hasUsedSupplyRunBefore = true;
	}

	public bool HasUsedSupplyRunBefore()
	{
		return m_hasUsedSupplyRunBefore;
	}

	/// <summary>
	/// The live flags, one per supply run slot; callers set them in place.
	/// </summary>
	public bool[] GetSupplyRunRewardCollected()
	{
		return m_supplyRunRewardCollected;
	}

	public int[] GetValourChestsCollectCounts()
	{
		return m_valourChestsCollectCounts;
	}

	public bool[] GetValourChestsFullyCollected()
	{
		return m_valourChestsFullyCollected;
	}

	public void ResetValorChestCounts(int numRewards)
	{
		m_valourChestsCollectCounts = new int[numRewards];
		m_valourChestsFullyCollected = new bool[numRewards];
	}

	public int GetLastValourCrateSeed()
	{
		return m_lastValourCrateSeed;
	}

	public void SetLastValourCrateSeed(int seed)
	{
		m_lastValourCrateSeed = seed;
	}

	public int GetOfferwallPendingGold()
	{
		return m_offerwallPendingGold;
	}

	public void IncrementOfferwallPendingGold(int gold)
	{
		m_offerwallPendingGold += gold;
	}

	public void ResetOfferwallPendingGold()
	{
		m_offerwallPendingGold = 0;
	}
	#endregion

	#region Daily rewards
	public bool DR_GetServerRewardsActive()				{ return m_drServerRewardsActive; }
	public void DR_SetServerRewardsActive(bool value)		{ m_drServerRewardsActive = value; }
	public int DR_GetLastRewardIndex_Reg()				{ return m_drLastRewardIndexReg; }
	public void DR_SetLastRewardIndex_Reg(int dayIndex)		{ m_drLastRewardIndexReg = dayIndex; }
	public int DR_GetLastRewardIndex_VIP()				{ return m_drLastRewardIndexVIP; }
	public void DR_SetLastRewardIndex_VIP(int dayIndex)		{ m_drLastRewardIndexVIP = dayIndex; }
	public int DR_GetNextQueryTimeInSeconds()			{ return m_drNextQueryTime; }
	public void DR_SetNextQueryTimeInSeconds(int seconds)	{ m_drNextQueryTime = seconds; }
	public int DR_GetNextConnectReminderTime()			{ return m_drNextConnectReminderTime; }
	public void DR_SetNextConnectReminderTime(int seconds)	{ m_drNextConnectReminderTime = seconds; }
	public int DR_DEV_GetTimeshift()					{ return m_drDevTimeshift; }
	public void DR_DEV_SetTimeshift(int hours)			{ m_drDevTimeshift = hours; }
	#endregion

	#region Save and load
	public void Load(RenleRen kvs)
	{
		m_level = Mathf.Clamp(kvs.GetInt("Player.Level", 1), 1, GameDataLevelling.GetPlayerLevelCap());
		m_xp = kvs.GetInt("Player.XP", 0);
		for (int i = 0; i < (int)ECurrencyType.Count; i++)
		{
			string currency = ((ECurrencyType)i).ToString();
			m_currency[i] = kvs.GetInt("Player.Currency." + currency, 0);
			m_currencyEarned[i] = kvs.GetInt("Player.CurrencyEarned." + currency, 0);
			m_currencySpent[i] = kvs.GetInt("Player.CurrencySpent." + currency, 0);
		}
		m_vipTokens = kvs.GetInt("Player.VIPTokens", 0);
		m_vipLevel = CalcVIPLevel(m_vipTokens);
		m_newVIP = kvs.GetBool("Player.NewVIP", false);

		m_knightName = kvs.GetString("Player.KnightName", k_strDefaultKnightName);
		m_doneNameEntry = kvs.GetBool("Player.DoneNameEntry", false);
		m_doneCrafting = kvs.GetBool("Player.DoneCrafting", false);
		m_lastSocialLoginType = kvs.GetString("Player.LastSocialLoginType", "None");
		m_hasRecievedFacebookIncentive = kvs.GetBool("Player.FacebookIncentive", false);
		m_hasSyncedLeaderboards = kvs.GetBool("Player.SyncedLeaderboards", false);
		m_hasEverCancelledGPGSLogin = kvs.GetBool("Player.CancelledGPGSLogin", false);
		m_firstTimeUseCarapaceDynamicTutShown = kvs.GetBool("Player.CarapaceDynamicTutShown", false);

		m_numPatrolMedals = kvs.GetInt("Player.PatrolMedals", 0);
		m_everOwnedSubTypes = kvs.GetStringList("Player.EverOwned");

		m_structuralIntegrity = kvs.GetFloat("Player.Integrity", 1.0f);
		m_lastIntegrityUpdate = kvs.GetDateTime("Player.IntegrityTime", DateTime.MinValue);
		m_previewedIntegrity = -1.0f;

		m_purchasedFirstPremiumCrate = kvs.GetBool("Player.FirstPremiumCrate", false);
		m_supplyDropCratesToCollect = kvs.GetString("Player.SupplyDropCrates", "-1");
		m_salvageSpinCostIndex = kvs.GetInt("Player.SalvageSpinCostIndex", 0);
		m_supplyRunSeed = kvs.GetInt("Player.SupplyRunSeed", 0);
		m_lastTimeSupplyRunReseted = kvs.GetDateTime("Player.SupplyRunReset", DateTime.MinValue);
		m_supplyRunTimer.Load(kvs, "Player.SupplyRunTimer");
		m_hasUsedSupplyRunBefore = kvs.GetBool("Player.UsedSupplyRun", false);
		for (int i = 0; i < m_supplyRunRewardCollected.Length; i++)
		{
			m_supplyRunRewardCollected[i] = kvs.GetBitFlag("Player.SupplyRunCollected", i);
		}
		List<string> valourCounts = kvs.GetStringList("Player.ValourCounts");
		int numValour = valourCounts.Count == 1 && valourCounts[0] == string.Empty ? 0 : valourCounts.Count;
		ResetValorChestCounts(numValour);
		for (int i = 0; i < numValour; i++)
		{
			int.TryParse(valourCounts[i], out m_valourChestsCollectCounts[i]);
			m_valourChestsFullyCollected[i] = kvs.GetBitFlag("Player.ValourFull", i);
		}
		m_lastValourCrateSeed = kvs.GetInt("Player.ValourCrateSeed", 0);
		m_offerwallPendingGold = kvs.GetInt("Player.OfferwallGold", 0);
		HasClaimedAValorChest = kvs.GetBool("Player.ClaimedValorChest", false);
		HasReceivedFreeValorMedals = kvs.GetBool("Player.FreeValorMedals", false);
		HasSeenMultiplayerAdviceLong = kvs.GetBool("Player.MultiplayerAdviceLong", false);
		LastTimeSawMultiplayerRecActivity = kvs.GetDateTime("Player.MultiplayerRecSeen", DateTime.MinValue);
		LastTimeStartedMultiplayerMatch = kvs.GetDateTime("Player.MultiplayerMatchStarted", DateTime.MinValue);

		m_revivesUsed = kvs.GetInt("Player.RevivesUsed", 0);
		m_consecutiveFailures = kvs.GetInt("Player.ConsecutiveFailures", 0);
		m_missionTimePlayed = kvs.GetFloat("Player.MissionTime", 0.0f);

		m_drServerRewardsActive = kvs.GetBool("Player.DR.ServerRewardsActive", false);
		m_drLastRewardIndexReg = kvs.GetInt("Player.DR.LastRewardReg", -1);
		m_drLastRewardIndexVIP = kvs.GetInt("Player.DR.LastRewardVIP", -1);
		m_drNextQueryTime = kvs.GetInt("Player.DR.NextQueryTime", 0);
		m_drNextConnectReminderTime = kvs.GetInt("Player.DR.NextConnectReminder", 0);
		m_drDevTimeshift = kvs.GetInt("Player.DR.Timeshift", 0);

		// The inventory loads before the player, so the main knight can be rebuilt from it here.
		GameData.GetInstance().GetMainKnightState().RefreshFromInventoryAndGameData();
		RecalcStats();
	}

	public void Save(RenleRen kvs)
	{
		kvs.SetInt("Player.Level", m_level);
		kvs.SetInt("Player.XP", m_xp);
		for (int i = 0; i < (int)ECurrencyType.Count; i++)
		{
			string currency = ((ECurrencyType)i).ToString();
			kvs.SetInt("Player.Currency." + currency, m_currency[i]);
			kvs.SetInt("Player.CurrencyEarned." + currency, m_currencyEarned[i]);
			kvs.SetInt("Player.CurrencySpent." + currency, m_currencySpent[i]);
		}
		kvs.SetInt("Player.VIPTokens", m_vipTokens);
		kvs.SetBool("Player.NewVIP", m_newVIP);

		kvs.SetString("Player.KnightName", m_knightName);
		kvs.SetBool("Player.DoneNameEntry", m_doneNameEntry);
		kvs.SetBool("Player.DoneCrafting", m_doneCrafting);
		kvs.SetString("Player.LastSocialLoginType", m_lastSocialLoginType);
		kvs.SetBool("Player.FacebookIncentive", m_hasRecievedFacebookIncentive);
		kvs.SetBool("Player.SyncedLeaderboards", m_hasSyncedLeaderboards);
		kvs.SetBool("Player.CancelledGPGSLogin", m_hasEverCancelledGPGSLogin);
		kvs.SetBool("Player.CarapaceDynamicTutShown", m_firstTimeUseCarapaceDynamicTutShown);

		kvs.SetInt("Player.PatrolMedals", m_numPatrolMedals);
		kvs.SetStringList("Player.EverOwned", m_everOwnedSubTypes);

		kvs.SetFloat("Player.Integrity", m_structuralIntegrity);
		kvs.SetDateTime("Player.IntegrityTime", m_lastIntegrityUpdate);

		kvs.SetBool("Player.FirstPremiumCrate", m_purchasedFirstPremiumCrate);
		kvs.SetString("Player.SupplyDropCrates", m_supplyDropCratesToCollect);
		kvs.SetInt("Player.SalvageSpinCostIndex", m_salvageSpinCostIndex);
		kvs.SetInt("Player.SupplyRunSeed", m_supplyRunSeed);
		kvs.SetDateTime("Player.SupplyRunReset", m_lastTimeSupplyRunReseted);
		m_supplyRunTimer.Save(kvs, "Player.SupplyRunTimer");
		kvs.SetBool("Player.UsedSupplyRun", m_hasUsedSupplyRunBefore);
		for (int i = 0; i < m_supplyRunRewardCollected.Length; i++)
		{
			kvs.SetBitFlag("Player.SupplyRunCollected", i, m_supplyRunRewardCollected[i]);
		}
		List<string> valourCounts = new List<string>();
		for (int i = 0; i < m_valourChestsCollectCounts.Length; i++)
		{
			valourCounts.Add(m_valourChestsCollectCounts[i].ToString());
			kvs.SetBitFlag("Player.ValourFull", i, m_valourChestsFullyCollected[i]);
		}
		kvs.SetStringList("Player.ValourCounts", valourCounts);
		kvs.SetInt("Player.ValourCrateSeed", m_lastValourCrateSeed);
		kvs.SetInt("Player.OfferwallGold", m_offerwallPendingGold);
		kvs.SetBool("Player.ClaimedValorChest", HasClaimedAValorChest);
		kvs.SetBool("Player.FreeValorMedals", HasReceivedFreeValorMedals);
		kvs.SetBool("Player.MultiplayerAdviceLong", HasSeenMultiplayerAdviceLong);
		kvs.SetDateTime("Player.MultiplayerRecSeen", LastTimeSawMultiplayerRecActivity);
		kvs.SetDateTime("Player.MultiplayerMatchStarted", LastTimeStartedMultiplayerMatch);

		kvs.SetInt("Player.RevivesUsed", m_revivesUsed);
		kvs.SetInt("Player.ConsecutiveFailures", m_consecutiveFailures);
		kvs.SetFloat("Player.MissionTime", m_missionTimePlayed);

		kvs.SetBool("Player.DR.ServerRewardsActive", m_drServerRewardsActive);
		kvs.SetInt("Player.DR.LastRewardReg", m_drLastRewardIndexReg);
		kvs.SetInt("Player.DR.LastRewardVIP", m_drLastRewardIndexVIP);
		kvs.SetInt("Player.DR.NextQueryTime", m_drNextQueryTime);
		kvs.SetInt("Player.DR.NextConnectReminder", m_drNextConnectReminderTime);
		kvs.SetInt("Player.DR.Timeshift", m_drDevTimeshift);
	}
	#endregion
}
