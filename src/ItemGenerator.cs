/*
 * Builds inventory items for armour and weapon slots by handing each slot to an armour or weapon
 * sub-generator, and can swap in a named template from the item database. Both sub-generators and
 * the database receive this instance when they are constructed. Stats are built as a list of
 * weighted stat IDs. A budget is then split across that list by weight, with PvP stats drawing on
 * their own budget, and each share is converted into a stat value at the item's level. Methods
 * that take a PTRandom fall back on one shared default generator, while UpgradeStats draws from
 * Unity's global Random.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

public class ItemGenerator
{
	private ArmorItemGenerator		m_ArmorGenerator;
	private WeaponItemGenerator		m_WeaponGenerator;
	private ItemDatabase			m_ItemDatabase;
	/// <summary>
	/// Used whenever a caller passes no seeded PTRandom. It is seeded once from Unity's global
	/// Random, so unseeded results cannot be reproduced.
	/// </summary>
	private PTRandom				m_defaultRNG;


    /************************************************************************/
    /* CONFIG                                                               */
    /************************************************************************/

    // The chance that an item will have a special item effect over and above its regular stats
    const float k_fChanceOfItemEffect_Superior = 0.05f;
    const float k_fChanceOfItemEffect_Masterwork = 0.25f;
    /// <summary>
    /// The Artifact value is also the lower bound of every random stat weight drawn in ApplyStats
    /// and UpgradeStats, so changing it shifts those weight ranges as well.
    /// </summary>
    const float k_fChanceOfItemEffect_Artifact = 0.80f;

	public ItemGenerator()
	{
		// Range(0, int.MaxValue) keeps the seed non-negative before the cast to uint.
		m_defaultRNG = new PTRandom((uint)UnityEngine.Random.Range(0, int.MaxValue), false);
		
		m_ArmorGenerator = new ArmorItemGenerator( this );
		m_WeaponGenerator = new WeaponItemGenerator( this ); 
		
		m_ItemDatabase = new ItemDatabase( this );
	}
	
	public PTRandom GetRNG()
	{
		return m_defaultRNG;
	}

    /// <summary>
    /// Returns null for any slot outside the armour and weapon groups below, such as Named.
    /// </summary>
    public InventoryItem GenerateItem(ItemSlot eSlot, ItemQuality eQuality, int iLevel, ItemSubType subType, PTRandom seededRNG = null, char statBias = '\0', bool allowNamedItems = true, float pvpItemChance = 0f)
	{
		if (seededRNG==null)
		{
			seededRNG = m_defaultRNG;	
		}

        // A zero chance skips the draw entirely, so a seeded sequence is not advanced when PvP is
        // off.
        bool isPVPsource = pvpItemChance == 0f ? false : seededRNG.Range(0f, 1f) <= pvpItemChance;

        ItemDatabaseItem itemTemplate = null;

        // If wants to generate named items first make sure we have the quality drop here is correct 
        if (allowNamedItems)
        {
            // NamedItemChance is indexed by the quality's integer value, so it needs an entry for
            // every quality.
            float fNamedItemChance = CoreValues.Get().Loot.NamedItemChance[(int)eQuality];
            float fRnd = seededRNG.Range(0f,1f);
            if( fRnd < fNamedItemChance )
            {
                // Pick a context specific randomised item
                itemTemplate = GameData.GetInstance().GetItemGenerator().PickNamedItem(eSlot, subType, eQuality, iLevel, isPVPsource);
            }
        }

		switch ( eSlot )
		{
			case ItemSlot.Helm:
			case ItemSlot.Carapace:
			case ItemSlot.Pauldrons:
			case ItemSlot.Chest:
			case ItemSlot.Legs:
                // A named template uses the caller's level and quality, but statBias and the PvP
                // roll are not passed on.
                if (null != itemTemplate)
                {
				    return m_ArmorGenerator.GenerateNamedItem(itemTemplate, iLevel, eQuality, seededRNG);
                }
                else
                {
                    return m_ArmorGenerator.GenerateItem(eSlot, eQuality, iLevel, seededRNG, isPVPsource, statBias);
                }
				
			case ItemSlot.Shield:
			case ItemSlot.Weapon_Gun:
			case ItemSlot.Weapon_Cannon:
			case ItemSlot.Weapon_Carapace:
			case ItemSlot.Weapon_Melee:
                if (null != itemTemplate)
                {
					return m_WeaponGenerator.GenerateNamedItem(itemTemplate, iLevel, eQuality, seededRNG);
                }
                else
                {
                    return m_WeaponGenerator.GenerateItem(eSlot, eQuality, iLevel, subType, seededRNG, isPVPsource, statBias);
                }
				
		}


		return null;
	}


	/// <summary>
	/// Uses the template's own default quality. An unknown ID returns null.
	/// </summary>
	public InventoryItem GenerateNamedItem( string strID, int level, bool bAssertOnFailure=true, PTRandom seededRNG = null)
	{
		ItemDatabaseItem item = m_ItemDatabase.FindItem(strID);

        if (null == item)
        {
            return null;
        }
		
        return GenerateNamedItemInternal(item, level, item.GetDefaultQuality(), seededRNG);
	}

	/// <summary>
	/// Same as the overload above, but the caller chooses the quality. GenerateItemFromCrate uses
	/// this overload for Named crates.
	/// </summary>
	public InventoryItem GenerateNamedItem( string strID, int level, ItemQuality qual, bool bAssertOnFailure=true, PTRandom seededRNG = null)
	{
		ItemDatabaseItem item = m_ItemDatabase.FindItem(strID);

        if (null == item)
        {
            return null;
        }
		
		return GenerateNamedItemInternal(item, level, qual, seededRNG);
	}

	/// <summary>
	/// Dispatches on the template's slot. A null seededRNG is passed through unchanged rather than
	/// replaced with the default, and slots outside both groups return null.
	/// </summary>
	public InventoryItem GenerateNamedItemInternal( ItemDatabaseItem item, int level, ItemQuality qual, PTRandom seededRNG = null)
	{
		switch ( item.m_slot )
		{
			case ItemSlot.Helm:
			case ItemSlot.Carapace:
			case ItemSlot.Pauldrons:
			case ItemSlot.Chest:
			case ItemSlot.Legs:
				return m_ArmorGenerator.GenerateNamedItem(item, level, qual, seededRNG);

			case ItemSlot.Weapon_Gun:
			case ItemSlot.Weapon_Cannon:
			case ItemSlot.Weapon_Melee:
				return m_WeaponGenerator.GenerateNamedItem(item, level, qual, seededRNG);
				
			case ItemSlot.Shield:
				return m_WeaponGenerator.GenerateNamedItem(item, level, qual, seededRNG);

			case ItemSlot.Weapon_Carapace:
				return m_WeaponGenerator.GenerateNamedItem(item, level, qual, seededRNG);
		}


		return null;
	}

	
	/// <summary>
	/// Items in slots outside both groups are left unchanged.
	/// </summary>
	public void UpgradeItem( InventoryItem item, int numLevels = 1 )
	{
		switch ( item.GetSlot() )
		{
			case ItemSlot.Helm:
			case ItemSlot.Carapace:
			case ItemSlot.Pauldrons:
			case ItemSlot.Chest:
			case ItemSlot.Legs:
				m_ArmorGenerator.UpgradeItem(item, numLevels);
				break;
				
			case ItemSlot.Shield:
			case ItemSlot.Weapon_Gun:
			case ItemSlot.Weapon_Cannon:
			case ItemSlot.Weapon_Carapace:
			case ItemSlot.Weapon_Melee:
				m_WeaponGenerator.UpgradeItem(item, numLevels);
				break;
		}
	}

	public bool DoesNamedItemExist( string id )
	{
		return ( null != m_ItemDatabase.FindItem(id) );
	}

	public ItemDatabaseItem GetNamedItemTemplate( string id )
	{
		return m_ItemDatabase.FindItem(id);
	}
	
	public ItemDatabase GetItemDatabase()
	{
		return m_ItemDatabase;
	}
	
	/// <summary>
	/// Returns the template's name key rather than display text, or an empty string for an unknown
	/// ID.
	/// </summary>
	public string GetNamedItemNameID( string id )
	{
		ItemDatabaseItem template = m_ItemDatabase.FindItem(id);
		if ( template != null )
		{
		return template.m_name;
		}
		return string.Empty;
	}
	
	public string GetNamedItemNameLocalised( string id )
	{
		return GameText.Get( GetNamedItemNameID(id), false );
	}
	
	public bool DoesWeaponTemplateExist( string id )
	{
		return ( null != m_WeaponGenerator.GetTemplate(id) );
	}
	
    /// <summary>
    /// A crate that already holds generated content becomes the item itself. A Named crate builds
    /// its named template at the crate's level and quality, and any other crate rolls a random item
    /// for its slot. Only that last path can yield a PvP item, and any non-null result is flagged
    /// as new.
    /// </summary>
    public InventoryItem GenerateItemFromCrate( InventoryItem crate, PTRandom seededRNG = null)
    {
        InventoryItem generatedItem = null;

        if (crate.IsAlreadyGenerated())
        {
            generatedItem = crate;
            // The generated and crate flags are cleared so the returned object is treated as a
            // normal item.
            generatedItem.SetAlreadyGenerated(false);
            generatedItem.UnsetAsCrate();
        }
        else if ( crate.GetSlot() == ItemSlot.Named)
        {
            // A Named crate without an ID yields null.
            if (crate.GetItemId() != string.Empty)
            {
                generatedItem = GenerateNamedItem(crate.GetItemId(), crate.GetLevel(), crate.GetQuality(), false, seededRNG);
            }
        }
        else
        {
            // PvP crates pass a chance of 1, and others pass 0, which skips the PvP roll.
            float pvpItemChance = crate.GetIsPVPCrate() ? 1f : 0f;
            generatedItem = GenerateItem(crate.GetSlot(),
                                            crate.GetQuality(),
                                            crate.GetLevel(), 
                                            crate.GetSubType(),
                                            seededRNG,
                                            '\0',
                                            true,
                                            pvpItemChance);
        }

        if (generatedItem != null)
        {
            generatedItem.SetNew(true);
        }

        return generatedItem;

    }
    
	public ItemSubType[] GetWeaponSubtypes(ItemSlot eSlot)
	{
		return m_WeaponGenerator.GetSubtypes(eSlot);
	}
	
	public WeaponItemGeneratorTemplate GetWeaponTemplate(string id)
	{
		return m_WeaponGenerator.GetTemplate(id);
	}

    public ItemDatabaseItem PickNamedItem(ItemSlot slot, ItemSubType subtype, ItemQuality qual, int level, bool isPVP)
    {
        return m_ItemDatabase.PickItem(slot, subtype, qual, level, isPVP);
    }

    // Utility function for seeing if quality is in CSV of qualities
    public static bool QualityInString(ItemQuality q, string strQualities)
    {
        // Qualities map to the digits 0 to 4 by substring search, so Superior in "1,2" is true.
        // Qualities not listed return false.
        if (q == ItemQuality.Common)
        {
            return strQualities.Contains("0");
        }

        if (q == ItemQuality.Reinforced)
        {
            return strQualities.Contains("1");
        }

        if (q == ItemQuality.Superior)
        {
            return strQualities.Contains("2");
        }

        if (q == ItemQuality.Masterwork)
        {
            return strQualities.Contains("3");
        }
        
        if (q == ItemQuality.Artifact)
        {
            return strQualities.Contains("4");
        }

        return false;
    }
	
	public void AssignRandomColors(InventoryItem itm, PTRandom seededRNG)
	{
		WargearDatabase wargearDB = WargearDatabase.GetInstance();
		// The primary colour comes from the drop colours using the given RNG. The secondary colour
		// is always set to "none".
		itm.SetMainColor( wargearDB.GetRandomDropColor(WargearColorUsage.Primary, seededRNG).m_id );
		itm.SetSecondaryColor("none");
	}
	
	public float ScaleItemBudgetForQuality(float fItemBudget, ItemQuality eQuality)
	{
		// Scales by 0.70, 0.85, 1.0, 1.15 or 1.30 from Common to Artifact, so a budget of 100 at
		// Masterwork gives 115. Unlisted qualities are left unscaled.
		switch( eQuality )
		{
  			case ItemQuality.Common:
				return fItemBudget * 0.70f;
				
			case ItemQuality.Reinforced:
				return fItemBudget * 0.85f;
			
			case ItemQuality.Superior:
				return fItemBudget;
				
			case ItemQuality.Masterwork:
				return fItemBudget * 1.15f;
				
			case ItemQuality.Artifact:
				return fItemBudget * 1.30f;
		}
        
		return fItemBudget;		
	}
	
	
	public void ApplyStats(InventoryItem item, string strStatTemplate, int iItemLevel, float fItemBudget, float fItemPVPBudget, int iMaxStats, bool bCanAddItemEffect, PTRandom seededRNG)
    {
        // Each character of strStatTemplate is a stat ID. A repeated ID adds weight to its
        // existing entry instead of adding a stat, and new IDs beyond iMaxStats are dropped,
        // except PvP ones.
        List<ItemGeneratorStat> stats = new List<ItemGeneratorStat>();

        // Generate the stat weights relative to the overall item budget
        for (int i = 0; i < strStatTemplate.Length; ++i)
        {
            char cStatID = strStatTemplate[i];
            // Each weight falls between 0.8 and 1.2. For a template of "sst", s gets about double
            // the weight of t, and so on average about two thirds of the budget.
            float fWeight = seededRNG.Range(k_fChanceOfItemEffect_Artifact, 1.2f);
			
            ApplyStats_AddStatWeight(stats, iMaxStats, cStatID, fWeight);
        }

		// Finally - potentially there is a special item effect that should also be
		// generated for this item. chance increases with quality
        if (bCanAddItemEffect)
        {
            ItemQuality eItemQuality = item.GetQuality();
            // Common and Reinforced keep a chance of 0, so they never gain an effect here, yet the
            // roll below still consumes one random number.
            float fChanceOfItemEffect = 0f;

            if (eItemQuality == ItemQuality.Superior) { fChanceOfItemEffect = k_fChanceOfItemEffect_Superior; }
            if (eItemQuality == ItemQuality.Masterwork) { fChanceOfItemEffect = k_fChanceOfItemEffect_Masterwork; }
            if (eItemQuality == ItemQuality.Artifact) { fChanceOfItemEffect = k_fChanceOfItemEffect_Artifact; }

            if (seededRNG.Range(0f, 1f) < fChanceOfItemEffect)
            {
                float fWeight = seededRNG.Range(k_fChanceOfItemEffect_Artifact, 1.2f);
                // The cap is raised by one so that 'X' can be added even when regular stats
                // already fill iMaxStats.
                ApplyStats_AddStatWeight(stats, iMaxStats + 1, 'X', fWeight);
            }
        }

        SumWeightsAndDistributeStats(item, stats, iItemLevel, fItemBudget, fItemPVPBudget);
    }
	
	/// <summary>
    /// Upgrades a item stats by a number of levels.
    /// </summary>
    /// <param name="item"></param>
    /// <param name="fItemBudget"></param>
    public void UpgradeStats(InventoryItem item, float fItemBudget, float fItemPVPBudget, int numLevels)
    {
        // Raises the level, capped at the levelling cap, then adds a fresh budget share to each
        // stat the item already has, so values accumulate rather than reroll. Unity's global
        // Random is used, so an upgrade cannot be reproduced from a seed.
        ItemStats stats = item.GetStats();
        stats.m_iLevel = Mathf.Min(stats.m_iLevel + numLevels, GameDataLevelling.GetItemLevelCap());

        List<ItemGeneratorStat> itemGeneratorStats = new List<ItemGeneratorStat>();

        // Truncated snapshots for the fallback below: growth that stays within the same whole
        // number counts as no change.
        int originalStrength = (int)stats.m_fStrength;
        int originalToughness = (int)stats.m_fToughness;

        // Chance to upgrade existing stats
        if (stats.m_fStrength > 0)
        {
            float weight = UnityEngine.Random.Range(k_fChanceOfItemEffect_Artifact, 1.2f);
            // A cap of 100, or 101 for the effect, never limits the at most nine stats checked
            // here.
            ApplyStats_AddStatWeight(itemGeneratorStats, 100, 's', weight);
        }
        if (stats.m_fToughness > 0)
        {
            float weight = UnityEngine.Random.Range(k_fChanceOfItemEffect_Artifact, 1.2f);
            ApplyStats_AddStatWeight(itemGeneratorStats, 100, 't', weight);
        }
        if (stats.m_fCritChance > 0)
        {
            float weight = UnityEngine.Random.Range(k_fChanceOfItemEffect_Artifact, 1.2f);
            ApplyStats_AddStatWeight(itemGeneratorStats, 100, 'c', weight);
        }
        if (stats.m_fCritDamage > 0)
        {
            float weight = UnityEngine.Random.Range(k_fChanceOfItemEffect_Artifact, 1.2f);
            ApplyStats_AddStatWeight(itemGeneratorStats, 100, 'd', weight);
        }

        // An existing effect gains value through SetStatByID's else branch. An item without an
        // effect gains none here.
        if (item.GetStats().m_eEffectType != EItemEffectType.None)
        {
            float weight = UnityEngine.Random.Range(k_fChanceOfItemEffect_Artifact, 1.2f);
            ApplyStats_AddStatWeight(itemGeneratorStats, 101, 'X', weight);
        }

        if (stats.m_fMultiplayerOpponentDmgMultiplier > 0)
        {
            float weight = UnityEngine.Random.Range(k_fChanceOfItemEffect_Artifact, 1.2f);
            ApplyStats_AddStatWeight(itemGeneratorStats, 100, 'p', weight);
        }
        if (stats.m_fMultiplayerOpponentDmgResistance > 0)
        {
            float weight = UnityEngine.Random.Range(k_fChanceOfItemEffect_Artifact, 1.2f);
            ApplyStats_AddStatWeight(itemGeneratorStats, 100, 'r', weight);
        }
        if(stats.m_fMultiplayerFuryBuildupMultiplier > 0)
        {
            float weight = UnityEngine.Random.Range(k_fChanceOfItemEffect_Artifact, 1.2f);
            ApplyStats_AddStatWeight(itemGeneratorStats, 100, 'g', weight);
        }
        if (stats.m_fMultiplayerFuryBuildupResistance > 0)
        {
            float weight = UnityEngine.Random.Range(k_fChanceOfItemEffect_Artifact, 1.2f);
            ApplyStats_AddStatWeight(itemGeneratorStats, 100, 'f', weight);
        }

        // Stats are distributed at the new level, so crit and PvP conversions use the upgraded
        // level's scaling.
        SumWeightsAndDistributeStats(item, itemGeneratorStats, stats.m_iLevel, fItemBudget, fItemPVPBudget);

        //Fallback on a 50/50 chance of giving a critdamage or critchance stat. Will only get triggered when there is no crit chance or crit damage and the stength/toughness stats did not upgrade
        if (stats.m_fCritChance == 0 && stats.m_fCritDamage == 0 && originalStrength == (int)stats.m_fStrength && originalToughness == (int)stats.m_fToughness)
        {
            float chance = UnityEngine.Random.Range(0f, 1f);
            if (chance < 0.5f)
            {
                stats.m_fCritDamage = 10;
            }
            else
            {
                stats.m_fCritChance = 10;
            }
        }
    }
	
	// If new stat, adds it. If exists, adds weight to existing stat
    private void ApplyStats_AddStatWeight(List<ItemGeneratorStat> stats, int iMaxStats, char cStatID, float fWeight)
	{
        // An ID already in the list always gains weight, even when the list is at its cap.
        for (int i = 0; i < stats.Count; ++i)
		{
            if (stats[i].cStatID == cStatID)
			{
                stats[i].fWeight += fWeight;
				return;
			}
		}
		
        //Temp fix to make environment pvp items not lose all their stats
        if(stats.Count < iMaxStats || (IsPVPStat(cStatID) && GetAmountOfPVPStats(stats) < iMaxStats + 2))
        {
            stats.Add(new ItemGeneratorStat(cStatID, fWeight));
        }
	}

    private bool IsPVPStat(char cStatID)
    {
        // SumWeightsAndDistributeStats repeats this four-ID test inline, so the two must change
        // together.
        return cStatID.Equals('p') || cStatID.Equals('r') || cStatID.Equals('g') || cStatID.Equals('f');
    }

    private int GetAmountOfPVPStats(List<ItemGeneratorStat> stats)
    {
        int amount = 0;
        foreach(ItemGeneratorStat stat in stats)
        {
            if(IsPVPStat(stat.cStatID))
            {
                amount++;
            }
        }
        return amount;
    }

	/// <summary>
	/// Each stat takes its weight's share of its own pool: PvP IDs split fItemPVPBudget and all
	/// others split fItemBudget. With weights s 1.0 and t 3.0 and a budget of 100, s gets 25 and t
	/// gets 75. A lone 'p' of any weight takes the whole PvP budget.
	/// </summary>
	private void SumWeightsAndDistributeStats(InventoryItem item, List<ItemGeneratorStat> stats, int iItemLevel, float fItemBudget ,float fItemPVPBudget)
	{
		// Distribute total budget to each stats by weighting them.
        float fTotalStatWeight = 0f, fPVPTotalStatWeight = 0f;
		for (int i=0; i<stats.Count; ++i)
		{
			if (stats[i].cStatID.Equals('p') || stats[i].cStatID.Equals('r') || stats[i].cStatID.Equals('g') || stats[i].cStatID.Equals('f') )
			{
				fPVPTotalStatWeight += stats[i].fWeight;
			}
            else
            {
                fTotalStatWeight += stats[i].fWeight;
            }
		}
		
        for (int i = 0; i < stats.Count; ++i)
		{
            float fActualValue = 0f;
            if (stats[i].cStatID.Equals('p') || stats[i].cStatID.Equals('r') || stats[i].cStatID.Equals('g') || stats[i].cStatID.Equals('f'))
			{
				float fStatWeight =  stats[i].fWeight / fPVPTotalStatWeight;
				fActualValue = fItemPVPBudget * fStatWeight;
			}
            else
            {
                float fStatWeight = stats[i].fWeight / fTotalStatWeight;
                fActualValue = fItemBudget * fStatWeight;
            }

            // SetStatByID adds to the current value, so on an item that already has stats this
            // raises them rather than replacing them.
            SetStatByID(item, stats[i].cStatID, fActualValue, iItemLevel);
        }
    }
    
    /// <summary>
    /// Strength and toughness add the raw share, while crit and PvP shares are converted by level
    /// first. Any other ID, 'X' included, is treated as an item effect. Without an existing effect,
    /// 'X' picks a random one, other IDs map through ItemEffects, and a None result leaves the item
    /// without one. With an existing effect, the share only raises that effect's value, whatever
    /// the ID. Items with null stats are skipped.
    /// </summary>
    private void SetStatByID(InventoryItem item, char cStatID, float value, int iItemLevel)
    {
        ItemStats stats = item.GetStats();
        if (stats != null)
        {
            switch (cStatID)
            {
                case 's':
                    stats.m_fStrength += value;
                    break;
                case 't':
                    stats.m_fToughness += value;
                    break;
                case 'c':
                    stats.m_fCritChance += StatValueToCritChance(value, iItemLevel);
                    break;
                case 'd':
                    stats.m_fCritDamage += StatValueToCritDamage(value, iItemLevel);
                    break;
                case 'p': 
                    stats.m_fMultiplayerOpponentDmgMultiplier += PlayerDamageOnOpponentMultiplierToStatValue(value, iItemLevel);
                    break;
                case 'r':
                    stats.m_fMultiplayerOpponentDmgResistance += OpponentDamageOnPlayerResistanceToStatValue(value, iItemLevel);
                    break;
                case 'g':
                    stats.m_fMultiplayerFuryBuildupMultiplier += PlayerFuryBuildupMultiplierToStatValue(value, iItemLevel);
                    break;
                case 'f':
                    stats.m_fMultiplayerFuryBuildupResistance += OpponentFuryBuildupResistanceToStatValue(value, iItemLevel);
                    break;
                default:

                    if (stats.m_eEffectType == EItemEffectType.None)
                    {
                        EItemEffectType eItemEffectType = EItemEffectType.None;
                        if (cStatID == 'X')
                        {
                            eItemEffectType = ItemEffects.GetInstance().GetRandomEffect();
                        }
                        else
                        {
                            eItemEffectType = ItemEffects.GetInstance().GetEffectFromStatID(cStatID);
                        }

                        if (eItemEffectType != EItemEffectType.None)
                        {
                            stats.m_eEffectType = eItemEffectType;
                            // Assigned rather than added, since this is the effect's first value.
                            stats.m_fEffectValue = ItemEffects.GetInstance().StatValueToEffectChance(value, iItemLevel, eItemEffectType);
                        }
                    }
                    else
                    {
                        stats.m_fEffectValue += ItemEffects.GetInstance().StatValueToEffectChance(value, iItemLevel, stats.m_eEffectType);
                    }
                    break;
            }
        }
    }

    #region StatConversionToCostFunctions
    /// <summary>
    /// Multiplies by the level's factor and by 10000, so a share of 5 with a factor of 0.0001 gives
    /// 5.
    /// </summary>
    private float StatValueToCritChance(float value, int iItemLevel)
    {
        PlayerLevelScaling levelScaling = GameData.GetInstance().GetLevellingData().GetItemScalingData(iItemLevel);
        return value * levelScaling.fCritChanceToPercentage * 10000f;
    }
    private float StatValueToCritDamage(float value, int iItemLevel)
    {
        PlayerLevelScaling levelScaling = GameData.GetInstance().GetLevellingData().GetItemScalingData(iItemLevel);
        return value * levelScaling.fCritDamageToPercentage * 10000f;
    }

    /// <summary>
    /// The PvP conversions divide by the factor times 10000 instead of multiplying, so a larger
    /// factor gives a smaller stat. A share of 5 with a factor of 0.0005 gives 1.
    /// </summary>
    private float PlayerFuryBuildupMultiplierToStatValue(float value, int iItemLevel)
    {
        PlayerLevelScaling levelScaling = GameData.GetInstance().GetLevellingData().GetItemScalingData(iItemLevel);
        return value / (levelScaling.fPlayerFuryBuildupMultToPercentage * 10000f);
    }
    private float OpponentFuryBuildupResistanceToStatValue(float value, int iItemLevel)
    {
        PlayerLevelScaling levelScaling = GameData.GetInstance().GetLevellingData().GetItemScalingData(iItemLevel);
        return value / (levelScaling.fOpponentFuryBuildupResistToPercentage * 10000f);
    }

    private float PlayerDamageOnOpponentMultiplierToStatValue(float value, int iItemLevel)
    {
        PlayerLevelScaling levelScaling = GameData.GetInstance().GetLevellingData().GetItemScalingData(iItemLevel);
        return value / (levelScaling.fPlayerDmgOnOpponentMultToPercentage * 10000f);
    }
    private float OpponentDamageOnPlayerResistanceToStatValue(float value, int iItemLevel)
    {
        PlayerLevelScaling levelScaling = GameData.GetInstance().GetLevellingData().GetItemScalingData(iItemLevel);
        return value / (levelScaling.fOpponentDmgOnPlayerResistToPercentage * 10000f);
    }
    #endregion
	
}
