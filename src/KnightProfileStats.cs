/*
 * Holds the summary numbers shown on a knight profile: missions, score, medals and tracked kill
 * and event counts. PopulateForLocalPlayer computes them from local GameData. Serialise writes
 * them into a GSRequestData under fixed keys, and Deserialise reads the same keys back with 0 as
 * the default, so the key names in the two methods must stay in step.
 */
using GameSparks.Core;

public class KnightProfileStats : GSDataHelper
{
    public KnightProfileStats()
    {
    }

    /// <summary>
    /// Walks each available chapter and its levels, skipping dev-only levels and patrol or special
    /// missions. Example: three normal challenges with best stars 2, 0 and 1 and best scores 100, 0
    /// and 50 add 3 missions, 2 completed and a score of 150.
    /// </summary>
    public void PopulateForLocalPlayer()
    {
        // players stats!
        int score = 0;
        int numMissions = 0;
        int numMissionsCompleted = 0;
        int numChapters = GameData.GetInstance().GetNumAvailableChapters();

        for (int c = 0; c < numChapters; ++c)
        {
            GameDataChapter chapter = GameData.GetInstance().GetChapter(c);
            for (int l = 0; l < chapter.GetNumLevels(); ++l)
            {
                GameDataLevel level = GameData.GetInstance().GetLevelByID(chapter.GetLevelID(l));
                var challenges = level.GetChallenges();

                if (level.GetDevOnly())
                    continue;
                
                for (int m = 0; m < challenges.Count; ++m)
                {
                    GameDataChallenge challenge = challenges[m];
                    if (challenge.IsPatrol() || challenge.GetSpecialMissionType() != SpecialMissionType.None)
                    {
                        continue;
                    }

                    score += challenge.GetBestScore();
                    ++numMissions;

                    // A mission counts as completed once it has at least one star.
                    if (challenge.GetBestStars() > 0)
                        ++numMissionsCompleted;
                }
            }
        }

        // Medal counts come from player data and the unlocking star total, not from the loop
        // above.
        m_NumPatrolMedals = GameData.GetInstance().GetPlayerData().GetNumPatrolMedals();

        m_NumCampaignMedals = GameDataUnlocking.GetCurrentTotalStars();
        m_NumMissionsCompleted = numMissionsCompleted;
        m_TotalMissions = numMissions;
        m_TotalScore = score;

        GameDataStatTracker tracker = GameData.GetInstance().GetStatTracker();

        // daily events entered ever!
        m_NumDailyEventsEntered = (int)tracker.GetValue("DailyChallengesEntered");

        // deaths
        m_NumDeaths = (int)tracker.GetValue("PlayerDeaths");

        // orks killed
        m_NumOrksKilled = (int)tracker.GetTotalCountContaining("Ork", "Kill");

        // chaos units killed
        m_NumChaosKilled = (int)tracker.GetTotalCountContaining("Chaos", "Kill");
    }

    /// <summary>
    /// Each field is written as a number; the keys here must match those in Deserialise.
    /// </summary>
    public void Serialise(GSRequestData data)
    {
        data.AddNumber("patrolMedals", m_NumPatrolMedals);
        data.AddNumber("campaignMedals", m_NumCampaignMedals);
        data.AddNumber("missionsCompleted", m_NumMissionsCompleted);
        data.AddNumber("totalMissions", m_TotalMissions);
        data.AddNumber("totalScore", m_TotalScore);
        data.AddNumber("dailyEventsEntered", m_NumDailyEventsEntered);
        data.AddNumber("deaths", m_NumDeaths);
        data.AddNumber("orksKilled", m_NumOrksKilled);
        data.AddNumber("chaosKilled", m_NumChaosKilled);
    }

    /// <summary>
    /// A key missing from the data leaves its field at 0, overwriting any earlier value.
    /// </summary>
    public void Deserialise(GSData data)
    {
        m_NumPatrolMedals = GetIntWithDefault(data, "patrolMedals", 0);
        m_NumCampaignMedals = GetIntWithDefault(data, "campaignMedals", 0);
        m_NumMissionsCompleted = GetIntWithDefault(data, "missionsCompleted", 0);
        m_TotalMissions = GetIntWithDefault(data, "totalMissions", 0);
        m_TotalScore = GetIntWithDefault(data, "totalScore", 0);
        m_NumDailyEventsEntered = GetIntWithDefault(data, "dailyEventsEntered", 0);
        m_NumDeaths = GetIntWithDefault(data, "deaths", 0);
        m_NumOrksKilled = GetIntWithDefault(data, "orksKilled", 0);
        m_NumChaosKilled = GetIntWithDefault(data, "chaosKilled", 0);
    }

    public int m_NumMissionsCompleted;
    public int m_TotalMissions;
    public int m_TotalScore;

    public int m_NumCampaignMedals;
    public int m_NumPatrolMedals;

    public int m_NumDailyEventsEntered;
    public int m_NumDeaths;
    public int m_NumOrksKilled;
    public int m_NumChaosKilled;
}
