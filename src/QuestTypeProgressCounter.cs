/*
 * Progress-counter quests compare a live player statistic with a target fixed when Instantiate
 * builds a slot instance from a definition. The statistic is the player's level, total XP, stars
 * plus patrol medals, or gear score. Absolute counters use m_minCount itself as the target.
 * Relative counters either add a generated amount to the current value or measure the gain from a
 * baseline held in m_initial. IsCompleted polls the statistic through UpdateCount and latches
 * completion, and the display methods read the same count and target. Save and Load keep only the
 * count, target and baseline.
 */
using UnityEngine;

public class QuestTypeProgressCounter : QuestTypeBase
{
    /// <summary>
    /// The values index s_aDescriptionStrings and s_aProgressStrings, so their order must match
    /// both arrays.
    /// </summary>
    public enum EProgressCounter
    {
        LevelAbsolute,
        LevelRelative,
        XPRelative,
        XPRelativeWithoutDying,
        StarsAbsolute,
        StarsRelative,
        GearScoreAbsolute,
        GearScoreRelative,
    }

    private static string[] s_aDescriptionStrings =
    {
        "STR_QUEST_PROGRESSCOUNTER_LEVELABSOLUTE_DESC",
        "STR_QUEST_PROGRESSCOUNTER_LEVELRELATIVE_DESC",
        "STR_QUEST_PROGRESSCOUNTER_XPRELATIVE_DESC",
        "STR_QUEST_PROGRESSCOUNTER_XPRELATIVE_WITHOUT_DYING_DESC",
        "STR_QUEST_PROGRESSCOUNTER_STARSABSOLUTE_DESC",
        "STR_QUEST_PROGRESSCOUNTER_STARSRELATIVE_DESC",
        "STR_QUEST_PROGRESSCOUNTER_GEARSCOREABSOLUTE_DESC",
        "STR_QUEST_PROGRESSCOUNTER_GEARSCORERELATIVE_DESC",
    };

    /// <summary>
    /// Both XP counters share one progress string.
    /// </summary>
    private static string[] s_aProgressStrings =
    {
        "STR_QUEST_PROGRESSCOUNTER_LEVELABSOLUTE_PROGRESS",
        "STR_QUEST_PROGRESSCOUNTER_LEVELRELATIVE_PROGRESS",
        "STR_QUEST_PROGRESSCOUNTER_XPRELATIVE_PROGRESS",
        "STR_QUEST_PROGRESSCOUNTER_XPRELATIVE_PROGRESS",
        "STR_QUEST_PROGRESSCOUNTER_STARSABSOLUTE_PROGRESS",
        "STR_QUEST_PROGRESSCOUNTER_STARSRELATIVE_PROGRESS",
        "STR_QUEST_PROGRESSCOUNTER_GEARSCOREABSOLUTE_PROGRESS",
        "STR_QUEST_PROGRESSCOUNTER_GEARSCORERELATIVE_PROGRESS",
    };

    public QuestTypeProgressCounter()
    {
        m_isQuestDef = true;
    }

    /// <summary>
    /// Definition holding only the bounds; no target exists until an instance is made.
    /// </summary>
    public QuestTypeProgressCounter( QuestSettings settings, EProgressCounter counter, int minCount, int maxCount )
        : base( settings )
    {
        m_minCount = minCount;
        m_maxCount = maxCount;
        m_counter = counter;
        Settings = settings;
        m_isQuestDef = true;
    }

    /// <summary>
    /// Snapshots the player's current values at the moment the quest is handed out.
    /// </summary>
    public QuestTypeProgressCounter( QuestTypeProgressCounter src, EQuestSlot slot )
        : base( src, slot )
    {
        m_minCount = src.m_minCount;
        m_maxCount = src.m_maxCount;
        m_counter = src.m_counter;

        GameDataPlayer playerData = GameData.GetInstance().GetPlayerData();

        switch ( m_counter )
        {
            case EProgressCounter.LevelAbsolute:
                // The count starts at the current level and the target is m_minCount itself;
                // m_maxCount is not used here.
                m_count = m_initial = playerData.GetCurrentLevel();
                m_target = m_minCount;
                break;

            case EProgressCounter.LevelRelative:
                m_count = m_initial = playerData.GetCurrentLevel();
                // The target is the current level plus a generated step, capped at the level cap:
                // level 20 plus 5 gives 25, but a cap of 22 gives 22.
                m_target = m_count + GenerateTargetCount( m_minCount, m_maxCount, 0.075f );
                int playerLevelCap = GameDataLevelling.GetPlayerLevelCap();
                m_target = Mathf.Min( m_target, playerLevelCap );
                break;

            case EProgressCounter.XPRelativeWithoutDying:
                // m_initial holds the XP total at creation, so the count is the XP gained since
                // then.
                m_initial = playerData.GetTotalCumulativeXP();
                m_count = 0;
                m_target = GenerateTargetCount( m_minCount, m_maxCount, 0.075f );
                // Sets the base class's reset-on-death flag; this class's Reset restarts the
                // baseline only for this counter.
                m_resetOnDeath = true;
                break;

            case EProgressCounter.XPRelative:
                m_initial = playerData.GetTotalCumulativeXP();
                m_count = 0;
                m_target = GenerateTargetCount( m_minCount, m_maxCount, 0.075f );
                break;

            case EProgressCounter.StarsAbsolute:
                // Stars and patrol medals are added together, both for the count and for the
                // baseline.
                m_initial = m_count = GameDataUnlocking.GetCurrentTotalStars() + GameDataUnlocking.GetPatrolMedalCount();
                m_target = m_minCount;
                break;

            case EProgressCounter.StarsRelative:
                m_initial = GameDataUnlocking.GetCurrentTotalStars() + GameDataUnlocking.GetPatrolMedalCount();
                m_count = 0;
                m_target = GenerateTargetCount( m_minCount, m_maxCount, 0.075f );
                // The target is capped at GetMaxPossibleStars.
                m_target = Mathf.Min( m_target, GameDataUnlocking.GetMaxPossibleStars() );
                break;

            case EProgressCounter.GearScoreAbsolute:
                m_initial = m_count = playerData.GetGearScore();
                m_target = m_minCount;
                break;

            case EProgressCounter.GearScoreRelative:
                m_initial = m_count = playerData.GetGearScore();
                // The target is the current score plus a generated amount, so 100 plus 20 gives
                // 120.
                m_target = m_count + GenerateTargetCount( m_minCount, m_maxCount, 0.075f );
                break;
        }
    }

    public override QuestTypeBase Instantiate( EQuestSlot slot )
    {
        return new QuestTypeProgressCounter( this, slot );
    }

    public override bool IsQuestValid()
    {
        if ( base.IsQuestValid() )
        {
            // If player level is close to cap, skip progress based on level, stars and gear score
            GameDataPlayer playerData = GameData.GetInstance().GetPlayerData();

            switch ( m_counter )
            {
                case EProgressCounter.LevelAbsolute:
                case EProgressCounter.LevelRelative:
                    // With a cap of 50, levels above 47 are refused and level 47 still passes.
                    if ( playerData.GetCurrentLevel() > GameDataLevelling.GetPlayerLevelCap() - 3 )
                    {
                        return false;
                    }
                    break;

                case EProgressCounter.XPRelative:
                case EProgressCounter.XPRelativeWithoutDying:
                    // XP quests stop earlier, above cap minus 5, and they test the level rather
                    // than the XP.
                    if ( playerData.GetCurrentLevel() > GameDataLevelling.GetPlayerLevelCap() - 5 )
                    {
                        return false;
                    }
                    break;

                case EProgressCounter.StarsAbsolute:
                case EProgressCounter.StarsRelative:
                    // Only stars are compared here, without patrol medals: with 300 possible
                    // stars, more than 290 refuses the quest.
                    if ( GameDataUnlocking.GetCurrentTotalStars() > GameDataUnlocking.GetMaxPossibleStars() - 10 )
                    {
                        return false;
                    }
                    break;

                case EProgressCounter.GearScoreAbsolute:
                case EProgressCounter.GearScoreRelative:
                    // Gear-score quests are refused only once the level cap is reached.
                    if ( playerData.GetCurrentLevel() >= GameDataLevelling.GetPlayerLevelCap() )
                    {
                        return false;
                    }
                    break;
            }

            return true;
        }

        return false;
    }

    public override string GetFormattedDescription()
    {
        // The enum value picks the string, which is then formatted with the target.
        return string.Format( GameText.Get( s_aDescriptionStrings[(int)m_counter] ), m_target );
    }

    public override string GetFormattedProgress()
    {
        return string.Format( GameText.Get( s_aProgressStrings[(int)m_counter] ), m_count, m_target );
    }

    public override float GetProgressBarValue()
    {
        float fProgressValue = 0.0f;

        switch ( m_counter )
        {
            case EProgressCounter.LevelAbsolute:
            case EProgressCounter.LevelRelative:
                // Level counters divide an absolute level by an absolute target, so a fresh
                // relative quest at level 20 aiming for 25 starts at 0.8, not 0.
                fProgressValue = (float)m_count / (float)m_target;
                break;

            case EProgressCounter.XPRelative:
            case EProgressCounter.XPRelativeWithoutDying:
                fProgressValue = (float)m_count / (float)m_target;
                break;

            case EProgressCounter.StarsAbsolute:
                fProgressValue = (float)m_count / (float)m_target;
                break;

            case EProgressCounter.StarsRelative:
                fProgressValue = (float)m_count / (float)m_target;
                break;

            case EProgressCounter.GearScoreAbsolute:
            case EProgressCounter.GearScoreRelative:
                fProgressValue = (float)m_count / (float)m_target;
                break;
        }

        // Clamped to the 0 to 1 range, so an overshoot or a negative count still gives a valid
        // bar.
        fProgressValue = Mathf.Clamp( fProgressValue, 0.0f, 1.0f );

        return fProgressValue;
    }

    public override bool IsCompleted()
    {
        // Once completed, later calls return true without polling again.
        if ( !m_isCompleted )
        {
            UpdateCount();

            if ( m_count >= m_target )
            {
                m_isCompleted = true;
            }
        }

        return m_isCompleted;
    }

    private void UpdateCount()
    {
        GameData gameData = GameData.GetInstance();
        GameDataPlayer playerData = gameData.GetPlayerData();

        switch ( m_counter )
        {
            case EProgressCounter.LevelAbsolute:
            case EProgressCounter.LevelRelative:
                m_count = playerData.GetCurrentLevel();
                m_count = playerData.GetCurrentLevel();
                break;

            case EProgressCounter.XPRelative:
            case EProgressCounter.XPRelativeWithoutDying:
                // This is the gain since the baseline: a 1500 total minus a 1200 initial gives
                // 300.
                m_count = playerData.GetTotalCumulativeXP() - m_initial;
                break;

            case EProgressCounter.StarsAbsolute:
                m_count = GameDataUnlocking.GetCurrentTotalStars() + GameDataUnlocking.GetPatrolMedalCount();
                break;

            case EProgressCounter.StarsRelative:
                m_count = GameDataUnlocking.GetCurrentTotalStars() + GameDataUnlocking.GetPatrolMedalCount() - m_initial;
                break;

            case EProgressCounter.GearScoreAbsolute:
            case EProgressCounter.GearScoreRelative:
                // The gear score updates only while the main knight is active; otherwise the
                // previous count stays.
                if ( gameData.GetActiveKnightState() == gameData.GetMainKnightState() )
                {
                    m_count = playerData.GetGearScore();
                }
                break;
        }
    }

    public override void Reset()
    {
        base.Reset();

        GameDataPlayer playerData = GameData.GetInstance().GetPlayerData();

        switch ( m_counter )
        {
            case EProgressCounter.XPRelativeWithoutDying:
                // Only an unfinished no-dying XP quest restarts: its count goes to 0 and its
                // baseline moves to the current XP total. Other counters get only the base reset.
                if ( m_count < m_target )
                {
                    m_count = 0;
                    m_initial = playerData.GetTotalCumulativeXP();
                }
                break;
        }
    }

    public override int GetTargetCount()
    {
        return m_target;
    }

    public override void Load( RenleRen kvs, string prefix )
    {
        // Only these three values are stored, so m_counter and the bounds must already be set;
        // missing keys become 0.
        m_count = kvs.GetInt( prefix + ".count", 0 );
        m_target = kvs.GetInt( prefix + ".target", 0 );
        m_initial = kvs.GetInt( prefix + ".initial", 0 );
    }

    public override void Save( RenleRen kvs, string prefix )
    {
        kvs.SetInt( prefix + ".count", m_count );
        kvs.SetInt( prefix + ".target", m_target );
        kvs.SetInt( prefix + ".initial", m_initial );
    }

    public EProgressCounter Counter
    {
        get { return m_counter; }
        set { m_counter = value; }
    }

    public int MinCount
    {
        get { return m_minCount; }
        set { m_minCount = value; }
    }

    public int MaxCount
    {
        get { return m_maxCount; }
        set { m_maxCount = value; }
    }

    protected EProgressCounter m_counter;
    protected int m_minCount;
    protected int m_maxCount;
    private int m_initial;
    private int m_count;
    private int m_target;
}
