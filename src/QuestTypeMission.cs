/*
 * Defines mission quests in two roles: a definition built by the parameterless or settings
 * constructor, and a slot instance copied from it by Instantiate. The copying constructor fixes
 * the mode. With both mission bounds above zero, the instance counts matching events up to a
 * target. Otherwise it tracks one mission or challenge, picked at random when RandomMission is
 * set. HandleQuestEvent updates completion, and the Formatted methods and GetProgressBarValue read
 * the same fields. Save and Load persist only the fields of the current mode, so Load relies on
 * that mode already being set.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class QuestTypeMission : QuestTypeBase
{
    /// <summary>
    /// Definition defaulting to a single campaign mission with no star requirement; the public
    /// properties can then fill in the remaining fields.
    /// </summary>
    public QuestTypeMission()
    {
        m_isQuestDef = true;
        m_evt = EQuestEvent.Mission;
        m_screen = EScreen.Campaign;
        m_stars = 0;
        m_minMissions = 0;
        m_maxMissions = 0;
        m_count = 0;
        m_target = 0;
        m_randomMission = false;
        m_countMissions = false;
    }

    /// <summary>
    /// Definition for one given mission or challenge; the mission bounds stay zero, so instances
    /// track that mission unless MinMissions and MaxMissions are set later.
    /// </summary>
    public QuestTypeMission( QuestSettings settings, EQuestEvent evt, string missionID = "", string challengeID = "", int stars = 0 )
        : base( settings )
    {
        m_evt = evt;
        m_missionID = missionID;
        m_challengeID = challengeID;
        m_stars = stars;
        Settings = settings;
        m_isQuestDef = true;
        m_screen = EScreen.Campaign;
    }

    /// <summary>
    /// Builds a slot instance from a definition, fixing the mode, the target and any random pick
    /// once, at creation.
    /// </summary>
    public QuestTypeMission( QuestTypeMission src, EQuestSlot slot )
        : base( src, slot )
    {
        m_evt = src.m_evt;
        m_missionID = src.m_missionID;
        m_challengeID = src.m_challengeID;
        m_stars = src.m_stars;
        m_minMissions = src.m_minMissions;
        m_maxMissions = src.m_maxMissions;
        m_randomMission = src.m_randomMission;
        m_countMissions = src.m_countMissions;

        // Counting mode needs both bounds positive, and it clears the IDs because any event of
        // type m_evt counts. Integer Random.Range excludes the upper bound, so min 3 and max 6
        // gives a target of 3, 4 or 5.
        if ( m_minMissions > 0 && m_maxMissions > 0 )
        {
            m_count = 0;
            m_target = UnityEngine.Random.Range( m_minMissions, m_maxMissions );
            m_countMissions = true;
            m_missionID = null;
            m_challengeID = null;
        }
        else if ( m_randomMission )
        {
            // If no suitable mission or challenge is found, the definition's IDs are kept.
            switch ( m_evt )
            {
                case EQuestEvent.Mission:
                    GameDataLevel mission = GetRandomMission();
                    if ( mission != null )
                    {
                        m_missionID = mission.GetID();
                    }
                    break;

                case EQuestEvent.MissionChallenge:
                    GameDataChallenge challenge = GetRandomChallenge();
                    if ( challenge != null )
                    {
                        // A challenge quest stores both the owning level's ID and the challenge's
                        // ID, because HandleQuestEvent and the description look up the level
                        // first.
                        m_missionID = challenge.GetLevel().GetID();
                        m_challengeID = challenge.GetID();
                    }
                    break;
            }
        }
    }

    public override QuestTypeBase Instantiate( EQuestSlot slot )
    {
        return new QuestTypeMission( this, slot );
    }

    public override void HandleQuestEvent( EQuestEvent evt, object param1, object param2 )
    {
        // Events of other types are ignored, so a counting quest only advances on its own event
        // type.
        if ( evt != m_evt )
            return;

        if ( m_countMissions )
        {
            // Completion latches; further events keep raising the count past the target.
            m_count++;
            if ( m_count >= m_target )
            {
                m_isCompleted = true;
            }
        }
        else
        {
            GameData gameData = GameData.GetInstance();

            GameDataLevel mission = gameData.GetLevelByID( m_missionID );
            // The star requirement passed on is one less than m_stars, floored at zero: m_stars 3
            // passes 2, and 0 or 1 both pass 0.
            int requireStars = Mathf.Max( 0, m_stars - 1 );

            if ( evt == EQuestEvent.Mission )
            {
                // A plain mission is checked as challenge index 0, the same challenge the progress
                // methods read through GetChallenge(0).
                m_isCompleted = GameDataUnlocking.GetLevelCompleted( m_missionID, 0, requireStars );
            }
            else
            {
                // The challenge ID is turned into its index within the level before the unlocking
                // check.
                int nChallengeIndex = mission.GetChallengeIndex( m_challengeID );
                m_isCompleted = GameDataUnlocking.GetLevelCompleted( m_missionID, nChallengeIndex, requireStars );
            }
        }
    }

    public override string GetFormattedDescription()
    {
        // In counting mode only three event types have text; any other type, including Mission,
        // falls through to the empty string at the end.
        if ( m_countMissions )
        {
            if ( m_evt == EQuestEvent.PeriodicChallenge )
            {
                // A single daily challenge gets a sentence without a number.
                if ( m_target > 1 )
                {
                    return string.Format( GameText.Get( "STR_QUEST_COUNTER_DAILY_CHALLENGES_DESC" ), m_target );
                }
                else
                {
                    return GameText.Get( "STR_QUEST_COMPLETE_DAILY_CHALLENGE" );
                }
            }
            else if ( m_evt == EQuestEvent.MissionChallenge )
            {
                return string.Format( GameText.Get( "STR_QUEST_COUNTER_CHALLENGES_DESC" ), m_target );
            }
            else if ( m_evt == EQuestEvent.PatrolMission )
            {
                return string.Format( GameText.Get( "STR_QUEST_COUNTER_PATROL_MISSIONS_DESC" ), m_target );
            }
        }
        else
        {
            GameData gameData = GameData.GetInstance();

            GameDataLevel mission = gameData.GetLevelByID( m_missionID );

            // A positive m_stars selects the star variants, which also show the required star
            // count.
            if ( m_stars > 0 )
            {
                if ( m_evt == EQuestEvent.Mission )
                {
                    return string.Format( GameText.Get( "STR_QUEST_MISSION_STARS" ), mission.GetMissionTitle(), m_stars );
                }
                else
                {
                    GameDataChallenge challenge = mission.GetChallenge( m_challengeID );
                    // The challenge name is localised through the challenge's own string ID, then
                    // placed after the mission title.
                    string challengeName = GameText.Get( challenge.GetChallengeIdStringLocalisationId() );
                    return string.Format( GameText.Get( "STR_QUEST_CHALLENGE_STARS" ), mission.GetMissionTitle(), challengeName, m_stars );
                }
            }
            else
            {
                if ( m_evt == EQuestEvent.Mission )
                {
                    return string.Format( GameText.Get( "STR_QUEST_MISSION" ), mission.GetMissionTitle() );
                }
                else
                {
                    GameDataChallenge challenge = mission.GetChallenge( m_challengeID );
                    string challengeName = GameText.Get( challenge.GetChallengeIdStringLocalisationId() );
                    return string.Format( GameText.Get( "STR_QUEST_CHALLENGE" ), mission.GetMissionTitle(), challengeName );
                }
            }
        }

        return string.Empty;
    }

    public override string GetFormattedProgress()
    {
        GameData gameData = GameData.GetInstance();

        if ( m_countMissions )
        {
            // A counter with a target of 1 or less shows the not-completed text instead of a
            // figure such as 0/1.
            if ( m_target > 1 )
            {
                return string.Format( GameText.Get( "STR_QUEST_COUNTER_COMPLETED_PROGRESS" ), m_count, m_target );
            }
            else
            {
                return GameText.Get( "STR_QUEST_NOT_COMPLETED" );
            }
        }

        GameDataLevel mission = gameData.GetLevelByID( m_missionID );
        if ( m_stars > 0 )
        {
            int stars;
            if ( m_evt == EQuestEvent.Mission )
            {
                // The best stars earned so far are shown against m_stars, for example 2/3.
                stars = mission.GetChallenge( 0 ).GetBestStars();
            }
            else
            {
                stars = mission.GetChallenge( m_challengeID ).GetBestStars();
            }

            return string.Format( GameText.Get( "STR_QUEST_COMPLETE_STARS_PROGRESS" ), stars, m_stars );
        }
        else
        {
            return GameText.Get( "STR_QUEST_NOT_COMPLETED" );
        }
    }

    /// <summary>
    /// Random quests are offered only when a mission or challenge can actually be picked right now;
    /// fixed and counting quests rely on the base check alone.
    /// </summary>
    public override bool IsQuestValid()
    {
        if ( base.IsQuestValid() )
        {
            if ( m_evt == EQuestEvent.Mission )
            {
                if ( m_randomMission )
                {
                    GameDataLevel mission = GetRandomMission();
                    if ( mission == null )
                    {
                        return false;
                    }
                }
            }
            else if ( m_evt == EQuestEvent.MissionChallenge )
            {
                if ( m_randomMission )
                {
                    GameDataChallenge challenge = GetRandomChallenge();
                    if ( challenge == null )
                    {
                        return false;
                    }
                }
            }

            return true;
        }

        return false;
    }

    public override bool IsQuestValidOnLoad()
    {
        if ( base.IsQuestValidOnLoad() )
        {
            // A counting quest has no mission to look up. A saved fixed mission must still be in
            // an available chapter and unlocked, and an empty ID passes.
            if ( m_countMissions )
            {
                return true;
            }
            else
            {
                if ( !string.IsNullOrEmpty( m_missionID ) )
                {
                    return IsMissionValid( m_missionID );
                }
                else
                {
                    return true;
                }
            }
        }

        return false;
    }

    public override float GetProgressBarValue()
    {
        if ( m_countMissions )
        {
            // This ratio is not clamped: 2 of 5 gives 0.4, and extra events push it past 1.
            return (float)m_count / (float)m_target;
        }
        else
        {
            if ( m_stars > 0 )
            {
                GameData gameData = GameData.GetInstance();
                GameDataLevel mission = gameData.GetLevelByID( m_missionID );

                if ( m_evt == EQuestEvent.Mission )
                {
                    // Best stars over required stars, so 2 of 3 gives about 0.67.
                    return (float)mission.GetChallenge( 0 ).GetBestStars() / (float)m_stars;
                }
                else
                {
                    return (float)mission.GetChallenge( m_challengeID ).GetBestStars() / (float)m_stars;
                }
            }

            // Without a star requirement the bar value is always 0.
            return 0.0f;
        }
    }

    public override void Load( RenleRen kvs, string prefix )
    {
        base.Load( kvs, prefix );

        // m_countMissions is not stored, so it must already match the saved mode, as the copying
        // constructor sets it. Saved IDs fall back to the current values when their keys are
        // absent.
        if ( m_countMissions )
        {
            m_count = kvs.GetInt( prefix + ".count", 0 );
            m_target = kvs.GetInt( prefix + ".target", 0 );
        }
        else
        {
            m_missionID = kvs.GetString( prefix + ".missionID", m_missionID );
            m_challengeID = kvs.GetString( prefix + ".challengeID", m_challengeID );
        }
    }

    public override void Save( RenleRen kvs, string prefix )
    {
        base.Save( kvs, prefix );

        if ( m_countMissions )
        {
            kvs.SetInt( prefix + ".count", m_count );
            kvs.SetInt( prefix + ".target", m_target );
        }
        else
        {
            // Null IDs are skipped, so Load keeps whatever values the fields already hold.
            if ( m_missionID != null )
            {
                kvs.SetString( prefix + ".missionID", m_missionID );
            }

            if ( m_challengeID != null )
            {
                kvs.SetString( prefix + ".challengeID", m_challengeID );
            }
        }
    }

    private GameDataLevel GetRandomMission()
    {
        GameData gameData = GameData.GetInstance();

        // An unplayed mission is preferred; otherwise a chapter mission is suggested using the
        // star requirement.
        GameDataLevel mission = gameData.SuggestUnplayedMission();
        if ( mission == null )
        {
            mission = gameData.SuggestChapterMission( m_stars );
        }

        return mission;
    }

    private GameDataChallenge GetRandomChallenge()
    {
        List<GameDataLevel> unlockedMissions = GameDataUnlocking.GetUnlockedLevels();

        GameDataChallenge challenge = null;
        // Tracks the lowest best-star score seen so far. Because the comparison is strictly
        // less-than, the first challenge found wins a tie, in level order and then challenge
        // order.
        int nLowestStars = int.MaxValue;

        for ( int i = 0; i < unlockedMissions.Count; ++i )
        {
            GameDataLevel mission = unlockedMissions[i];
            List<GameDataChallenge> challenges = mission.GetChallenges();

            for ( int j = 0; j < challenges.Count; ++j )
            {
                GameDataChallenge c = challenges[j];

                // A candidate must be unlocked and its ID must appear in m_allowedObjectives.
                if ( c.GetUnlocked() && c.GetBestStars() < nLowestStars && IsObjectiveValid( c.GetID() ) )
                {
                    nLowestStars = c.GetBestStars();
                    challenge = c;
                }
            }
        }

        if ( challenge != null )
        {
            return challenge;
        }

        return null;
    }

    /// <summary>
    /// This returns true only when the mission is found in an available chapter and its level is
    /// unlocked. If the ID is not found, it returns false.
    /// </summary>
    private bool IsMissionValid( string missionID )
    {
        GameData gameData = GameData.GetInstance();

        // The first level with a matching ID decides the result; null levels are skipped.
        for ( int i = 0; i < gameData.GetNumChapters(); ++i )
        {
            GameDataChapter chapter = gameData.GetChapter( i );
            for ( int j = 0; j < chapter.GetNumLevels(); ++j )
            {
                GameDataLevel level = GameData.GetInstance().GetLevel( chapter.GetLevelIndex( j ) );
                if ( level != null )
                {
                    if ( level.GetID() == missionID )
                    {
                        if ( !chapter.IsAvailable() )
                        {
                            return false;
                        }

                        if ( !level.GetUnlocked() )
                        {
                            return false;
                        }

                        return true;
                    }
                }
            }
        }

        return false;
    }

    public override void Reset()
    {
        base.Reset();
        // Only the counter restarts; the target chosen at creation is kept.
        m_count = 0;
    }

    public override int GetTargetCount()
    {
        return m_target;
    }

    private bool IsObjectiveValid( string objectiveID )
    {
        // Exact, case-sensitive match against the fixed list.
        for ( int i = 0; i < m_allowedObjectives.Length; ++i )
        {
            if ( objectiveID == m_allowedObjectives[i] )
            {
                return true;
            }
        }

        return false;
    }

    public override bool IsRequiresInternetConnection()
    {
        // Only periodic challenges need a connection.
        if ( m_evt == EQuestEvent.PeriodicChallenge )
        {
            return true;
        }

        return false;
    }

    public string MissionID
    {
        get { return m_missionID; }
        set { m_missionID = value; }
    }

    public string ChallengeID
    {
        get { return m_challengeID; }
        set { m_challengeID = value; }
    }

    public int Stars
    {
        get { return m_stars; }
        set { m_stars = value; }
    }

    public int MinMissions
    {
        get { return m_minMissions; }
        set { m_minMissions = value; }
    }

    public int MaxMissions
    {
        get { return m_maxMissions; }
        set { m_maxMissions = value; }
    }

    public EQuestEvent QuestEvent
    {
        get { return m_evt; }
        set { m_evt = value; }
    }

    public bool RandomMission
    {
        get { return m_randomMission; }
        set { m_randomMission = value; }
    }

    /// <summary>
    /// Read-only, because the mode is decided by the copying constructor from the bounds or the
    /// source.
    /// </summary>
    public bool CountMissions
    {
        get { return m_countMissions; }
    }

    private EQuestEvent m_evt;
    private string m_missionID;
    private string m_challengeID;
    private int m_stars;
    /// <summary>
    /// When both bounds are above zero, instances switch to counting mode.
    /// </summary>
    private int m_minMissions;
    private int m_maxMissions;
    private bool m_randomMission;
    private bool m_countMissions;
    private int m_count;
    private int m_target;
    /// <summary>
    /// Challenge IDs accepted when a random challenge is picked.
    /// </summary>
    private string[] m_allowedObjectives = { "Kill", "Time", "Escort", "Destroy", "Protect" };
}
