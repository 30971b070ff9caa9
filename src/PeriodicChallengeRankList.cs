/*
 * Fills a leaderboard tier table: RefreshRankTierData sets each row's visibility, highlight and
 * top-X text from the reward tiers, and RefreshRankTierRewards fills up to three reward slots per
 * row. Both clamp the row count to the smaller of the serialized array and the data.
 */
using UnityEngine;
using System.Collections.Generic;

public class PeriodicChallengeRankList : MonoBehaviour
{
    [SerializeField] private GameObject[] rowItems;

    [SerializeField] private PeriodicChallengeRankListItem[] rankItems;
    [SerializeField] private PeriodicChallengeRewardTier[] rankRewardItems;

    public void RefreshRankTierData(int playerRank, PeriodicChallengeRewards rewards)
    {
        int numTiers = Mathf.Min(rankItems.Length, rewards.Tiers.Count);

        for (int tierIdx = 0; tierIdx < numTiers; tierIdx++)
        {
            rowItems[tierIdx].SetActive(true);
            // playerRank is 1-based here, so rank 2 highlights row index 1; a rank of 0 or below
            // highlights no row.
            bool isHighlighted = (tierIdx == playerRank - 1);
            rankItems[tierIdx].SetHighlighted(isHighlighted);
            rankItems[tierIdx].SetTopXPercentText(rewards, tierIdx);
        }

        for (int i = numTiers; i < rowItems.Length; ++i)
        {
            rowItems[i].SetActive(false);
        }
    }

    public void RefreshRankTierRewards(List<List<RewardInstance>> rewardInstanceList, uint? itemGenSeed)
    {
        int numTiers = Mathf.Min(rankRewardItems.Length, rewardInstanceList.Count);

        for (int tierIdx = 0; tierIdx < numTiers; tierIdx++)
        {
            // Each tier always gets three SetupRewardView calls; slots past that tier's reward
            // count receive null, which hides them.
            for (int rewardTier = 0; rewardTier < 3; rewardTier++)
            {
                if (rewardTier < rewardInstanceList[tierIdx].Count)
                {
                    rankRewardItems[tierIdx].SetupRewardView(rewardTier, rewardInstanceList[tierIdx][rewardTier], itemGenSeed);
                }
                else
                {
                    rankRewardItems[tierIdx].SetupRewardView(rewardTier, null, itemGenSeed);
                }
            }
        }
    }
}
