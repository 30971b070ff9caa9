/*
 * Counts crafted items that meet a quality floor, an optional item subtype and an optional minimum
 * gear score, on top of the event counter base. A definition holds a crafting mode. Instantiate
 * copies it for a slot and, in the random modes, rolls the subtype and may raise the quality by
 * one tier before drawing the target count. Description text follows the mode, and Load and Save
 * add the quality, subtype, mode and weight to the base count and target.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class QuestTypeCrafting : QuestTypeEventCounter
{
	public enum ECrafting
	{
		None,
		SpecificSubType,
		Quality,
		SpecificSubTypeAndQuality,
		RandomSubType,
		RandomSubTypeAndQuality
	};

	protected ItemQuality m_quality;
	protected ItemSubType m_subtype;
	protected float m_weight;       // Probability of increases in quality!
	protected int m_minGearscore;
	protected ECrafting m_crafting; // Type of crafting

	public QuestTypeCrafting()
		: base()
	{
		m_progressStringID = "STR_QUEST_CRAFTITEMS_PROGRESS";
		m_evt = EQuestEvent.CraftItem;
		m_quality = ItemQuality.Common;
		m_subtype = ItemSubType.None;
		m_crafting = ECrafting.None;
		m_weight = 1.0f;
		m_minGearscore = 0;
		m_screen = EScreen.Crafting;
	}

	/// <summary>
	/// Builds a definition. The description key passed to the base goes unused for text, because
	/// GetFormattedDescription picks its own key by mode.
	/// </summary>
	public QuestTypeCrafting(QuestSettings settings, ECrafting crafting, int minCount, int maxCount,
                             ItemSubType itemSubtype = ItemSubType.None, 
							             ItemQuality itemQuality = ItemQuality.Common, float weight = 1f)
		: base(settings, EQuestEvent.CraftItem, minCount, maxCount, "STR_QUEST_CRAFTITEMS_SUBTYPE_DESC", "STR_QUEST_CRAFTITEMS_PROGRESS")
	{
		m_quality = itemQuality;
		m_subtype = itemSubtype;
		m_weight = weight;
		m_crafting = crafting;
		m_screen = EScreen.Crafting;
	}
	
	public QuestTypeCrafting(QuestTypeCrafting src, EQuestSlot slot)
		: base(src, slot)
	{
		m_minCount = src.m_minCount;
		m_maxCount = src.m_maxCount;
		m_evt = src.m_evt;
		m_progressStringID = src.m_progressStringID;
		m_quality = src.m_quality;
		m_subtype = src.m_subtype;
		m_crafting = src.m_crafting;
		m_weight = src.m_weight;
		m_minGearscore = src.m_minGearscore;
		// Quality and the two Random modes roll here. None, SpecificSubType and
		// SpecificSubTypeAndQuality keep the definition's values unchanged.
		switch (m_crafting)
		{
		    case ECrafting.Quality:
		        m_quality = GetRandomQuality();
		        break;
		    case ECrafting.RandomSubType:
		        m_subtype = GetRandomSubtype();
		        break;
		    case ECrafting.RandomSubTypeAndQuality:
		        m_quality = GetRandomQuality();
		        m_subtype = GetRandomSubtype();
		        break;
		}
		
		// The base copy constructor already reset the count and drew a target. These lines draw
		// again, and this draw is the one kept.
		m_count = 0;
		m_target = GenerateTargetCount(m_minCount, m_maxCount, 0.075f);
	}	

	public override QuestTypeBase Instantiate(EQuestSlot slot)
	{
		return new QuestTypeCrafting(this, slot);
	}

	public override string GetFormattedDescription()
	{
		// Only the subtype-only modes and the default mention the gear score floor. Both subtype
		// branches look up the item definition for m_subtype in the wargear database to get its
		// display name.
		switch (m_crafting)
		{
			case ECrafting.Quality:
				return string.Format(GameText.Get("STR_QUEST_CRAFTITEMS_QUALITY_DESC"), m_target, InventoryItem.GetQualityName(m_quality));
			
			case ECrafting.SpecificSubType:
			case ECrafting.RandomSubType:
				WargearItemDef wid = WargearDatabase.GetInstance().GetItemDef(m_subtype);
				string itemName = GameText.Get(wid.GetStringID());
				if (m_minGearscore > 0)
				{
					return string.Format(GameText.Get("STR_QUEST_CRAFTITEMS_SUBTYPE_GEARRATING_DESC"), m_target, itemName, m_minGearscore);
				}
				else
				{
					return string.Format(GameText.Get("STR_QUEST_CRAFTITEMS_SUBTYPE_DESC"), m_target, itemName);
				}
			
			case ECrafting.SpecificSubTypeAndQuality:
			case ECrafting.RandomSubTypeAndQuality:
				WargearItemDef wid2 = WargearDatabase.GetInstance().GetItemDef(m_subtype);
				string itemName2 = GameText.Get(wid2.GetStringID());
				return string.Format(GameText.Get("STR_QUEST_CRAFTITEMS_SUBTYPE_QUALITY_DESC"), m_target, itemName2, InventoryItem.GetQualityName(m_quality));

            default:
				if (m_minGearscore > 0)
				{
					return string.Format(GameText.Get("STR_QUEST_CRAFTITEMS_GEARRATING_DESC"), m_target, m_minGearscore);
				}
				else
				{
					return string.Format(GameText.Get("STR_QUEST_CRAFTITEMS_DESC"), m_target);
				}
		}
	}

	public override void HandleQuestEvent(EQuestEvent evt, object param1, object param2)
	{
		if (evt != m_evt)
			return;
		
		// param1 must be an InventoryItem or null; any other type throws on this cast.
		InventoryItem item = (InventoryItem)param1;
		if (item == null)
			return;
		
		// Check if 'crafted' item satisfies quest
		bool fulfilsQuest = true;
		    
		if (item.GetQuality() < m_quality)
		{
			fulfilsQuest = false;
		}
		if (m_subtype != ItemSubType.None && item.GetSubType() != m_subtype)
		{
			fulfilsQuest = false;
		}
		if (item.CalcGearScore() < m_minGearscore)
		{
			fulfilsQuest = false;
		}
		
		if (fulfilsQuest)
		{
			m_count++;
			if (m_count >= m_target)
			{
				m_isCompleted = true;
			}
		}
	}

	public override bool IsQuestValid()
	{
		if (base.IsQuestValid())
		{
			if (m_crafting == ECrafting.RandomSubType || m_crafting == ECrafting.RandomSubTypeAndQuality)
			{
				// Random modes are valid only when at least one subtype is unlocked for crafting.
				// This check draws a random subtype itself and discards it.
				return GetRandomSubtype() != ItemSubType.None;
			}
			else
			{
				return true;
			}
		}
		return false;
	}

    private ItemQuality GetRandomQuality()
    {
        // Example: a weight of 0.8 gives a chance of 0.2, so a roll below 0.2 raises the quality
        // one tier. Artifact is the cap, so an Artifact floor never rises.
        if (m_weight >= 1f)
            return m_quality;

        float randVal = UnityEngine.Random.Range(0f, 1f);
        float chance = 1.0f - m_weight;
        if (randVal < chance)
        {
            ItemQuality nextTier = (ItemQuality)((int)m_quality + 1);
            if ((int)nextTier > (int)ItemQuality.Artifact)
                return ItemQuality.Artifact;
            else
                return nextTier;
        }

        return m_quality;
    }

    private ItemSubType GetRandomSubtype()
    {
        List<ItemSubType> randomSubList =
            WargearDatabase.GetInstance().GetUnlockedForCraftingItemSubTypes();

        if (randomSubList.Count == 0)
        {
            return ItemSubType.None;
        }

        // The int overload of Range excludes its upper bound, so every index from 0 to Count - 1
        // can be picked.
        int randChoice = UnityEngine.Random.Range(0, randomSubList.Count);
        return randomSubList[randChoice];
    }
	
	public override void Load(RenleRen kvs, string prefix)
	{
		base.Load(kvs, prefix);

		m_quality = kvs.GetEnum<ItemQuality>(prefix + ".quality", ItemQuality.Common);
		m_subtype = kvs.GetEnum<ItemSubType>(prefix + ".subtype", ItemSubType.None);
		m_crafting = kvs.GetEnum<ECrafting>(prefix + ".crafting", ECrafting.None);
		m_weight = kvs.GetFloat(prefix + ".weight", 1.0f);

	}
	
	public override void Save(RenleRen kvs, string prefix)
	{
		base.Save(kvs, prefix);
		
		kvs.SetEnum<ItemQuality>(prefix + ".quality", m_quality);
		kvs.SetEnum<ItemSubType>(prefix + ".subtype", m_subtype);
		kvs.SetEnum<ECrafting>(prefix + ".crafting", m_crafting);
		kvs.SetFloat(prefix + ".weight", m_weight);

	}
	
	public int GetRemainingItems()
    {
        // Counting continues past the target, so this can drop below zero once the quest is
        // complete.
        return m_target - m_count;
    }
	
	public ItemQuality ItemQuality
	{
		get { return m_quality; }
		set { m_quality = value; }
	}
	
	public ItemSubType ItemSubType
	{
		get { return m_subtype; }
		set { m_subtype = value; }
	}
	
	public float Weight
	{
		get { return m_weight; }
		set { m_weight = value; }
	}
	
	public ECrafting CraftingType
	{
		get { return m_crafting; }
		set { m_crafting = value; }
	}

	public int MinGearscore
	{
		get { return m_minGearscore; }
		set { m_minGearscore = value; }
	}
}
