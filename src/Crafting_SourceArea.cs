using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The forge's list of the player's items: in Crafting the items that can be melted down (not
/// already in a crafting slot), in Upgrading every item. It hands the list's events on to the
/// forge screen.
/// </summary>
public class Crafting_SourceArea : MonoBehaviour, IInventoryItemListParent
{
	[SerializeField]
	private UIScreen_Crafting m_parentScreen;

	[SerializeField]
	private InventoryItemList m_itemList;

	/// <summary>
	/// Items of a higher quality are left out of the list.
	/// </summary>
	private int m_maxQuality = int.MaxValue;
	private bool m_excludeEquipped = false;
	private int m_lastItemCount = 0;

	/// <summary>
	/// The number of items the list showed at its last refresh.
	/// </summary>
	public int LastItemCount
	{
		get { return m_lastItemCount; }
	}

	public void SetUpReceiver()
	{
		m_itemList.SetReceiver(this);
	}

	public void Enter()
	{
		m_itemList.CreateObjectPools();
	}

	public void Exit()
	{
		m_itemList.DestroyObjectPools();
	}

	/// <summary>
	/// Limits the list to items of at most this quality (as an ItemQuality value), and
	/// optionally to items not worn.
	/// </summary>
	public void SetListExclusions(int maxQuality, bool excludeEquipped = false)
	{
		m_maxQuality = maxQuality;
		m_excludeEquipped = excludeEquipped;
	}

	public void Refresh(CraftingScreenMode mode)
	{
		GameData gameData = GameData.GetInstance();
		List<InventoryItem> items = gameData.GetInventory().GetItemListForCrafting(m_excludeEquipped);
		items.RemoveAll(x => (int)x.GetQuality() > m_maxQuality);

		InventoryItemListMode listMode = InventoryItemListMode.Crafting;
		if (mode == CraftingScreenMode.Upgrading)
		{
			bool requirements = FrontEnd.GetInstance().GetWargearAdvisor().GetNumRequirementsRemaining() > 0;
			listMode = requirements ? InventoryItemListMode.UpgradingForRequirements : InventoryItemListMode.UpgradingNoRequirements;
		}
		else
		{
			List<InventoryItem> inCraftingSlots = gameData.GetCraftingData().GetAllSlotItems();
			items.RemoveAll(x => inCraftingSlots.Contains(x));
		}

		// The list heads each category once, before its first item, so the items go category by
		// category, best first within each.
		bool upgradesCategory = InventoryItemListEntry.CheckModeFlag(listMode, InventoryItemListMode.ShowUpgradesCategory);
		items.Sort((a, b) =>
		{
			int order = GetCategoryOrder(a, upgradesCategory).CompareTo(GetCategoryOrder(b, upgradesCategory));
			return (order != 0) ? order : b.CalcGearScore().CompareTo(a.CalcGearScore());
		});

		m_itemList.SetMode(listMode);
		m_itemList.PopulateItemList(items, false);
		m_lastItemCount = items.Count;
	}

	/// <summary>
	/// The order of InventoryItemList's categories: upgradeable (when the list shows that
	/// category), equipped weapons, equipped armour, other weapons, other armour.
	/// </summary>
	private static int GetCategoryOrder(InventoryItem item, bool upgradesCategory)
	{
		if (upgradesCategory && item.CanBeUpgradedToSatisfyEntryConditions())
		{
			return 0;
		}
		return (item.IsEquipped() ? 1 : 3) + (item.IsWeapon() ? 0 : 1);
	}

	/// <summary>
	/// Selects the item's entry as if it had been tapped; no item clears the selection.
	/// </summary>
	public void SelectItem(InventoryItem item)
	{
		if (item == null || !m_itemList.SelectByItem(item))
		{
			m_itemList.Select(item);
		}
	}

	public bool IsItemSelected(InventoryItem item)
	{
		return m_itemList.IsItemSelected(item);
	}

	public void RestoreItemListScrolling()
	{
		m_itemList.EnableListScrolling();
	}

	public void EndScrapItem(InventoryItemListEntry entry)
	{
		m_itemList.EndScrapItem(entry);
	}

	public void OnItemDragEquipped(InventoryItemListEntry entry)
	{
		m_parentScreen.OnItemPutInCraftingSlot(entry);
	}

	public void OnItemDeselected(InventoryItemListEntry entry)
	{
	}

	public void OnItemScrapStart(InventoryItemListEntry entry)
	{
		m_parentScreen.OnItemScrapStart(entry);
	}

	public void OnItemScrapped(InventoryItemListEntry entry)
	{
		m_parentScreen.OnItemScrapped(entry);
	}

	public void OnItemSelected(InventoryItemListEntry entry)
	{
		m_parentScreen.OnItemSelected(entry);
	}

	public void OnItemDragStart(InventoryItemListEntry entry)
	{
		m_parentScreen.OnItemDragStart(entry);
	}

	public void OnItemDragEnd(InventoryItemListEntry entry)
	{
		m_parentScreen.OnItemDragEnd(entry);
	}
}
