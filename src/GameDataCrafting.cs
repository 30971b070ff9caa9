/*
 * Keeps a fixed set of four crafting pipelines and passes each index-based request to the matching
 * GameDataCraftingPipeline. It registers its Load and Save with GameData, and each pipeline writes
 * under its own index. UpdatePipelines is polled to mark in-progress pipelines as completed once
 * their timers run out. The completed items are then handed to the inventory as crates, and the
 * pipelines are cleared. Hurry costs, slot availability and the crafting level are all derived
 * from CoreValues tables. The crafting level is also read back by
 * GameDataCraftingPipeline.IsSlotLocked, so SetUpCraftingLevel must run before slot locks mean
 * anything.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class GameDataCrafting
{
	public const int NumPipelines = 4;    

	/// <summary>
	/// Sized to NumPipelines in the constructor and never resized, so every pipelineIndex argument
	/// below must be in 0..3; only GetTargetSubType checks bounds.
	/// </summary>
	private GameDataCraftingPipeline[] m_pipelines;
	
	/// <summary>
	/// Defaults to 0; a negative value makes GetCurrentlySelectedPipeline return null.
	/// </summary>
	private int m_currentlySelectedPipeline;
    /// <summary>
    /// Read by GameDataCraftingPipeline.IsSlotLocked for non-VIP slots; not saved here, so it holds
    /// 0 until SetUpCraftingLevel is called.
    /// </summary>
    private int m_craftingLevel;

	public GameDataCrafting()
	{
        // Registers before the pipelines exist; Load and Save only touch m_pipelines when they are
        // invoked later.
        GameData.GetInstance().RegisterSaveGameHandlers(Load, Save);

		m_pipelines = new GameDataCraftingPipeline[NumPipelines];
		for (int i = 0; i < NumPipelines; ++i)
		{
			m_pipelines[i] = new GameDataCraftingPipeline();
		}
	}

	public void Load(RenleRen kvs)
	{
		for (int i = 0; i < NumPipelines; ++i)
		{
			m_pipelines[i].Load(kvs, i);
		}
	}

	public void Save(RenleRen kvs)
	{
		for (int i = 0; i < NumPipelines; ++i)
		{
			m_pipelines[i].Save(kvs, i);
		}
	}

    /// <summary>
    /// Scans only non-VIP slot entries, which matches the crafting-level branch of IsSlotLocked.
    /// </summary>
    public bool DoesSlotUnlockAtLevel(int level)
    {
        int numSlots = CoreValues.Get().CrSlots.Count;
        for (int i = 0; i < numSlots; i++)
        {
            var slot = CoreValues.Get().CrSlots[i];
            if (slot.VIP == false && slot.FL == level) return true;
        }
        return false;
    }

    public int GetCraftingLevel()
    {
        return m_craftingLevel;
    }

    /// <summary>
    /// Two chapters below the unlocked count, clamped to a valid FacilityGL index: 5 chapters gives
    /// 3, while 1 chapter gives -1 and is clamped to 0.
    /// </summary>
    public void SetUpCraftingLevel() 
    {
        int chaptersUnlocked = GameDataUnlocking.GetNumChaptersUnlocked();
        int newLevel = chaptersUnlocked - 2;
        m_craftingLevel = Mathf.Clamp(newLevel,0,CoreValues.Get().FacilityGL.Length-1);
    }

	/// <summary>
	/// The pipeline already requests a save itself; SaveGameNow is then called as well once the
	/// start is recorded.
	/// </summary>
	public void StartPipeline(int pipelineIndex, InventoryItem item, int hardCost, int timeToCompletion)
	{
		m_pipelines[pipelineIndex].StartPipeline(item, hardCost, timeToCompletion, pipelineIndex);
		
		GameData.GetInstance().SaveGameNow();
	}

	public InventoryItem GetPipelineItem(int pipelineIndex)
	{
		return m_pipelines[pipelineIndex].GetCraftedItem();
	}

	public bool GetPipelineCompleted(int pipelineIndex)
	{
		return m_pipelines[pipelineIndex].Completed();
	}

	/// <summary>
	/// Recomputes the pipeline's own IsInProgress rule: it has an item and is not completed.
	/// </summary>
	public bool GetPipelineIsInProgress(int pipelineIndex)
	{
		InventoryItem item = GetPipelineItem(pipelineIndex);
		return item != null && !GetPipelineCompleted(pipelineIndex);
	}

	public int GetCompletedPipelinesTotal()
	{
		int total = 0;
		for (int i = 0; i < NumPipelines; ++i)
		{
			if (GetPipelineCompleted(i))
			{
				total++;
			}
		}

		return total;
	}

	public void ClearPipeline(int pipelineIndex)
	{
		m_pipelines[pipelineIndex].Clear(true);
	}

	/// <summary>
	/// Polling step: each in-progress pipeline whose remaining ticks reach zero or below is ended,
	/// and a single save is requested after the loop, however many finished.
	/// </summary>
	public void UpdatePipelines()
	{
		bool saveGame = false;

		for (int i = 0; i < NumPipelines; ++i)
		{
			if (m_pipelines[i].IsInProgress())
			{
				if (m_pipelines[i].GetTimeRemaining().Ticks <= 0)
				{
					m_pipelines[i].EndCrafting(i);
					saveGame = true;
				}
			}
		}

		if (saveGame)
		{
			GameData.GetInstance().RequestSaveGame();
		}
	}

	public void EndPipelineNow(int pipelineIndex)
	{
		m_pipelines[pipelineIndex].EndCrafting(pipelineIndex);
		GameData.GetInstance().RequestSaveGame();
	}

	public bool IsPipelineUnlocked(int pipelineIndex)
	{
		return m_pipelines[pipelineIndex].IsUnlocked();
	}

	public int GetCurrentlySelectedPipelineIndex()
	{
		return m_currentlySelectedPipeline;
	}

	/// <summary>
	/// The stored index is not range-checked beyond the sign; a value of 4 or more throws.
	/// </summary>
	public GameDataCraftingPipeline GetCurrentlySelectedPipeline()
	{
		if (m_currentlySelectedPipeline >= 0)
		{
			return m_pipelines[m_currentlySelectedPipeline];
		}

		return null;
	}

	public void SetCurrentlySelectedPipeline(int pipeline)
	{
		m_currentlySelectedPipeline = pipeline;
	}

	/// <summary>
	/// Free means unlocked with no crafted item and not completed; -1 when every pipeline is
	/// locked, busy or awaiting collection.
	/// </summary>
	public int GetFirstFreePipeline()
	{
		for (int i = 0; i < m_pipelines.Length; ++i)
		{
			if (m_pipelines[i].IsUnlocked() &&
			    !m_pipelines[i].IsInProgress() && 
			    !m_pipelines[i].Completed())
			{
				return i;
			}
		}

		return -1;
	}

	public int GetFirstCompletedPipeline()
	{
		for (int i = 0; i < m_pipelines.Length; ++i)
		{
			if (m_pipelines[i].IsUnlocked() &&
			    m_pipelines[i].Completed())
			{
				return i;
			}
		}
		
		return -1;
	}

	public int GetFirstLockedPipeline()
	{
		for (int i = 0; i < m_pipelines.Length; ++i)
		{
			if (!m_pipelines[i].IsUnlocked())
			{
				return i;
			}
		}
		
		return -1;
	}

	public ItemSubType GetTargetSubType(int pipelineIndex)
	{
	    // The only accessor that tolerates an out-of-range index, returning None instead of
	    // throwing.
	    bool validIndex = pipelineIndex >= 0 && pipelineIndex < NumPipelines;
        return validIndex ? m_pipelines[pipelineIndex].GetTargetSubType() : ItemSubType.None;
        
	}

	public void SetTargetSubType(int pipelineIndex, ItemSubType subType)
	{
		m_pipelines[pipelineIndex].SetTargetSubType(subType);
	}

	public InventoryItem GetSlotItem(int pipelineIndex, int slot)
	{
		return m_pipelines[pipelineIndex].GetSlotItem(slot);
	}

	public void SetSlotItem(int pipelineIndex, int slot, InventoryItem item)
	{
		m_pipelines[pipelineIndex].SetSlotItem(slot, item);
	}

	/// <summary>
	/// Returns exactly NumSlots entries, keeping nulls for empty slots so positions match slot
	/// indices.
	/// </summary>
	public InventoryItem[] GetSlotItems(int pipelineIndex)
	{
		InventoryItem[] items = new InventoryItem[GameDataCraftingPipeline.NumSlots];
		for (int i = 0; i < GameDataCraftingPipeline.NumSlots; ++i)
		{
			items[i] = m_pipelines[pipelineIndex].GetSlotItem(i);
		}

		return items;
	}

	/// <summary>
	/// Flattens all pipelines, skipping empty slots, so the result has no positional meaning.
	/// </summary>
	public List<InventoryItem> GetAllSlotItems()
	{
		List<InventoryItem> items = new List<InventoryItem>();
		for (int i = 0; i < NumPipelines; ++i)
		{
			for (int j = 0; j < GameDataCraftingPipeline.NumSlots; ++j)
			{
				if (m_pipelines[i].GetSlotItem(j) != null)
				{
					items.Add(m_pipelines[i].GetSlotItem(j));
				}
			}
		}

		return items;
	}

	public ItemQuality GetSlotQuality(int pipelineIndex, int slot)
	{
		return m_pipelines[pipelineIndex].GetSlotQuality(slot);
	}

	public ItemSubType GetSlotSubType(int pipelineIndex, int slot)
	{
		return m_pipelines[pipelineIndex].GetSlotSubType(slot);
	}

	public int GetNumAvailableCraftingSlots(int pipelineIndex)
	{
		int numSlots = 0;
		for (int i = 0; i < GameDataCraftingPipeline.NumSlots; ++i)
		{
			if (IsSlotAvailable(pipelineIndex, i))
			{
				numSlots++;
			}
		}

		return numSlots;
	}

	public int GetNumFilledCraftingSlots(int pipelineIndex)
	{
		int numSlots = 0;
		for (int i = 0; i < GameDataCraftingPipeline.NumSlots; ++i)
		{
			if (m_pipelines[pipelineIndex].GetSlotItem(i) != null)
			{
				numSlots++;
			}
		}
		
		return numSlots;
	}

	public bool IsSlotAvailable(int pipelineIndex, int slot)
	{
		return m_pipelines[pipelineIndex].IsSlotAvailable(slot);
	}

	public bool IsSlotLocked(int pipelineIndex, int slot)
	{
		return m_pipelines[pipelineIndex].IsSlotLocked(slot);
	}
	
	public TimeSpan GetPipelineTimeRemaining(int pipelineIndex)
	{
		return m_pipelines[pipelineIndex].GetTimeRemaining();
	}

	public TimeSpan GetContinuousPipelineTimeRemaining(int pipelineIndex)
	{
		return m_pipelines[pipelineIndex].GetContinuousTimeRemaining();	
	}
	
	public int GetPipelineTimeRemainingInSeconds(int pipelineIndex)
	{
		return m_pipelines[pipelineIndex].GetTimeRemainingInSeconds();
	}
	
	public GameDataCraftingSlot GetSlot(int pipelineIndex, int slot)
	{
		return m_pipelines[pipelineIndex].GetSlot(slot);
	}

	public bool IsSlotInProgress(int pipelineIndex, int slotIndex)
	{
		// Uses the slot's stored sub-type rather than its item, because a slot restored from a
		// save keeps its sub-type but not an item reference.
		if(m_pipelines[pipelineIndex].IsInProgress())
		{
			return m_pipelines[pipelineIndex].GetSlotSubType(slotIndex) != ItemSubType.None;
		}
		return false;
	}

	/// <summary>
	/// Every completed pipeline is cleared, even one whose item is null, and the items collected
	/// are added to the inventory in one batch.
	/// </summary>
	public bool ConvertCraftedItemsToCrates()
	{
		List<InventoryItem> craftedItems = new List<InventoryItem>();
		for (int i = 0; i < m_pipelines.Length; ++i)
		{
			if (m_pipelines[i].Completed())
			{
				InventoryItem item = m_pipelines[i].GetCraftedItem();
				if (item != null)
				{
					craftedItems.Add(item);
				}

				ClearPipeline(i);
			}
		}

		if (craftedItems.Count > 0)
		{
			GameData.GetInstance().GetInventory().AddGeneratedItemsAsCrates(craftedItems, ItemCrateType.Crafted);
			return true;
		}

		return false;
	}

	public InventoryItem ConvertCraftedItemToCrate(int pipelineIndex)
	{
		InventoryItem craftedItem = null;

		// Unlike the batch version, a completed pipeline with a null item is left uncleared and
		// null is returned.
		if (m_pipelines[pipelineIndex].Completed())
		{
			craftedItem = m_pipelines[pipelineIndex].GetCraftedItem();
			if (craftedItem != null)
			{
				GameData.GetInstance().GetInventory().AddGeneratedItemAsCrate(craftedItem, ItemCrateType.Crafted);
				ClearPipeline(pipelineIndex);
				return craftedItem;
			}
		}

		return craftedItem;
	}

	public bool IsCraftingTimeMoreThanHurryThreshold(int pipelineIndex)
	{
		return m_pipelines[pipelineIndex].IsCraftingTimeMoreThanHurryThreshold();
	}

	public void UnlockCurrentlySelectedPipeline()
	{
        m_pipelines[m_currentlySelectedPipeline].Unlock();
	}

    public void UnlockPipeline(int pipelineIndex)
    {
        m_pipelines[pipelineIndex].Unlock();
    }

    public float GetHardCostPerSecond(int pipelineIndex)
    {
        return m_pipelines[pipelineIndex].GetHardCostPerSecond();
    }

    /// <summary>
    /// The remaining seconds are cut down to whole multiples of HCI before they are priced. With
    /// HCI 10, 125 s remaining and 0.5 per second, the interval is 12, the rate is 5, and the cost
    /// is 60. Any positive result is raised to at least 1. Pipelines at or under the hurry
    /// threshold cost 0.
    /// </summary>
    public int GetHurryCost(int pipelineIndex)
    {
        if(IsCraftingTimeMoreThanHurryThreshold(pipelineIndex) == true)
        {
            float hpsRate = GetHardCostPerSecond(pipelineIndex);
            float minRate = hpsRate * CoreValues.Get().CrBase.HCI;
            int timeRemaining = GetPipelineTimeRemainingInSeconds(pipelineIndex);
            int minInterval = timeRemaining / CoreValues.Get().CrBase.HCI;
            int cost = (int)(minInterval * minRate);
            
            int minCost = 1;
            return Mathf.Max(minCost, cost);
        }
        return 0;
    }

    public string GetHurryCostText(int pipelineIndex)
    {
        int cost = GetHurryCost(pipelineIndex);
        
        // A zero cost comes from both the below-threshold case and the not-started case, and both
        // show the no-cost text.
        if(cost == 0)
        {
            return GameText.Get("STR_NO_COST", false);   
        }
        
        return GameText.GetCurrencyString(ECurrencyType.Hard, cost);
    }

    /// <summary>
    /// Targets pipelines that have neither an active nor a finished craft. Clearing them resets
    /// leftover slot assignments and the target sub-type without touching unlocked state.
    /// </summary>
    public void ClearInactivePipelines()
    {
        for(int i=0; i < m_pipelines.Length; i++)
        {
            if(m_pipelines[i].Completed() == false && m_pipelines[i].IsInProgress() == false)
            {
                ClearPipeline(i);
            }
        }
    }

    /// <summary>
    /// Gives the same count as GetCompletedPipelinesTotal.
    /// </summary>
    public int GetNumCompletedPipelines()
    {
        int numCompletedPipelines = 0;
        for(int i=0; i < m_pipelines.Length; i++)
        {
            if(m_pipelines[i].Completed())
            {
                numCompletedPipelines++;
            }
        }
        return numCompletedPipelines;
    }

    /// <summary>
    /// Picks the completed pipeline with the highest gear score at or above the minimum. Because
    /// foundGearScore starts at 0, a score of 0 never qualifies. On a tie the lower index wins.
    /// ItemSubType.None matches any item.
    /// </summary>
    public int FindPipelineWithCompletedItem(ItemSubType subType, int minimumGearScore)
    {
        int foundPipelineIndex = -1;
        int foundGearScore = 0;
        for(int i=0;i < m_pipelines.Length;i++)
        {
            if(m_pipelines[i].Completed())
            {
                var item = m_pipelines[i].GetCraftedItem();
                if(item.GetSubType() == subType || subType == ItemSubType.None)
                {
                    int gs = item.CalcGearScore();
                    if(gs >= minimumGearScore && gs > foundGearScore)
                    {
                        foundPipelineIndex = i;
                        foundGearScore = gs;
                    }
                }
            }
        }
        return foundPipelineIndex;
    }

    /// <summary>
    /// Among in-progress pipelines whose items meet the gear-score minimum, picks the one cheapest
    /// to hurry. A lower index wins ties. It returns -1 when none match.
    /// </summary>
    public int FindInProgressPipelineWithItem(ItemSubType subType, int minimumGearScore)
    {
        int foundPipelineIndex = -1;
        int foundHurryCost = int.MaxValue;
        for(int i=0;i < m_pipelines.Length;i++)
        {
            if(m_pipelines[i].IsInProgress() == true)
            {
                var item = m_pipelines[i].GetCraftedItem();
                if(item.GetSubType() == subType || subType == ItemSubType.None)
                {
                    int gs = item.CalcGearScore();
                    if(gs >= minimumGearScore)
                    {
                        int hurryCost = GetHurryCost(i);
                        if(hurryCost < foundHurryCost)
                        {
                            foundPipelineIndex = i;
                            foundHurryCost = hurryCost;
                        }
                    }
                }
            }
        }
        return foundPipelineIndex;
    }
    /// <summary>
    /// Passes through the pipeline's remaining-time ratio; see
    /// GameDataCraftingPipeline.GetProgressFraction for how durationOffset shifts it.
    /// </summary>
    public float GetPipelineProgressFraction(int pipelineIndex, float durationOffset = 0.0f)
    {
        return m_pipelines[pipelineIndex].GetProgressFraction(durationOffset);
    }
    
    public float GetPipelineDuration(int pipelineIndex)
    {
        return m_pipelines[pipelineIndex].GetDuration();
    }
}
