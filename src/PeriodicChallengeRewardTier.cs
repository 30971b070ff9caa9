/*
 * Fills a set of reward views for one or more challenge tiers; SetupRewardView is the single place
 * that shows or hides one view, and the cycling subclass overrides it.
 */
using UnityEngine;
using System.Collections.Generic;

public class PeriodicChallengeRewardTier : MonoBehaviour
{
    public UIRewardView[] m_rewardViews;

    public virtual void SetupRewardsFromChallenge(PeriodicChallengeData challengeData, int rewardTier)
    {
        SetupRewardsFromChallenge(challengeData, new int[1] { rewardTier });
    }

    public virtual void SetupRewardsFromChallenge(PeriodicChallengeData challengeData, int[] rewardTiers)
    {
        foreach (int rewardTier in rewardTiers)
        {

            PeriodicChallengeRewards rewards = challengeData.m_ChallengeRewards;

            // A tier outside the reward list hides every view instead of indexing out of range.
            if (rewardTier < 0 || rewardTier >= rewards.Rewards.Count)
            {
                for (int rewardIdx = 0; rewardIdx < m_rewardViews.Length; rewardIdx++)
                {
                    SetupRewardView(rewardIdx, null, 0u);
                }
            }
            else
            {
                // Reward IDs map to views by position; each ID is resolved with the challenge seed
                // and only its first instance is shown, while an ID that yields nothing leaves its
                // view unchanged. With several tiers each writes from view 0 again, so later tiers
                // overwrite earlier ones.
                for (int rewardIdx = 0; rewardIdx < rewards.Rewards[rewardTier].Count; rewardIdx++)
                {
                    int seed = challengeData.m_ChallengeState.Seed;
                    List<RewardInstance> rewardInstances = ServerRewardManager.GetInstance().GetRewardInstanceForRewardID(rewards.Rewards[rewardTier][rewardIdx], seed);
                    if (rewardInstances.Count > 0)
                    {
                        SetupRewardView(rewardIdx, rewardInstances[0], (uint)seed);
                    }
                }
            }
        }
    }

    public virtual void SetupRewardView(int index, RewardInstance rid, uint? itemGenSeed)
    {
        // Indexes past the last view are ignored, so rewards beyond the view count are dropped.
        if(index >= m_rewardViews.Length)
        {
            return;
        }

        if(rid != null)
        {
            m_rewardViews[index].gameObject.SetActive(true);
            m_rewardViews[index].ShowReward(rid, itemGenSeed);
        }
        else
        {
            m_rewardViews[index].gameObject.SetActive(false);
        }
    }
}
