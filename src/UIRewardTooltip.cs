/*
 * Tooltip whose text comes from the reward set through SetRewardInstance. With no reward set, the
 * text is left as it was, and setup still reports success.
 */
using UnityEngine;

public class UIRewardToolTip : PTUIToolTip {
    private RewardInstance m_rewardInstance;

    public override bool SetUpPositionAndText() {
        if (m_rewardInstance != null) {
            m_text.text = GameText.GetTooltipRewardString(m_rewardInstance);
        }
        return true;
    }

    public void SetRewardInstance(RewardInstance rewardInstance) {
        m_rewardInstance = rewardInstance;
    }
}
