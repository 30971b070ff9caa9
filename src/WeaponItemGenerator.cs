/*
 * Builds weapon inventory items from templates and name suffixes loaded from an XML resource,
 * delegating budgets, stat application, sets and colours to the parent ItemGenerator. GenerateItem
 * rolls a subtype, a template and a suffix for a slot, quality and level; GenerateNamedItem builds
 * one item database entry, optionally reshaping each stat through that entry's modifiers;
 * UpgradeItem raises an existing item's weapon stats toward a higher level. Templates carry a
 * bValid flag that GenerateItem rewrites on every call, so calls share that state.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using UnityEngine;

public class WeaponItemGenerator
{
	// Init
	public WeaponItemGenerator(ItemGenerator parent)
	{
		m_ItemGenerator = parent;
		TextAsset file = Resources.Load("LootSystem/WeaponItemGenerator") as TextAsset;
		XmlDocument xmlDocument = new XmlDocument();
		try
		{
			xmlDocument.Load(new StringReader(file.text));
		}
		catch
		{
			// A missing resource fails on file.text and a malformed document fails in Load; either
			// way both lists stay empty, so GenerateItem and GenerateNamedItem return null and
			// GetSubtypes returns an empty array.
			return;
		}
		XmlNode root = xmlDocument.SelectSingleNode("WeaponItemGenerator");
		if (root == null)
		{
			return;
		}
		XmlNodeList templatesXml = root.SelectNodes("Template");
		foreach (XmlNode xmlNode in templatesXml)
		{
			m_Templates.Add(new WeaponItemGeneratorTemplate(xmlNode as XmlElement));
		}
		XmlNodeList suffixesXml = root.SelectNodes("Suffix");
		foreach (XmlNode xmlNode2 in suffixesXml)
		{
			m_Suffixes.Add(new WeaponItemGeneratorSuffix(xmlNode2 as XmlElement));
		}
	}

	// ----------------------------------------------------------------
	// Public methods
	// ----------------------------------------------------------------
	public ItemSubType[] GetSubtypes(ItemSlot eSlot)
	{
		// Distinct subtypes in first-seen template order; level and quality are not checked here.
		List<ItemSubType> list = new List<ItemSubType>();
		for (int i = 0; i < this.m_Templates.Count; i++)
		{
			WeaponItemGeneratorTemplate weaponItemGeneratorTemplate;
			weaponItemGeneratorTemplate = this.m_Templates[i];
			if (eSlot == weaponItemGeneratorTemplate.eSlot && !list.Contains(weaponItemGeneratorTemplate.subType))
			{
				list.Add(weaponItemGeneratorTemplate.subType);
			}
		}
		return list.ToArray();
	}

	public WeaponItemGeneratorTemplate GetTemplate(string id)
	{
		// Linear search; the first template with a matching id wins, null if none.
		for (int i = 0; i < this.m_Templates.Count; i++)
		{
			if (this.m_Templates[i].strId == id)
			{
				return this.m_Templates[i];
			}
		}
		return null;
	}

	public InventoryItem GenerateNamedItem(ItemDatabaseItem dbItem, int iLevel, ItemQuality eQuality, PTRandom seededRNG = null)
	{
		if (seededRNG == null)
		{
			// Falls back to the parent's generator when no seeded RNG is given.
			seededRNG = m_ItemGenerator.GetRNG();
		}
		InventoryItem inventoryItem = new InventoryItem(dbItem.m_slot, eQuality, iLevel);
		PlayerLevelScaling itemScalingData = GameData.GetInstance().GetLevellingData().GetItemScalingData(iLevel);
		inventoryItem.SetName(dbItem.m_name);
		GameDataLevelling levellingData = GameData.GetInstance().GetLevellingData();
		float num = levellingData.GetItemScalingData(iLevel).fItemBudget;
		num = this.m_ItemGenerator.ScaleItemBudgetForQuality(num, eQuality);
		float num2 = 0f;
		if (dbItem.IsPVP())
		{
			// The PVP budget stays 0 unless the database entry is PVP.
			num2 = levellingData.GetItemScalingData(iLevel).fItemPVPBudget;
			num2 = this.m_ItemGenerator.ScaleItemBudgetForQuality(num2, eQuality);
		}
		WeaponItemGeneratorTemplate template = this.GetTemplate(dbItem.m_template);
		if (template == null)
		{
			// Returns null when the entry names no known template, before any stats are set.
			return null;
		}
		inventoryItem.SetSubType(template.subType);
		WeaponItemGeneratorStats weaponStats = template.GetWeaponStats(iLevel, eQuality, seededRNG);
		ItemStats stats = inventoryItem.GetStats();
		// Each weapon stat below comes from the template roll and, when the entry supplies a
		// modifier for it, is passed through that modifier before being stored.
		if (dbItem.m_damageModifier != null)
		{
			float num3 = weaponStats.fDamage * itemScalingData.fBaseDamageScale;
			num3 = dbItem.m_damageModifier.Modify(num3);
			stats.m_fWeaponDamage = num3;
		}
		else
		{
			stats.m_fWeaponDamage = weaponStats.fDamage * itemScalingData.fBaseDamageScale;
		}
		if (dbItem.m_reloadTimeModifier != null)
		{
			float num4 = weaponStats.fReloadTime;
			num4 = dbItem.m_reloadTimeModifier.Modify(num4);
			// Reload time is stored multiplied by 1000, so 1.5 becomes 1500.
			stats.m_fReloadRate = num4 * 1000f;
		}
		else
		{
			stats.m_fReloadRate = weaponStats.fReloadTime * 1000f;
		}
		if (dbItem.m_speedModifier != null)
		{
			float num5 = weaponStats.fSpeed;
			num5 = dbItem.m_speedModifier.Modify(num5);
			if (num5 > 0f)
			{
				// Attack rate is 1000 divided by speed, so speed 2 gives 500; a zero or negative
				// speed stores 0 instead of dividing.
				stats.m_fAttackRate = 1f / num5 * 1000f;
			}
			else
			{
				stats.m_fAttackRate = 0f;
			}
		}
		else if (weaponStats.fSpeed > 0f)
		{
			stats.m_fAttackRate = 1f / weaponStats.fSpeed * 1000f;
		}
		else
		{
			stats.m_fAttackRate = 0f;
		}
		if (dbItem.m_capacityModifier != null)
		{
			float num6 = weaponStats.fCapacity;
			num6 = dbItem.m_capacityModifier.Modify(num6);
			stats.m_fWeaponCapacity = num6;
		}
		else
		{
			stats.m_fWeaponCapacity = weaponStats.fCapacity;
		}
		if (dbItem.m_blockModifier != null)
		{
			float num7 = weaponStats.fBlock;
			num7 = dbItem.m_blockModifier.Modify(num7);
			stats.m_fBlockPercent = num7;
		}
		else
		{
			stats.m_fBlockPercent = weaponStats.fBlock;
		}
		if (dbItem.m_blastRadiusModifier != null)
		{
			float num8 = weaponStats.fBlastRadius;
			num8 = dbItem.m_blastRadiusModifier.Modify(num8);
			stats.m_fBlastRadius = num8;
		}
		else
		{
			stats.m_fBlastRadius = weaponStats.fBlastRadius;
		}
		if (dbItem.m_statBudgetModifier != null)
		{
			// Only the main budget is modified, not the PVP one; unlike GenerateItem, this budget
			// is not multiplied by the template's fStatBudget.
			num = dbItem.m_statBudgetModifier.Modify(num);
		}
		this.m_ItemGenerator.ApplyStats(inventoryItem, dbItem.m_statDistribution, iLevel, num, num2, 100, false, seededRNG);
		// The entry's own set is used only when it is non-empty and valid for the item's slot and
		// subtype; otherwise a set is chosen for the slot with subtype None.
		if (dbItem.m_setId != string.Empty && WargearDatabase.GetInstance().IsSetValid(dbItem.m_setId, inventoryItem.GetSlot(), inventoryItem.GetSubType()))
		{
			inventoryItem.SetSetID(dbItem.m_setId);
		}
		else
		{
			inventoryItem.SetSetID(WargearDatabase.GetInstance().SelectValidSet(dbItem.m_slot, ItemSubType.None, eQuality, iLevel, seededRNG));
		}
		// Random colours are assigned first so the entry's own colours, when given, override them.
		this.m_ItemGenerator.AssignRandomColors(inventoryItem, seededRNG);
		if (dbItem.m_primaryColor != string.Empty)
		{
			inventoryItem.SetMainColor(dbItem.m_primaryColor);
		}
		if (dbItem.m_secondaryColor != string.Empty)
		{
			inventoryItem.SetSecondaryColor(dbItem.m_secondaryColor);
		}
		inventoryItem.SetNew(true);
		return inventoryItem;
	}

	public InventoryItem GenerateItem(ItemSlot eSlot, ItemQuality eQuality, int iLevel, ItemSubType subType, PTRandom seededRNG, bool itemIsPVP, char statBias = '\0')
	{
		// Templates of this slot are flagged valid when the level reaches iMinLevel and the
		// quality is allowed, all others invalid; subType None accepts any subtype.
		List<ItemSubType> list = new List<ItemSubType>();
		for (int i = 0; i < this.m_Templates.Count; i++)
		{
			WeaponItemGeneratorTemplate weaponItemGeneratorTemplate;
			weaponItemGeneratorTemplate = this.m_Templates[i];
			if (eSlot == weaponItemGeneratorTemplate.eSlot)
			{
				weaponItemGeneratorTemplate.bValid = (iLevel >= weaponItemGeneratorTemplate.iMinLevel && ItemGenerator.QualityInString(eQuality, weaponItemGeneratorTemplate.strAllowedQualities));
				// Only subtypes with at least one template valid for this level and quality are
				// listed, so a rolled subtype always has a template to pick.
				if (weaponItemGeneratorTemplate.bValid && !list.Contains(weaponItemGeneratorTemplate.subType) && (subType == ItemSubType.None || weaponItemGeneratorTemplate.subType == subType))
				{
					list.Add(weaponItemGeneratorTemplate.subType);
				}
			}
			else
			{
				weaponItemGeneratorTemplate.bValid = false;
			}
		}
		if (list.Count > 0)
		{
			// The subtype is rolled before the template, so each subtype is equally likely: with
			// subtype A having 3 valid templates and B one, each A template has a 1 in 6 chance
			// and the B template 1 in 2.
			int index = seededRNG.Range(0, list.Count);
			ItemSubType subType2 = list[index];
			List<WeaponItemGeneratorTemplate> list2 = new List<WeaponItemGeneratorTemplate>();
			for (int j = 0; j < this.m_Templates.Count; j++)
			{
				WeaponItemGeneratorTemplate weaponItemGeneratorTemplate2;
				weaponItemGeneratorTemplate2 = this.m_Templates[j];
				if (weaponItemGeneratorTemplate2.bValid && weaponItemGeneratorTemplate2.subType == subType2)
				{
					list2.Add(weaponItemGeneratorTemplate2);
				}
			}
			if (list2.Count > 0)
			{
				InventoryItem inventoryItem = new InventoryItem(eSlot, eQuality, iLevel);
				PlayerLevelScaling itemScalingData = GameData.GetInstance().GetLevellingData().GetItemScalingData(iLevel);
				index = seededRNG.Range(0, list2.Count);
				WeaponItemGeneratorTemplate weaponItemGeneratorTemplate3 = list2[index];
				inventoryItem.SetName(weaponItemGeneratorTemplate3.strName);
				// A template's fixed set wins; otherwise a valid set is picked for its subtype.
				if (weaponItemGeneratorTemplate3.strSetID != string.Empty)
				{
					inventoryItem.SetSetID(weaponItemGeneratorTemplate3.strSetID);
				}
				else
				{
					inventoryItem.SetSetID(WargearDatabase.GetInstance().SelectValidSet(eSlot, weaponItemGeneratorTemplate3.subType, eQuality, iLevel, seededRNG));
				}
				inventoryItem.SetSubType(weaponItemGeneratorTemplate3.subType);
				WeaponItemGeneratorStats weaponStats = weaponItemGeneratorTemplate3.GetWeaponStats(iLevel, eQuality, seededRNG);
				ItemStats stats = inventoryItem.GetStats();
				stats.m_fWeaponDamage = weaponStats.fDamage * itemScalingData.fBaseDamageScale;
				stats.m_fReloadRate = weaponStats.fReloadTime * 1000f;
				if (weaponStats.fSpeed > 0f)
				{
					stats.m_fAttackRate = 1f / weaponStats.fSpeed * 1000f;
				}
				else
				{
					stats.m_fAttackRate = 0f;
				}
				stats.m_fWeaponCapacity = weaponStats.fCapacity;
				stats.m_fBlockPercent = weaponStats.fBlock;
				stats.m_fBlastRadius = weaponStats.fBlastRadius;
				List<WeaponItemGeneratorSuffix> list3 = new List<WeaponItemGeneratorSuffix>();
				for (int k = 0; k < m_Suffixes.Count; k++)
				{
					if (ItemGenerator.QualityInString(eQuality, m_Suffixes[k].strAllowedQualities))
					{
						string strStatTemplate = m_Suffixes[k].strStatTemplate;
						// PVP items take only suffixes whose stat template contains at least one
						// of p, r, g or f; other items take only suffixes containing none of them.
						if (itemIsPVP)
						{
							if (strStatTemplate.Contains("p") || strStatTemplate.Contains("r") || strStatTemplate.Contains("g") || strStatTemplate.Contains("f"))
							{
								list3.Add(m_Suffixes[k]);
							}
						}
						else if (!strStatTemplate.Contains("p") && !strStatTemplate.Contains("r") && !strStatTemplate.Contains("g") && !strStatTemplate.Contains("f"))
						{
							list3.Add(m_Suffixes[k]);
						}
					}
				}
				// Without an eligible suffix no budget stats are applied, only the base weapon
				// stats.
				if (list3.Count > 0)
				{
					int num = 0;
					// With a bias, the suffix holding the most occurrences of that character is
					// chosen with no RNG draw; ties go to the earliest, and if none holds it index
					// 0 is used.
					if (statBias != '\0')
					{
						int num2 = 0;
						int num3 = 0;
						for (int i = 0; i < list3.Count; i++)
						{
							int statCount = list3[i].GetStatCount(statBias);
							if (statCount > num2)
							{
								num2 = statCount;
								num3 = i;
							}
						}
						num = num3;
					}
					else
					{
						num = seededRNG.Range(0, list3.Count);
					}
					// The suffix text is added only for quality values of 2 or above.
					if (string.Empty != list3[num].strTextID && (int)eQuality >= 2)
					{
						inventoryItem.SetNameSuffix(list3[num].strTextID);
					}
					// Quality maps to 0 to 3, with any other quality left at 0; melee weapons of
					// nonzero quality get one more.
					int qLvl = 0;
					if (eQuality == ItemQuality.Reinforced)
					{
						qLvl = 0;
					}
					if (eQuality == ItemQuality.Superior)
					{
						qLvl = 1;
					}
					if (eQuality == ItemQuality.Masterwork)
					{
						qLvl = 2;
					}
					if (eQuality == ItemQuality.Artifact)
					{
						qLvl = 3;
					}
					if (eSlot == ItemSlot.Weapon_Melee && (int)eQuality != 0)
					{
						qLvl++;
					}
					GameDataLevelling levellingData = GameData.GetInstance().GetLevellingData();
					// The stat budget is the level's item budget times the template's rolled
					// fStatBudget, then scaled for quality.
					float num4 = levellingData.GetItemScalingData(iLevel).fItemBudget * weaponStats.fStatBudget;
					num4 = this.m_ItemGenerator.ScaleItemBudgetForQuality(num4, eQuality);
					float num5 = 0f;
					if (itemIsPVP)
					{
						num5 = levellingData.GetItemScalingData(iLevel).fItemPVPBudget;
						num5 = this.m_ItemGenerator.ScaleItemBudgetForQuality(num5, eQuality);
					}
					this.m_ItemGenerator.ApplyStats(inventoryItem, list3[num].strStatTemplate, iLevel, num4, num5, qLvl, true, seededRNG);
				}
				inventoryItem.SetNew(true);
				this.m_ItemGenerator.AssignRandomColors(inventoryItem, seededRNG);
				return inventoryItem;
			}
		}
		return null;
	}

	public void UpgradeItem(InventoryItem item, int numLevels)
	{
		ItemQuality quality = item.GetQuality();
		int level = item.GetLevel();
		// Target level is capped, so level 28 plus 5 with a cap of 30 gives 30; numLevels is still
		// passed to UpgradeStats as given.
		int num = Mathf.Min(level + numLevels, GameDataLevelling.GetItemLevelCap());
		// Stats come from the first template of the item's subtype with minimum level 1, rolled at
		// the target level with Unity's global random.
		WeaponItemGeneratorTemplate template = this.m_Templates.Find((WeaponItemGeneratorTemplate x) => x.subType == item.GetSubType() && x.iMinLevel == 1);
		WeaponItemGeneratorStats weaponStats = template.GetWeaponStats(num, quality, null);
		GameDataLevelling levellingData = GameData.GetInstance().GetLevellingData();
		ItemStats stats = item.GetStats();
		// Each stat keeps the larger of its current and newly rolled value, except reload and
		// attack rate, which keep the smaller.
		stats.m_fWeaponDamage = Mathf.Max(stats.m_fWeaponDamage, weaponStats.fDamage * levellingData.GetItemScalingData(num).fBaseDamageScale);
		stats.m_fReloadRate = Mathf.Min(stats.m_fReloadRate, weaponStats.fReloadTime * 1000f);
		float num2 = 0f;
		if (weaponStats.fSpeed > 0f)
		{
			num2 = 1f / weaponStats.fSpeed * 1000f;
		}
		// A zero or negative template speed makes the candidate 0, so the attack rate becomes 0.
		stats.m_fAttackRate = Mathf.Min(num2, stats.m_fAttackRate);
		stats.m_fWeaponCapacity = Mathf.Max(stats.m_fWeaponCapacity, weaponStats.fCapacity);
		stats.m_fBlockPercent = Mathf.Max(stats.m_fBlockPercent, weaponStats.fBlock);
		stats.m_fBlastRadius = Mathf.Max(stats.m_fBlastRadius, weaponStats.fBlastRadius);
		// Both budgets use the same rolled fStatBudget, so the difference passed on reflects only
		// level scaling: budgets of 100 and 120 pass 20.
		float num3 = levellingData.GetItemScalingData(level).fItemBudget * weaponStats.fStatBudget;
		num3 = m_ItemGenerator.ScaleItemBudgetForQuality(num3, quality);
		float num4 = levellingData.GetItemScalingData(num).fItemBudget * weaponStats.fStatBudget;
		num4 = m_ItemGenerator.ScaleItemBudgetForQuality(num4, quality);
		float num5 = levellingData.GetItemScalingData(level).fItemPVPBudget;
		num5 = m_ItemGenerator.ScaleItemBudgetForQuality(num5, quality);
		float num6 = levellingData.GetItemScalingData(num).fItemPVPBudget;
		num6 = m_ItemGenerator.ScaleItemBudgetForQuality(num6, quality);
		m_ItemGenerator.UpgradeStats(item, num4 - num3, num6 - num5, numLevels);
	}

	// ----------------------------------------------------------------
	// Internals
	// ----------------------------------------------------------------
	private ItemGenerator m_ItemGenerator;
	private List<WeaponItemGeneratorTemplate> m_Templates = new List<WeaponItemGeneratorTemplate>();
	private List<WeaponItemGeneratorSuffix> m_Suffixes = new List<WeaponItemGeneratorSuffix>();
}
