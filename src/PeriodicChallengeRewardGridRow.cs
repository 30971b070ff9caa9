/*
 * Builds one row of the rewards grid: rank name, top-X text, highlight frame and two reward
 * columns, plus a tier element that the tier bar collects through GetTierElement.
 */
using UnityEngine;
using System.Collections.Generic;

public class PeriodicChallengeRewardGridRow : MonoBehaviour
{
    /// <summary>
    /// Number of reward columns Init fills; m_Rewards must hold at least this many views.
    /// </summary>
    private const int c_amountOfRewardsColumns = 2;
    [SerializeField] protected PeriodicChallengeRewardTierBarTier m_TierElement;
    [SerializeField] protected UIRewardView[] m_Rewards;
    [SerializeField] protected DrateLinMeshPro m_RankName;
    [SerializeField] protected DrateLinMeshPro m_RankInfo;
    [SerializeField] protected GameObject m_HighlightRoot;

    public PeriodicChallengeRewardTierBarTier GetTierElement()
    {
        return m_TierElement;
    }

    /// <summary>
    /// tierIdx is 0-based; the rank name is requested with tierIdx + 1.
    /// </summary>
    public void Init(int tierIdx, PeriodicChallengeRewards rewards, List<RewardInstance> rewardInstances, List<RewardInstance> rewardInstancesDailyParticipation, bool highlighted = false, uint? itemGenSeed = null)
    {
        m_RankInfo.text = rewards.GetTopPlayersString(PeriodicChallengeRewards.StringType.TopXPlayers, tierIdx);
        m_RankName.text = GameDataPeriodicChallengeBase.GetRankString(GameDataPeriodicChallengeBase.RankStringType.Short, rewards.Context, tierIdx + 1);
        m_HighlightRoot.SetActive(highlighted);

        // With daily participation rewards, column 0 shows the first participation reward and
        // column 1 the first rank reward; without them the two columns show the first two rank
        // rewards.
        bool hasDailyParticipationRewards = (rewardInstancesDailyParticipation != null && rewardInstancesDailyParticipation.Count > 0);

        for (int i = 0; i < c_amountOfRewardsColumns; i++)
        {
            RewardInstance rewardInstance = null;

            // Example: participation [A] with rank [B, C] gives columns A, B and C is not shown;
            // no participation list with rank [B, C] gives B, C; rank [B] alone gives B and a
            // hidden second column.
            if (i == 0)
            {
                if (hasDailyParticipationRewards)
                {
                    if (rewardInstancesDailyParticipation != null && rewardInstancesDailyParticipation.Count > 0)
                    {
                        rewardInstance = rewardInstancesDailyParticipation[0];
                    }
                    else
                    {
                        rewardInstance = null;
                    }
                }
                else if (rewardInstances != null && rewardInstances.Count > 0)
                {
                    rewardInstance = rewardInstances[0];
                }
                else
                {
                    rewardInstance = null;
                }
            }
            else if (i == 1)
            {
                if (hasDailyParticipationRewards)
                {
                    if (rewardInstances != null && rewardInstances.Count > 0)
                    {
                        rewardInstance = rewardInstances[0];
                    }
                    else
                    {
                        rewardInstance = null;
                    }
                }
                else if (rewardInstances != null && rewardInstances.Count > 1)
                {
                    rewardInstance = rewardInstances[1];
                }
                else
                {
                    rewardInstance = null;
                }
            }

            // A column with no reward is hidden rather than cleared, so its previous content stays
            // on the inactive view.
            if (rewardInstance != null)//if we have multiple reward conteyners for a tier: fill them up only if we have enough rewards for them to fill up
            {
                m_Rewards[i].ShowReward(rewardInstance, itemGenSeed);
                m_Rewards[i].gameObject.SetActive(true);
            }
            else
            {
                m_Rewards[i].gameObject.SetActive(false);
            }
        }
    }
}
