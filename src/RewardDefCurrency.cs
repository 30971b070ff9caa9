/*
 * Rewards an amount of one currency type read from XML. It rolls the amount when no fixed Count is
 * set, scales it by level, and copies the type and a conceal flag onto the instance data. Award
 * queues the instance as a pending reward. Open then adds the amount to the player after applying
 * the VIP multiplier.
 */
using System;
using System.Xml;
using UnityEngine;
using System.Linq;

public class RewardDefCurrency : RewardDef
{
	ECurrencyType m_currencyType;
	int m_count;
	int m_min, m_max;
	bool m_concealValue;
	string m_scalingTableID;

	public RewardDefCurrency(XmlElement xml) : base(xml)
	{
		// Defaults to ECurrencyType.Count when Type is missing.
		m_currencyType = XmlUtil.GetEnum<ECurrencyType>(xml, "Type", ECurrencyType.Count);
		m_count = XmlUtil.GetInt(xml, "Count", 0);
		m_min = XmlUtil.GetInt(xml, "Min", 0);
		m_max = XmlUtil.GetInt(xml, "Max", 0);
		m_concealValue = XmlUtil.GetBool(xml, "ConcealValue", false);
		m_scalingTableID = XmlUtil.GetString(xml, "Scaling", null);
	}

	public override RewardInstanceData CreateInstanceData()
	{
		return new RewardInstanceDataCurrency();
	}

	public void PopulateInstanceData(RewardInstanceDataCurrency instData, PTRandom rng, int scalingLevel)
	{
		int count = m_count;
		// As with consumables, a Count of 0 means roll between Min and Max before scaling.
		if (count == 0)
		{
			count = rng.Range(m_min, m_max);
		}

		RewardSystem rSys = GameData.GetInstance().GetRewardSystem();
		count = rSys.ScaleRewardValue(count, m_scalingTableID, scalingLevel);

		instData.m_count = count;
		instData.m_curType = m_currencyType;
		// Copied onto the instance so that UI reading the data can choose to hide the amount.
		instData.m_concealValue = m_concealValue;
	}

	public override void Award(RewardInstance inst, ItemCrateType crateType)
	{
		inst.SetCrateType(crateType);
		GameData.GetInstance().GetRewardSystem().AddPendingReward(inst);
	}

	public override void Open(RewardInstance inst)
	{
		RewardInstanceDataCurrency instData = inst.GetInstanceData() as RewardInstanceDataCurrency;
		if (instData != null)
		{
			GameDataPlayer gameData = GameData.GetInstance().GetPlayerData();

			// Determine the VIP level.
			int vipLevel = gameData.GetVIPLevel();

			// Adjust currency amount for VIP benefits
			int finalAmount = (int)(instData.m_count * CoreValues.Get().VIPBens[Mathf.Clamp(vipLevel, 0, CoreValues.Get().VIPBens.Count - 1)].CuRe);

			// Add the calculated amount of currency to the player.
			gameData.AddCurrency(finalAmount, instData.m_curType);
		}
	}

	public ECurrencyType GetCurrencyType()
	{
		return m_currencyType;
	}
}
