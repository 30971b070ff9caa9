/*
 * Holds the token count copied from RewardDefVIPToken when UpdateData runs, and supplies the VIP
 * token icon and colour for display.
 */
using UnityEngine;

public class RewardInstanceDataVIPToken : RewardInstanceData
{
    public int m_count;

    public RewardInstanceDataVIPToken()
    {
    }

    public override void UpdateData(RewardInstance inst, int seed, int scalingLevel)
    {
        base.UpdateData(inst, seed, scalingLevel);
        // If the definition is of another kind, m_count stays 0.
        RewardDefVIPToken rewardDef = inst.GetRewardDef() as RewardDefVIPToken;
        if (rewardDef != null)
        {
            rewardDef.PopulateInstanceData(this);
        }
    }

    public override Color GetKeyColor()
    {
        return UIIcons.GetInstance().GetMiscIconColour(EMiscUIIcon.VIPToken);
    }

    public override Sprite GetSmallSprite()
    {
        return UIIcons.GetInstance().GetMiscIcon(EMiscUIIcon.VIPToken);
    }

    public override Sprite GetBackingArt()
    {
        return null;
    }
}
