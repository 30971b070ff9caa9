/*
 * Holds one challenge's definition read from XML together with the player's progress on it, and
 * derives rewards, drop chances, scene names and post-processing settings from both. The
 * constructor fills the static definition, and Load and Save move progress (best score, stars,
 * unlock flags, looted bonus count) through the key-value store under keys prefixed by the
 * challenge ID. UpdateHighScore raises the best score and stars and passes star gains to
 * GameDataUnlocking. The soft-currency pool for stars is fetched from the reward system on first
 * use and split across three stars. Both the bonus item and the star pool use a seed built from
 * the level and challenge IDs.
 */
using System;
using System.Xml;
using UnityEngine;
using Prime31;

/// <summary>
/// Game data for a challenge, which could be part of a level, or the level it's self.
/// </summary>
public class GameDataChallenge
{
    private GameDataLevel m_level;
    protected EChallengeType m_type;
    protected String m_id;				// level ID
    protected String m_gameplayScene;   // Unity scene name
    protected int m_enemyLevel;         // enemy strength
    protected String m_name;            // level name
    protected String m_shortDesc;		// short description
    protected bool m_revivesDontWorkHere; // some enemies, mainly post boss, can't drop revives
    protected SpecialMissionType m_specialMissionType;      // if set, this is a special mission level.

    /// <summary>
    /// Filled by the constructor from the Scoring element, or set to 100000 and 1000000 when that
    /// element or a tag is absent; read through GetTwoStarScore and GetThreeStarScore.
    /// </summary>
    protected int[] m_targetScores = new int[2];            // score required for 2 and 3 stars
    /// <summary>
    /// Index 0 is the slow time and index 1 the fast time, with defaults of 120 and 0; the XML
    /// values are read as integers.
    /// </summary>
    protected float[] m_targetTimes = new float[2];         // for slow and fast bonus times
    /// <summary>
    /// -1 means the pool has not been fetched yet; CalcTotalCurrencyRewardForStars replaces it with
    /// a value of 0 or more, so the fetch happens at most once after construction.
    /// </summary>
    protected int m_softCurrencyRewardForStars = -1;        // currency reward (total for all 3 stars)
    protected GameDataLevelEntryConditions m_entryConditions; // entry conditions (eg must be Knight/Champion, have enough Endurance, etc).
    /// <summary>
    /// Holds the real enemy level while SetTemporaryEnemyLevel has a temporary one in place.
    /// </summary>
    protected int m_enemyLevelBeforeSwap;
    /// <summary>
    /// Number of bonus items already looted here; each one lowers the drop chance in
    /// ScaleBonusItemDropChance, and the count is saved.
    /// </summary>
    protected int m_bonusItemLootedCount;

    // unlocking
    protected bool m_unlocked;
    protected bool m_newlyUnlocked;
    protected bool m_needToPlayUnlockAnim;
    /// <summary>
    /// How many stars the last star increase added, kept until ClearNewlyUnlockedStarCount so that
    /// unlock rewards can be worked out later.
    /// </summary>
    protected int m_newlyUnlockedStarCount;
    protected int m_bestScore;
    protected int m_bestStars;

	/// <summary>
	/// Construct it, from XML definition.
	/// </summary>
	public GameDataChallenge(GameDataLevel level, XmlElement xml)
	{
        m_level = level;

		// base tags.
        m_id = XmlUtil.GetString(xml, "ID", "[MISSING]");
		m_gameplayScene = XmlUtil.GetString(xml, "Gameplay", String.Empty);
        m_enemyLevel = XmlUtil.GetInt(xml, "EnemyLevel", 1);
		m_name = XmlUtil.GetString(xml, "Name", "[MISSING]");
		m_shortDesc = XmlUtil.GetString(xml, "ShortDesc", "[MISSING]");
        m_revivesDontWorkHere = XmlUtil.GetBool(xml, "RevivesDontWorkHere", false);
        m_specialMissionType = XmlUtil.GetEnum<SpecialMissionType>(xml, "SpecialMission", SpecialMissionType.None);
        // When no Type tag is present, an ID of exactly "Story" makes this a Story challenge and
        // any other ID makes it a plain Challenge.
        m_type = XmlUtil.GetEnum<EChallengeType>(xml, "Type", (m_id == "Story" ? EChallengeType.Story : EChallengeType.Challenge));

        // scoring 
        XmlElement scoringXML = xml.SelectSingleNode( "Scoring" ) as XmlElement;
        // A missing Scoring element gets the same values as missing individual tags below, so both
        // paths must be kept in step.
        if ( scoringXML != null )
        {
            m_targetScores[0] = XmlUtil.GetInt( scoringXML, "TwoStar", 100000 );
            m_targetScores[1] = XmlUtil.GetInt( scoringXML, "ThreeStar", 1000000 );
            m_targetTimes[0] = XmlUtil.GetInt( scoringXML, "SlowTime", 120 );
            m_targetTimes[1] = XmlUtil.GetInt( scoringXML, "FastTime", 0 );
        }
        else
        {
            // safe default.
            m_targetScores[0] = 100000;
            m_targetScores[1] = 1000000;
            m_targetTimes[0] = 120;
            m_targetTimes[1] = 0;
        }

        // Marks the star currency pool as not yet fetched; it is computed on first request because
        // it needs the reward system.
        m_softCurrencyRewardForStars = -1;

       	// entry conditions
        XmlElement condXml = xml.SelectSingleNode("Conditions") as XmlElement;
        // condXml is null when no Conditions element exists, and it is passed on as is.
        m_entryConditions = new GameDataLevelEntryConditions(condXml);
    }

    public virtual RewardInstance GetBonusItem()
    {
        // the prologue has bonus items turned off.
        if (GameData.GetInstance().IsPrologueActive())
        {
            return null;
        }

        // deterministically pick a bonus reward for this challenge: seed the generator with the challenge id
        String identificationStr = String.Format("{0}.{1}", m_level.GetID(), m_id);
        int seed = identificationStr.GetHashCode();
        RewardInstance instance = GameData.GetInstance().GetRewardSystem().GetRewardInstance(m_level.GetID(), m_id, m_enemyLevel, seed, 0);

        return instance;
    }

    // track new highscore. returns true on new highscore.
    public bool UpdateHighScore(int score, int stars)
    {
        // Only a strictly higher score counts as new; an equal score returns false.
        bool newHighScore = score > m_bestScore;
        m_bestScore = Mathf.Max(m_bestScore, score);

		// Stars are tracked apart from score, so a run with a lower score but more stars still
		// raises the star count, and fewer or equal stars change nothing. For example, with best 1
		// and new 3, m_newlyUnlockedStarCount becomes 2 and OnStarsEarned gets (1, 3).
		if ( stars > m_bestStars )
		{
            // save data for calculating unlock rewards
            int previousStarCount = m_bestStars;

            // normal star awarding
			m_bestStars = stars;

            // required to correctly calculate unlock rewards for some unusual star cases.
            m_newlyUnlockedStarCount = m_bestStars - previousStarCount;
			GameDataUnlocking.OnStarsEarned( this, previousStarCount, stars ); // award bonus stars if needed
		}

        return newHighScore;
    }

    public void SetTemporaryEnemyLevel( int enemyLevel )
    {
        // Pairs with RestoreEnemyLevel; calling this twice before restoring makes the first
        // temporary level the one that gets restored.
        m_enemyLevelBeforeSwap = m_enemyLevel;
        m_enemyLevel = enemyLevel; 
    }

    public void RestoreEnemyLevel()
    {
        // Puts back whatever SetTemporaryEnemyLevel last saved.
        m_enemyLevel = m_enemyLevelBeforeSwap;
    }

    /// <summary>
    /// Sums the per-star rewards for stars not yet earned. With a pool of 100 and one best star,
    /// stars 2 and 3 give 35 + 40 = 75; with three best stars the result is 0.
    /// </summary>
    public virtual int GetAvailableCurrencyReward()
    {
		if ( m_softCurrencyRewardForStars < 0 )
		{
			CalcTotalCurrencyRewardForStars();
		}

        int reward = 0;

        for ( int iStar = 1 ; iStar <= 3 ; iStar++ )
        {
            if ( m_bestStars < iStar )
            {
                reward += GetCurrencyRewardForStar(iStar);
            }
        }

        return reward;
    }

	/// <summary>
	/// Returns star iStar's share of the soft-currency pool: 25%, 35% and 40% for stars 1 to 3, and
	/// 0 for special missions or any other iStar.
	/// </summary>
	int GetCurrencyRewardForStar( int iStar )
	{
		if ( m_specialMissionType != SpecialMissionType.None )
		{
			// do not need to get any bonus items or coins for special missions.
			return 0;
		}

		float[] ourCurrencyRewardRatios = { 0.25f, 0.35f, 0.4f };

		if ( m_softCurrencyRewardForStars < 0 )
		{
			CalcTotalCurrencyRewardForStars();
		}

		int totalAvailableReward = m_softCurrencyRewardForStars;
		
		// With a pool of 101, star 1 gets RoundToInt(25.25) = 25, star 2 gets RoundToInt(35.35) =
		// 35, and star 3 gets the remaining 41, so the three always sum to the pool.
		if (iStar == 1 || iStar == 2 )
		{
			int currencyRewardForStar = Mathf.RoundToInt(ourCurrencyRewardRatios[iStar - 1] * totalAvailableReward );

			return currencyRewardForStar;
		}
		else if ( iStar == 3 )
		{
			// assign remainder to 3 star so we will always get 100% if there are rounding errors.
			return totalAvailableReward - (GetCurrencyRewardForStar( 1 ) + GetCurrencyRewardForStar( 2 ));
		}
		
		return 0;
	}
	
	/// <summary>
	/// Adds the rewards for stars above totalStars - newStars, up to totalStars. With newStars 2
	/// and totalStars 3, starsToStartAt is 1, so stars 2 and 3 are paid; only stars 1 to 3 are ever
	/// counted.
	/// </summary>
	public int CalcCurrencyRewardForStars(int newStars, int totalStars)
    {
        int starsToStartAt = totalStars - newStars;
        int reward = 0;

        if (totalStars >= 1 && starsToStartAt < 1)
        {
            reward += GetCurrencyRewardForStar(1);
        }

        if (totalStars >= 2 && starsToStartAt < 2)
        {
			reward += GetCurrencyRewardForStar(2);
        }

        if (totalStars >= 3 && starsToStartAt < 3)
        {
			reward += GetCurrencyRewardForStar(3);
        }

        return reward;
    }
	
	/// <summary>
	/// Fetches the star currency pool from the "Mission_StarReward" reward category, keyed by
	/// challenge type, enemy level and the level/challenge seed. The pool is set to 0 first, so a
	/// missing instance or a reward that is not soft currency yields 0 and is not fetched again.
	/// </summary>
	private void CalcTotalCurrencyRewardForStars()
    {
		RewardSystem rewardSystem = GameData.GetInstance().GetRewardSystem();

		String typeStr = m_type.ToString();
		String identificationStr = String.Format("{0}.{1}", m_level.GetID(), m_id);
		int seed = identificationStr.GetHashCode();
		RewardInstance instance = rewardSystem.GetRewardInstance("Mission_StarReward", typeStr, m_enemyLevel, seed, 0);
		
		m_softCurrencyRewardForStars = 0;

		if (instance != null)
        {
            RewardInstanceDataCurrency currencyInstanceData = instance.GetInstanceData() as RewardInstanceDataCurrency;

			if ( currencyInstanceData != null && currencyInstanceData.m_curType == ECurrencyType.Soft )
			{
				m_softCurrencyRewardForStars = currencyInstanceData.m_count;
			}
		}
    }

	public String GetBestScoreString()
	{
		// A best score of 0 shows as "-"; otherwise the "n0" format adds group separators and no
		// decimals, so 1234567 shows as 1,234,567 in an English culture.
		return m_bestScore == 0 ? "-" : m_bestScore.ToString("n0");
    }
	
	public String GetAvailableCurrencyRewardsString()
	{
		int softReward = GetAvailableCurrencyReward();
        return GameText.GetCurrencyString(ECurrencyType.Soft, softReward);
	}

    /// <summary>
    /// Read this challenge from the key-value store.
    /// </summary>
    public virtual void Load(RenleRen kvs, String challengeId)
    {
        // Each key is the challenge ID plus a fixed suffix, which Save must write identically;
        // absent keys give a locked state with no score or stars.
        m_bestScore = kvs.GetInt(challengeId + ".score", 0);
        m_bestStars = kvs.GetInt(challengeId + ".stars", 0);
        m_unlocked = kvs.GetBool(challengeId + ".unlocked", false);
        m_newlyUnlocked = kvs.GetBool(challengeId + ".new", false);
        m_needToPlayUnlockAnim = kvs.GetBool(challengeId + ".needToPlayUnlockAnim", false);
        m_bonusItemLootedCount = kvs.GetInt(challengeId + ".bonusItemLootedCount", 0);
        m_newlyUnlockedStarCount = kvs.GetInt(challengeId + ".newlyUnlockedStarCount", 0);
    }

    /// <summary>
    /// Save this challenge into the key-value store.
    /// </summary>
    public virtual void Save(RenleRen kvs, String challengeId)
    {
        kvs.SetInt(challengeId + ".score", m_bestScore);
        kvs.SetInt(challengeId + ".stars", m_bestStars);
        kvs.SetBool(challengeId + ".unlocked", m_unlocked);
        kvs.SetBool(challengeId + ".new", m_newlyUnlocked);
        kvs.SetBool(challengeId + ".needToPlayUnlockAnim", m_needToPlayUnlockAnim);
        kvs.SetInt(challengeId + ".bonusItemLootedCount", m_bonusItemLootedCount);
        kvs.SetInt(challengeId + ".newlyUnlockedStarCount", m_newlyUnlockedStarCount);
    }

    public int GetMaxPossibleStars()
    {
        // Patrol, periodic and any other types award no stars.
        if (m_type == EChallengeType.Story || m_type == EChallengeType.Challenge)
            return 3;
        else
            return 0;
    }

    public float ScaleBonusItemDropChance(float chance)
    {
        // Special missions allow one bonus item, so once any has been looted the chance is 0.
        // Other challenges divide the chance by 1.5 per item looted, so 0.9 with two looted gives
        // 0.9 / 1.5 / 1.5 = 0.4.
        if (m_specialMissionType != SpecialMissionType.None)
        {
            if (m_bonusItemLootedCount > 0)
                chance = 0.0f;
        }
        else
        {
            for (int i = 0; i < m_bonusItemLootedCount; i++)
                chance = chance / 1.5f;
        }

        return chance;
    }

    /// <summary>
    /// Takes the bonus item's reward weight as the base chance, scaled by past loots; the result is
    /// 0 when GetBonusItem returns null, as it does in the prologue.
    /// </summary>
    public float GetBonusItemDropChance()
    {
        float chance = 0;
        RewardInstance instance = GetBonusItem(); 

        if (instance != null)
        {
            chance = ScaleBonusItemDropChance(instance.GetRewardDef().GetWeight());
        }

        return chance;
    }

    /// <summary>
    /// Returns the flag read from the RevivesDontWorkHere tag.
    /// </summary>
    public bool CanDropLootBeforeFirstCheckpoint()
    {
        return m_revivesDontWorkHere;
    }

	public EChallengeType GetChallengeType()            { return m_type; }
    public String GetID()			                    { return m_id; }
	public String GetGameplayScene()		            { return m_gameplayScene; }
    public int GetEnemyLevel()                          { return m_enemyLevel; }
	public String GetName()				                { return m_name; }
	public String GetShortDesc()		                { return m_shortDesc; }	
	public GameDataLevel GetLevel()		                { return m_level; }
    public SpecialMissionType GetSpecialMissionType()   { return m_specialMissionType; }
    public int GetBonusItemLootedCount()                { return m_bonusItemLootedCount; }
    public void IncBonusItemLootedCount()               { m_bonusItemLootedCount++; }
    public GameDataLevelEntryConditions GetEntryConditions() { return m_entryConditions; }

    // unlocking/new/stars
    public bool GetUnlocked()               { return m_unlocked; }
    public bool GetNewlyUnlocked()          { return m_newlyUnlocked; }
    public bool GetNeedToPlayUnlockAnim()   { return m_needToPlayUnlockAnim; }
    public int GetNewlyUnlockedStarCount()  { return m_newlyUnlockedStarCount; }
    public int GetBestStars()               { return m_bestStars; }
    public int GetBestScore()               { return m_bestScore; }

    public float GetSlowTime()      { return m_targetTimes[0]; }
	public float GetFastTime()      { return m_targetTimes[1]; }
    public int GetTwoStarScore()    { return m_targetScores[0]; }
    public int GetThreeStarScore()  { return m_targetScores[1]; }

    public void SetUnlocked()
    {
        // Only the first unlock sets the flags, so repeated calls do not raise the new marker or
        // the animation again.
        if (!m_unlocked)
        {
            m_unlocked = true;
            m_newlyUnlocked = true;

            // Patrols become unlocked and new but never ask for an unlock animation.
            if (m_type != EChallengeType.Patrol)
            {
                m_needToPlayUnlockAnim = true; // chapter will kick this off for the first mission, the rest will have it kicked by their parent mission
            }
        }
    }

    public void ClearNewlyUnlocked()    { m_newlyUnlocked = false; }
    public void ClearNeedToPlayUnlockAnim() { m_needToPlayUnlockAnim = false; }
    public void ClearNewlyUnlockedStarCount() { m_newlyUnlockedStarCount = 0; }

	public bool IsStory()               { return m_type == EChallengeType.Story; }
	public bool IsPatrol()              { return m_type == EChallengeType.Patrol; }
    public bool IsPeriodicChallenge()   { return m_type == EChallengeType.Periodic; }

    public String GetFullGameplaySceneName()
    {
        // The level's prefix override wins, and an empty or null override falls back to the
        // environment scene; prefix "P" and scene "S" give "P - S".
        String levelPrefix = m_level.GetGameplayScenePrefixOverride();
        if ( String.IsNullOrEmpty( levelPrefix ) )
        {
            levelPrefix = m_level.GetEnvScene();
        }

        String sceneName = levelPrefix + " - " + m_gameplayScene;

        return sceneName;
    }

    public String GetChallengeIdStringLocalisationId()
    {
        // An ID of "boss1" gives "STRL_OBJECTIVE_BOSS1".
        return "STRL_OBJECTIVE_" + m_id.ToUpper();
    }

    public PTMultiPostFXConfig GetPostFXConfig()
    {
        PTMultiPostFXConfig postFXConfig = null;

        // get post FX extended from level configuration, unless it's overridden at level or sector (for patrols) configuration
        string postFXConfigID = GetLevel().GetPostFXConfigID();

        // Later steps override earlier ones: first the level's ID, then a patrol environment's ID
        // when one exists, then the active periodic challenge's environment ID for periodic
        // challenges.
        GameDataPatrol gameDataPatrol = this as GameDataPatrol;
        if (gameDataPatrol != null)
            if (gameDataPatrol.GetPatrolEnvironment() != null)
                postFXConfigID = gameDataPatrol.GetPatrolEnvironment().GetPostFXConfigID();

        // if periodic, grab custom post-FX.
        if ( GetChallengeType() == EChallengeType.Periodic )
        {
            postFXConfigID = GameData.GetInstance().GetPostFXIDForPatrolEnv( GameData.GetInstance().GetActivePeriodicChallenge().GetEnvironment() );
        }

        // Only an empty ID triggers the scene-based guess below.
        if (postFXConfigID == string.Empty)
        {
            // still nothing, try to figure something out from the scene
            string envScene = string.Empty;
            if (gameDataPatrol != null)
            {
                if (gameDataPatrol.GetPatrolEnvironment() == null)
                {
                    envScene = "RS"; // special training patrol, hack in some valid game world
                }
                else
                {
                    envScene = gameDataPatrol.GetPatrolEnvironment().GetEnvID();
                }
            }
            else
            {
                envScene = GetLevel().GetEnvScene();
            }

            // The checks run in this order, so when a scene name contains several codes the last
            // match wins; if none match, the ID stays empty.
            if (envScene.Contains("RS")) postFXConfigID = "RS";
            if (envScene.Contains("HB")) postFXConfigID = "HB";
            if (envScene.Contains("HH")) postFXConfigID = "HH";
            if (envScene.Contains("FD")) postFXConfigID = "FD";
        }

        String configPath = "PostFXConfigs/MultiPostFXConfig_" + postFXConfigID;
        // Loads from a Resources folder; an ID of "HB" loads "PostFXConfigs/MultiPostFXConfig_HB".
        postFXConfig = (PTMultiPostFXConfig)Resources.Load(configPath, typeof(PTMultiPostFXConfig));

        return postFXConfig;
    }
}
