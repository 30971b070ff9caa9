/*
 * Defines a VIP token reward that carries a fixed count read from XML. Awarding does not grant
 * tokens: it tags the instance with the crate type and queues it in the reward system's pending
 * list, and Open later adds the count to the player.
 */
using System.Xml;
using UnityEngine;

public class RewardDefVIPToken : RewardDef
{
    private int m_count;


    public RewardDefVIPToken(XmlElement xml) : base(xml)
    {
        // When the Count attribute is missing, the count defaults to 0, which makes a reward that
        // grants no tokens.
        m_count = XmlUtil.GetInt(xml, "Count", 0);
    }

    public override RewardInstanceData CreateInstanceData()
    {
        return new RewardInstanceDataVIPToken();
    }

    public void PopulateInstanceData(RewardInstanceDataVIPToken instData)
    {
        int count = m_count;

        instData.m_count = count;
    }

    public override void Award(RewardInstance inst, ItemCrateType crateType)
    {
        inst.SetCrateType(crateType);

        // Add VIPTokens to pending rewards, not directly to player.
        RewardSystem rewardSystem = GameData.GetInstance().GetRewardSystem();
        rewardSystem.AddPendingReward(inst);
    }
    /// <summary>
    /// Reached through RewardInstance.Open, which RewardSystem.OpenPendingReward calls only for
    /// instances that are still queued.
    /// </summary>
    public override void Open(RewardInstance inst)
    {
        RewardInstanceDataVIPToken vipInst = inst.GetInstanceData() as RewardInstanceDataVIPToken;
        if (vipInst != null)
        {
            GameDataPlayer player = GameData.GetInstance().GetPlayerData();
            player.AddVIPTokens( vipInst.m_count );
        }
    }

    
}
