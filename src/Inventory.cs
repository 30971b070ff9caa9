using System;
using System.Collections.Generic;
using System.Xml;
using UnityEngine;

/// <summary>
/// The player's wargear: every item and unopened crate, which ones the main knight has equipped,
/// and how close the inventory is to its cap. Items are kept in the save game, one XML element per
/// key ("Inv.0", "Inv.1", ...).
/// </summary>
public class Inventory
{
	/// <summary>
	/// How full the inventory is, in rising order: each check (UpdateAndCheckLimitStatus) passes
	/// while the status is below the limit it is given. Hard blocks bonus item offers, SuperHard
	/// new supply runs and events, UltraHard pack purchases, AtCap supply drops, and Full loot drops
	/// in missions.
	/// </summary>
	public enum LimitStatus
	{
		OK,
		Hard,
		SuperHard,
		UltraHard,
		AtCap,
		Full
	}

	/// <summary>
	/// Item counts at which each status starts, indexed by LimitStatus.
	/// </summary>
	private static readonly int[] s_limitThresholds = { 0, 160, 180, 190, 200, 220 };

	private const string k_strDefaultInventoryName = "default";
	private const int k_iNumRandomCrates = 3;

	private List<InventoryItem> m_items = new List<InventoryItem>();
	private List<ItemSlot> m_newlyEquippedSlots = new List<ItemSlot>();

	public Inventory()
	{
		GameData.GetInstance().RegisterSaveGameHandlers(Load, Save);
	}

	#region Items
	public void AddItem(InventoryItem item)
	{
		if (item == null || m_items.Contains(item))
		{
			return;
		}

		m_items.Add(item);
		GameData.GetInstance().GetPlayerData().OnItemOwned(item);
		GameData.GetInstance().RequestSaveGame();
	}

	/// <summary>
	/// Takes the item out of the inventory, and off the main knight when it was equipped.
	/// </summary>
	public void RemoveItem(InventoryItem item)
	{
		if (item == null || !m_items.Remove(item))
		{
			return;
		}

		if (item.IsEquipped())
		{
			item.Equip(false);
			GameData.GetInstance().GetMainKnightState().RefreshFromInventoryAndGameData();
		}
		GameData.GetInstance().RequestSaveGame();
	}

	/// <summary>
	/// Puts the item in the slot's place: the item equipped there is removed and this one is added
	/// and equipped.
	/// </summary>
	public void ReplaceItem(ItemSlot slot, InventoryItem item)
	{
		InventoryItem old = GetEquippedItem(slot);
		if (old != null)
		{
			RemoveItem(old);
		}
		AddItem(item);
		EquipItem(item);
	}

	/// <summary>
	/// The live list of every item and crate.
	/// </summary>
	public List<InventoryItem> GetAllItems()
	{
		return m_items;
	}

	public List<InventoryItem> GetItemListForSlot(ItemSlot slot, bool includeEquipped = true, bool includeCrates = false)
	{
		return m_items.FindAll(x => x.GetSlot() == slot && (includeEquipped || !x.IsEquipped()) && (includeCrates || !x.IsCrate()));
	}

	public List<InventoryItem> GetItemListBySubType(ItemSubType subType, bool includeEquipped = true, bool includeCrates = false)
	{
		return m_items.FindAll(x => x.GetSubType() == subType && (includeEquipped || !x.IsEquipped()) && (includeCrates || !x.IsCrate()));
	}

	/// <summary>
	/// The items that may go into the forge: opened and, when excludeEquipped, not worn.
	/// </summary>
	public List<InventoryItem> GetItemListForCrafting(bool excludeEquipped)
	{
		return m_items.FindAll(x => !x.IsCrate() && (!excludeEquipped || !x.IsEquipped()));
	}

	/// <summary>
	/// The slot's opened items not yet seen (new), and the best quality among them.
	/// </summary>
	public List<InventoryItem> GetNewItemListForSlot(ItemSlot slot, out ItemQuality bestQuality)
	{
		List<InventoryItem> items = m_items.FindAll(x => x.GetSlot() == slot && x.IsNew() && !x.IsCrate());
		bestQuality = ItemQuality.Common;
		foreach (InventoryItem item in items)
		{
			if (item.GetQuality() > bestQuality)
			{
				bestQuality = item.GetQuality();
			}
		}
		return items;
	}

	/// <summary>
	/// The opened item with the highest gear score for the slot and subtype (None takes any
	/// subtype) that reaches minGearScore, or null.
	/// </summary>
	public InventoryItem FindCurrentBestItem(ItemSlot slot, ItemSubType subType, int minGearScore = 0)
	{
		InventoryItem best = null;
		foreach (InventoryItem item in m_items)
		{
			if (item.IsCrate() || item.GetSlot() != slot || (subType != ItemSubType.None && item.GetSubType() != subType))
			{
				continue;
			}

			int gearScore = item.CalcGearScore();
			if (gearScore >= minGearScore && (best == null || gearScore > best.CalcGearScore()))
			{
				best = item;
			}
		}
		return best;
	}

	/// <summary>
	/// The best other opened item for the same slot, leaving out the excluded ones (such as those
	/// in the forge), or null.
	/// </summary>
	public InventoryItem FindBestReplacementItem(InventoryItem item, List<InventoryItem> excluded)
	{
		InventoryItem best = null;
		foreach (InventoryItem candidate in m_items)
		{
			if (candidate == item || candidate.IsCrate() || candidate.GetSlot() != item.GetSlot() || (excluded != null && excluded.Contains(candidate)))
			{
				continue;
			}

			if (best == null || candidate.CalcGearScore() > best.CalcGearScore())
			{
				best = candidate;
			}
		}
		return best;
	}

	/// <summary>
	/// True when an unequipped item with PVP stats has a higher gear score than what is worn in
	/// its slot.
	/// </summary>
	public bool CheckForPotentUnequippedPVPItems()
	{
		foreach (InventoryItem item in m_items)
		{
			if (item.IsCrate() || item.IsEquipped() || !item.HasPVPStats())
			{
				continue;
			}

			InventoryItem equipped = GetEquippedItem(item.GetSlot());
			if (equipped == null || item.CalcGearScore() > equipped.CalcGearScore())
			{
				return true;
			}
		}
		return false;
	}
	#endregion

	#region Equipping
	public InventoryItem GetEquippedItem(ItemSlot slot)
	{
		return m_items.Find(x => x.IsEquipped() && x.GetSlot() == slot);
	}

	public List<InventoryItem> GetEquippedItems()
	{
		return m_items.FindAll(x => x.IsEquipped());
	}

	/// <summary>
	/// Equips the item in place of the one worn in its slot and puts the main knight in step. The
	/// slot is marked as newly equipped for the wargear screen.
	/// </summary>
	public void EquipItem(InventoryItem item)
	{
		if (item == null || !m_items.Contains(item) || item.IsCrate())
		{
			return;
		}

		InventoryItem old = GetEquippedItem(item.GetSlot());
		if (old != null && old != item)
		{
			old.Equip(false);
		}
		item.Equip(true);

		if (!m_newlyEquippedSlots.Contains(item.GetSlot()))
		{
			m_newlyEquippedSlots.Add(item.GetSlot());
		}

		GameData.GetInstance().GetMainKnightState().RefreshFromInventoryAndGameData();
		GameData.GetInstance().GetWargearData().ReapplyCurrentCustomisation();
		GameData.GetInstance().GetPlayerData().RecalcStats();
		GameData.GetInstance().RequestSaveGame();
	}

	public void EquipItemAndRefreshKnight(InventoryItem item)
	{
		EquipItem(item);
		WargearManagers.Get(KnightInstance.Player).RefreshKnight();
	}

	public void UnEquipItem(ItemSlot slot)
	{
		InventoryItem item = GetEquippedItem(slot);
		if (item != null)
		{
			item.Equip(false);
			GameData.GetInstance().GetMainKnightState().RefreshFromInventoryAndGameData();
			GameData.GetInstance().GetPlayerData().RecalcStats();
		}
	}

	public List<ItemSlot> GetSlotsMarkedAsNewlyEquipped()
	{
		return m_newlyEquippedSlots;
	}

	public void ClearSlotsMarkedAsNewlyEquipped()
	{
		m_newlyEquippedSlots.Clear();
	}
	#endregion

	#region Crates
	public List<InventoryItem> GetAllCrates()
	{
		return m_items.FindAll(x => x.IsCrate());
	}

	public int GetNumCrates()
	{
		return GetAllCrates().Count;
	}

	/// <summary>
	/// Opens the crate: the item it holds replaces it in the inventory and is returned. A crate
	/// that makes no item (a named crate with an unknown ID) stays, and null is returned.
	/// </summary>
	public InventoryItem CreateItemFromCrate(InventoryItem crate)
	{
		InventoryItem item = GameData.GetInstance().GetItemGenerator().GenerateItemFromCrate(crate);
		if (item == null)
		{
			return null;
		}
		int index = m_items.IndexOf(crate);
		if (index >= 0)
		{
			m_items[index] = item;
		}
		else
		{
			m_items.Add(item);
		}
		GameData.GetInstance().GetPlayerData().OnItemOwned(item);
		GameData.GetInstance().RequestSaveGame();
		return item;
	}

	/// <summary>
	/// Adds an item made elsewhere (the forge) as a crate holding that very item.
	/// </summary>
	public void AddGeneratedItemAsCrate(InventoryItem item, ItemCrateType crateType)
	{
		item.SetAlreadyGenerated(true);
		item.SetAsCrate(crateType);
		AddItem(item);
	}

	public void AddGeneratedItemsAsCrates(List<InventoryItem> items, ItemCrateType crateType)
	{
		foreach (InventoryItem item in items)
		{
			AddGeneratedItemAsCrate(item, crateType);
		}
	}

	/// <summary>
	/// Gives a few random loot crates at the player's level (fake mission results).
	/// </summary>
	public void GivePlayerRandomCrates()
	{
		LootDrops lootDrops = LootDrops.GetInstance();
		int level = GameData.GetInstance().GetPlayerData().GetCurrentLevel();
		for (int i = 0; i < k_iNumRandomCrates; i++)
		{
			ItemQuality quality = (ItemQuality)UnityEngine.Random.Range(0, (int)ItemQuality.Count);
			lootDrops.RecalcWeights(true, quality);
			InventoryItem crate = lootDrops.GenerateItemCrate(lootDrops.PickWeightedRandomDroppable(), level, quality, false);
			crate.SetAsCrate(ItemCrateType.Bonus);
			AddItem(crate);
		}
	}
	#endregion

	#region Special loadouts
	/// <summary>
	/// Loads a named loadout from the DefaultInventories data. With a knight state the items are
	/// only put on that knight (the prologue's stand-in knight); without one they are added to the
	/// inventory and equipped.
	/// </summary>
	public void LoadDefaultInventory(string inventoryName, KnightState knightState)
	{
		TextAsset asset = Resources.Load("DefaultInventories") as TextAsset;
		if (asset == null)
		{
			return;
		}

		XmlDocument doc = new XmlDocument();
		doc.LoadXml(asset.text);
		XmlElement loadout = doc.SelectSingleNode("DefaultInventories/Inventory[@Name='" + inventoryName + "']") as XmlElement;
		if (loadout == null)
		{
			return;
		}

		ItemGenerator generator = GameData.GetInstance().GetItemGenerator();
		int defaultLevel = knightState != null ? knightState.Level : GameData.GetInstance().GetPlayerData().GetCurrentLevel();
		foreach (XmlElement itemXml in loadout.SelectNodes("Item"))
		{
			ItemSlot slot = XmlUtil.GetEnum<ItemSlot>(itemXml, "Slot", ItemSlot.None);
			ItemSubType subType = XmlUtil.GetEnum<ItemSubType>(itemXml, "SubType", ItemSubType.None);
			ItemQuality quality = XmlUtil.GetEnum<ItemQuality>(itemXml, "Quality", ItemQuality.Common);
			int level = XmlUtil.GetInt(itemXml, "Level", defaultLevel);

			InventoryItem item = generator.GenerateItem(slot, quality, level, subType, null, '\0', false);
			if (item == null)
			{
				continue;
			}

			if (knightState != null)
			{
				item.Equip(true);
				knightState.GetSlot(slot).PopulateFromItem(item);
			}
			else
			{
				AddItem(item);
				EquipItem(item);
			}
		}
	}

	/// <summary>
	/// The weapons a periodic challenge's special knight gets, in loadout order (gun, cannon,
	/// carapace, melee), made from the challenge seed so every look gives the same items.
	/// </summary>
	public List<InventoryItem> PeakAtDailyChallengeWeapons(ItemQuality quality, int level, int seed)
	{
		ItemSubType[] loadout = GameData.GetInstance().GetActivePeriodicChallenge().GetWeaponLoadout();
		return GenerateSpecialKnightItems(quality, level, seed, loadout);
	}

	/// <summary>
	/// Dresses the challenge's knight state in a full set of items made from the seed. The items
	/// are not added to the player's inventory.
	/// </summary>
	public void GeneratePeriodicChallengeSpecialKnightInventory(PeriodicChallengeKnight knight, int seed, ItemSubType[] weaponLoadout, KnightState knightState)
	{
		foreach (InventoryItem item in GenerateSpecialKnightItems(knight.Quality, knight.Level, seed, weaponLoadout))
		{
			item.Equip(true);
			knightState.GetSlot(item.GetSlot()).PopulateFromItem(item);
		}
	}

	private static readonly ItemSlot[] s_weaponSlots = { ItemSlot.Weapon_Gun, ItemSlot.Weapon_Cannon, ItemSlot.Weapon_Carapace, ItemSlot.Weapon_Melee };
	private static readonly ItemSlot[] s_armourSlots = { ItemSlot.Helm, ItemSlot.Carapace, ItemSlot.Pauldrons, ItemSlot.Chest, ItemSlot.Legs, ItemSlot.Shield };

	private List<InventoryItem> GenerateSpecialKnightItems(ItemQuality quality, int level, int seed, ItemSubType[] weaponLoadout)
	{
		ItemGenerator generator = GameData.GetInstance().GetItemGenerator();
		PTRandom rng = new PTRandom((uint)seed, false);
		List<InventoryItem> items = new List<InventoryItem>();
		for (int i = 0; i < s_weaponSlots.Length; i++)
		{
			items.Add(generator.GenerateItem(s_weaponSlots[i], quality, level, weaponLoadout[i], rng, '\0', false));
		}
		foreach (ItemSlot slot in s_armourSlots)
		{
			items.Add(generator.GenerateItem(slot, quality, level, ItemSubType.None, rng, '\0', false));
		}
		return items.FindAll(x => x != null);
	}
	#endregion

	#region Limits
	public LimitStatus GetLimitStatus()
	{
		int count = m_items.Count;
		LimitStatus status = LimitStatus.OK;
		for (int i = 0; i < s_limitThresholds.Length; i++)
		{
			if (count >= s_limitThresholds[i])
			{
				status = (LimitStatus)i;
			}
		}
		return status;
	}

	/// <summary>
	/// True while the status, from the item count now, is below the given limit.
	/// </summary>
	public bool UpdateAndCheckLimitStatus(LimitStatus limit)
	{
		return GetLimitStatus() < limit;
	}
	#endregion

	#region Save and load
	public void Load(RenleRen kvs)
	{
		m_items.Clear();
		m_newlyEquippedSlots.Clear();

		int count = kvs.GetInt("Inv.Count", 0);
		XmlDocument doc = new XmlDocument();
		for (int i = 0; i < count; i++)
		{
			string xml = kvs.GetString("Inv." + i, string.Empty);
			if (xml == string.Empty)
			{
				continue;
			}

			doc.LoadXml(xml);
			InventoryItem item = new InventoryItem();
			item.LoadFromXml(doc.DocumentElement);
			m_items.Add(item);
		}

		// A new game starts with the default loadout.
		if (!kvs.ContainsKey("Inv.Count"))
		{
			LoadDefaultInventory(k_strDefaultInventoryName, null);
			m_newlyEquippedSlots.Clear();
		}
	}

	public void Save(RenleRen kvs)
	{
		int oldCount = kvs.GetInt("Inv.Count", 0);
		XmlDocument doc = new XmlDocument();
		for (int i = 0; i < m_items.Count; i++)
		{
			XmlElement element = doc.CreateElement("Item");
			m_items[i].SaveToXml(doc, element);
			kvs.SetString("Inv." + i, element.OuterXml);
		}
		for (int i = m_items.Count; i < oldCount; i++)
		{
			kvs.Remove("Inv." + i);
		}
		kvs.SetInt("Inv.Count", m_items.Count);
	}
	#endregion
}
