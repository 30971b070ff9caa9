/*
 * Models one patrol challenge slot, where the seed, environment, enemy level and reward all come
 * from stored state. Refresh rolls a new seed, picks an environment and applies it to the level. A
 * pass in UpdatePatrolResult, or ForceRescan, calls RegeneratePatrolData, which zeroes the seed,
 * releases the environment and starts a recharge timer. NeedsRefresh turns true only once that
 * timer has ended and no environment is selected, and that is the cue to call Refresh again. Load
 * and Save keep the timer, enemy level, seed, environment index, initial flag and attempt count
 * under keys prefixed by the challenge id.
 */
using UnityEngine;

using System;
using System.Text;
using System.Collections.Generic;
using System.Xml;
using System.Runtime.Serialization.Formatters.Binary;


public class GameDataPatrol : GameDataChallenge
{
	/// <summary>
	/// Why a patrol is shown as locked; this class only stores it through SetLockedReason and
	/// GetLockedReason and never works it out itself.
	/// </summary>
	public enum EPatrolLockedReason
	{
		None,
		CampaignProgression_1,	// campaign progress prevents unlock
		CampaignProgression_2,	// campaign progress prevents unlock
		VIPLevel2,				// vip level prevents unlock
		VIPLevel3,				// vip level prevents unlock
	};

	/// <summary>
	/// Starts with no environment (-1), seed 0 and enemy level 0. An enemy level of 0 means it is
	/// worked out later from the player by SetAppropriateEnemyLevel or GetThreatLevel.
	/// </summary>
	public GameDataPatrol( GameDataLevel level, XmlElement xml ) : base(level, xml)
	{
		m_rechargeTimer = new GameDataTimer();
		m_type = EChallengeType.Patrol;

		m_environmentSelector = -1;

		m_seed = 0;
		m_enemyLevel = 0;

		m_initialPatrol = false;
	}

	public int	GetSeed()
	{
		return m_seed;
	}

	/// <summary>
	/// Builds a new patrol: the initial-patrol check, a date-based seed, then an unused environment
	/// that is applied to the level at once.
	/// </summary>
	public void	Refresh()
	{
		// Leaving debug mode here lets ApplyEnvironment below mark the new environment used again.
		if(m_DebugPatrol == true)
		{
			m_DebugPatrol = false;
			m_debugProgressionMaxLevel = string.Empty;

		}

		// The count of initial patrols is kept for the whole save in GameData, so only the first
		// AmountOfInitialPatrols patrols set up get the fixed level. Saving right after the
		// increment keeps that count stored.
		m_initialPatrol = GameData.GetInstance().GetAmountOfInitialPatrolsSetup() < CoreValues.Get().Patrols.AmountOfInitialPatrols;
		if(m_initialPatrol == true)
		{
			GameData.GetInstance().IncreaseAmountOfInitialPatrolsSetup();
			m_enemyLevel = CoreValues.Get().Patrols.InitialPatrolEnemyLevel;

			GameData.GetInstance().RequestSaveGame();
		}
		else
		{
			// Zero leaves the level to be worked out from the player when it is first needed.
			m_enemyLevel = 0;
		}

		// Generate a random seed
		// Create a more unique seed than the previous way (Pure Random)
		// The main bulk of the number is based on the day the mission is generated so that it will change regardless of expacted values

		// Code based on creation date
		DateTime systemDate = DateTime.Now;
		int interval = UnityEngine.Random.Range(-100000, 100000);
		// Day and Second are each scaled by 1,000,000, Month by 10,000, then the year and a shift
		// of -100,000 to 99,999 are added. The largest case (31, 59, 12) stays near 90 million,
		// well inside int. The smallest (day 1, month 1, second 0, shift -100,000) is still above
		// 900,000, so this seed is never 0.
		m_seed = (systemDate.Day * 1000000) + (systemDate.Month * 10000) + systemDate.Year + (systemDate.Second * 1000000) + interval;

		// Decide environment
		m_environmentSelector = GameData.GetInstance().GetRandomUnusedPatrolEnvironment(true);

		// Consider patrol new (don't pay the costings)
		m_newlyUnlocked = true;

		// Apply environment
		ApplyEnvironment();
	}

	/// <summary>
	/// Fills only a zero level. Seeding PTRandom with m_seed makes the offset from rand.Range(-2,
	/// 2) the same each time for one patrol. The result is player level plus offset, clamped to 1
	/// and the cap for the current crafting level. Example: player 10, offset -2, cap 9 gives 8;
	/// offset 1 gives 11, clamped to 9.
	/// </summary>
	public void	SetAppropriateEnemyLevel()
	{
		if(m_enemyLevel == 0)
		{
			PTRandom rand = new PTRandom((uint)m_seed, false);

			GameDataPlayer player = GameData.GetInstance().GetPlayerData();
			int playerLevel = player.GetCurrentLevel();

			int adjust = rand.Range(-2, 2);									// Constrain the level by the seed
			int craftingLevel = GameData.GetInstance().GetCraftingData().GetCraftingLevel();
			// EnemyLevel is indexed directly by crafting level, so it needs an entry for every
			// crafting level the player can reach.
			int craftingLevelCap = CoreValues.Get().Patrols.EnemyLevel[craftingLevel];
			m_enemyLevel = Mathf.Clamp(playerLevel + adjust, 1, craftingLevelCap);
		}
	}

	/// <summary>
	/// Score is always reset to 0, and stars are 1 for a pass and 0 otherwise. Only a pass awards a
	/// medal and starts the recharge cycle; a failure keeps the same seed and environment.
	/// </summary>
	public void UpdatePatrolResult(bool passed)
	{
		m_bestScore = 0;
		m_bestStars = passed == true ? 1 : 0;

		// Increment their count.
		if(passed == true)
		{
			GameData.GetInstance().GetPlayerData().IncPatrolMedals();
			RegeneratePatrolData();
		}
	}

	public void IncreaseAttemptCount() 
	{
		m_attemptCount++;
	}

	public void ForceRescan()
	{
		RegeneratePatrolData();
	}

	/// <summary>
	/// Retires the current patrol: it clears the level and initial flag, starts the recharge,
	/// releases the environment, sets the index to -1 and zeroes the seed. It then schedules a
	/// notification for when the timer ends and resets the attempt count.
	/// </summary>
	private void RegeneratePatrolData()
	{	
		int VIPLevel 		= GameData.GetInstance().GetPlayerData().GetVIPLevel();
		// Recharge time is divided by the VIP tier's PReg factor, so a RechargeTime of 3600 with a
		// factor of 2 gives 1800 seconds. VIPBens must have an entry at the player's VIP level.
		int rechargeSeconds = (int)(CoreValues.Get().Patrols.RechargeTime / CoreValues.Get().VIPBens[VIPLevel].PReg);
		
		// Reset Enemy level
		m_enemyLevel = 0;
		m_initialPatrol = false;

		// Reset recharge timer
		m_rechargeTimer.Begin( new System.TimeSpan( 0, 0, rechargeSeconds ));

		// Must run before m_environmentSelector is reset below, because it finds the environment
		// by the old index.
		GameDataPatrolEnvironment patrolEnv = GameData.GetInstance().GetPatrolEnvironment( m_environmentSelector );
		patrolEnv.ClearUsed();
		m_environmentSelector = -1;

		m_seed				= 0;

		// SEND AN ANALYTICS EVENT TO SAY YOU SCANNED FOR A NEW PATROL

		string analyticsId				= Analytics.GenerateID();
		string notifEventName			= "Patrol Regenerated";

		Dictionary<string, string> argsDict	= new Dictionary<string, string>();
		argsDict["Patrol"]					= "true";
		argsDict["PatrolSeed"]				= m_seed.ToString();
		argsDict["PatrolMissionSlot"]		= m_missionSlotID;

		PTAnalytics.GetInstance().AddAnalyticsToInfoDict(argsDict, notifEventName);

		// Due at the timer's completion time. RechargeInstantly cancels it with the same
		// "PatrolMissionSlot" key and m_missionSlotID.
		GameData.GetInstance().GetNotifications().CreateNotification
		(
			"patrol",
			GameText.Get("STR_NOTIF_TITLE_PATROL"),
			GameText.Get("STR_PATROL_REFRESHED_NOTIFICATION_OS_TITLE"),
			GameText.Get("STR_NOTIFICATION_SLIDETO_PATROL"),
			m_rechargeTimer.GetCompletionTime(),
			argsDict,
			"PatrolMissionSlot",
			GameDataNotifications.SoftNotificationMessage.None
		);

		PTAnalytics.GetInstance().RecordEvent_NotificationSentLocal(notifEventName, analyticsId);
		m_attemptCount = 0;
		

		GameData.GetInstance().RequestSaveGame();
	}

	/// <summary>
	/// Pushes the selected environment's scene, loading image, long description and post-effects id
	/// onto the level, and copies its short description. Debug patrols leave the used flag alone.
	/// m_environmentSelector must resolve to an environment.
	/// </summary>
	private void	ApplyEnvironment()
	{
		GameDataPatrolEnvironment patrolEnv = GameData.GetInstance().GetPatrolEnvironment( m_environmentSelector );
		
		if(m_DebugPatrol != true)
			patrolEnv.SetUsed();

		GetLevel().OverrideEnvironment( patrolEnv.GetEnvScene(), patrolEnv.GetLoadingImage(), patrolEnv.GetLongDesc(), patrolEnv.GetPostFXConfigID() );

		m_shortDesc = patrolEnv.GetShortDesc();
	}

	/// <summary>
	/// Null while no environment is selected, which is the case at construction and after
	/// RegeneratePatrolData.
	/// </summary>
	public GameDataPatrolEnvironment GetPatrolEnvironment()
	{
		if (m_environmentSelector < 0)
		{
			return null;
		}
		
		GameDataPatrolEnvironment patrolEnv = GameData.GetInstance().GetPatrolEnvironment( m_environmentSelector );

		return patrolEnv;
	}

	public System.TimeSpan GetRechargeTimeRemaining()
	{
		return m_rechargeTimer.GetTimeRemaining();
	}

	public bool HasRecharged()
	{
		return !m_rechargeTimer.IsActive();
	}

	/// <summary>
	/// Ends the recharge early and withdraws the pending notification; Refresh is still needed to
	/// pick a new seed and environment.
	/// </summary>
	public void RechargeInstantly()
	{
		m_rechargeTimer.Skip();
		PTNotifications.GetInstance().CancelNotification("PatrolMissionSlot",m_missionSlotID);
	}

	public bool NeedsRefresh()
	{
		return HasRecharged() && m_environmentSelector < 0;
	}

	/// <summary>
	/// Reads state only for unlocked levels; locked ones keep the constructor defaults. A patrol
	/// loaded as non-initial can still become initial while the shared counter is below
	/// AmountOfInitialPatrols.
	/// </summary>
	public override void Load( RenleRen kvs, string challengeId )
	{
		base.Load(kvs, challengeId);

		if(GetLevel().GetUnlocked() == false)
		{
			return;
		}

		m_rechargeTimer.Load( kvs, challengeId + ".rechargeTimer" );

		m_enemyLevel = kvs.GetInt( challengeId + ".patrolEnemyLevel", 0 );
		m_seed = kvs.GetInt( challengeId + ".seed", 0 );
		m_environmentSelector = kvs.GetInt( challengeId + ".env", -1 );

		m_initialPatrol = kvs.GetBool(challengeId + ".initialPatrol", false);
		m_attemptCount = kvs.GetInt(challengeId + ".attemptCount", 0);

		if( m_initialPatrol == false )
		{
			m_initialPatrol = GameData.GetInstance().GetAmountOfInitialPatrolsSetup() < CoreValues.Get().Patrols.AmountOfInitialPatrols;
			if(m_initialPatrol == true)
			{
				GameData.GetInstance().IncreaseAmountOfInitialPatrolsSetup();
				m_enemyLevel = CoreValues.Get().Patrols.InitialPatrolEnemyLevel;

				GameData.GetInstance().RequestSaveGame();
			}
		}
			
		// Seed 0 means this initial patrol was never generated, so it gets a seed from 1 to
		// 99,999,999, an environment and the fixed level here.
		if( m_initialPatrol == true && m_seed == 0)
		{
			m_seed = UnityEngine.Random.Range(1, 100000000);

			m_environmentSelector = GameData.GetInstance().GetRandomUnusedPatrolEnvironment(true);

			m_enemyLevel = CoreValues.Get().Patrols.InitialPatrolEnemyLevel;
		}

		// Only the index is stored here, so the environment's overrides are applied to the level
		// again on every load.
		if ( m_environmentSelector != -1 )
		{
			ApplyEnvironment();
		}
	}

	public override void Save( RenleRen kvs, string challengeId )
	{
		base.Save(kvs, challengeId);

		m_rechargeTimer.Save( kvs , challengeId + ".rechargeTimer" );

		kvs.SetInt( challengeId + ".patrolEnemyLevel", m_enemyLevel );
		kvs.SetInt( challengeId + ".seed", m_seed );
		kvs.SetInt( challengeId + ".env", m_environmentSelector );
		kvs.SetBool( challengeId + ".initialPatrol", m_initialPatrol );
		kvs.SetInt( challengeId + ".attemptCount", m_attemptCount );
	}

	/// <summary>
	/// Fixed XOR keys used to encrypt the seed and the progression index in the name shown for the
	/// patrol; the public constants below hold the same keys.
	/// </summary>
	static PTIntegerXOREncrypt s_xorPatrolSeed 		= new PTIntegerXOREncrypt(4738593);
	static PTIntegerXOREncrypt s_xorPatrolLvlProgress 	= new PTIntegerXOREncrypt(958);
	public const int PatrolSeedKey 		= 4738593;
	public const int PatrolProgressionLvlKey	= 958;

	/// <summary>
	/// Reward level: initial patrols use player level plus InitialPatrolBonusItemRewardLevelOffset,
	/// other patrols use enemy level plus PatrolBonusItemRewardLevelOffset, and any other challenge
	/// type uses the enemy level as is. Example: enemy level 8 with offset 2 asks for level 10. A
	/// level still at 0 gives just the offset. The seed goes to the reward system along with the
	/// level.
	/// </summary>
	public override RewardInstance GetBonusItem()
	{
		int level = 0;

		if (GetChallengeType() == EChallengeType.Patrol)
		{
			if (IsInitialPatrol() == true)
			{
				int initialOffSet = CoreValues.Get().Patrols.InitialPatrolBonusItemRewardLevelOffset;

				level = GameData.GetInstance().GetPlayerData().GetCurrentLevel() + initialOffSet;
			}
			else
			{
				int rewardOffset = CoreValues.Get().Patrols.PatrolBonusItemRewardLevelOffset;
				level =  m_enemyLevel + rewardOffset;
			}
		}
		else
		{
			level = m_enemyLevel;
		}

		return GameData.GetInstance().GetRewardSystem().GetRewardInstance("PatrolsRandom", null, level, m_seed);
	}

	/// <summary>
	/// Builds the sector name. It puts the encrypted seed into a per-environment text string, then
	/// adds "-" and the encrypted list index of the furthest level cleared, or of the debug level
	/// for debug patrols. With no environment selected, the test sector string is used.
	/// </summary>
	public string GetObfuscatedName()
	{
		// obfuscate the patrol seed to make it harder for players to examine data.
		int encryptedPatrolSeed 		= s_xorPatrolSeed.Encrypt(m_seed);
		string furthestCleared 			= string.Empty;

		if(GetIsDebugPatrol() == true)
		{
			furthestCleared = GetDebugProgressionMaxLevel();
		}
		else
		{
			furthestCleared 				= GameDataUnlocking.GetLevelIDFurthestCompleted();
		}

		int encryptedPatrolFurthestLevel	= s_xorPatrolLvlProgress.Encrypt(GameData.GetInstance().GetLevelIndexByID(furthestCleared));	// current progression.

		string sectorConstant = null;
		if (m_environmentSelector != -1)
		{
			GameDataPatrolEnvironment patrolEnv = GameData.GetInstance().GetPatrolEnvironment( m_environmentSelector );

			sectorConstant = "STR_" + patrolEnv.GetEnvID() + "_SECTOR_X";
		}
		else
		{
			sectorConstant = "STR_TEST_SECTOR_X";
		}

		StringBuilder strBuilder = new StringBuilder();
		// "D8" pads to eight digits, so 1234 becomes 00001234; a negative value keeps its minus
		// sign.
		strBuilder.Append(string.Format(GameText.Get(sectorConstant), encryptedPatrolSeed.ToString("D8"))).Append("-").Append(encryptedPatrolFurthestLevel);

		return strBuilder.ToString();
	}

	/// <summary>
	/// Band = enemy level × ThreatMultiplier ÷ gear score (at least 1) × ThreatBandMultiplier,
	/// truncated and floored at 0. Example: level 10, multipliers 100 and 2, gear score 500 gives
	/// 10×100/500×2 = 4. A zero level is filled only for this calculation and then reset, so the
	/// stored level still waits for lazy filling.
	/// </summary>
	public int GetThreatLevel(bool recalcPlayerStats = true)
	{
		// True when the level is still 0, which means it must be put back to 0 further down.
		bool hadEnemyLevel = m_enemyLevel == 0;
		if(hadEnemyLevel == true)
		{
			SetAppropriateEnemyLevel();
		}

		float enemyThreat = m_enemyLevel * CoreValues.Get().Patrols.ThreatMultiplier;

		if(recalcPlayerStats == true)
		{
			GameDataPlayer playerData = GameData.GetInstance().GetPlayerData();
			playerData.RecalcStats();
		}

		float myThreat = Mathf.Max(1, (float)GameData.GetInstance().GetPlayerData().GetGearScore());

		float threatRatio = enemyThreat / myThreat;
		
		if(hadEnemyLevel == true)
		{
			m_enemyLevel = 0;
		}

		return  (int)Mathf.Max((threatRatio * CoreValues.Get().Patrols.ThreatBandMultiplier), 0);
	}

	/// <summary>
	/// Caps the band at 4, which gives keys STR_PATROL_THREAT_0 through STR_PATROL_THREAT_4.
	/// </summary>
	public string GetThreatString(bool recalcPlayerStats = true)
	{
		int iThreatBand = Mathf.Min(GetThreatLevel(recalcPlayerStats), 4) ;	// offset for index starting at 0

		string threatStr		= "STR_PATROL_THREAT_" + iThreatBand;

		return threatStr;
	}

	public bool IsInitialPatrol()
	{
		return m_initialPatrol;
	}

	public int GetAttemptCount()
	{
		return m_attemptCount;
	}

	/// <summary>
	/// Sets the seed, the environment (found by its id) and the level id reported as furthest
	/// cleared. The debug flag stops ApplyEnvironment from marking the environment used and makes
	/// the name use the given level; Refresh clears the flag.
	/// </summary>
	public void SetDebugPatrolValues(int overrideSeed,string env,string debugProgressionMaxlevel)
	{
		m_DebugPatrol 	= true;

		m_seed 			= overrideSeed;
		m_environmentSelector = GameData.GetInstance().GetPatrolEnvironmentFromEnvID(env);

		m_debugProgressionMaxLevel = debugProgressionMaxlevel;

		ApplyEnvironment();
	}

	public bool GetIsDebugPatrol()
	{
		return m_DebugPatrol;
	}

	public string GetDebugProgressionMaxLevel()
	{
		return m_debugProgressionMaxLevel;
	}

	public void SetLockedReason(EPatrolLockedReason reason)
	{
		m_lockedReason = reason;
	}

	public EPatrolLockedReason GetLockedReason()
	{
		return m_lockedReason;
	}

	public void 	SetMissionId(string missionID)
	{
		m_missionSlotID = missionID;
	}

	private GameDataTimer 			m_rechargeTimer;
	/// <summary>
	/// Zero means no patrol has been generated; Load relies on this for initial patrols.
	/// </summary>
	private int						m_seed;
	/// <summary>
	/// -1 means no environment is selected; NeedsRefresh and GetPatrolEnvironment test for it.
	/// </summary>
	private int						m_environmentSelector = -1;
	private bool					m_initialPatrol;
	/// <summary>
	/// Counts attempts on the current patrol; it is reset to 0 when the patrol is regenerated.
	/// </summary>
	private int						m_attemptCount = 0;
	private bool					m_DebugPatrol = false;
	private string					m_debugProgressionMaxLevel = string.Empty;
	private EPatrolLockedReason		m_lockedReason = EPatrolLockedReason.None;

	/// <summary>
	/// Key for the recharge notification and the analytics data; set through SetMissionId.
	/// </summary>
	private string					m_missionSlotID;
}
