/*
 * Rewards a count of collectable tokens of one known type read from XML. Award queues the instance
 * as a pending reward, and Open later credits the tokens to the collectables manager.
 */
using System;
using System.Xml;
using UnityEngine;

public class RewardDefCollectableToken : RewardDef
{
	PTCollectablesManager.KnownTokenTypes m_tokenType;
	int m_count;

	public RewardDefCollectableToken(XmlElement xml) : base(xml)
	{
		m_tokenType = XmlUtil.GetEnum<PTCollectablesManager.KnownTokenTypes>(xml, "Type", PTCollectablesManager.KnownTokenTypes.Unset);
		m_count = XmlUtil.GetInt(xml, "Count", 0);
	}

	public override RewardInstanceData CreateInstanceData()
	{
		return new RewardInstanceDataCollectableToken();
	}

	public void PopulateInstanceData(RewardInstanceDataCollectableToken instData)
	{
		instData.m_count = m_count;
		instData.m_tokenType = m_tokenType;
	}

	public override void Award(RewardInstance inst, ItemCrateType crateType)
	{
		// The crate type is stored on the instance before it is queued, so the pending reward
		// keeps it until it is opened.
		inst.SetCrateType(crateType);
		GameData.GetInstance().GetRewardSystem().AddPendingReward(inst);
	}

	public override void Open(RewardInstance inst)
	{
		RewardInstanceDataCollectableToken instData = inst.GetInstanceData() as RewardInstanceDataCollectableToken;
		if (instData != null)
		{
			// The type and count come from this definition, not from the instance data; the
			// instance data only has to be the token kind for anything to be credited.
			PTCollectablesManager.Instance.OnCollectTokens(m_tokenType.ToString(), m_count);
		}
	}
}
