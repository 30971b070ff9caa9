/*
 * Builds armour InventoryItems from naming and stat data, and relies on a parent ItemGenerator for
 * the random source, quality budget scaling, stat application and colours. The constructor reads
 * an XML text asset once and fills three lists: slot name patterns, level-ranged prefixes and
 * suffixes that carry stat templates. GenerateItem draws a name, a prefix and a suffix with the
 * seeded RNG, and the chosen suffix's template sets which stats get the level budget.
 * GenerateNamedItem takes its name, stats, set and colours from a database item instead.
 * UpgradeItem passes only the budget difference between the old and new levels to the parent.
 */
using System.Collections.Generic;
using System.IO;
using System.Xml;
using UnityEngine;

public class ArmorItemGenerator
{
	/// <summary>
	/// If the asset is missing or fails to parse, the exception is caught and the constructor
	/// returns with all three lists empty. Generated items then keep their default name and get no
	/// prefix, suffix or stats.
	/// </summary>
	public ArmorItemGenerator(ItemGenerator parent)
	{
		m_ItemGenerator = parent;
		
		// Import data.
		TextAsset xText = Resources.Load("LootSystem/ArmorItemGenerator") as TextAsset;
		
		XmlDocument document = new XmlDocument();
		try
		{
			document.Load(new StringReader(xText.text));
		}
		catch
		{
			return;
		}
		
		XmlNode xRootNode = document.SelectSingleNode("ArmorItemGenerator");
		// A document without an ArmorItemGenerator root element also leaves the lists empty.
		if (xRootNode == null)
		{
			return;
		}
		
		{
			XmlNodeList xNodeList = xRootNode.SelectNodes("Name");
			
			foreach (XmlNode xNode in xNodeList)
			{
				m_SlotNames.Add(new ArmorItemGeneratorSlotName(xNode as XmlElement));
			}
		}
		{
			XmlNodeList xNodeList = xRootNode.SelectNodes("Prefix");
			
			foreach (XmlNode xNode in xNodeList)
			{
				m_Prefixes.Add(new ArmorItemGeneratorPrefix(xNode as XmlElement));
			}
		}
		{
			XmlNodeList xNodeList = xRootNode.SelectNodes("Suffix");
			
			foreach (XmlNode xNode in xNodeList)
			{
				m_Suffixes.Add(new ArmorItemGeneratorSuffix(xNode as XmlElement));
			}
		}
	}

	/// <summary>
	/// When no RNG is passed, the parent's RNG is used. The PVP budget stays 0 unless the database
	/// item reports itself as PVP.
	/// </summary>
	public InventoryItem GenerateNamedItem(ItemDatabaseItem dbItem, int iLevel, ItemQuality eQuality, PTRandom seededRNG = null)
	{
		if (seededRNG == null)
		{
			seededRNG = m_ItemGenerator.GetRNG();
		}

		InventoryItem item = new InventoryItem(dbItem.m_slot, eQuality, iLevel);
		item.SetName(dbItem.m_name);
		item.SetNonWeaponSubTypeFromSlot();
		
		GameDataLevelling dataLevelling = GameData.GetInstance().GetLevellingData();
		float fBudget = dataLevelling.GetItemScalingData(iLevel).fItemBudget;
		
		fBudget = m_ItemGenerator.ScaleItemBudgetForQuality(fBudget, eQuality);

		float fBudgetPVP = 0.0f;
		if (dbItem.IsPVP())
		{
			fBudgetPVP = dataLevelling.GetItemScalingData(iLevel).fItemPVPBudget;
			fBudgetPVP = m_ItemGenerator.ScaleItemBudgetForQuality(fBudgetPVP, eQuality);
		}

		m_ItemGenerator.ApplyStats(item, dbItem.m_statDistribution, iLevel, fBudget, fBudgetPVP, 100, false, seededRNG);
		
		// The database set is kept only when it is non-empty and valid for this slot and subtype.
		// Otherwise a random valid set is drawn for the slot, quality and level.
		if (dbItem.m_setId != string.Empty && WargearDatabase.GetInstance().IsSetValid(dbItem.m_setId, item.GetSlot(), item.GetSubType()))
		{
			item.SetSetID(dbItem.m_setId);
		}
		else
		{
			item.SetSetID(WargearDatabase.GetInstance().SelectValidSet(dbItem.m_slot, ItemSubType.None, eQuality, iLevel, seededRNG));
		}

		// Random colours are assigned first so that the fixed database colours below can overwrite
		// them. Reversing the order would replace the designed colours.
		m_ItemGenerator.AssignRandomColors(item, seededRNG);
		
		if (dbItem.m_primaryColor != string.Empty)
		{
			item.SetMainColor(dbItem.m_primaryColor);
		}
		
		if (dbItem.m_secondaryColor != string.Empty)
		{
			item.SetSecondaryColor(dbItem.m_secondaryColor);
		}
		
		item.SetNew(true);

		return item;
	}

	/// <summary>
	/// Unlike GenerateNamedItem, this method does not fall back to the parent RNG, so seededRNG
	/// must not be null. The draws happen in a fixed order: name, prefix, suffix, stats, set and
	/// then colours. Reordering them changes which item a given seed produces.
	/// </summary>
	public InventoryItem GenerateItem(ItemSlot eSlot, ItemQuality eQuality, int iLevel, PTRandom seededRNG, bool itemIsPVP, char statBias)
	{
		InventoryItem item = new InventoryItem(eSlot, eQuality, iLevel);
		item.SetNonWeaponSubTypeFromSlot();
		
		// Select a name matching the slot.
		for (int i = 0; i < m_SlotNames.Count; i++)
		{
			// Every entry for the slot is applied in list order and consumes one draw, so the last
			// matching entry decides the name.
			if (m_SlotNames[i].eSlot == eSlot)
			{
				int iNameIndex = seededRNG.Range(0, m_SlotNames[i].iNameCount);
				// The drawn index plus one is formatted as two digits and substituted for {0}. For
				// example, index 2 becomes "03".
				string strSlotName = string.Format(m_SlotNames[i].strID, (iNameIndex + 1).ToString("D2"));
				
				item.SetName(strSlotName);
			}
		}

		// Find all possible prefixes that match the level and quality.
		List< ArmorItemGeneratorPrefix > possiblePrefixArray = new List< ArmorItemGeneratorPrefix >();
		
		for (int i = 0; i < m_Prefixes.Count; i++)
		{
			// Both level bounds are inclusive, and the quality must appear in the prefix's
			// allowed-qualities string.
			if (iLevel >= m_Prefixes[i].iMinLevel && iLevel <= m_Prefixes[i].iMaxLevel && ItemGenerator.QualityInString(eQuality, m_Prefixes[i].strAllowedQualities))
			{
				possiblePrefixArray.Add( m_Prefixes[i] );
			}
		}
		
		// Select a random prefix.
		if (possiblePrefixArray.Count > 0)
		{
			int iPrefixIndex = seededRNG.Range(0, possiblePrefixArray.Count);
			item.SetNamePrefix(possiblePrefixArray[iPrefixIndex].strTextID);
		}

		// Find all possible suffixes that match the quality and the pvp choice.
		List< ArmorItemGeneratorSuffix > possibleSuffixArray = new List< ArmorItemGeneratorSuffix >();
		
		for (int i = 0; i < m_Suffixes.Count; i++)
		{
			if (ItemGenerator.QualityInString(eQuality, m_Suffixes[i].strAllowedQualities))
			{
				string strStatTemplate = m_Suffixes[i].strStatTemplate;
				
				// PVP items accept only suffixes whose template contains at least one of p, r, g
				// or f. Other items accept only suffixes whose template contains none of them, so
				// the two pools never overlap. If the pool is empty, the whole block below is
				// skipped and the item gets no suffix and no stats.
				if (itemIsPVP)
				{
					if (strStatTemplate.Contains("p") ||
						strStatTemplate.Contains("r") ||
						strStatTemplate.Contains("g") ||
					    strStatTemplate.Contains("f"))
					{
						possibleSuffixArray.Add( m_Suffixes[i] );
					}
				}
				else
				{
					if (strStatTemplate.Contains("p") == false &&
						strStatTemplate.Contains("r") == false &&
						strStatTemplate.Contains("g") == false &&
						strStatTemplate.Contains("f") == false)
					{
						possibleSuffixArray.Add( m_Suffixes[i] );
					}
				}
			}
		}

		// Select a random suffix.
		if (possibleSuffixArray.Count > 0)
		{
			int iSuffixIndex = 0;
			// A bias of '\0' means a random pick. Any other character selects the suffix whose
			// template contains that character most often.
			if (statBias == '\0')
			{
				iSuffixIndex = seededRNG.Range(0, possibleSuffixArray.Count);
			}
			else
			{
				int iBestStatCount = 0;
				int iBestSuffix = 0;

				for (int i = 0; i < possibleSuffixArray.Count; i++)
				{
					int iNumStats = possibleSuffixArray[i].GetStatCount(statBias);

					// The comparison is strict, so ties keep the earliest suffix, and a bias found
					// in no template leaves index 0. For example, templates "aab" and "ab" with
					// bias 'a' give counts 2 and 1, so the first one is picked.
					if (iNumStats > iBestStatCount)
					{
						iBestStatCount = iNumStats;
						iBestSuffix = i;
					}
				}
			
				iSuffixIndex = iBestSuffix;
			}

			// The suffix name is shown only from Reinforced quality upward, because it relies on
			// the enum order. Its stats are applied at every quality.
			if (string.Empty != possibleSuffixArray[iSuffixIndex].strTextID &&
				eQuality >= ItemQuality.Reinforced)
			{
				item.SetNameSuffix(possibleSuffixArray[iSuffixIndex].strTextID);
			}
			
			// Determine the number of upgrades this item will receive.
			int iNumUpgradesToApply = 1;
			// The upgrade count is 1 by default, 2 for Reinforced, 3 for Superior and 4 for
			// Masterwork or Artifact.
			if (eQuality == ItemQuality.Reinforced)
			{
				iNumUpgradesToApply = 2;
			}
			if (eQuality == ItemQuality.Superior)
			{
				iNumUpgradesToApply = 3;
			}
			if (eQuality == ItemQuality.Masterwork)
			{
				iNumUpgradesToApply = 4;
			}
			if (eQuality == ItemQuality.Artifact)
			{
				iNumUpgradesToApply = 4;
			}
			
			// Apply the stats to the item.
			GameDataLevelling dataLevelling = GameData.GetInstance().GetLevellingData();
			float fBudget = dataLevelling.GetItemScalingData(iLevel).fItemBudget;
			fBudget = m_ItemGenerator.ScaleItemBudgetForQuality(fBudget, eQuality);

			float fBudgetPVP = 0.0f;
			if (itemIsPVP)
			{
				fBudgetPVP = dataLevelling.GetItemScalingData(iLevel).fItemPVPBudget;
				fBudgetPVP = m_ItemGenerator.ScaleItemBudgetForQuality(fBudgetPVP, eQuality);
			}

			// The chosen suffix's template is passed as the stat distribution, with both budgets
			// already scaled for quality.
			m_ItemGenerator.ApplyStats(item, possibleSuffixArray[iSuffixIndex].strStatTemplate, iLevel, fBudget, fBudgetPVP, iNumUpgradesToApply, true, seededRNG);
		}

		// The set is always drawn at random here, with no subtype restriction.
		item.SetSetID(WargearDatabase.GetInstance().SelectValidSet(eSlot, ItemSubType.None, eQuality, iLevel, seededRNG));
		m_ItemGenerator.AssignRandomColors(item, seededRNG);
		
		item.SetNew(true);
		return item;
	}
	
	/// <summary>
	/// The new level is clamped to the item level cap, but the unclamped numLevels is still passed
	/// on. For example, level 48 plus 5 with a cap of 50 uses the budget difference between levels
	/// 48 and 50 and still reports 5 levels. The PVP budget difference is computed whether or not
	/// the item is PVP.
	/// </summary>
	public void UpgradeItem(InventoryItem item, int numLevels)
	{
		ItemQuality iq = item.GetQuality();
		int oldItemLevel = item.GetLevel();
		int newItemLevel = Mathf.Min(oldItemLevel + numLevels, GameDataLevelling.GetItemLevelCap());
		
		GameDataLevelling dataLevelling = GameData.GetInstance().GetLevellingData();
		float oldItemBudget = dataLevelling.GetItemScalingData(oldItemLevel).fItemBudget;
		oldItemBudget = m_ItemGenerator.ScaleItemBudgetForQuality(oldItemBudget, iq);

		float newItemBudget = dataLevelling.GetItemScalingData(newItemLevel).fItemBudget;
		newItemBudget = m_ItemGenerator.ScaleItemBudgetForQuality(newItemBudget, iq);

		float oldItemBudgetPVP = dataLevelling.GetItemScalingData(oldItemLevel).fItemPVPBudget;
		oldItemBudgetPVP = m_ItemGenerator.ScaleItemBudgetForQuality(oldItemBudgetPVP, iq);
		
		float newItemBudgetPVP = dataLevelling.GetItemScalingData(newItemLevel).fItemPVPBudget;
		newItemBudgetPVP = m_ItemGenerator.ScaleItemBudgetForQuality(newItemBudgetPVP, iq);

		// Both budgets use the item's current quality, so only the level change alters them.
		m_ItemGenerator.UpgradeStats(item, newItemBudget - oldItemBudget, newItemBudgetPVP - oldItemBudgetPVP, numLevels);
	}

	/// <summary>
	/// This is the parent generator passed to the constructor. Every budget, stat, RNG and colour
	/// call goes through it.
	/// </summary>
	ItemGenerator m_ItemGenerator;

	/// <summary>
	/// These three lists are filled only by the constructor and are only read afterwards.
	/// </summary>
	List< ArmorItemGeneratorSlotName > m_SlotNames = new List< ArmorItemGeneratorSlotName >();
	List< ArmorItemGeneratorPrefix > m_Prefixes = new List< ArmorItemGeneratorPrefix >();
	List< ArmorItemGeneratorSuffix > m_Suffixes = new List< ArmorItemGeneratorSuffix >();
};

/// <summary>
/// Holds one naming rule for a slot: a format string with a {0} placeholder and how many numbered
/// variants exist.
/// </summary>
class ArmorItemGeneratorSlotName
{
	public ArmorItemGeneratorSlotName(XmlElement xml)
	{
		eSlot = XmlUtil.GetEnum<ItemSlot>(xml, "slot", ItemSlot.None);
		strID = XmlUtil.GetString(xml, "text", "STR_INVALID");
		// The count defaults to 1, so only "01" can be drawn.
		iNameCount = XmlUtil.GetInt(xml, "count", 1);
	}

	public ItemSlot eSlot;
	public string strID;
	public int iNameCount;
};

/// <summary>
/// Holds a prefix name that is allowed within an inclusive level range for the listed qualities.
/// </summary>
class ArmorItemGeneratorPrefix
{
	public ArmorItemGeneratorPrefix(XmlElement xml)
	{
		iMinLevel = XmlUtil.GetInt(xml, "minlevel", 1);
		// The default upper bound is the player level cap.
		iMaxLevel = XmlUtil.GetInt(xml, "maxlevel", GameDataLevelling.GetPlayerLevelCap());
		strTextID = XmlUtil.GetString(xml, "text", "STR_INVALID");
		strAllowedQualities = XmlUtil.GetString(xml, "quality", "STR_INVALID");
	}
	
	public int iMinLevel;
	public int iMaxLevel;
	public string strTextID;
	public string strAllowedQualities;
};

/// <summary>
/// Holds a suffix name and a stat template, which is a string of single-character stat codes.
/// </summary>
class ArmorItemGeneratorSuffix
{
	public ArmorItemGeneratorSuffix(XmlElement xml)
	{
		strTextID = XmlUtil.GetString(xml, "text", "STR_INVALID");
		strAllowedQualities = XmlUtil.GetString(xml, "quality", "STR_INVALID");
		strStatTemplate = XmlUtil.GetString(xml, "stats", "STR_INVALID");
	}
    
	/// <summary>
	/// Counts how many characters of the template equal statID. For example, 'a' in "aab" gives 2.
	/// </summary>
	public int GetStatCount(char statID)
	{
		int count = 0;
		for (int i = 0; i < strStatTemplate.Length; ++i)
		{
			if (strStatTemplate[i] == statID)
			{
				++count;
			}
		}
		
		return count;
	}
	
	public string strTextID;
	public string strAllowedQualities;
	public string strStatTemplate;
};
