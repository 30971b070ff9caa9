using System.Collections.Generic;

/// <summary>
/// Helps the player meet a mission's wargear entry conditions. While active (deploying to the
/// mission selected on the campaign map) each slot whose worn item fails its conditions is a
/// requirement; for the current requirement the advisor lists what can be done: equip, upgrade,
/// collect or hurry a forged item, forge a new one, or go and earn more wargear. It also picks
/// auto-equip loadouts and the best item to upgrade.
/// </summary>
public class WargearAdvisor
{
	private bool m_active = false;
	private ItemSubType m_questSubType = ItemSubType.None;
	private List<InventoryItem> m_requirementItems = new List<InventoryItem>();
	private int m_currentRequirement = 0;
	private List<WargearAdvisorAction> m_actions = new List<WargearAdvisorAction>();
	private int m_preSelectedPipelineIndex = -1;
	private InventoryItem m_bestUpgradeOption = null;
	private int m_bestUpgradeOptionGearScore = 0;
	private bool m_craftingCostHighAdvised = false;

	#region Activation
	public void Activate()
	{
		m_active = true;
		m_questSubType = ItemSubType.None;
		Refresh(true);
	}

	public void Deactivate()
	{
		m_active = false;
		m_questSubType = ItemSubType.None;
		m_currentRequirement = 0;
		Refresh(true);
	}

	/// <summary>
	/// A crafting quest asks for an item of the subtype; the forge is pointed at it.
	/// </summary>
	public void SetUpForQuest(ItemSubType subType)
	{
		m_active = false;
		m_questSubType = subType;
		Refresh(true);
	}

	/// <summary>
	/// Works out the requirements again (and, with refreshActions, the actions).
	/// </summary>
	public void Refresh(bool refreshActions = true)
	{
		Inventory inventory = GameData.GetInstance().GetInventory();
		m_requirementItems.Clear();
		foreach (ItemSlot slot in s_slots)
		{
			foreach (InventoryItem item in inventory.GetItemListForSlot(slot))
			{
				AssessItemForMissionEntry(item);
			}

			InventoryItem equipped = inventory.GetEquippedItem(slot);
			if (DoesRequirementExistForSlot(slot) && (equipped == null || !equipped.GetSatisfiesMissionEntryConditions()))
			{
				m_requirementItems.Add(equipped ?? new InventoryItem(slot, ItemQuality.Common, 1));
			}
		}

		if (m_currentRequirement >= m_requirementItems.Count)
		{
			m_currentRequirement = 0;
		}

		if (refreshActions)
		{
			BuildActions();
		}
	}
	#endregion

	#region Requirements
	public int GetNumRequirementsRemaining()
	{
		return m_requirementItems.Count;
	}

	public InventoryItem GetRequirementItem(int index)
	{
		return m_requirementItems[index];
	}

	public InventoryItem GetCurrentRequirementItem()
	{
		return m_currentRequirement < m_requirementItems.Count ? m_requirementItems[m_currentRequirement] : null;
	}

	public void ChangeCurrentRequirement(int index, bool refreshActions)
	{
		m_currentRequirement = (index >= 0 && index < m_requirementItems.Count) ? index : 0;
		if (refreshActions)
		{
			BuildActions();
		}
	}

	/// <summary>
	/// Makes the requirement for the slot the current one (the first when the slot has none).
	/// </summary>
	public void ChangeCurrentRequirement(ItemSlot slot, bool refreshActions = true)
	{
		ChangeCurrentRequirement(m_requirementItems.FindIndex(x => x.GetSlot() == slot), refreshActions);
	}

	public bool DoesRequirementExistForSlot(ItemSlot slot)
	{
		GameDataLevelEntryConditions conditions = GetEntryConditions();
		return conditions != null && conditions.GetSlotConditions(slot).Count > 0;
	}

	/// <summary>
	/// An item passes when its slot has no conditions, or it is of a listed subtype with at least
	/// the gear score asked for it.
	/// </summary>
	public bool DoesItemPassSlotRequirement(InventoryItem item)
	{
		GameDataLevelEntryConditions conditions = GetEntryConditions();
		if (conditions == null)
		{
			return true;
		}

		List<ItemSlotCondition> slotConditions = conditions.GetSlotConditions(item.GetSlot());
		return slotConditions.Count == 0 || slotConditions.Exists(x => x.m_subType == item.GetSubType() && item.CalcGearScore() >= x.m_gearScore);
	}

	public void AssessItemForMissionEntry(InventoryItem item)
	{
		item.SetSatisfiesMissionEntryConditions(DoesItemPassSlotRequirement(item));

		ItemSlotCondition condition = GetSubTypeCondition(item.GetSubType());
		item.SetCanBeUpgradedToSatisfyEntryConditions(condition != null && item.CanBeUpgradedToGearScore(condition.m_gearScore));
	}

	public bool CanPlayerEnterMission()
	{
		Inventory inventory = GameData.GetInstance().GetInventory();
		foreach (ItemSlot slot in s_slots)
		{
			InventoryItem equipped = inventory.GetEquippedItem(slot);
			if (DoesRequirementExistForSlot(slot) && (equipped == null || !DoesItemPassSlotRequirement(equipped)))
			{
				return false;
			}
		}
		return true;
	}

	/// <summary>
	/// The mission's easiest condition for the slot. Without conditions, a better item of the kind
	/// worn there.
	/// </summary>
	public ItemSlotCondition GetLowestSlotCondition(ItemSlot slot)
	{
		GameDataLevelEntryConditions conditions = GetEntryConditions();
		ItemSlotCondition condition = (conditions != null) ? conditions.GetLowestSlotCondition(slot) : null;
		if (condition == null)
		{
			InventoryItem equipped = GameData.GetInstance().GetInventory().GetEquippedItem(slot);
			condition = (equipped != null) ? new ItemSlotCondition(equipped.GetSubType(), slot, equipped.CalcGearScore() + 1) : new ItemSlotCondition(ItemSubType.None, slot, 0);
		}
		return condition;
	}

	/// <summary>
	/// The gear score the mission asks of the subtype; 0 when it asks nothing of it.
	/// </summary>
	public int GetTargetGearScore(ItemSubType subType)
	{
		ItemSlotCondition condition = GetSubTypeCondition(subType);
		return (condition != null) ? condition.m_gearScore : 0;
	}

	/// <summary>
	/// True when an upgrade of an owned item would meet the condition of a slot still failing; slot
	/// tells which.
	/// </summary>
	public bool WillAnUpgradeHelpUnblockThisMission(out ItemSlot slot)
	{
		slot = ItemSlot.None;
		foreach (InventoryItem requirement in m_requirementItems)
		{
			foreach (InventoryItem item in GameData.GetInstance().GetInventory().GetItemListForSlot(requirement.GetSlot()))
			{
				AssessItemForMissionEntry(item);
				if (item.CanBeUpgradedToSatisfyEntryConditions())
				{
					slot = requirement.GetSlot();
					return true;
				}
			}
		}
		return false;
	}
	#endregion

	#region Auto equip
	/// <summary>
	/// Whether the owned items can meet the mission's conditions: in every slot that has them when
	/// fully, else in at least one.
	/// </summary>
	public bool CanAutoEquip(bool fully)
	{
		bool any = false;
		foreach (ItemSlot slot in s_slots)
		{
			if (!DoesRequirementExistForSlot(slot))
			{
				continue;
			}

			bool canMeet = FindAutoEquipItem(slot) != null && DoesItemPassSlotRequirement(FindAutoEquipItem(slot));
			any |= canMeet;
			if (fully && !canMeet)
			{
				return false;
			}
		}
		return fully || any;
	}

	public bool CanAutoEquipBetterItems()
	{
		Inventory inventory = GameData.GetInstance().GetInventory();
		foreach (ItemSlot slot in s_slots)
		{
			InventoryItem best = FindAutoEquipItem(slot);
			if (best != null && best != inventory.GetEquippedItem(slot))
			{
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Equips the auto loadout. Returns true when that changed nothing (it was already worn).
	/// </summary>
	public bool AutoEquip()
	{
		Inventory inventory = GameData.GetInstance().GetInventory();
		bool changed = false;
		foreach (ItemSlot slot in s_slots)
		{
			InventoryItem best = FindAutoEquipItem(slot);
			if (best != null && best != inventory.GetEquippedItem(slot))
			{
				inventory.EquipItem(best);
				changed = true;
			}
		}

		if (changed)
		{
			WargearManagers.Get(KnightInstance.Player).RefreshKnight();
			Refresh(true);
		}
		return !changed;
	}

	/// <summary>
	/// For the slot: the highest gear score item that passes the mission's conditions, else the
	/// highest gear score item.
	/// </summary>
	private InventoryItem FindAutoEquipItem(ItemSlot slot)
	{
		InventoryItem best = null;
		bool bestPasses = false;
		foreach (InventoryItem item in GameData.GetInstance().GetInventory().GetItemListForSlot(slot))
		{
			bool passes = DoesItemPassSlotRequirement(item);
			if (best == null || (passes && !bestPasses) || (passes == bestPasses && item.CalcGearScore() > best.CalcGearScore()))
			{
				best = item;
				bestPasses = passes;
			}
		}
		return best;
	}
	#endregion

	#region Forge
	/// <summary>
	/// The forge can start: it is unlocked, a pipeline is free and there are items to melt down.
	/// </summary>
	public bool IsItPossibleToCraftItems()
	{
		GameData gameData = GameData.GetInstance();
		return gameData.IsFeatureUnlocked(GameData.FeatureAccess.Crafting)
			&& gameData.GetCraftingData().GetFirstFreePipeline() >= 0
			&& gameData.GetInventory().GetItemListForCrafting(true).Count >= 2;
	}

	/// <summary>
	/// The subtype to forge: the crafting quest's, else the current requirement's easiest one.
	/// </summary>
	public ItemSubType GetTemplateSubType()
	{
		if (m_questSubType != ItemSubType.None)
		{
			return m_questSubType;
		}

		InventoryItem requirement = GetCurrentRequirementItem();
		return (requirement != null) ? GetLowestSlotCondition(requirement.GetSlot()).m_subType : ItemSubType.None;
	}

	public InventoryItem GetLowestGearScoreEquippedItem()
	{
		InventoryItem lowest = null;
		foreach (InventoryItem item in GameData.GetInstance().GetInventory().GetEquippedItems())
		{
			if (lowest == null || item.CalcGearScore() < lowest.CalcGearScore())
			{
				lowest = item;
			}
		}
		return lowest;
	}

	public void SetPreSelectedPipelineIndex(int pipelineIndex)
	{
		m_preSelectedPipelineIndex = pipelineIndex;
	}

	public int GetPreSelectedPipelineIndex()
	{
		return m_preSelectedPipelineIndex;
	}

	public void SetCraftingCostHighAdvised()
	{
		m_craftingCostHighAdvised = true;
	}

	/// <summary>
	/// Picks the item of the slot (any slot for None) best worth upgrading: the cheapest upgrade
	/// that meets a mission condition, else the worn item when it can still be upgraded.
	/// </summary>
	public void DetermineBestUpgradeOption(ItemSlot slot)
	{
		ClearBestUpgradeOption();
		int bestCost = int.MaxValue;
		foreach (InventoryItem item in GameData.GetInstance().GetInventory().GetItemListForCrafting(false))
		{
			if (slot != ItemSlot.None && item.GetSlot() != slot)
			{
				continue;
			}

			ItemSlotCondition condition = GetSubTypeCondition(item.GetSubType());
			if (condition == null || item.CalcGearScore() >= condition.m_gearScore || !item.CanBeUpgradedToGearScore(condition.m_gearScore))
			{
				continue;
			}

			int numUpgrades;
			int cost = item.GetCostOfUpgradingToGearScore(condition.m_gearScore, out numUpgrades);
			if (cost < bestCost)
			{
				bestCost = cost;
				m_bestUpgradeOption = item;
				m_bestUpgradeOptionGearScore = condition.m_gearScore;
			}
		}

		if (m_bestUpgradeOption == null && slot != ItemSlot.None)
		{
			InventoryItem equipped = GameData.GetInstance().GetInventory().GetEquippedItem(slot);
			if (equipped != null && equipped.GetNumUpgrades() < equipped.GetMaxNumUpgrades())
			{
				m_bestUpgradeOption = equipped;
				m_bestUpgradeOptionGearScore = InventoryItem.CalcGearScore(equipped.GetLevel() + 1, equipped.GetQuality());
			}
		}
	}

	public InventoryItem GetBestUpgradeOption()
	{
		return m_bestUpgradeOption;
	}

	public int GetBestUpgradeOptionGearScore()
	{
		return m_bestUpgradeOptionGearScore;
	}

	public void ClearBestUpgradeOption()
	{
		m_bestUpgradeOption = null;
		m_bestUpgradeOptionGearScore = 0;
	}
	#endregion

	#region Actions
	public int GetNumActions()
	{
		return m_actions.Count;
	}

	public WargearAdvisorAction GetAction(int index)
	{
		return m_actions[index];
	}

	/// <summary>
	/// What can be done for the current requirement (equip, upgrade, forge), then the forge's
	/// finished and running items, then where to earn more wargear, and the supply drop.
	/// </summary>
	private void BuildActions()
	{
		GameData gameData = GameData.GetInstance();
		GameDataCrafting crafting = gameData.GetCraftingData();
		m_actions.Clear();

		InventoryItem requirement = GetCurrentRequirementItem();
		if (requirement != null)
		{
			ItemSlot slot = requirement.GetSlot();
			ItemSlotCondition condition = GetLowestSlotCondition(slot);

			InventoryItem equipCandidate = FindAutoEquipItem(slot);
			if (equipCandidate != null && equipCandidate != requirement && DoesItemPassSlotRequirement(equipCandidate))
			{
				m_actions.Add(new WargearAdvisorAction(WargearAdvisorActionType.EquipItem, -1, equipCandidate, equipCandidate.GetSubType(), equipCandidate.CalcGearScore()));
			}

			if (gameData.IsFeatureUnlocked(GameData.FeatureAccess.CraftingUpgrade))
			{
				DetermineBestUpgradeOption(slot);
				if (m_bestUpgradeOption != null && m_bestUpgradeOptionGearScore > 0 && GetSubTypeCondition(m_bestUpgradeOption.GetSubType()) != null)
				{
					m_actions.Add(new WargearAdvisorAction(WargearAdvisorActionType.UpgradeItem, -1, m_bestUpgradeOption, m_bestUpgradeOption.GetSubType(), m_bestUpgradeOptionGearScore));
				}
			}

			if (IsItPossibleToCraftItems())
			{
				m_actions.Add(new WargearAdvisorAction(WargearAdvisorActionType.CraftNewItem, crafting.GetFirstFreePipeline(), null, condition.m_subType, condition.m_gearScore));
			}
		}
		else if (m_questSubType != ItemSubType.None && IsItPossibleToCraftItems())
		{
			m_actions.Add(new WargearAdvisorAction(WargearAdvisorActionType.CraftNewItem, crafting.GetFirstFreePipeline(), null, m_questSubType, 0));
		}

		for (int i = 0; i < GameDataCrafting.NumPipelines; i++)
		{
			if (crafting.GetPipelineCompleted(i) && crafting.GetPipelineItem(i) != null)
			{
				m_actions.Add(new WargearAdvisorAction(WargearAdvisorActionType.CollectItem, i, crafting.GetPipelineItem(i), crafting.GetPipelineItem(i).GetSubType(), 0));
			}
			else if (crafting.GetPipelineIsInProgress(i))
			{
				m_actions.Add(new WargearAdvisorAction(WargearAdvisorActionType.HurryPipeline, i, crafting.GetPipelineItem(i), crafting.GetPipelineItem(i).GetSubType(), 0));
			}
		}

		int chapterMission = gameData.SuggestMission(false, true);
		if (chapterMission >= 0)
		{
			m_actions.Add(new WargearAdvisorAction(WargearAdvisorActionType.GoToChapter, chapterMission, null, ItemSubType.None, 0));
		}

		int patrolMission = gameData.SuggestPatrolMission();
		if (patrolMission >= 0)
		{
			m_actions.Add(new WargearAdvisorAction(WargearAdvisorActionType.GoToPatrols, patrolMission, null, ItemSubType.None, 0));
		}

		int nextLockedChapter = GameDataUnlocking.GetNextLockedChapter();
		if (nextLockedChapter < gameData.GetNumChapters() && gameData.GetChapter(nextLockedChapter).GetNumLevels() > 0)
		{
			m_actions.Add(new WargearAdvisorAction(WargearAdvisorActionType.ViewNextLockedChapter, gameData.GetChapter(nextLockedChapter).GetLevelIndex(0), null, ItemSubType.None, 0));
		}

		// Once forging has been found costly, buying wargear is suggested first.
		m_actions.Insert(m_craftingCostHighAdvised ? 0 : m_actions.Count, new WargearAdvisorAction(WargearAdvisorActionType.GoToSupplyDrop, -1, null, ItemSubType.None, 0));
	}
	#endregion

	private static readonly ItemSlot[] s_slots =
	{
		ItemSlot.Helm, ItemSlot.Carapace, ItemSlot.Pauldrons, ItemSlot.Chest, ItemSlot.Legs, ItemSlot.Shield,
		ItemSlot.Weapon_Gun, ItemSlot.Weapon_Cannon, ItemSlot.Weapon_Carapace, ItemSlot.Weapon_Melee
	};

	/// <summary>
	/// The entry conditions of the mission being deployed to, or null when the advisor is not
	/// active or no mission is selected.
	/// </summary>
	private GameDataLevelEntryConditions GetEntryConditions()
	{
		if (!m_active)
		{
			return null;
		}

		UIActions_Missions missions = UIActions_Missions.GetInstance();
		GameDataLevel level = (missions != null && missions.GetSelectedMissionIndex() >= 0) ? GameData.GetInstance().GetLevel(missions.GetSelectedMissionIndex()) : null;
		GameDataChallenge challenge = (level != null) ? level.GetChallenge(missions.GetSelectedChallengeIndex()) : null;
		return (challenge != null) ? challenge.GetEntryConditions() : null;
	}

	private ItemSlotCondition GetSubTypeCondition(ItemSubType subType)
	{
		GameDataLevelEntryConditions conditions = GetEntryConditions();
		return (conditions != null) ? conditions.GetSubTypeCondition(subType) : null;
	}
}
