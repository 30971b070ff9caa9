/*
 * Represents one owned gear item or crate: slot, quality, stats that carry the level, upgrade
 * count, name IDs, appearance and state flags. LoadFromXml and SaveToXml read and write it as one
 * XML element. SaveToXml leaves out every value equal to the default that LoadFromXml falls back
 * to, so saving and then loading into a fresh instance restores the item's own fields. Gear score
 * and upgrade cost come from level, quality and upgrade count through static helpers that the
 * instance methods wrap. The upgrade planners treat each remaining upgrade as one extra level.
 * Display text joins localized name parts, ordered per language, after a TMPro colour tag chosen
 * by quality.
 */
using UnityEngine;

public class InventoryItem
{
	/// <summary>
	/// Leaves m_Stats null, and it stays null after LoadFromXml if the XML has no Stats element;
	/// the null-guarded getters below allow for that.
	/// </summary>
	public InventoryItem() {}

	/// <summary>
	/// Always creates a fresh ItemStats holding only the level, so GetLevel and the gear score work
	/// at once; every other field keeps its initializer default.
	/// </summary>
	public InventoryItem(ItemSlot eSlot, ItemQuality eQuality, int iLevel)
	{
		m_eSlot = eSlot;
		m_eQuality = eQuality;

		m_Stats = new ItemStats();
		m_Stats.m_iLevel = iLevel;
		
		m_upgrades = 0;
	}

	/// <summary>
	/// Rebuilds the item through the level constructor, so m_Stats must be non-null here. It then
	/// copies each field; stats go through ItemStats.Copy into the copy's own new ItemStats object,
	/// so the two items never share one stats reference.
	/// </summary>
	public InventoryItem CreateCopy()
	{
		InventoryItem copy = new InventoryItem(m_eSlot, m_eQuality, m_Stats.m_iLevel);
		copy.m_subType = m_subType;
		copy.m_strItemID = m_strItemID;
		copy.m_bEquipped = m_bEquipped;
		copy.m_bCrate = m_bCrate;
		copy.m_crateType = m_crateType;
		copy.m_bAlreadyGenerated = m_bAlreadyGenerated;
		copy.m_bNew = m_bNew;
		copy.m_upgrades = m_upgrades;
		copy.m_bIsPVPCrate = m_bIsPVPCrate;
		copy.m_strNameID = m_strNameID;
		copy.m_strNamePrefixID = m_strNamePrefixID;
		copy.m_strNameSuffixID = m_strNameSuffixID;
		copy.m_strIcon = m_strIcon;
		copy.m_strSetID = m_strSetID;
		copy.m_strMainColor = m_strMainColor;
		copy.m_strSecondaryColor = m_strSecondaryColor;
		copy.m_ePaintState = m_ePaintState;
		copy.m_Stats.Copy(m_Stats);
		copy.m_satisfiesMissionEntryConditions = m_satisfiesMissionEntryConditions;
		copy.m_canBeUpgradedToSatisfyEntryConditions = m_canBeUpgradedToSatisfyEntryConditions;
		return copy;
	}

	/// <summary>
	/// Each optional child element (State, Name, Appearance, Stats) overwrites only its own fields
	/// when present. When one is absent, those fields keep whatever the instance already held, so
	/// loading into a used instance can mix old and new values. The attribute defaults match what
	/// SaveToXml omits, and the method always returns true.
	/// </summary>
	public bool LoadFromXml(System.Xml.XmlElement xmlItem)
	{
		m_eSlot = XmlUtil.GetEnum<ItemSlot>( xmlItem, "slot", ItemSlot.None);
		m_eQuality = XmlUtil.GetEnum<ItemQuality>( xmlItem, "quality", ItemQuality.Common);
		m_subType = XmlUtil.GetEnum<ItemSubType>( xmlItem, "subtype", ItemSubType.None);
		m_strItemID = XmlUtil.GetString( xmlItem, "itemid", string.Empty);

		System.Xml.XmlElement xmlState = xmlItem.SelectSingleNode("State") as System.Xml.XmlElement;
		if(xmlState != null)
		{
			m_bEquipped = XmlUtil.GetBool(xmlState, "equipped", false);		
			m_bCrate = XmlUtil.GetBool(xmlState, "crate", false);
			m_bIsPVPCrate = XmlUtil.GetBool(xmlState, "pvpCrate", false);
			m_bAlreadyGenerated = XmlUtil.GetBool(xmlState, "alreadyGen", false);
			m_bNew = XmlUtil.GetBool(xmlState, "new", false);
			m_upgrades = XmlUtil.GetInt(xmlState, "upgrades", 0);
		}

		System.Xml.XmlElement xmlName = xmlItem.SelectSingleNode("Name") as System.Xml.XmlElement;
		if(xmlName != null)
		{
			m_strNameID = XmlUtil.GetString( xmlName, "main", string.Empty);	
			m_strNamePrefixID = XmlUtil.GetString( xmlName, "prefix", string.Empty);	
			m_strNameSuffixID = XmlUtil.GetString( xmlName, "suffix", string.Empty);	
		}

		System.Xml.XmlElement xmlAppearance = xmlItem.SelectSingleNode("Appearance") as System.Xml.XmlElement;
		if(xmlAppearance != null)
		{
			m_strIcon = XmlUtil.GetString( xmlAppearance, "icon", string.Empty);	
			m_strSetID = XmlUtil.GetString( xmlAppearance, "set", string.Empty);	
			m_strMainColor = XmlUtil.GetString( xmlAppearance, "cola", string.Empty);	
			m_strSecondaryColor = XmlUtil.GetString( xmlAppearance, "colb", string.Empty);	
			m_ePaintState = XmlUtil.GetEnum<ItemPaintState>( xmlAppearance, "paint", ItemPaintState.Unpainted);
		}

		System.Xml.XmlElement xmlStats = xmlItem.SelectSingleNode("Stats") as System.Xml.XmlElement;
		if(xmlStats != null)
		{
			// A new ItemStats replaces any existing one rather than being loaded into it.
			m_Stats = new ItemStats();
			m_Stats.LoadFromXml(xmlStats);
		}

		return true;
	}

	/// <summary>
	/// Slot, quality and subtype are always written as enum names. Every other value is written
	/// only when it differs from its load default. Each child element is appended only if it ends
	/// up with at least one attribute, while stats are written whenever the object exists.
	/// </summary>
	public void SaveToXml(System.Xml.XmlDocument doc, System.Xml.XmlElement xmlItem)
	{
		// Attributes:
		xmlItem.SetAttribute("slot", m_eSlot.ToString());
		xmlItem.SetAttribute("quality", m_eQuality.ToString());
		xmlItem.SetAttribute("subtype", m_subType.ToString());

		if( m_strItemID != string.Empty )
		{
			xmlItem.SetAttribute("itemid", m_strItemID);
		}

		// State element
		System.Xml.XmlElement xmlState = doc.CreateElement("State");
		if( m_bEquipped )		{ XmlUtil.SetBool(xmlState, "equipped", m_bEquipped); }
		if( m_bCrate )			{ XmlUtil.SetBool(xmlState, "crate", m_bCrate); }
		if( m_bIsPVPCrate )		{ XmlUtil.SetBool(xmlState, "pvpCrate", m_bIsPVPCrate); }
		if( m_bAlreadyGenerated ){ XmlUtil.SetBool(xmlState, "alreadyGen", m_bAlreadyGenerated); }
		if( m_bNew )			{ XmlUtil.SetBool(xmlState, "new", m_bNew); }
		// Zero upgrades is left out, matching the load default of 0.
		if( m_upgrades > 0 )	{ XmlUtil.SetInt(xmlState, "upgrades", m_upgrades); }
		// An item whose flags are all false gets no State element; loading it back into a fresh
		// instance then yields the same false defaults.
		if( xmlState.Attributes.Count > 0 )
		{
			xmlItem.AppendChild(xmlState);
		}

		// Name element
		System.Xml.XmlElement xmlName = doc.CreateElement("Name");
		if( m_strNameID != string.Empty )			{ xmlName.SetAttribute("main", m_strNameID); }
		if( m_strNamePrefixID != string.Empty )		{ xmlName.SetAttribute("prefix", m_strNamePrefixID); }
		if( m_strNameSuffixID != string.Empty ) 	{ xmlName.SetAttribute("suffix", m_strNameSuffixID); }
		if(xmlName.Attributes.Count > 0)
		{
			xmlItem.AppendChild(xmlName);
		}

		// Appearance element
		System.Xml.XmlElement xmlAppearance = doc.CreateElement("Appearance");
		if( m_strIcon != string.Empty )				{ xmlAppearance.SetAttribute("icon", m_strIcon); }
		if( m_strSetID != string.Empty )			{ xmlAppearance.SetAttribute("set", m_strSetID); }
		if( m_strMainColor != string.Empty )		{ xmlAppearance.SetAttribute("cola", m_strMainColor); }
		if( m_strSecondaryColor != string.Empty )	{ xmlAppearance.SetAttribute("colb", m_strSecondaryColor); }
		// Paint is stored by enum name and omitted for Unpainted, which is the load default.
		if( m_ePaintState != ItemPaintState.Unpainted )	{ xmlAppearance.SetAttribute("paint", m_ePaintState.ToString()); }

		if(xmlAppearance.Attributes.Count > 0)
		{
			xmlItem.AppendChild(xmlAppearance);
		}

		// Stats element
		if (m_Stats != null)
		{
			System.Xml.XmlElement xmlStats = doc.CreateElement("Stats");
			m_Stats.SaveToXml(doc, xmlStats);
			xmlItem.AppendChild(xmlStats);
		}
	}

	public static Color GetWarningColor()
	{
		return s_ItemWarningColour;
	}

	/// <summary>
	/// Common, and any quality not listed, gets the grey None colour.
	/// </summary>
	public Color GetQualityColor() 
	{
		if(m_eQuality == ItemQuality.Superior)
		{
			return s_ItemQualityColor_Superior;
		}
		else if(m_eQuality == ItemQuality.Reinforced)
		{
			return s_ItemQualityColor_Reinforced;
		}
		else if(m_eQuality == ItemQuality.Masterwork)
		{
			return s_ItemQualityColor_Masterwork;
		}
		else if(m_eQuality == ItemQuality.Artifact)
		{
			return s_ItemQualityColor_Artifact;
		}
		else
		{
			return s_ItemQualityColor_None;
		}
	}
	
	/// <summary>
	/// Same mapping as the instance overload, for code that has a quality but no item; the two
	/// chains must stay in step.
	/// </summary>
	public static Color GetQualityColor(ItemQuality q)
	{
		if(q == ItemQuality.Superior)
		{
			return s_ItemQualityColor_Superior;
		}
		else if(q == ItemQuality.Reinforced)
		{
			return s_ItemQualityColor_Reinforced;
		}
		else if(q == ItemQuality.Masterwork)
		{
			return s_ItemQualityColor_Masterwork;
		}
		else if(q == ItemQuality.Artifact)
		{
			return s_ItemQualityColor_Artifact;
		}
		else
		{
			return s_ItemQualityColor_None;
		}
	}

	/// <summary>
	/// Uses the same four weapon slots as IsWeapon; Shield does not count as a weapon.
	/// </summary>
	public static bool SlotIsWeapon(ItemSlot s)
	{
		return( s == ItemSlot.Weapon_Gun ||
				s == ItemSlot.Weapon_Cannon ||
				s == ItemSlot.Weapon_Carapace ||
				s == ItemSlot.Weapon_Melee);
	}

	public ItemQuality GetQuality()	
	{
		return m_eQuality;
	}

	public ItemSlot GetSlot()	
	{
		return m_eSlot;
	}

	/// <summary>
	/// Returns 0 for an item without stats, such as a default-constructed one loaded from XML that
	/// has no Stats element.
	/// </summary>
	public int GetLevel()
	{
		if( m_Stats != null )
		{
			return m_Stats.m_iLevel;
		}

		return 0;
	}

	public int GetNumUpgrades()
	{
		return m_upgrades;
	}

	/// <summary>
	/// Common items cannot be upgraded; any other quality allows one more upgrade than its numeric
	/// enum value, e.g. a quality with value 3 allows 4. CalcUpgradeCost and the upgrade planners
	/// use this same cap.
	/// </summary>
	public int GetMaxNumUpgrades()
	{
		if( m_eQuality == ItemQuality.Common )
		{
			return 0;
		}
		else 
		{
			return (int)(m_eQuality) + 1;
		}
	}
	
	public bool GetIsPVPCrate()
	{
		return m_bIsPVPCrate;
	}

	/// <summary>
	/// Cost of the next upgrade, or 0 when the item is Common or already has as many upgrades as
	/// the cap allows; the bound here repeats the GetMaxNumUpgrades formula.
	/// </summary>
	public int CalcUpgradeCost()
	{
		int itemLevel = GetLevel();
		int cost = 0;

		if( m_eQuality != ItemQuality.Common )
		{
			int upgrades = m_upgrades;
			if( upgrades < (int)(m_eQuality)+1 )
			{
				cost = CalcUpgradeCost(itemLevel, m_upgrades, m_eQuality);
			}
		}

		return cost;
	}
	
	/// <summary>
	/// Multiplies three tuning values. The level factor is read at index itemLevel - 1, so the
	/// level must be at least 1; the second factor is indexed by the number of upgrades already
	/// done, and the third by the quality's numeric value. The product is truncated toward zero and
	/// floored at 1, e.g. 40 * 1.5 * 0.5 = 30 gives 30, while 2 * 1 * 0.25 = 0.5 truncates to 0 and
	/// is raised to 1.
	/// </summary>
	public static int CalcUpgradeCost(int itemLevel, int upgrades, ItemQuality itemQuality)
	{
		float scg = CoreValues.Get().CrBase.SCG[itemLevel-1];
		float um = CoreValues.Get().CrBase.UM[upgrades];
		float s = CoreValues.Get().CrBase.QCMs[(int)itemQuality].S;
		return (Mathf.Max(1,(int)(scg*s*um)));
	}

	/// <summary>
	/// Returns 0 without stats; otherwise delegates using the level held in the stats.
	/// </summary>
	public int CalcGearScore()
	{
		if(m_Stats == null)
		{
			return 0;
		}

		return CalcGearScore(m_Stats.m_iLevel, m_eQuality);
	}

	/// <summary>
	/// Gear score is level * 5 * the quality's entry in k_aGSQualityModifiers, rounded to the
	/// nearest int. For example, level 10 Common gives 10 * 5 * 0.6 = 30, and level 7 with the 0.8
	/// modifier gives 7 * 5 * 0.8 = 28. The quality's numeric value must index that table.
	/// </summary>
	public static int CalcGearScore(int level, ItemQuality quality)
	{
		float qualityModifier = InventoryItem.k_aGSQualityModifiers[(int)quality];
		// This local constant and k_fGSGlobalModifier hold the same value separately, so changing
		// one does not change the other.
		const float globalModifier = 5;	// GSGlobal

		float fGS = level * globalModifier * qualityModifier;
		return Mathf.RoundToInt(fGS);
	}

	/// <summary>
	/// Without stats this returns 0; with stats, a stored 25 becomes 0.25.
	/// </summary>
	public float GetMultiplayerOpponentDmgMultiplier()
	{
		if( m_Stats == null)
		{
			return 0;
		}

		return m_Stats.m_fMultiplayerOpponentDmgMultiplier / 100f;	// because it's a percentage, need to scale down to be used as a multiplier
	}

	/// <summary>
	/// Uses the same 0 fallback and percentage scaling as the damage multiplier getter above.
	/// </summary>
	public float GetMultiplayerOpponentDmgResist()
	{
		if( m_Stats == null)
		{
			return 0;
		}

		return m_Stats.m_fMultiplayerOpponentDmgResistance / 100f;	// because it's a percentage, need to scale down to be used as a multiplier
	}

	public float GetMultiplayerFuryBuildupMultiplier()
	{
		if( m_Stats == null)
		{
			return 0;
		}

		return m_Stats.m_fMultiplayerFuryBuildupMultiplier	/ 100f;	// because it's a percentage, need to scale down to be used as a multiplier
	}

	public float GetMultiplayerFuryBuildupResistance()
	{
		if( m_Stats == null)
			return 0;

		return m_Stats.m_fMultiplayerFuryBuildupResistance / 100f;	// because it's a percentage, need to scale down to be used as a multiplier
	}

	/// <summary>
	/// True if any of the four PVP percentages is non-zero. Unlike the getters above, it reads
	/// m_Stats without a null check, so the item must have stats.
	/// </summary>
	public bool HasPVPStats()
	{
		return( m_Stats.m_fMultiplayerOpponentDmgMultiplier	!= 0 || 
				m_Stats.m_fMultiplayerOpponentDmgResistance != 0 ||
				m_Stats.m_fMultiplayerFuryBuildupMultiplier	!= 0 ||
				m_Stats.m_fMultiplayerFuryBuildupResistance != 0 );
	}

	public bool IsEquipped()
	{
		return m_bEquipped;
	}

	public bool IsAlreadyGenerated()
	{
		return m_bAlreadyGenerated;
	}

	public void SetAlreadyGenerated(bool alreadyGenerated)
	{
		m_bAlreadyGenerated = alreadyGenerated;
	}
	
	/// <summary>
	/// Localizes the main, prefix and suffix IDs and joins them with single spaces in a
	/// per-language order. Empty prefix or suffix IDs are skipped, but the main ID is always looked
	/// up. Brazilian Portuguese gives main, suffix, prefix; the listed French, Italian, Spanish and
	/// Russian variants give main, prefix, suffix; every other language gives prefix, main, suffix.
	/// </summary>
	private string GetFullName()
	{
		PTLanguage lang = PTLanguages.GetCurrentLanguage();
		
		string finalName = GameText.Get(m_strNameID, false);

		switch(lang)
		{
		case PTLanguage.pt_BR:
			if(m_strNameSuffixID != string.Empty)	finalName = finalName + " " + GameText.Get(m_strNameSuffixID, false);
			if(m_strNamePrefixID != string.Empty)	finalName = finalName + " " + GameText.Get(m_strNamePrefixID, false);
			break;

		case PTLanguage.fr_FR:
		case PTLanguage.it_IT:
		case PTLanguage.es_ES:
		case PTLanguage.ru_RU:
		case PTLanguage.es_MX:
		case PTLanguage.fr_CA:
			if(m_strNamePrefixID != string.Empty)		finalName = finalName + " " + GameText.Get(m_strNamePrefixID, false);
			if(m_strNameSuffixID != string.Empty)		finalName = finalName + " " + GameText.Get(m_strNameSuffixID, false);
			break;

		default:
			if(m_strNamePrefixID != string.Empty)		finalName = GameText.Get(m_strNamePrefixID, false) + " " + finalName;
			if(m_strNameSuffixID != string.Empty)		finalName = finalName + " " + GameText.Get(m_strNameSuffixID, false);
			break;
		}

		return finalName;
	}

	/// <summary>
	/// Concatenates the raw text IDs, prefix first, with no separator and whatever the language;
	/// the result is an identifier string, not display text.
	/// </summary>
	public string GetFullStrNameById()
	{
		return m_strNamePrefixID + m_strNameID + m_strNameSuffixID;
	}

	public bool ContainsName(string nameSegmentStrID)
	{
		// Uses the same separator-less concatenation, so a segment can also match across the join
		// between two IDs.
		string nameID = m_strNamePrefixID + m_strNameID + m_strNameSuffixID;

		return nameID.Contains(nameSegmentStrID);
	}

	public ItemStats GetStats()
	{
		return m_Stats;
	}
	
	public string GetSetID()
	{
		return m_strSetID;
	}

	public void SetSetID(string setID)
	{
		m_strSetID = setID;
	}

	public string GetMainColor()
	{
		return m_strMainColor;
	}
	
	public string GetSecondaryColor()
	{
		return m_strSecondaryColor;
	}
	
	public ItemPaintState GetPaintState()
	{
		return m_ePaintState;
	}

	public void SetMainColor(string col)
	{
		m_strMainColor = col;
	}
	
	public void SetSecondaryColor(string col)
	{
		m_strSecondaryColor = col;
	}
	
	public void SetPaintState(ItemPaintState state)
	{
		m_ePaintState = state;
	}

	/// <summary>
	/// Equipping also clears the new flag; unequipping leaves it as it was.
	/// </summary>
	public void Equip(bool bEquip)
	{
		m_bEquipped = bEquip;

		if( bEquip )
		{
			m_bNew = false;
		}
	}

	/// <summary>
	/// Marks the item as a crate and sets its PVP flag. The crate name ID is set only while the
	/// item has not been generated yet, so a generated item keeps its own name; crate types without
	/// a line below also keep the current name.
	/// </summary>
	public void SetAsCrate(ItemCrateType eType, bool shouldGeneratePVPItem = false)
	{
		m_bCrate = true;
		m_crateType = eType;
		m_bIsPVPCrate = shouldGeneratePVPItem;

		if(!m_bAlreadyGenerated)
		{
			if(eType == ItemCrateType.Armor)			m_strNameID = string.Format("STRI_CRATE_ARMOR");
			if(eType == ItemCrateType.Weapon)			m_strNameID = string.Format("STRI_CRATE_WEAPON");
			if(eType == ItemCrateType.Bonus)			m_strNameID = string.Format("STRI_CRATE_BONUS");
			if(eType == ItemCrateType.Crafted)			m_strNameID = string.Format("STRI_CRATE_CRAFTED");
			if(eType == ItemCrateType.QuestReward)		m_strNameID = string.Format("STRI_CRATE_QUEST");
			// Valour chests reuse the bonus crate name ID.
			if(eType == ItemCrateType.ValourChest)		m_strNameID = string.Format("STRI_CRATE_BONUS");
		}
	}

	/// <summary>
	/// Clears the crate flags and type but leaves any name ID that SetAsCrate set.
	/// </summary>
	public void UnsetAsCrate()
	{
		m_bCrate = false;
		m_bIsPVPCrate = false;
		m_crateType = ItemCrateType.Invalid;
	}

	public bool IsWeapon()
	{
		return( m_eSlot == ItemSlot.Weapon_Gun ||
				m_eSlot == ItemSlot.Weapon_Cannon ||
				m_eSlot == ItemSlot.Weapon_Carapace ||
				m_eSlot == ItemSlot.Weapon_Melee );
	}

	public bool IsCrate()	
	{ 
		return m_bCrate; 
	}

	public ItemCrateType GetCrateType() 
	{ 
		return m_crateType; 
	}

	public void SetName(string strTextID)
	{
		m_strNameID = strTextID;
	}

	public void SetNamePrefix(string strTextID)
	{
		m_strNamePrefixID = strTextID;
	}

	public void SetNameSuffix(string strTextID)
	{
		m_strNameSuffixID = strTextID;
	}

	public ItemSubType	GetSubType()
	{
		return m_subType;
	}

	public void SetSubType(ItemSubType subType)
	{
		m_subType = subType;
	}

	public void SetItemId(string id)
	{
		m_strItemID = id;
	}

	public string GetItemId()
	{
		return m_strItemID;
	}

	public void SetSlot(ItemSlot slot)
	{
		m_eSlot = slot;
	}

	/// <summary>
	/// Looks up the definition for the current slot with no subtype and takes its subtype; the
	/// lookup must return a definition, since its field is read directly.
	/// </summary>
	public void SetNonWeaponSubTypeFromSlot()
	{
		WargearItemDef found = WargearDatabase.GetInstance().FindItemDef(m_eSlot, ItemSubType.None);
		m_subType = found.subType;
	}

	/// <summary>
	/// Builds the name line in the quality colour at size 32, then adds the stats text at size 28
	/// with the flag true. Without stats, only the name line is returned.
	/// </summary>
	public string GetInfoPanelText()
	{
		string colourTag = GetTMProColor(GetQualityColor());
		string sInfoText = colourTag + "<size=32>" + GetFullName() + "\n";

		if(m_Stats != null)
		{
			sInfoText += "<size=28>"	+ m_Stats.GetInfoPanelText(this, true);
		}	

		return sInfoText;
	}
	
	/// <summary>
	/// Asks for the same stats text as the info panel but with the flag false, and returns "?" when
	/// the item has no stats.
	/// </summary>
	public string GetItemStatsText()
	{
		if(m_Stats != null)
		{
			return m_Stats.GetInfoPanelText( this, false );
		}	

		return "?";
	}

	public static string GetTMProColor(Color col)
	{
		return GameText.GetTMProColorTag(col);
	}

	/// <summary>
	/// Indexes s_strItemSlotNameIDs by the slot's numeric value, so that table's order must follow
	/// the ItemSlot enum.
	/// </summary>
	public static string GetSlotName(ItemSlot eSlot) 
	{ 
		return GameText.Get(s_strItemSlotNameIDs[(int)eSlot], false); 
	}

	public static string GetSlotNameStringID(ItemSlot eSlot) 
	{ 
		return (s_strItemSlotNameIDs[(int)eSlot]); 
	}

	/// <summary>
	/// Builds the text ID from the quality's numeric value, e.g. value 2 gives STRI_QUALITY_Q2;
	/// GetQualityStrID returns that same ID without looking it up.
	/// </summary>
	public static string GetQualityName(ItemQuality q)
	{
		return( GameText.Get( string.Format("STRI_QUALITY_Q{0}", (int)q ), false ) );
	}


	public static string GetQualityStrID(ItemQuality q)
	{
		return( string.Format("STRI_QUALITY_Q{0}", (int)q) );
	}

	/// <summary>
	/// Uses the enum member's name, so renaming an ItemSubType member changes the text ID looked
	/// up.
	/// </summary>
	public static string GetNameForWeaponSubtype(ItemSubType subtype)
	{
		return GameText.Get( string.Format("STRI_WEAPONSUBTYPE_{0}", subtype.ToString() ), false );
	}

	public static string GetNameForWeaponSubtypeStringID(ItemSubType subtype)
	{
		return string.Format("STRI_WEAPONSUBTYPE_{0}", subtype.ToString() );
	}

	/// <summary>
	/// Empty for missing stats or a level of 0 or below; otherwise level 12 gives "12" in short
	/// form or "lv 12" in long form.
	/// </summary>
	public string GetLevelText(bool bShort)
	{
		if( m_Stats == null || m_Stats.m_iLevel <= 0)
			return string.Empty;
		
		if( bShort )
			return m_Stats.m_iLevel.ToString();

		return string.Format("lv {0}", m_Stats.m_iLevel.ToString());
	}

	public string GetNameText()
	{
		return GetTMProColor(GetQualityColor()) + GetFullName();
	}

	public string GetNameText_NoColour()
	{
		return GetFullName();
	}

	/// <summary>
	/// Shield has its own text; any slot not listed, such as None, gets the unknown-type text.
	/// </summary>
	public string GetTypeText()
	{
		switch(m_eSlot)
		{
		case ItemSlot.Helm:
		case ItemSlot.Carapace:
		case ItemSlot.Pauldrons:
		case ItemSlot.Chest:
		case ItemSlot.Legs:
			return GameText.Get("STR_ITEMTYPE_ARMOR", false);
		case ItemSlot.Weapon_Gun:
		case ItemSlot.Weapon_Cannon:
		case ItemSlot.Weapon_Carapace:
			return GameText.Get("STR_ITEMTYPE_WEAPON", false);
		case ItemSlot.Weapon_Melee:
			return GameText.Get("STR_ITEMTYPE_MELEEWEAPON", false);
		case ItemSlot.Shield:
			return GameText.Get("STR_ITEMTYPE_SHIELD", false);
		default:
			return GameText.Get("STR_ITEMTYPE_UNKNOWN", false);
		}
	}

	public bool GeneratedHardCurrency()
	{
		const float fChanceOfHardCurrency = 0;
		
		float dice = Random.Range(0f, 1f);

		return dice < fChanceOfHardCurrency;
	}

	public static float GetQualityModifier(ItemQuality quality)
	{
		return k_aGSQualityModifiers[(int)quality];
	}

	/// <summary>
	/// Ignores the slot and returns the global gear-score factor, the same 5 that CalcGearScore
	/// uses.
	/// </summary>
	public static float GetSlotModifier(ItemSlot slot)
	{
		const float globalModifier = k_fGSGlobalModifier;
		return globalModifier;
	}

	public bool IsNew()
	{
		return m_bNew;
	}

	public void SetNew(bool isNew)
	{
		m_bNew = isNew;
	}
	
	public void SetSatisfiesMissionEntryConditions(bool ok)
	{
		m_satisfiesMissionEntryConditions = ok;
	}

	public bool GetSatisfiesMissionEntryConditions()
	{
		return m_satisfiesMissionEntryConditions;
	}

	public void SetCanBeUpgradedToSatisfyEntryConditions(bool ok)
	{
		m_canBeUpgradedToSatisfyEntryConditions = ok;
	}

	public bool CanBeUpgradedToSatisfyEntryConditions()
	{
		return m_canBeUpgradedToSatisfyEntryConditions;
	}
	
	/// <summary>
	/// Acts only while the current count is below GetMaxNumUpgrades. It adds numUpgrades to the
	/// count, then has the item generator apply that many upgrades to this item; at the cap it does
	/// nothing.
	/// </summary>
	public void Upgrade(int numUpgrades = 1)
	{
		if( m_upgrades < GetMaxNumUpgrades() )
		{
			m_upgrades+= numUpgrades;

			GameData.GetInstance().GetItemGenerator().UpgradeItem(this, numUpgrades);
		}
	}

	/// <summary>
	/// Treats every remaining upgrade as one extra level and compares the gear score at that top
	/// level with the target. For example, level 10 with 3 upgrades left and modifier 1.2 reaches
	/// 13 * 5 * 1.2 = 78. The item must have stats.
	/// </summary>
	public bool CanBeUpgradedToGearScore(int targetGearScore)
	{
		int minGearScore = m_Stats.m_iLevel;
		int maxGearScore = minGearScore + GetMaxNumUpgrades() - m_upgrades;

		int maxGS = CalcGearScore(maxGearScore, m_eQuality);

		return maxGS >= targetGearScore;
	}

	/// <summary>
	/// Walks upgrades one at a time from the current count. Each step adds the cost at the current
	/// level and count, raises both by one, and stops when the new level's gear score meets the
	/// target or the cap is reached. E.g. level 10, no upgrades, cap 3, modifier 1.0, target 55:
	/// one step costs CalcUpgradeCost(10, 0, q), level 11 scores 55, so numUpgrades is 1. An
	/// unreachable target returns the cost of all remaining upgrades.
	/// </summary>
	public int GetCostOfUpgradingToGearScore(int targetGearScore, out int numUpgrades)
	{
		int cost = 0;
		int itemUpgrades = m_upgrades;
		int maxItemUpgrades = GetMaxNumUpgrades();
		int testItemLevel = m_Stats.m_iLevel;

		while (itemUpgrades < maxItemUpgrades)
		{
			cost += CalcUpgradeCost(testItemLevel, itemUpgrades, m_eQuality);
			++testItemLevel;
			++itemUpgrades;

			int nextGearScore = CalcGearScore(testItemLevel, m_eQuality);

			// The target is tested only after a step, so whenever an upgrade remains at least one
			// is costed.
			if (nextGearScore >= targetGearScore)
				break;
		}

		numUpgrades = itemUpgrades - m_upgrades;
		return cost;
	}
	
		// Statics
	private static readonly float[] k_aGSQualityModifiers =
	{
		0.6000f, // common
		0.8000f, // reinforced
		1.0000f, // superior
		1.2000f, // masterwork
		1.4000f, // artifact
	};

	/// <summary>
	/// One entry per ItemSlot value in enum order, starting with None at index 0; a slot value past
	/// the last entry makes GetSlotName throw.
	/// </summary>
	private static string[]s_strItemSlotNameIDs =
	{
		"STR_ITEMSLOTNAME_NONE",
		"STR_ITEMSLOTNAME_HELM",
		"STR_ITEMSLOTNAME_CARAPACE",
		"STR_ITEMSLOTNAME_PAULDRONS",
		"STR_ITEMSLOTNAME_CHEST",
		"STR_ITEMSLOTNAME_LEGS",
		"STR_ITEMSLOTNAME_SHIELD",
		"STR_ITEMSLOTNAME_GUN",
		"STR_ITEMSLOTNAME_CANNON",
		"STR_ITEMSLOTNAME_CARAPACEWPN",
		"STR_ITEMSLOTNAME_MELEE",
	};

	/// <summary>
	/// Color32 components from 0 to 255 are converted to Unity's 0 to 1 Color on assignment;
	/// GetTMProColor turns these colours into tag text.
	/// </summary>
	private static Color s_ItemQualityColor_None			= new Color32(200, 200, 200, 255);
	private static Color s_ItemQualityColor_Reinforced	= new Color32(20,   229, 164, 255);
	private static Color s_ItemQualityColor_Superior		= new Color32(65,  200, 255, 255);
	private static Color s_ItemQualityColor_Masterwork	= new Color32(165, 108, 255, 255);
	private static Color s_ItemQualityColor_Artifact		= new Color32(255, 144, 14,  255);
	private static Color s_ItemWarningColour				= new Color32(208, 64,  54,  255);

	public const int NumItemSubTypes = 18;

    // Private
	private ItemSlot m_eSlot	= ItemSlot.None;
	private ItemSubType m_subType = ItemSubType.None;
	private string m_strItemID	= string.Empty;

	private ItemQuality m_eQuality	= ItemQuality.Common;
	private bool m_bEquipped		= false;
	private bool m_bCrate			= false;
	private ItemCrateType m_crateType = ItemCrateType.Invalid;
	/// <summary>
	/// While set, SetAsCrate leaves the name ID alone.
	/// </summary>
	private bool m_bAlreadyGenerated = false;
	private bool m_bNew				= false;
	private int m_upgrades			= 0;
	private bool m_bIsPVPCrate		= false;
	private string m_strNameID		= string.Empty;
	private string m_strNamePrefixID	= string.Empty;
	private string m_strNameSuffixID	= string.Empty;
	private string m_strIcon			= string.Empty;
	private string m_strSetID			= string.Empty;
	private string m_strMainColor		= string.Empty;
	private string m_strSecondaryColor	= string.Empty;
	private ItemPaintState m_ePaintState	= ItemPaintState.Unpainted;
	/// <summary>
	/// Null until the level constructor or a Stats element supplies it. Several getters check for
	/// null, but CreateCopy, HasPVPStats and the upgrade planners read it directly.
	/// </summary>
	private ItemStats m_Stats				= null;
	private bool m_satisfiesMissionEntryConditions = false;
	private bool m_canBeUpgradedToSatisfyEntryConditions = false;

	/// <summary>
	/// Used only by GetSlotModifier; CalcGearScore keeps its own local copy of the value.
	/// </summary>
	private const float k_fGSGlobalModifier = 5;	// GSGlobal
};
