using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Loot crates dropped by enemies in missions and the random item crates of rewards. Each drop
/// rolls the enemy's loot table for a quality, then picks what the crate holds by weight among the
/// slots and the weapon subtypes the player has unlocked. A mission drops at most
/// k_iMaxDropsPerDeploy crates.
/// </summary>
public class LootDrops
{
	private const int k_iMaxDropsPerDeploy = 5;
	/// <summary>
	/// Kinds whose worn item is of a lower quality than the crate weigh this much more.
	/// </summary>
	private const float k_fUpgradeWeight = 2.0f;

	private static LootDrops s_instance = null;

	private List<LootDroppable> m_droppables = new List<LootDroppable>();
	private int m_dropsThisDeploy = 0;

	public static LootDrops GetInstance()
	{
		if (s_instance == null)
		{
			s_instance = new LootDrops();
		}
		return s_instance;
	}

	public void OnLevelStart(GameDataChallenge challenge)
	{
		m_dropsThisDeploy = 0;
	}

	/// <summary>
	/// The crate an enemy drops, or null. ItemQualityDropRates are percent chances, rolled from the
	/// best quality down and raised by the IncreaseItemDropRate item effect.
	/// </summary>
	public InventoryItem DoLootRoll(LootDef loot, int level)
	{
		if (m_dropsThisDeploy >= k_iMaxDropsPerDeploy || !GameData.GetInstance().AreLootDropsAllowed())
		{
			return null;
		}

		if (Random.Range(0.0f, 100.0f) >= loot.LootTableDropChance)
		{
			return null;
		}

		float dropRateScale = 1.0f + ItemEffects.GetInstance().GetItemEffectPercentage(EItemEffectType.IncreaseItemDropRate);
		for (int q = loot.ItemQualityDropRates.Length - 1; q >= 0; q--)
		{
			if (Random.Range(0.0f, 100.0f) < loot.ItemQualityDropRates[q] * dropRateScale)
			{
				m_dropsThisDeploy++;
				ItemQuality quality = (ItemQuality)q;
				RecalcWeights(true, quality);
				return GenerateItemCrate(PickWeightedRandomDroppable(), level, quality, false);
			}
		}
		return null;
	}

	/// <summary>
	/// Rebuilds the kinds a crate of the quality can hold: every armour slot and every weapon
	/// subtype (only the unlocked ones when unlockedOnly).
	/// </summary>
	public void RecalcWeights(bool unlockedOnly, ItemQuality quality)
	{
		GameData gameData = GameData.GetInstance();
		Inventory inventory = gameData.GetInventory();
		m_droppables.Clear();
		for (ItemSlot slot = ItemSlot.Helm; slot <= ItemSlot.Weapon_Melee; slot++)
		{
			InventoryItem worn = inventory.GetEquippedItem(slot);
			float weight = (worn == null || worn.GetQuality() < quality) ? k_fUpgradeWeight : 1.0f;

			if (!InventoryItem.SlotIsWeapon(slot))
			{
				m_droppables.Add(new LootDroppable(slot, ItemSubType.None, weight));
				continue;
			}

			foreach (ItemSubType subType in gameData.GetItemGenerator().GetWeaponSubtypes(slot))
			{
				if (!unlockedOnly || gameData.IsItemSubTypeUnlocked(subType))
				{
					m_droppables.Add(new LootDroppable(slot, subType, weight));
				}
			}
		}
	}

	public LootDroppable PickWeightedRandomDroppable()
	{
		float total = 0.0f;
		foreach (LootDroppable droppable in m_droppables)
		{
			total += droppable.m_weight;
		}

		float pick = Random.Range(0.0f, total);
		foreach (LootDroppable droppable in m_droppables)
		{
			pick -= droppable.m_weight;
			if (pick < 0.0f)
			{
				return droppable;
			}
		}
		return m_droppables[m_droppables.Count - 1];
	}

	/// <summary>
	/// A crate holding an item of the droppable's kind; the item itself is made when the crate is
	/// opened.
	/// </summary>
	public InventoryItem GenerateItemCrate(LootDroppable droppable, int level, ItemQuality quality, bool isPVP)
	{
		InventoryItem crate = new InventoryItem(droppable.m_slot, quality, level);
		bool isWeapon = InventoryItem.SlotIsWeapon(droppable.m_slot);
		if (isWeapon)
		{
			crate.SetSubType(droppable.m_subType);
		}
		else
		{
			crate.SetNonWeaponSubTypeFromSlot();
		}
		crate.SetAsCrate(isWeapon ? ItemCrateType.Weapon : ItemCrateType.Armor, isPVP);
		return crate;
	}
}
