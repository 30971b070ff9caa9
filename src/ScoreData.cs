/*
 * Tracks scoring during a level and turns it into end-of-mission results, through one lazily
 * created shared instance. During play, callers report kills, misses, loot and stop times into a
 * ScoreDataStore. Process advances a decaying score multiplier, a kill-streak timeout and the
 * popup at the head of a queue of score popups. OnLevelStarted must run before any scoring each
 * level, because it loads the score definitions, the stat tracker and the decay settings, and it
 * resets the store, optionally from data saved by OnCheckpointReached. OnLevelEnded builds a
 * ScoreDataResults through a success or failure calculation, then applies currency multipliers,
 * patrol rank, rewards, XP, loot, achievements, saving, quests and analytics. Static helpers
 * format times and time spans for display.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// All scoring state lives in instance fields, and the instance returned by GetInstance is the one
/// held in s_instance.
/// </summary>
public class ScoreData
{
    ////////////////////////////////////////////////////////////////////////////////
    // Public methods:  (ones that could be called from other scripts)

    //=====================================
    public static ScoreData GetInstance()
    {
        // Created on first request only, and Init runs once right after. The patrol tables Init
        // copies from CoreValues are therefore read once for the life of the instance, not once
        // per level.
        if( s_instance == null )
        {
            s_instance = new ScoreData();
            s_instance.Init();
        }

        return s_instance;
    }
    //=====================================
    public void Init()
    {
        // GetPatrolRank reads the health and kill lists at indices 0 to 3, the time list at 1 to 4
        // and the rank-point list at 0 to 3. OnLevelEnded indexes the currency multipliers by the
        // rank's integer value, so each configured list must be at least that long.
        m_pointRequiredForRank = CoreValues.Get().Patrols.PointsForRank;
        m_softCurrencyRankMultiplier = CoreValues.Get().Patrols.SoftCurrencyMult;

        m_healthPercentagePointValues = CoreValues.Get().Patrols.BonusHealthPercentage;
        m_killsPercentagePointValues = CoreValues.Get().Patrols.BonusKillsPercentage;
        m_timeDiffPercentagePointValues = CoreValues.Get().Patrols.BonusTimeDiffPercentage;
    }
    //=====================================
    public void Process(float timeStep)
    {
        // Elapsed time accumulates every tick, including ticks where the multiplier is frozen.
        m_currentData.m_timeElapsed += timeStep;

        // Multiplier
        if( m_multiplierFreezeTimer > 0 )
        {
            // Holding the decay speed at zero during a freeze means decay restarts its ramp from
            // nothing once the freeze ends, rather than resuming at full speed.
            m_multiplierDecaySpeed = 0;
            m_multiplierFreezeTimer = Mathf.Max( 0, m_multiplierFreezeTimer - timeStep );
        }
        else
        {
            // Decay speed ramps linearly to 1 over m_multiplierDecayAccTime seconds. Example with
            // acc time 2, rate 0.5 and a 0.5 s step from rest: speed becomes 0.25, the effective
            // rate is 0.125 per second, and the bar loses 0.0625.
            m_multiplierDecaySpeed = Mathf.Min( 1, m_multiplierDecaySpeed + timeStep / m_multiplierDecayAccTime );
            float fMultiplierDecayRate = m_multiplierDecaySpeed * m_multiplierDecayRate;
            m_multiplierBar = Mathf.Max( 0, m_multiplierBar - timeStep * fMultiplierDecayRate );
            // Emptying the bar drops one level and refills the bar to full, so decay walks the
            // multiplier down one level at a time. At level 0 the bar simply stays at 0.
            if( m_multiplierBar <= 0 && m_multiplierLevel > 0 )
            {
                m_multiplierLevel--;
                m_multiplierBar = 1f;
            }
        }

        // Kill streak
        if( m_killStreakTimer > 0 )
        {
            // The timer only counts down after a kill set it. Reaching zero ends the streak, so
            // the next kill starts counting again from 1.
            m_killStreakTimer = Mathf.Max( 0, m_killStreakTimer - timeStep );

            if( m_killStreakTimer <= 0 )
            {
                m_currentKillStreak = 0;
                m_currentKillStreakLevel = 0;
            }
        }

        // Score event popups
        if( m_popupList.Count > 0 )
        {
            // Only the head popup ages. The others wait untouched until it is popped.
            ScoreDataEventPopup popup = m_popupList[0];
            if( popup.show )
            {
                popup.displayTime += timeStep;

                const float kdefScorePopupDuration = 4f;
                float duration = kdefScorePopupDuration;
                // Queued popups shorten the head's display from 4 s to k_minScorePopupDuration
                // (2.5 s), which lets a backlog drain faster.
                if( m_popupList.Count > 1 )
                {
                    duration = k_minScorePopupDuration;
                }
                if( popup.displayTime > duration )
                {
                    // This only hides the popup. It stays at the head until PopScorePopup removes
                    // it, so the display time stops advancing but the entry still blocks the
                    // queue.
                    popup.show = false;
                }
            }
        }
    }
    //=====================================
    public ScoreDataEventPopup GetCurrentScoreEventPopup()
    {
        // Returns the head entry itself, so changes made through the returned object affect the
        // queued popup. Returns null when the queue is empty.
        if( m_popupList.Count > 0 )
        {
            return m_popupList[0];
        }

        return null;
    }
    //=====================================
    public void PopScorePopup()
    {
        if( m_popupList.Count > 0 )
        {
            // Removing from an empty queue is ignored.
            m_popupList.RemoveAt( 0 );
        }
    }
    //=====================================
    public void SetScore( int score )
    {
        // Overwrites the score directly, with no multiplier change, popup or stat update.
        m_currentData.m_score = score;
    }
    //=====================================
    public void OnLevelStarted( bool restartingFromCheckpoint=false )
    {
        // Must run before any kill or score event, because m_scoreDefs and m_statTracker are only
        // assigned here.
        GameData gameData = GameData.GetInstance();

        m_scoreDefs = gameData.GetScoreDefs();
        m_statTracker = gameData.GetStatTracker();

        // These per-level values replace the field defaults of 2 s and 0.5 per second used by
        // Process.
        m_multiplierDecayAccTime = m_scoreDefs.GetScoringParams().m_multiplierDecayAccTime;
        m_multiplierDecayRate = m_scoreDefs.GetScoringParams().m_multiplierDecayRate;

        // A fresh store discards the previous run's score, kills, time and loot unless the
        // checkpoint branch restores them.
        m_currentData = new ScoreDataStore();

        if( restartingFromCheckpoint )
        {
            // Restores score, kills and the other stored values as they were at the last
            // OnCheckpointReached. The two assignments below then replace the loot and revive
            // count with the values in m_results from the run that just ended.
            m_currentData.CopyFrom( m_checkpointData );

            // Copy the looting from the previous run as the hardware shouldn't be able to loot again
            m_currentData.m_loot = m_results.m_loot;
            //Copy revive count
            m_currentData.m_reviveCount = m_results.m_reviveCount;
        }

        // The multiplier and kill streak restart from zero even on a checkpoint restore, because
        // neither is part of the stored data.
        ResetMultiplier();
        ResetKillStreak();
    }
    //=====================================
    public void OnCheckpointReached( string splineName, int splinePoint )
    {
        // The checkpoint is stamped into the live store first, so the snapshot taken next carries
        // the spline name and point too.
        m_currentData.SetCheckpoint( splineName, splinePoint );

        // m_checkpointData is a separate store that receives a copy of the live one. Later changes
        // to m_currentData do not alter it until the next checkpoint.
        m_checkpointData.CopyFrom( m_currentData );
    }
    //=====================================
    void ResetMultiplier()
    {
        m_multiplierLevel = 0;
        // Clearing the highest reached level lets combo achievements fire again in each new level.
        m_hReachedMultiplierLevel = 0;
        m_multiplierBar = 0;
    }
    //=====================================
    void ResetKillStreak()
    {
        m_currentKillStreak = 0;
        m_currentKillStreakLevel = 0;
        m_killStreakTimer = 0;
    }
    //=====================================
    public void OnAttackableKilled( AttackableObject attackable, string scoreDef, float fTimeAlive )
    {
        // An unknown score def ID makes the whole kill a no-op: no kill count, no bonus, no streak
        // progress.
        ScoreDef sd = m_scoreDefs.Get( scoreDef );


        if( sd != null )
        {
            if( sd.m_killTotal )
            {
                // Only defs flagged m_killTotal count toward m_kills, and therefore toward patrol
                // accuracy and results.
                m_currentData.m_kills++;
            }

            // Handle bonuses
            ScoreEvent( EScoreEvent.Kill, sd, attackable.GetLevel() );
            // A swift-death bonus needs a positive threshold and a lifetime strictly below it, so
            // a def with m_swiftDeathTime 0 never gives one.
            if( sd.m_swiftDeathTime > 0 && fTimeAlive < sd.m_swiftDeathTime )
            {
                ScoreEvent( EScoreEvent.SwiftDeath, sd );
            }

            // Handle spawner kills
            BehaviourHandlerSpawnUnits behaviourHandleSpawnUnits = null;
            if((null != attackable))
                behaviourHandleSpawnUnits = attackable.GetComponent<BehaviourHandlerSpawnUnits>();
            // Killing a unit that still has a spawner handler mid-spawn earns an extra bonus event
            // on top of the kill.
            if( null != behaviourHandleSpawnUnits && behaviourHandleSpawnUnits.HasFinishedSpawning() == false)
            {
                ScoreEvent( EScoreEvent.KillBeforeSpawnUnits, sd );
            }

            // Handle kill streaks
            m_currentKillStreak++;
            // Each kill refreshes the 1.5 s window, so the streak survives as long as kills arrive
            // less than 1.5 s apart.
            m_killStreakTimer = m_killStreakTimeOut;
            for( int i = 0; i < m_killStreakValues.Length; i++ )
            {
                // Levels fire on exact matches only. With thresholds 5, 10, 15 and 20, the 10th
                // kill sets level 2 and raises a bonus from the def "KillStreak2", while the 11th
                // to 14th kills raise nothing.
                if( m_currentKillStreak == m_killStreakValues[i] )
                {
                    m_currentKillStreakLevel = i + 1;
                    ScoreEvent( EScoreEvent.KillStreak, string.Format("KillStreak{0}", m_currentKillStreakLevel ) );

                    // Reaching the last threshold (20 kills) also raises the quest event and the
                    // achievement. Kills past 20 match no threshold, so they fire nothing more.
                    if( i == m_killStreakValues.Length - 1 )
                    {
                        GameData.GetInstance().GetQuestSystem().HandleQuestEvent( EQuestEvent.Massacre );
                        AchievementManager.GetInstance().OnMassacre();
                    }
                }
            }
        }
    }
    //=====================================
    public void ScoreEvent( EScoreEvent eventType, string scoreDefID )
    {
        // The string overload resolves the def and silently drops unknown IDs. The ScoreDef
        // overload below does not check for null itself.
        ScoreDef sd = m_scoreDefs.Get( scoreDefID );
        if( sd != null )
            ScoreEvent( eventType, sd );
    }
    //=====================================
    public void ScoreEvent( EScoreEvent eventType, ScoreDef sd, int enemyLevel = 0 )
    {
        // Kill, DropCombo and Melee go through the standard path, which moves the multiplier and
        // adds XP. The other listed events are bonuses scaled by the scoring params. Unlisted
        // event types do nothing.
        switch( eventType )
        {
            case EScoreEvent.Kill:
            {
                // The stat is only incremented when the def names one. Otherwise the stat tracker
                // is left alone.
                if( sd.m_statID != string.Empty )
                {
                    m_statTracker.Increment( sd.m_statID, 1 );
                }

                ScoreEvent_Standard( eventType, sd, enemyLevel );
            }
            break;
            case EScoreEvent.DropCombo:
            {
                ScoreEvent_Standard( eventType, sd, 0 );
            }
            break;
            case EScoreEvent.Melee:
            {
                ScoreEvent_Standard( eventType, sd, 0 );
            }
            break;
            case EScoreEvent.SwiftDeath:
            {
                // Bonus events never move the multiplier bar. They only read the current
                // multiplier.
                ScoreEvent_Bonus(eventType, sd, m_scoreDefs.ScoringParams.m_swiftDeathBonusScale);
            }
            break;
            case EScoreEvent.Execution:
            {
                ScoreEvent_Bonus(eventType, sd, m_scoreDefs.ScoringParams.m_executionBonusScale);
            }
            break;
            case EScoreEvent.KillStreak:
            {
                if( sd.m_statID != string.Empty )
                {
                    m_statTracker.Increment( sd.m_statID, 1 );
                }

                // Passes the current streak level so AddEventPopup can tell a higher streak tier
                // from a repeat of the same one.
                ScoreEvent_Bonus(eventType, sd, 1f, m_currentKillStreakLevel);
            }
            break;
            case EScoreEvent.KillBeforeSpawnUnits:
            {
                ScoreEvent_Bonus(eventType, sd, m_scoreDefs.ScoringParams.m_killBeforeSpawnUnitsBonusScale);
            }
            break;
            default:
            break;
        }
    }
    //=====================================
    public void ScoreEvent_Bonus( EScoreEvent eventType, ScoreDef sd, float fScale = 1, int level = 0 )
    {
        if( sd != null )
        {
            // Award Score
            if( sd.m_baseScore > 0 )
            {
                // The multiplier comes from the level at the moment of the event. Example: level 2
                // gives a multiplier of 4.
                int multiplier = m_multiplierValues[m_multiplierLevel];
                // Example: base 50, multiplier 2 and scale 1.5 give RoundToInt(150) = 150 points.
                int scoreAwarded = Mathf.RoundToInt(sd.m_baseScore * multiplier * fScale);

                m_currentData.m_score += scoreAwarded;

                // Only bonus awards with a positive base score create or update popups. Standard
                // kills add score silently.
                AddEventPopup( eventType, scoreAwarded, level );
            }
        }
    }
    //=====================================
    public void ScoreEvent_Standard( EScoreEvent eventType, ScoreDef sd, int enemyLevel = 0 )
    {
        if( sd != null )
        {
            // Apply Multiplier
            if( sd.m_multiplierIncrement > 0 )
            {
                // The increment is divided by the bar size for the current level, so higher levels
                // fill more slowly. Example: at level 1 (size 1.5) an increment of 0.5 adds 0.333
                // to the bar.
                m_multiplierBar += sd.m_multiplierIncrement / m_multiplierBarSizes[m_multiplierLevel];
                if( m_multiplierBar >= 1 )
                {
                    m_multiplierBar = 1;
                    // At the top level (index 4, multiplier 8) the bar is clamped at 1 and stays
                    // full instead of advancing.
                    if( m_multiplierLevel < m_multiplierValues.Length - 1 )
                    {
                        m_multiplierLevel++;
                        m_multiplierBar = 0;

                        // Achievement
                        if( m_multiplierLevel > m_hReachedMultiplierLevel )
                        {
                            m_hReachedMultiplierLevel = m_multiplierLevel;
                            AchievementManager.GetInstance().OnCombo( m_multiplierValues[m_multiplierLevel] );
                        }
                    }
                }
            }
            else if( sd.m_multiplierIncrement < 0 )
            {
                // A negative increment is removed in whole-bar units, without dividing by the bar
                // size. Example: level 2, bar 0.3, increment -0.5. The bar empties (0.2 left to
                // remove), drops to level 1 with the bar at 1, then ends at bar 0.8.
                float fMultiplierDecrement = -sd.m_multiplierIncrement;
                // The loop stops when the decrement is used up or the multiplier is already at
                // level 0 with an empty bar, so it cannot go below zero.
                while( fMultiplierDecrement > 0 && (m_multiplierLevel > 0 || m_multiplierBar > 0) )
                {
                    float fDecBar = Mathf.Min( m_multiplierBar, fMultiplierDecrement );
                    fMultiplierDecrement -= fDecBar;
                    m_multiplierBar -= fDecBar;
                    if( m_multiplierBar <= 0 && m_multiplierLevel > 0 )
                    {
                        m_multiplierBar = 1f;
                        m_multiplierLevel--;
                    }
                }
            }
            // Freeze time extends and never shortens the current freeze. Here it takes the longer
            // of the remaining time and the def's value.
            m_multiplierFreezeTimer = Mathf.Max( m_multiplierFreezeTimer, sd.m_multiplierFreezeTime );

            // Award Score
            if( sd.m_baseScore > 0 )
            {
                int multiplier = m_multiplierValues[m_multiplierLevel];
                // Standard score is an integer product with no rounding. Example: base 100 at
                // level 2 (x4) gives 400.
                int scoreAwarded = sd.m_baseScore * multiplier;

                m_currentData.m_score += scoreAwarded;
            }

            // Increase xp based on enemy level
            if( enemyLevel > 0 && sd.m_xp > 0 )
            {
                // XP is only granted when the caller passes a positive enemy level. Example: m_xp
                // 10 with a kill XP scale of 1.5 adds 15, kept as a float until results round it.
                EnemyLevelScaling levelscaling = GameData.GetInstance().GetLevellingData().GetEnemyScalingData(enemyLevel);
                float fEnemyXpScaling = levelscaling.fKillXPScale;

                float xpAwarded = sd.m_xp * fEnemyXpScaling;

                m_currentData.m_xp += xpAwarded;
            }
        }
    }
    //=====================================
    void AddEventPopup( EScoreEvent eventType, int score, int level=0 )
    {
        // Popups are merged by event type, so at most one entry per type is queued from here.
        for (int i = 0; i < m_popupList.Count; i++)
        {
            ScoreDataEventPopup existingPopup = m_popupList[i];
            if (existingPopup.eventType == eventType)
            {
                // A higher level resets the count to 1 but keeps adding score, so a streak popup
                // shows the new tier along with the total earned under it.
                if (level > existingPopup.level)
                {
                    existingPopup.level = level;
                    existingPopup.count = 1;
                    existingPopup.score += score;
                    existingPopup.displayTime = 0;

                    existingPopup.UpdateEventText();
                    return;
                }
                else
                {
                    // The same or a lower level counts as a repeat. The count and score grow, and
                    // the display timer restarts.
                    existingPopup.count++;
                    existingPopup.score += score;
                    existingPopup.displayTime = 0;

                    existingPopup.UpdateEventText();
                    return;
                }
            }
        }

        // A new popup is only created when no entry of this type is queued, and it goes to the
        // back of the queue.
        ScoreDataEventPopup popup = new ScoreDataEventPopup(eventType, score);
        m_popupList.Add(popup);
    }
    //=====================================
    public void FreezeMultiplierForCutscene()
    {
        // Uses the larger of the current freeze and the cutscene value, so calling it during a
        // longer freeze does not shorten that freeze.
        m_multiplierFreezeTimer = Mathf.Max( m_multiplierFreezeTimer, m_scoreDefs.ScoringParams.m_multiplierFreezeAfterCutscene );
    }
    //=====================================
    public void OnLevelEnded( bool missionCompleted )
    {
        GameData gameData = GameData.GetInstance();
        GameDataPlayer playerData = gameData.GetPlayerData();

        GameDataChallenge selectedChallenge = gameData.GetSelectedChallenge();

        EChallengeType challengeType = selectedChallenge.GetChallengeType();
        // m_results is replaced here. OnLevelStarted reads its loot and revive count on a
        // checkpoint restart, so those carry over from the run ending now.
        m_results = new ScoreDataResults();

        gameData.GetFailureTips().OnMissionEnded( missionCompleted );

        // The success or failure calculation fills score, kills, XP and loot before the currency,
        // XP and loot steps below read them.
        if ( missionCompleted )
        {
            CalculateResultsOnSuccess();
        }
        else
        {
            CalculateResultsOnFailure();
        }
        // The base salvaged amount is zeroed after the result calculation and is set again only
        // when a soft currency reward is created below.
        m_results.m_softCurrencySalvagedBaseAmount = 0;

        m_results.m_reviveCount = m_currentData.m_reviveCount;

        // Calc Soft curr based on level
        if( challengeType != EChallengeType.Periodic )
        {
            // The reward is looked up by challenge type and enemy level. Prologue missions discard
            // it, so they get no salvaged currency.
            string rewardDefColName = "Mission_RepeatableReward";
            string category = selectedChallenge.GetChallengeType().ToString();
            RewardInstance rewardInstance = GameData.GetInstance().GetRewardSystem().CreateRewardInstance( rewardDefColName, category, selectedChallenge.GetEnemyLevel(), false );

            if( selectedChallenge.GetSpecialMissionType() == SpecialMissionType.Prologue )
            {
                rewardInstance = null;
            }
            if( rewardInstance != null )
            {
                // Only currency rewards count. Any other instance data type leaves the salvaged
                // amounts unset.
                RewardInstanceDataCurrency soft = rewardInstance.GetInstanceData() as RewardInstanceDataCurrency;
                if (soft != null)
                {
                    m_results.m_softCurrencySalvagedBaseAmount = soft.m_count;

                    // Apply VIP multiplier
                    int nVipLevel = playerData.GetVIPLevel();
                    // The VIP table is indexed directly by the player's VIP level, so every
                    // reachable level needs an entry in VIPBens.
                    float fVipCurrencyMult = CoreValues.Get().VIPBens[nVipLevel].CuRe;

                    if( GameData.GetInstance().GetConsumables().IsCurrentlyActive( EConsumable.BoostCurrency ) )
                    {
                        // The active currency boost multiplies the VIP factor by CURMUL.
                        fVipCurrencyMult *= CoreValues.Get().Consumables.CURMUL;
                    }

                    //**ItemEffect
                    //Need to add 1 to the incoming percentage since it is expected to be like 25% "1.25"
                    float itemEffectIncreaseResourceDropRate = ItemEffects.GetInstance().GetItemEffectPercentage(EItemEffectType.IncreaseResourceDropRate) + 1;
                    // The item effect is stored as a fraction (0.25 for +25%), so 1 is added and
                    // the factor is applied only when it exceeds 1.
                    if(itemEffectIncreaseResourceDropRate > 1)
                        fVipCurrencyMult *= itemEffectIncreaseResourceDropRate;

                    // This overwrites the count in the reward instance itself. Example: 200 base
                    // with CuRe 1.1, boost 2 and a +25% effect gives 1.1 × 2 × 1.25 = 2.75, so 550
                    // salvaged.
                    soft.m_count = (int)(fVipCurrencyMult * soft.m_count);
                    m_results.m_softCurrencySalvaged = soft.m_count;
                    m_results.m_softCurrencySalvagedVIPAndConsumableMultiplier = fVipCurrencyMult;
                }
            }
        }

        float fPatrolMultiplier = 1f;
        // Patrol Rating
        if( challengeType == EChallengeType.Patrol )
        {
            // Accuracy is a percentage of kills over kills plus misses. Example: 18 kills and 2
            // misses give 90.
            float fAccuracy = m_results.m_numKills / (float)(m_results.m_numKills + m_results.m_numMisses) * 100;
            // The health fraction is scaled to 0 to 100 here to match the rank thresholds in
            // GetPatrolRank.
            PatrolRank rank = GetPatrolRank( m_results.m_healthBonusPercentage * 100, fAccuracy, m_results.m_expectedTimePlayerToStop, m_results.m_actualTimePlayerStop );
            m_results.m_patrolRank = rank;

            // The rank's multiplier scales only the salvaged currency, and it is applied after the
            // VIP and boost factors.
            fPatrolMultiplier = m_softCurrencyRankMultiplier[(int)rank];
            m_results.m_softCurrencySalvaged = (int)(m_results.m_softCurrencySalvaged * fPatrolMultiplier);

            m_results.m_softCurrencySalvagedRankMultiplier = fPatrolMultiplier;
        }

        // Award Currency
        if( challengeType != EChallengeType.Periodic )
        {
            // Award
            if( m_results.m_softCurrencyReward > 0 )
            {
                // The currency bar display is locked before each addition, presumably so the UI
                // can animate the change later. Each currency type is only added when its amount
                // is positive.
                UICurrencyBar.GetInstance().LockDisplay( true, true, false );
                playerData.AddCurrency( m_results.m_softCurrencyReward, ECurrencyType.Soft );
            }
            if( m_results.m_softCurrencySalvaged > 0 )
            {
                UICurrencyBar.GetInstance().LockDisplay( true, true, false );
                playerData.AddCurrency( m_results.m_softCurrencySalvaged, ECurrencyType.Soft );
            }
            if( m_results.m_hardCurrencyReward > 0 )
            {
                UICurrencyBar.GetInstance().LockDisplay( true, true, false );
                playerData.AddCurrency( m_results.m_hardCurrencyReward, ECurrencyType.Hard );
            }

            // The recorded awarded total is the soft reward plus salvaged. Hard currency is
            // reported separately.
            m_results.m_softCurrencyAwarded = (int)(m_results.m_softCurrencyReward + m_results.m_softCurrencySalvaged );
        }

        // Process Challenge
        if( challengeType != EChallengeType.Periodic )
        {
            if( challengeType == EChallengeType.Patrol )
            {
                GameDataPatrol patrolMission = selectedChallenge as GameDataPatrol;
                // Patrols update their own result record instead of the high score, so
                // m_newHighScore stays unset for them.
                patrolMission.UpdatePatrolResult( missionCompleted );
            }
            else
            {
                m_results.m_newHighScore = selectedChallenge.UpdateHighScore( m_results.m_totalScore, m_results.m_stars );
            }

            // Only completed normal missions, not patrols or special missions, post the best score
            // to the back end.
            if( missionCompleted && challengeType != EChallengeType.Patrol && selectedChallenge.GetSpecialMissionType() == SpecialMissionType.None )
            {
                BackEnd.GetInstance().PostScore( selectedChallenge.GetBestScore() );
            }

            {
                // The XP boost multiplies the already rounded XP and truncates. Example: 130 XP ×
                // 1.5 gives 195.
                if( gameData.GetConsumables().IsCurrentlyActive( EConsumable.BoostXP ) && challengeType != EChallengeType.Periodic )
                {
                    float fXPMul = CoreValues.Get().Consumables.XPMUL;
                    m_results.m_xpEarned = (int)(fXPMul * m_results.m_xpEarned);
                }

                // The level and XP before the award are captured first, so the results screen can
                // show the change.
                m_results.m_levelBefore = playerData.GetCurrentLevel();
                m_results.m_xpBefore = playerData.GetCurrentXP();

                // An active prologue zeroes XP after the boost, so no XP is granted at all.
                if( GameData.GetInstance().IsPrologueActive() == true )
                    m_results.m_xpEarned = 0;

                m_results.m_levelledUp = playerData.AddXPAndCheckForLevelUp( m_results.m_xpEarned );

                // Loot reaches the inventory only on success, even though the failure path also
                // copies it into the results.
                if( missionCompleted && m_results.m_loot.Count > 0 )
                {
                    foreach( InventoryItem item in m_results.m_loot )
                    {
                        gameData.GetInventory().AddItem( item );
                    }
                }
            }
        }

        // Unlocking, achievements, saving and the back-end update run for every outcome and
        // challenge type, after all rewards above are applied.
        GameDataUnlocking.UpdateChapterAndLevelUnlocking();

        ProcessAchievements();

        gameData.RequestSaveGame();

        BackEnd.GetInstance().UpdateBackEndSupported();

        if( missionCompleted )
        {
            // Only story, challenge and patrol completions raise a quest event. Periodic
            // completions raise none.
            if( challengeType == EChallengeType.Story )
            {
                gameData.GetQuestSystem().HandleQuestEvent( EQuestEvent.Mission );
            }
            else if( challengeType == EChallengeType.Challenge )
            {
                gameData.GetQuestSystem().HandleQuestEvent( EQuestEvent.MissionChallenge );
            }
            else if( challengeType == EChallengeType.Patrol )
            {
                gameData.GetQuestSystem().HandleQuestEvent( EQuestEvent.PatrolMission );
            }

            // Progress Achievement
            AchievementManager.GetInstance().OnMissionCompleted( challengeType );

            // Deltadna Analytics
            PTDeltaDNAProducts productList = new PTDeltaDNAProducts();
            // The analytics transaction lists the soft currency awarded, the hard currency and
            // each looted item.
            productList.AddVirtualCurrency( AnalyticsHelper.CreateVirtualCurrency( ECurrencyType.Soft, m_results.m_softCurrencyAwarded ) );
            productList.AddVirtualCurrency( AnalyticsHelper.CreateVirtualCurrency( ECurrencyType.Hard, m_results.m_hardCurrencyReward ) );
            if (m_results.m_loot.Count > 0)
            {
                foreach (InventoryItem item in m_results.m_loot)
                {
                    productList.AddItem(AnalyticsHelper.CreateInventoryItem(item));
                }
            }            
            // The transaction is recorded under the name "mission_complete" together with the
            // current mission name.
            PTDeltaDNATransaction transRecord = AnalyticsHelper.CreateReceiveTransaction( "mission_complete", Analytics.GetCurrentMissionName(), productList );
            Analytics.GetCastedInstance().RecordEvent_Transaction( transRecord );
        }       
        
        // review game dialog data creation
        if( missionCompleted )
        {
            // The mission counter is increased before the check, so this completion counts toward
            // the minimum number of missions between prompts.
            GameData.GetInstance().GetSettings().MissionCompletedCountSinceLastReviewGameDialogPrompted += 1;
            CheckIfNeedToShowReviewGameDialog( m_results.m_loot, m_results.m_reviveCount );
        }

        // This flag is set last, after the results are fully filled.
        m_results.m_firstTimeIntoResultsScreen = true;
    }
    //=====================================
    private void CheckIfNeedToShowReviewGameDialog( List<InventoryItem> loot, int reviveTokensUsedCount )
    {
        // The flag starts false, and each check below returns early at its first failure.
        m_results.m_showReviewGameDialog = false;
        bool showsReviewDialog = true;
        // Declining forever rules the prompt out before any other setting is read.
        showsReviewDialog &= !GameData.GetInstance().GetSettings().PlayerDeclinedToRateGameForever;
        if( !showsReviewDialog ) return;
        // The decline count may equal the maximum and still pass.
        showsReviewDialog &= GameData.GetInstance().GetSettings().PlayerDeclinedToRateGameCount <= CoreValues.Get().ReviewGame.AskToReviewMaxCount;
        if( !showsReviewDialog ) return;
        // Enough missions must have been completed since the last prompt.
        showsReviewDialog &= GameData.GetInstance().GetSettings().MissionCompletedCountSinceLastReviewGameDialogPrompted >= CoreValues.Get().ReviewGame.AskToReviewMinMissionCountSinceLast;
        if( !showsReviewDialog ) return;
        // Using more revive tokens than the configured maximum blocks the prompt.
        showsReviewDialog &= reviveTokensUsedCount <= CoreValues.Get().ReviewGame.AskToReviewMaxReviveTokensUsed;
        if( !showsReviewDialog ) return;
        bool haveMinimumQualityItems = false;
        // The minimum quality is parsed by name from config. Enum.Parse throws if the string is
        // not an ItemQuality member name.
        ItemQuality minItemQualityNeeded = (ItemQuality)System.Enum.Parse( typeof( ItemQuality ), CoreValues.Get().ReviewGame.AskToReviewMinQualityItemLooted );
        for( int cnt = 0; cnt < loot.Count; cnt += 1 )
        {
            // Any one looted item at or above the minimum quality is enough.
            if( loot[cnt].GetQuality() >= minItemQualityNeeded )
            {
                haveMinimumQualityItems = true; break;
            }
        }
        // ItemQuality.Count marks a bonus item with no item quality, so it never satisfies the
        // check.
        if( !haveMinimumQualityItems && m_results.m_bonusItemQuality != ItemQuality.Count &&
            m_results.m_bonusItemQuality >= minItemQualityNeeded )
        {
            haveMinimumQualityItems = true;
        }
        showsReviewDialog &= haveMinimumQualityItems;
        // if it passes all tests then we should present it
        if( showsReviewDialog )
        {
            m_results.m_showReviewGameDialog = showsReviewDialog;
        }
    }
    //=====================================
    private void ProcessAchievements()
    {
        int nTotalKills = 0;
        // Kill achievements are updated from the tracked stats, which also yield the total kill
        // count used next.
        AchievementManager.GetInstance().UpdateKillsAchievements( m_statTracker.Stats, out nTotalKills );

        // The total kill count is submitted to the "Leaderboard_TotalKills" leaderboard.
        LeaderboardManager.GetInstance().SubmitScore( "Leaderboard_TotalKills", nTotalKills );
    }
    //=====================================
    public void CalculateResultsOnSuccess()
    {
        GameDataChallenge selectedChallenge = GameData.GetInstance().GetSelectedChallenge();
        EChallengeType challengeType = selectedChallenge.GetChallengeType();

        // Results copy the live store values, so the base score already includes every multiplier
        // applied during play.
        m_results.m_baseScore = m_currentData.m_score;
        m_results.m_timeElapsed = m_currentData.m_timeElapsed;
        m_results.m_numKills = m_currentData.m_kills;
        m_results.m_numMisses = m_currentData.m_misses;

        // Calc Health Bonus
        Player player = Game.GetInstance().GetPlayer();
        // The HP ratio is clamped to 0 to 1. Example: 60 of 100 HP gives 0.6.
        m_results.m_healthBonusPercentage = Mathf.Clamp( player.GetHP() / player.GetInitialHP(), 0, 1 );

        // Example: 0.6 health, a scale of 0.5 and a base of 1000 give a health bonus of 300.
        float fHealthBonus = m_results.m_healthBonusPercentage * m_scoreDefs.ScoringParams.m_healthBonusScale * m_results.m_baseScore;
        m_results.m_healthBonus = Mathf.RoundToInt( fHealthBonus );

        // PATROLS & DAILY CHALLENGES
        if( challengeType == EChallengeType.Patrol || challengeType == EChallengeType.Periodic )
        {
            // Stop times are copied for patrols and periodic challenges only, where ranking and
            // time bonuses use them.
            m_results.m_actualTimePlayerStop = m_currentData.m_playerActualStopTime;
            m_results.m_expectedTimePlayerToStop = m_currentData.m_playerExpectedStopTime;

            // XP & Score
            if( challengeType == EChallengeType.Patrol )
            {
                m_results.m_xpEarned = Mathf.RoundToInt( m_currentData.m_xp );
                // The patrol total adds whatever m_timeBonus already holds, because no time bonus
                // is calculated on this path.
                m_results.m_totalScore = m_results.m_baseScore + m_results.m_healthBonus + m_results.m_timeBonus;
            }
            else  // Daily Challenge 
            {
                m_results.m_xpEarned = 0;
                // The periodic score recomputes the base and the health and time bonuses,
                // overwriting the values set just above.
                CalculatePeriodicChallengeScore();
            }
        }
        else    // MISSIONS
        {
            // Prologue missions earn no XP from kills.
            if( selectedChallenge.GetSpecialMissionType() == SpecialMissionType.Prologue )
            {
                m_results.m_xpEarned = 0;
            }
            else
            {
                m_results.m_xpEarned = Mathf.RoundToInt( m_currentData.m_xp );
            }
            CalculateStorySpecificBonuses( m_results, selectedChallenge );
            // The total is summed only after CalculateStorySpecificBonuses has set m_timeBonus.
            m_results.m_totalScore = m_results.m_baseScore + m_results.m_healthBonus + m_results.m_timeBonus;
        }

        // Calc Stars
        if( challengeType != EChallengeType.Patrol && challengeType != EChallengeType.Periodic )
        {
            // Stars and their XP and currency rewards only apply to missions. Patrols get a fixed
            // patrol reward and periodic challenges get neither.
            CalculateStarAndStarReward( m_results, selectedChallenge );
        }
        else if( challengeType == EChallengeType.Patrol )
        {
            // Calc Soft reward based on level
            string rewardDefColName = "Patrol_Reward";
            string category = challengeType.ToString();
            RewardInstance rewardInstance = null;
            // The first patrol bases its reward level on the player's level, and later patrols
            // base it on the enemy level, each plus its own configured offset.
            if( ((GameDataPatrol)selectedChallenge).IsInitialPatrol() )
            {
                rewardInstance = GameData.GetInstance().GetRewardSystem().CreateRewardInstance( rewardDefColName, category, GameData.GetInstance().GetPlayerData().GetCurrentLevel() + CoreValues.Get().Patrols.InitialPatrolSoftCurrencyRewardLevelOffset, false );            
            }
            else
            {
                rewardInstance = GameData.GetInstance().GetRewardSystem().CreateRewardInstance( rewardDefColName, category, selectedChallenge.GetEnemyLevel() + CoreValues.Get().Patrols.PatrolSoftCurrencyRewardLevelOffset, false );
            }
            if( rewardInstance != null )
            {
                RewardInstanceDataCurrency soft = rewardInstance.GetInstanceData() as RewardInstanceDataCurrency;
                if (soft != null)
                {
                    m_results.m_softCurrencyReward = soft.m_count;
                }
            }

            // Patrol XP is always calculated as 1 new star out of 1 at the patrol's enemy level,
            // and added on top of the kill XP.
            int nPatrolXP = m_scoreDefs.CalculateMissionStarXP( selectedChallenge.GetChallengeType(), 1, 1, selectedChallenge.GetEnemyLevel() );
            m_results.m_xpEarned += nPatrolXP;
            m_results.m_xpFromMission = nPatrolXP;
        }

        // Calc Loot
        if( challengeType != EChallengeType.Periodic )
        {
            // Periodic challenges get no loot or bonus item.
            CalculateLootAndBonusItem( m_results, selectedChallenge );
        }
    }
    //=====================================
    private void CalculateStorySpecificBonuses( ScoreDataResults results, GameDataChallenge challenge )
    {
        // Time Bonus
        float fMissionFastTime = challenge.GetFastTime();
        float fMissionSlowTime = challenge.GetSlowTime();
        // The time is normalised so the fast time maps to 0 and the slow time to 1, then clamped
        // to -1 to 1.
        float fTime = (m_results.m_timeElapsed - fMissionFastTime) / (fMissionSlowTime - fMissionFastTime);
        fTime = Mathf.Clamp( fTime, -1, 1 );
        // The scale runs from 2 at the fastest clamp down to 0 at the slow time or later. Example:
        // fast 60, slow 120 and 90 s elapsed give t = 0.5, a scale of 1 - 0.707 = 0.293, and 293
        // points on a 1000 base.
        m_results.m_timeBonusScale = 1 + Mathf.Sin(-fTime * Mathf.PI * 0.5f);
        float fTimeBonus = m_results.m_baseScore * m_results.m_timeBonusScale;
        m_results.m_timeBonus = Mathf.RoundToInt( fTimeBonus );
    }
    //=====================================
    private void CalculateStarAndStarReward( ScoreDataResults results, GameDataChallenge selectedChallenge )
    {
        // Calc Stars
        float fMissionOneStarScore = 0;
        // The one-star score is fixed at 0, so every score from 0 up to the two-star score
        // interpolates between 1 and 2 stars.
        float fMissionTwoStarScore = selectedChallenge.GetTwoStarScore();
        float fMissionThreeStarScore = selectedChallenge.GetThreeStarScore();

        float fTotalMissionScore = m_results.m_totalScore;
        float fStarsWithFraction = 1;
        // The comparisons are strict, so a total exactly at a threshold falls into the lower band.
        // Lerp still reaches that band's top value there.
        if( fTotalMissionScore > fMissionThreeStarScore )
        {
            fStarsWithFraction = 3;
        }
        else if( fTotalMissionScore > fMissionTwoStarScore )
        {
            // Example: two-star 1000, three-star 2000 and a total of 1500 give 2.5 stars, floored
            // to 2.
            fStarsWithFraction = Mathf.Lerp( 2, 3, (fTotalMissionScore - fMissionTwoStarScore) / (fMissionThreeStarScore - fMissionTwoStarScore) );
        }
        else
        {
            // Mathf.Lerp clamps its factor to 0 to 1, so this band never yields fewer than 1 star.
            fStarsWithFraction = Mathf.Lerp( 1, 2, (fTotalMissionScore - fMissionOneStarScore) / (fMissionTwoStarScore - fMissionOneStarScore) );
        }

        m_results.m_starsWithFraction = fStarsWithFraction;
        m_results.m_stars = Mathf.FloorToInt( fStarsWithFraction );
        // New stars are those beyond the challenge's previous best, never negative. They drive the
        // first-time XP and currency.
        m_results.m_newStars = Mathf.Max( 0, m_results.m_stars - selectedChallenge.GetBestStars() );

        // Calc XP
        int nMissionXP = m_scoreDefs.CalculateMissionStarXP( selectedChallenge.GetChallengeType(), m_results.m_newStars, m_results.m_stars, selectedChallenge.GetEnemyLevel() );

        // Calc Reward Currency
        int nSoftCurrencyReward = selectedChallenge.CalcCurrencyRewardForStars(m_results.m_newStars, m_results.m_stars);

        int nVipLevel = GameData.GetInstance().GetPlayerData().GetVIPLevel();
        // Soft currency is scaled by the VIP CuRe factor and truncated, while the mission XP is
        // added to the kill XP.
        m_results.m_softCurrencyReward = (int)(nSoftCurrencyReward * CoreValues.Get().VIPBens[nVipLevel].CuRe);
        m_results.m_xpEarned += nMissionXP;
        m_results.m_xpFromMission = nMissionXP;
    }
    //=====================================
    private void CalculateLootAndBonusItem( ScoreDataResults results, GameDataChallenge selectedChallenge )
    {
        // Add Loot from game
        m_results.m_numCrates = 0;
        // Each item collected in play counts as one crate in the results.
        foreach( InventoryItem item in m_currentData.m_loot )
        {
            m_results.m_loot.Add( item );
            m_results.m_numCrates += 1;
        }

        // Roll bonus item
        RewardInstance bonusItem = selectedChallenge.GetBonusItem();
        if( bonusItem != null )
        {
            // The bonus item's weight is used as a drop probability after the challenge scales it.
            float fRewardWeight = bonusItem.GetRewardDef().GetWeight();
            fRewardWeight = selectedChallenge.ScaleBonusItemDropChance( fRewardWeight );
            // A scaled weight of 1 or more always drops, and 0 drops only when Random.Range
            // returns exactly 0.
            if( Random.Range( 0f, 1f ) <= fRewardWeight )
            {
                bonusItem.Award( ItemCrateType.Bonus );
                m_results.m_bonusItemEarned = true;

                // Extract quality
                RewardInstanceDataItem item = bonusItem.GetInstanceData() as RewardInstanceDataItem;
                if( item != null )
                {
                    ItemQuality quality = item.m_quality;
                    m_results.m_bonusItemQuality = quality;
                }
                else
                {
                    // Bonus items that are not items are marked with the Count quality, which the
                    // review check treats as no quality.
                    m_results.m_bonusItemQuality = ItemQuality.Count;
                }

                selectedChallenge.IncBonusItemLootedCount();

                // An awarded bonus item counts as one more crate.
                m_results.m_numCrates += 1;
            }
        }
    }
    //====================================
    void CalculatePeriodicChallengeScore()
    {
        // The periodic base score is the raw in-level score.
        int missionScore = m_currentData.m_score;
        m_results.m_baseScore = missionScore;

        //Calc health bonus
        Player player = Game.GetInstance().GetPlayer();
        float remainingHP = Mathf.Clamp(player.GetHP() / player.GetInitialHP(), 0, 1);
        // The health bonus percentage is interpolated between two configured percentages by the
        // remaining HP. Example: 0 and 20 at half HP give 10%, which is 100 on a score of 1000.
        float healthBonus = missionScore * (Mathf.Lerp(CoreValues.Get().DailyChallengeBonusHealthPercentage[0], 
                                                        CoreValues.Get().DailyChallengeBonusHealthPercentage[1], 
                                                        remainingHP)/100);

        //Calc time bonus
        float playerTimeToFinish = m_currentData.m_playerActualStopTime;
        float csvBonusTime = m_currentData.m_playerExpectedStopTime;
        // The finish time is expressed as a percentage of the expected time. Example: 90 s against
        // 100 s gives 90.
        float playerTimeDifference = playerTimeToFinish / csvBonusTime * 100;
        float bonusTimePercentage = 0;
        float timeDifference = playerTimeDifference;
        // The thresholds are tested from index 0 downward, each band interpolating between
        // neighbouring bonus percentages.
        if( playerTimeDifference > CoreValues.Get().DailyChallengeBonusTimeDiffPercentage[0] )
        {
            float timeBonus = Mathf.Lerp( 0, 
                CoreValues.Get().DailyChallengeTimeBonusPercentage[0], 
                timeDifference / 100 );
            bonusTimePercentage = missionScore * (timeBonus / 100);
        }
        else if( playerTimeDifference < CoreValues.Get().DailyChallengeBonusTimeDiffPercentage[0] && playerTimeDifference > CoreValues.Get().DailyChallengeBonusTimeDiffPercentage[1] )
        {
            float timeBonus = Mathf.Lerp(
                CoreValues.Get().DailyChallengeTimeBonusPercentage[0],
                CoreValues.Get().DailyChallengeTimeBonusPercentage[1],
                timeDifference / 100 );
            bonusTimePercentage = missionScore * (timeBonus / 100);
        }
        else if( playerTimeDifference < CoreValues.Get().DailyChallengeBonusTimeDiffPercentage[1] && playerTimeDifference > CoreValues.Get().DailyChallengeBonusTimeDiffPercentage[2] )
        {
			float timeBonus = Mathf.Lerp(
                CoreValues.Get().DailyChallengeTimeBonusPercentage[1],
                CoreValues.Get().DailyChallengeTimeBonusPercentage[2],
                timeDifference / 100 );
            bonusTimePercentage = missionScore * (timeBonus / 100);
        }
        else if( playerTimeDifference < CoreValues.Get().DailyChallengeBonusTimeDiffPercentage[2] && playerTimeDifference > CoreValues.Get().DailyChallengeBonusTimeDiffPercentage[3] )
        {
            float timeBonus = Mathf.Lerp(
                CoreValues.Get().DailyChallengeTimeBonusPercentage[2],
                CoreValues.Get().DailyChallengeTimeBonusPercentage[3],
                timeDifference / 100 );
            bonusTimePercentage = missionScore * (timeBonus / 100);
        }
        else if( playerTimeDifference < CoreValues.Get().DailyChallengeBonusTimeDiffPercentage[3] && playerTimeDifference > CoreValues.Get().DailyChallengeBonusTimeDiffPercentage[4] )
        {
            float timeBonus = Mathf.Lerp(
                CoreValues.Get().DailyChallengeTimeBonusPercentage[3],
                CoreValues.Get().DailyChallengeTimeBonusPercentage[4],
                timeDifference / 100 );
            bonusTimePercentage = missionScore * (timeBonus / 100);
        }
        else 
        {            
            // Times below the last threshold get the final bonus percentage outright.
            float timeBonus = CoreValues.Get().DailyChallengeTimeBonusPercentage[4];
            bonusTimePercentage = missionScore * (timeBonus / 100);
        }

        // setting results
        m_results.m_healthBonus = Mathf.FloorToInt(healthBonus);
        // Unlike the success path's 0 to 1 fraction, this stores the health as a whole percentage
        // from 0 to 100.
        m_results.m_healthBonusPercentage = Mathf.FloorToInt(remainingHP * 100);
        m_results.m_timeBonus = Mathf.FloorToInt(bonusTimePercentage);
        // The time difference is actual minus expected, floored, so finishing early gives a
        // negative value.
        m_results.m_timeDiffInSeconds = Mathf.FloorToInt(m_currentData.m_playerActualStopTime - m_currentData.m_playerExpectedStopTime);
        m_results.m_totalScore = missionScore + m_results.m_healthBonus + m_results.m_timeBonus;
    }
    //=====================================
    public void CalculateResultsOnFailure()
    {
        GameDataChallenge selectedChallenge = GameData.GetInstance().GetSelectedChallenge();
        EChallengeType challengeType = selectedChallenge.GetChallengeType();

        // A failed run keeps no score or XP, but kills, misses and elapsed time are still
        // reported.
        m_results.m_baseScore = 0;
        m_results.m_timeElapsed = m_currentData.m_timeElapsed;
        m_results.m_numKills = m_currentData.m_kills;
        m_results.m_numMisses = m_currentData.m_misses;
        m_results.m_xpEarned = 0;

        // Loot is copied into the results as on success, but OnLevelEnded only adds it to the
        // inventory on success.
        if( challengeType != EChallengeType.Periodic )
        {
            m_results.m_numCrates = 0;
            foreach( InventoryItem item in m_currentData.m_loot )
            {
                m_results.m_loot.Add( item );
                m_results.m_numCrates++;
            }
        }
    }
    //=====================================
    public void OnAttackableMissed( string scoreDef )
    {
        // A miss counts only for defs flagged m_killTotal, which matches what kills count toward
        // accuracy.
        ScoreDef sd = m_scoreDefs.Get( scoreDef );
        if( sd != null )
        {
            if( sd.m_killTotal )
            {
                m_currentData.m_misses++;
            }
        }
    }
    //=====================================
    public void AddPlayerActualStopTime( float fTime )
    {
        // Stop times accumulate across calls, so several stops in a level add up.
        m_currentData.m_playerActualStopTime += fTime;
    }
    //=====================================
    public void AddPlayerExpectedStopTime( float fTime )
    {
        m_currentData.m_playerExpectedStopTime += fTime;
    }
    //=====================================
    public bool HasValidCheckpoint()
    {
        // Checkpoint index 0 counts as no checkpoint, so only later spline points are reported as
        // valid.
        return m_currentData.m_checkpointIdx > 0;
    }
    //=====================================
    public int GetCheckpointSplinePoint()
    {
        return m_currentData.m_checkpointIdx;
    }
    //=====================================
    public string GetCheckpointSplineName()
    {
        return m_currentData.m_checkpointSpline;
    }
    //=====================================
    public List<InventoryItem> GetCurrentLoot()
    {
        // Returns the live list, so callers see and can change the run's loot directly.
        return m_currentData.m_loot;
    }
    //=====================================
    public int GetScore()
    {
        return m_currentData.m_score;
    }
    //=====================================
    public float GetElapsedTime()
    {
        return m_currentData.m_timeElapsed;
    }
    //=====================================
    public int GetNumberMisses()
    {
        return m_currentData.m_misses;
    }
    //=====================================
    public int GetMultiplier()
    {
        // Converts the current level into its multiplier. Example: level 3 gives 6.
        return m_multiplierValues[m_multiplierLevel];
    }
    //=====================================
    public int GetMultiplierLevel()
    {
        return m_multiplierLevel;
    }
    //=====================================
    public int GetHighestReachedMultiplier()
    {
        // The highest level reached is reset by OnLevelStarted, so this reports the peak for the
        // current level only.
        return m_multiplierValues[m_hReachedMultiplierLevel];
    }
    //=====================================
    public int GetHighestReachedMultiplierLevel()
    {
        return m_hReachedMultiplierLevel;
    }
    //=====================================
    public float GetMultiplierBarPercent()
    {
        // This is a 0 to 1 fill fraction for the current level, not a percentage.
        return m_multiplierBar;
    }
    //=====================================
    public ScoreDataResults GetResults()
    {
        return m_results;
    }
    //=====================================
    public void AddLootItem( InventoryItem item )
    {
        m_currentData.m_loot.Add( item );
    }
    //=====================================
    public static string FormatTimeString( float time, bool showHundredths = true, int monoSpace = 0, bool allowNegativeTime = false )
    {
        // One shared builder is cleared and reused, and only its ToString result is handed out.
        s_formatTimeString.Length = 0;
        if( allowNegativeTime == false && time < 0.0f )
        {
          time = 0.0f;
        }
        if( showHundredths == false )
        {
            // Whole seconds round up. Example: 75.2 s becomes 76, shown as "01:16".
            int intTime = Mathf.CeilToInt( time );
            int minutes = intTime / 60;
            int seconds = intTime - minutes * 60;
            if( intTime < 0 ) 
            {
              s_formatTimeString.Append( "-" );
            }
            // The sign is added once in front, and the absolute values are printed. Example: -5.5
            // s with negatives allowed gives "-00:05".
            s_formatTimeString.AppendFormat( "{0:D2}:{1:D2}", Mathf.Abs(minutes), Mathf.Abs(seconds) );
        }
        else
        {
            // Truncates toward zero. Example: 75.25 s gives 1 minute, 15 seconds and 25
            // hundredths, shown as "01:15.25" with the culture's decimal separator.
            int intTime = (int)time;
            int minutes = intTime / 60;
            int seconds = intTime - minutes * 60;
            int hundredths = (int)((time - intTime) * 100);

            // timer decimal separator
            string decimalSeparator = System.Globalization.CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator;

            // A positive monoSpace wraps the digits in an mspace rich-text tag with that width.
            if( monoSpace > 0 )
            {
                if( intTime < 0 )
                {
                    s_formatTimeString.Append( "-" );
                }
                // Drop minutes
                if( minutes < 1 )
                {
                    // Under a minute the minutes are dropped. Example: 15.25 s gives "15.25".
                    s_formatTimeString.AppendFormat( "<mspace={0}>{1:D2}" + decimalSeparator + "{2:D2}</mspace>", monoSpace, Mathf.Abs(seconds), Mathf.Abs(hundredths) );
                }
                else
                {
                    s_formatTimeString.AppendFormat( "<mspace={0}>{1:D2}:{2:D2}" + decimalSeparator + "{3:D2}</mspace>", monoSpace, Mathf.Abs(minutes), Mathf.Abs(seconds), Mathf.Abs(hundredths) );
                }
            }
            else
            {
                if( intTime < 0 )
                {
                    s_formatTimeString.Append( "-" );
                }
                // Drop minutes
                if( minutes < 1 )
                {
                    s_formatTimeString.AppendFormat( "{0:D2}" + decimalSeparator + "{1:D2}", Mathf.Abs( seconds ), Mathf.Abs( hundredths ) );
                }
                else
                {
                    s_formatTimeString.AppendFormat( "{0:D2}:{1:D2}" + decimalSeparator + "{2:D2}", Mathf.Abs( minutes ), Mathf.Abs( seconds ), Mathf.Abs( hundredths ) );
                }
            }
        }

        return s_formatTimeString.ToString();
    }
    //=====================================
    public static string FormatTimeSpan( System.TimeSpan ts, bool forTimer = false )
    {
        // Spans under a day show hours, minutes and seconds through a localized format, with a
        // separate string for timer buttons. Longer spans show only the day count.
        if( ts.Days == 0 )
        {
			if( forTimer == true )
				return string.Format( GameText.Get( "STR_TIMESPAN_BUTTON_TIMER" ), ts.Hours, ts.Minutes, ts.Seconds );
			else
                return string.Format( GameText.Get( "STR_TIMESPAN" ), ts.Hours, ts.Minutes, ts.Seconds );
        }
        else if(ts.Days == 1)
        {
            return GameText.GetDays(1);
        }
        return GameText.GetDays(ts.Days);
    }
    //=====================================
    PatrolRank GetPatrolRank(float healthLeftPercentage, float killPercentage, float playerExpectedStopTime, float playerActualStopTime)
    {
        // The actual stop time as a percentage of the expected one. Lower means the player stopped
        // for less time.
        float playerTimeDiffPercentage = playerActualStopTime / playerExpectedStopTime * 100;
        int rankPoints = 0;
        PatrolRank achievedRank = PatrolRank.Rank1;

        // Health and kill accuracy each earn 1 to 5 points, one more for each ascending threshold
        // the value reaches.
        if (healthLeftPercentage < m_healthPercentagePointValues[0])
            rankPoints++;
        else if (healthLeftPercentage < m_healthPercentagePointValues[1])
            rankPoints += 2;
        else if (healthLeftPercentage < m_healthPercentagePointValues[2])
            rankPoints += 3;
        else if (healthLeftPercentage < m_healthPercentagePointValues[3])
            rankPoints += 4;
        else
            rankPoints += 5;

        if (killPercentage < m_killsPercentagePointValues[0])
            rankPoints += 1;
        else if (killPercentage < m_killsPercentagePointValues[1])
            rankPoints += 2;
        else if (killPercentage < m_killsPercentagePointValues[2])
            rankPoints += 3;
        else if (killPercentage < m_killsPercentagePointValues[3])
            rankPoints += 4;
        else
            rankPoints += 5;

        // Time is checked from index 4 down, so a smaller percentage earns more points, again 1 to
        // 5.
        if (playerTimeDiffPercentage < m_timeDiffPercentagePointValues[4])
            rankPoints += 5;
        else if (playerTimeDiffPercentage < m_timeDiffPercentagePointValues[3])
            rankPoints += 4;
        else if (playerTimeDiffPercentage < m_timeDiffPercentagePointValues[2])
            rankPoints += 3;
        else if (playerTimeDiffPercentage < m_timeDiffPercentagePointValues[1])
            rankPoints += 2;
        else
            rankPoints += 1;

        // The time percentage is stored in the results as a side effect of ranking.
        m_results.m_patrolTimeBonusPercentage = playerTimeDiffPercentage;

        // The total is 3 to 15 points. Example: 4 for health, 5 for kills and 3 for time give 12,
        // which then takes the first rank whose required points are 12 or more, or Rank5 beyond
        // the fourth threshold.
        if (rankPoints <= m_pointRequiredForRank[0])
            achievedRank = PatrolRank.Rank1;
        else if (rankPoints <= m_pointRequiredForRank[1])
            achievedRank = PatrolRank.Rank2;
        else if (rankPoints <= m_pointRequiredForRank[2])
            achievedRank = PatrolRank.Rank3;
        else if (rankPoints <= m_pointRequiredForRank[3])
            achievedRank = PatrolRank.Rank4;
        else
            achievedRank = PatrolRank.Rank5;


        return achievedRank;
    }
    ////////////////////////////////////////////////////////////////////////////////
    // Private data:
	static ScoreData s_instance = null;

    /// <summary>
    /// The live data for the run in progress. OnLevelStarted replaces it with a new store each
    /// level.
    /// </summary>
    ScoreDataStore m_currentData        = new ScoreDataStore();
    /// <summary>
    /// A snapshot from the last checkpoint, filled by copying and reused across restarts.
    /// </summary>
    ScoreDataStore m_checkpointData     = new ScoreDataStore();
    /// <summary>
    /// Null until the first OnLevelEnded, then replaced at each level end.
    /// </summary>
    ScoreDataResults m_results;
    ScoreDefs m_scoreDefs;
    GameDataStatTracker m_statTracker;

    /// <summary>
    /// A FIFO of popups. Process ages only the head and PopScorePopup removes it.
    /// </summary>
    List<ScoreDataEventPopup> m_popupList = new List<ScoreDataEventPopup>();

    /// <summary>
    /// The multiplier for each level. The level index runs from 0 to 4 and also indexes
    /// m_multiplierBarSizes, so the two arrays must stay the same length.
    /// </summary>
    int[] m_multiplierValues = new int[] { 1, 2, 4, 6, 8 };
    /// <summary>
    /// How much increment fills the bar at each level. Larger sizes make higher levels slower to
    /// fill.
    /// </summary>
    float[] m_multiplierBarSizes = new float[] { 1.0f, 1.5f, 2.0f, 2.5f, 3.0f };
    int m_multiplierLevel;
    int m_hReachedMultiplierLevel;
    /// <summary>
    /// The fill of the current level from 0 to 1. It refills to 1 on a level drop and empties to 0
    /// on a level rise.
    /// </summary>
    float m_multiplierBar;
    /// <summary>
    /// Seconds left in which decay is suspended.
    /// </summary>
    float m_multiplierFreezeTimer;
    /// <summary>
    /// A ramp factor from 0 to 1 applied to the decay rate.
    /// </summary>
    float m_multiplierDecaySpeed;
    float m_multiplierDecayAccTime = 2f;
    float m_multiplierDecayRate = 0.5f;

    /// <summary>
    /// Kill counts that each raise the streak level by one. The last entry also triggers the
    /// massacre event.
    /// </summary>
    int[] m_killStreakValues = new int[] { 5, 10, 15, 20 };
    float m_killStreakTimer;
    /// <summary>
    /// The longest gap, in seconds, between kills that keeps a streak alive.
    /// </summary>
    float m_killStreakTimeOut = 1.5f;
    int m_currentKillStreakLevel;
    int m_currentKillStreak;

    /// <summary>
    /// Patrol rank thresholds and multipliers copied from CoreValues by Init.
    /// </summary>
    List<int> m_healthPercentagePointValues;
    List<int> m_killsPercentagePointValues;
    List<float> m_timeDiffPercentagePointValues;
    List<int> m_pointRequiredForRank;
    List<float> m_softCurrencyRankMultiplier;

    /// <summary>
    /// The head popup's lifetime when others are waiting behind it.
    /// </summary>
    const float k_minScorePopupDuration = 2.5f;
    const float k_idealScorePopupDuration = 4f;

    static PTModuleLog s_Log = PTModuleLog.Create( "ScoreData" );
    /// <summary>
    /// Shared by every FormatTimeString call.
    /// </summary>
    static System.Text.StringBuilder s_formatTimeString = new System.Text.StringBuilder();
};
