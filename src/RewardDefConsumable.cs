/*
 * Rewards a number of one consumable type read from XML. PopulateInstanceData picks the count and,
 * for the Random type, a concrete consumable. It then scales the count through the reward system's
 * table for the given level. Award queues the instance as a pending reward, and Open adds the
 * consumables to the player's store.
 */
using System;
using System.Xml;
using System.Collections.Generic;
using UnityEngine;

public class RewardDefConsumable : RewardDef
{
	EConsumable m_consumable;
	int m_count;
	int m_min, m_max;
	string m_scalingTableID;

	public RewardDefConsumable(XmlElement xml) : base(xml)
	{
		m_consumable = XmlUtil.GetEnum<EConsumable>(xml, "Type", EConsumable.Invalid);
		m_count = XmlUtil.GetInt(xml, "Count", 0);
		m_min = XmlUtil.GetInt(xml, "Min", 0);
		m_max = XmlUtil.GetInt(xml, "Max", 0);
		m_scalingTableID = XmlUtil.GetString(xml, "Scaling", null);
	}

	public override RewardInstanceData CreateInstanceData()
	{
		return new RewardInstanceDataConsumable();
	}

	public void PopulateInstanceData(RewardInstanceDataConsumable instData, PTRandom rng, int scalingLevel)
	{
		int count = m_count;
		// A Count of 0 (the default) means "roll between Min and Max". A fixed amount of zero
		// cannot be set, since it is rolled instead.
		if (count == 0)
		{
			count = rng.Range(m_min, m_max);
		}

		instData.m_consumable = m_consumable;
		if (instData.m_consumable == EConsumable.Random)
		{
			// Pick from the first five consumable types, skipping the second once the player is at the level cap.
			List<EConsumable> options = new List<EConsumable>();
			for (int i = 0; i < 5; i++)
			{
				if (i == 1 && GameData.GetInstance().GetPlayerData().GetCurrentLevel() >= GameDataLevelling.GetPlayerLevelCap())
				{
					continue;
				}
				options.Add((EConsumable)i);
			}
			// For example, at the level cap the options are types 0, 2, 3 and 4, and one is drawn
			// by index.
			instData.m_consumable = options[rng.Range(0, options.Count)];
		}

		RewardSystem rSys = GameData.GetInstance().GetRewardSystem();
		// Scaling is applied after the roll or fixed count, so, for example, a rolled 3 is scaled
		// by the table entry for scalingLevel.
		count = rSys.ScaleRewardValue(count, m_scalingTableID, scalingLevel);

		instData.m_count = count;
	}

	public override void Award(RewardInstance inst, ItemCrateType crateType)
	{
		inst.SetCrateType(crateType);
		GameData.GetInstance().GetRewardSystem().AddPendingReward(inst);
	}

	public override void Open(RewardInstance inst)
	{
		RewardInstanceDataConsumable instData = inst.GetInstanceData() as RewardInstanceDataConsumable;
		if (instData != null)
		{
			GameDataConsumables consumables = GameData.GetInstance().GetConsumables();
			// Uses the consumable and count stored on the instance, so a Random pick made at
			// populate time is the one granted.
			consumables.AddConsumables(instData.m_consumable, instData.m_count);
		}
	}

	public EConsumable GetConsumableType()
	{
		return m_consumable;
	}
}
