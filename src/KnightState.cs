/*
 * Holds one knight's equipment and paint setup as one slot per item slot, and turns it into combat
 * stats, PvP figures and a base64 XML string. Game data and the inventory fill it through
 * RefreshFromInventoryAndGameData, or DeserialiseFromBase64EncodedXML fills it from a saved
 * string. The paint and livery methods then edit the slots' colours and paint states, and
 * ApplyCustomisationToItems writes them back onto the items. Slot objects are created once in the
 * constructor and shared by the array and the list, so every method edits the same slot instances.
 * Serialising first runs ApplyAutomatedColoring, so it changes weapon slot colours as a side
 * effect.
 */
using System;
using UnityEngine;
using System.Text;
using System.Xml;
using System.Collections.Generic;

public class KnightState
{
	private static PTModuleLog	s_Log = PTModuleLog.Create("KnightState");

	/// <summary>
	/// Indexed by the integer value of ItemSlot. Element 0 is never created and stays null, which
	/// is why nearly every loop starts at 1 and the stat totals check for null.
	/// </summary>
	protected KnightStateSlot[] m_slots;
	/// <summary>
	/// Holds the same slot objects as m_slots, without the empty element 0, so changes made through
	/// either collection show up in both.
	/// </summary>
	private List<KnightStateSlot> m_slotsAsList;

	private string m_knightName = string.Empty;
	
	private int m_level = 1;
	protected string m_currentTrimColor = string.Empty;
	private string m_currentSpecialLivery = string.Empty;
	private string m_currentPattern = string.Empty;
	private string m_currentPatternLayout = string.Empty;
	private string m_currentEmblem = string.Empty;
    /// <summary>
    /// Keeps the last string returned by SerialiseAsBase64EncodedXML. Nothing in this class reads
    /// it back.
    /// </summary>
    private string m_knightStateAsBase64 = string.Empty;
	private KnightModel.MeshType m_knightMesh = KnightModel.MeshType.ImperialKnight;
	private CustomisationPreviewStateInfo m_CustomisationPreviewState;

	public KnightState()
	{
		// The array has one entry per ItemSlot value, so a slot's integer value is its index. Only
		// indices 1 and up get a KnightStateSlot.
		int numSlots = System.Enum.GetValues(typeof(ItemSlot)).Length;
		m_slots = new KnightStateSlot[numSlots];
		m_slotsAsList = new List<KnightStateSlot>();
		for(int ii=1; ii<numSlots; ii++)
		{
			m_slots[ii] = new KnightStateSlot ();
			m_slotsAsList.Add(m_slots[ii]);
		}
		KnightMesh = KnightModel.MeshType.ImperialKnight; // reset to default. it will changed if the equip a special livery
	}

	/// <summary>
	/// Rebuilds the derived fields of stats from scratch. It zeroes the item totals, sums each
	/// equipped item's stats, and scales them by the level's scaling data. Each item's float stats
	/// are cut to int before they are added, so two items with 2.7 strength add 4, not 5. Example:
	/// 50 toughness with fToughnessToPercentage 0.01 and fBaseHPScale 1 gives m_fHPScale 1 × (1 +
	/// 0.5) = 1.5, before any boost consumable multiplies it.
	/// </summary>
	public void RecalcStats(PlayerStats stats)
	{
		stats.m_iItemStrength = 0;
		stats.m_iItemToughness = 0;
		stats.m_iItemCritChance = 0;
		stats.m_iItemCritDamage = 0;

		List<InventoryItem> items = this.GetEquippedItems();
		foreach( InventoryItem item in items)
		{
			ItemStats itemStats = item.GetStats();
			if( itemStats != null )
			{
				stats.m_iItemStrength += (int)itemStats.m_fStrength;
				stats.m_iItemToughness += (int)itemStats.m_fToughness;
				stats.m_iItemCritChance += (int)itemStats.m_fCritChance;
				stats.m_iItemCritDamage += (int)itemStats.m_fCritDamage;
			}
		}

		//	Check all equipped items for item effects and process them....
		ItemEffects itemEffects = ItemEffects.GetInstance();
		// Gets the same equipped list used for the sums above, so item effects are recalculated
		// over the same items.
		itemEffects.RecalcStats(items);

		GameDataLevelling levelling = GameData.GetInstance().GetLevellingData();
		PlayerLevelScaling scaling = levelling.GetPlayerScalingData(this.Level, true);

		stats.m_fHPScale = scaling.fBaseHPScale * (1 + (stats.m_iItemToughness * scaling.fToughnessToPercentage));
		stats.m_fBaseDamageScale = 1 + (stats.m_iItemStrength * scaling.fStrengthToPercentage);

		stats.m_fToughnessAsPercentage = stats.m_iItemToughness * scaling.fToughnessToPercentage;

		if (GameData.GetInstance().GetConsumables().IsCurrentlyActive(EConsumable.BoostKnight))
		{
			stats.m_fHPScale *= CoreValues.Get().Consumables.HPMUL;
			stats.m_fBaseDamageScale *= CoreValues.Get().Consumables.DMGMUL;
		}

		// Crit totals go through ItemStats.GetCritPercentage. The result is a percentage, so it is
		// scaled by 0.01 into a fraction before the level's base crit values are added.
		stats.m_fCritChance = (ItemStats.GetCritPercentage(stats.m_iItemCritChance) * 0.01f) + scaling.fBaseCritChance;
		stats.m_fCritDamage = (ItemStats.GetCritPercentage(stats.m_iItemCritDamage) * 0.01f) + scaling.fBaseCritDamage;

		// Each weapon slot that is empty gives zero damage and ItemSubType.None. Blast radius and
		// shield block values are stored as percentages, so they are scaled by 0.01 here.
		InventoryItem invItem = this.GetEquippedItem(ItemSlot.Weapon_Gun);
		stats.m_fGunDamage = invItem == null ? 0 : invItem.GetStats().m_fWeaponDamage;
		stats.m_gunSubtype = invItem == null ? ItemSubType.None : invItem.GetSubType();

		invItem = this.GetEquippedItem(ItemSlot.Weapon_Cannon);
		stats.m_fCannonDamage = invItem == null? 0 : invItem.GetStats().m_fWeaponDamage;
		stats.m_fCannonBlastRadius = invItem == null? 0:invItem.GetStats().m_fBlastRadius * 0.01f;
		stats.m_cannonSubtype = invItem == null ? ItemSubType.None : invItem.GetSubType();

		invItem = GetEquippedItem(ItemSlot.Weapon_Carapace);
		stats.m_fCarapaceDamage = invItem == null ? 0 : invItem.GetStats().m_fWeaponDamage;
		stats.m_fCarapaceBlastRadius = invItem == null ? 0 : invItem.GetStats().m_fBlastRadius * 0.01f;
		stats.m_carapaceSubtype = invItem == null ? ItemSubType.None : invItem.GetSubType();

		invItem = this.GetEquippedItem(ItemSlot.Weapon_Melee);
		stats.m_fMeleeDamage = invItem == null ? 0 : invItem.GetStats().m_fWeaponDamage;
		stats.m_meleeSubtype = invItem == null ? ItemSubType.None : invItem.GetSubType();

		invItem = this.GetEquippedItem( ItemSlot.Shield );
		stats.m_fShieldBlockValue = invItem == null ? 0 : invItem.GetStats().m_fBlockPercent * 0.01f;
		// With no shield equipped, the block level defaults to 1 and the block value to 0.
		stats.m_iShieldBlockLevel = invItem == null ? 1 : invItem.GetStats().m_iLevel;
	}
	
	/// <summary>
	/// Returns null both for an empty slot and for index 0, which has no slot object.
	/// </summary>
	public InventoryItem GetEquippedItem(ItemSlot slot)
	{
		if(m_slots[(int)slot] != null)
			return (m_slots[(int)slot].Item);
		else
			return null;
	}

	/// <summary>
	/// No null check is made, so asking for slot value 0 returns null.
	/// </summary>
	public KnightStateSlot GetSlot(ItemSlot slot)
	{
		return m_slots[(int)slot];
	}

	/// <summary>
	/// Collects items in slot index order from 1 up and skips empty slots. An empty knight gives an
	/// empty list, never null.
	/// </summary>
	public List<InventoryItem> GetEquippedItems()
	{
		List<InventoryItem> out_itemList = new List<InventoryItem>();
		for(int ii=1; ii<m_slots.Length; ii++)
		{
			if(m_slots[ii].Item != null)
				out_itemList.Add(m_slots[ii].Item);
		}
		return out_itemList;
	}

	public List<KnightStateSlot> GetSlots()
	{
		return m_slotsAsList;
	}

	/// <summary>
	/// Applies sensible generic rule like having the carapace and the acc gun match.
	/// Useful to be called before exporting.
	/// </summary>
	public void ApplyAutomatedColoring()
	{
		// pull out the carapace colour and aply it to the carapace item
		this.CopySlotCustomisation (ItemSlot.Carapace, ItemSlot.Weapon_Carapace);
		// Copies the colours and paint state, but not the set ID. The carapace drives the carapace
		// weapon and gun, and the chest drives the cannon and melee weapon.
		this.CopySlotCustomisation (ItemSlot.Carapace, ItemSlot.Weapon_Gun);
		this.CopySlotCustomisation (ItemSlot.Chest, ItemSlot.Weapon_Cannon);
		this.CopySlotCustomisation (ItemSlot.Chest, ItemSlot.Weapon_Melee);
	}

	/// <summary>
	/// Does nothing if either slot is slot value 0, because that slot object is null.
	/// </summary>
	public void CopySlotCustomisation(ItemSlot from, ItemSlot to)
	{
		KnightStateSlot src = m_slots [(int)from];
		KnightStateSlot dest = m_slots [(int)to];
		if (src!=null && dest!=null) dest.CopyCustomisation (src);
	}


	/// <summary>
	/// Copies only the look: knight-wide colours, pattern, emblem, mesh, and each slot's colours
	/// and paint state. Items, name, level and set IDs stay as they are.
	/// </summary>
	public void CopyCustomisationFrom(KnightState src)
	{
		this.CurrentTrimColor = src.CurrentTrimColor;
		this.CurrentSpecialLivery = src.CurrentSpecialLivery;
		this.CurrentPattern = src.CurrentPattern;
		this.CurrentPatternLayout = src.CurrentPatternLayout;
		this.CurrentEmblem = src.CurrentEmblem;
		this.KnightMesh = src.KnightMesh;
		for (int ii = 1; ii < m_slots.Length; ii++) {	
			m_slots [ii].CopyCustomisation (src.GetSlot( (ItemSlot) ii));
		}
	}

	/// <summary>
	/// Full copy of src. Item references are assigned, not cloned, so both states then point at the
	/// same InventoryItem objects.
	/// </summary>
	public void CopyFrom(KnightState src)
	{
		this.Level = src.Level;
		this.KnightName = src.KnightName;
		this.CurrentTrimColor = src.CurrentTrimColor;
		this.CurrentSpecialLivery = src.CurrentSpecialLivery;
		this.CurrentPattern = src.CurrentPattern;
		this.CurrentPatternLayout = src.CurrentPatternLayout;
		this.CurrentEmblem = src.CurrentEmblem;
		this.KnightMesh = src.KnightMesh;
		this.m_CustomisationPreviewState = src.CustomisationPreviewState;

		for (int ii = 1; ii < m_slots.Length; ii++) {	
			m_slots[ii].CopyFrom( src.GetSlot((ItemSlot)ii));
		}
	}

	/// <summary>
	/// Compares the knight-wide colour fields, then for each slot whether both have an item, and if
	/// so the colours and paint state. Mesh, name, level and set IDs are not compared. Empty slots
	/// on both sides count as equal whatever their colours.
	/// </summary>
	public bool IsCustomisationEqualTo(KnightState other)
	{
		if (this.m_currentTrimColor != other.m_currentTrimColor)				return false;
		if (this.m_currentSpecialLivery != other.m_currentSpecialLivery)		return false;
		if (this.m_currentPattern != other.m_currentPattern)					return false;
		if (this.m_currentPatternLayout != other.m_currentPatternLayout)		return false;
		if (this.m_currentEmblem != other.m_currentEmblem)						return false;

		int numSlots = System.Enum.GetValues(typeof(ItemSlot)).Length;
		for (int ii = 1; ii < numSlots; ii++) 
		{	
			KnightStateSlot src = m_slots [ii];
			KnightStateSlot dest = other.m_slots [ii];
			if (src!=null && dest!=null)
			{
				bool srcHasItem = src.Item != null;
				bool destHasItem = dest.Item != null;
				if(srcHasItem != destHasItem )
				{
					return false;
				}
				if(srcHasItem)
				{
					if(src.PrimaryColor != dest.PrimaryColor )return false;
					if(src.SecondaryColor != dest.SecondaryColor )return false;
					if(src.PaintState != dest.PaintState )return false;
				}
			}
		}
		return true;
	}

	/// <summary>
	/// Pushes each slot's colours, set ID and paint state onto its item. Empty slots are skipped
	/// inside ApplyToItem.
	/// </summary>
	public void ApplyCustomisationToItems()
	{
		for (int ii = 1; ii < m_slots.Length; ii++) 
		{	
			m_slots [ii].ApplyToItem ();
		}
	}

	/// <summary>
	/// Reloads level and name from player data, wipes every slot, then fills the slots of the
	/// inventory's equipped items. If two equipped items report the same slot, the later one in the
	/// list wins.
	/// </summary>
	public void RefreshFromInventoryAndGameData()
	{
		GameData gameData = GameData.GetInstance();
		m_level = gameData.GetPlayerData().GetCurrentLevel();
		m_knightName = gameData.GetPlayerData().GetKnightName();

		// Clear out all the state
		for(int ii=1; ii<m_slots.Length; ii++)
		{
			m_slots[ii].Clear();
		}

		//Repopulate the knight state
		List<InventoryItem> equipped = gameData.GetInventory().GetEquippedItems();
		foreach(InventoryItem item in equipped )
		{
			// The item's own slot value picks the array index, so an item reporting slot value 0
			// would hit the null element.
			int slotIdx = (int)item.GetSlot();
			m_slots[slotIdx].PopulateFromItem( item );
		}
	}

	/// <summary>
	/// An empty id only records the empty livery and changes nothing else. A non-empty id
	/// overwrites the mesh and trim, clears emblem and pattern, and marks every slot SpecialLivery
	/// with the livery's colours, whether or not the slot holds an item.
	/// </summary>
	public void ApplySpecialLivery(string liveryID)
	{
		m_currentSpecialLivery = liveryID;
		if (m_currentSpecialLivery != string.Empty) 
		{
			WargearLiveryData liveryData = WargearDatabase.GetInstance().GetLivery (liveryID);
			// An id the database doesn't know falls back to the fixed livery id below, so
			// liveryData is used without a further null check.
			if(liveryData==null) liveryData = WargearDatabase.GetInstance().GetLivery("LP1");
			KnightMesh = liveryData.KnightModelMeshType;
			m_currentTrimColor = liveryData.m_trimCol;
			m_currentEmblem = string.Empty;
			m_currentPattern = string.Empty;
			m_currentPatternLayout = string.Empty;
			for (int ii = 1; ii < m_slots.Length; ii++) {
				ItemSlot slotId = (ItemSlot)ii;
				KnightStateSlot slotData = m_slots [ii];
				slotData.PaintState = ItemPaintState.SpecialLivery;
				slotData.PrimaryColor = liveryData.m_primaryCol;
				
				// Only these armour slots take the livery's secondary colour. All others get the
				// literal "none", which IsSecondaryColorAssigned treats as not assigned.
				if(slotId == ItemSlot.Carapace || 
				   slotId == ItemSlot.Pauldrons ||
				   slotId == ItemSlot.Chest ||
				   slotId == ItemSlot.Legs ||
				   slotId == ItemSlot.Shield )
				{
					slotData.SecondaryColor = liveryData.m_secondaryCol;
				}
				else{ 
					slotData.SecondaryColor = "none";
				}
			}
		}
	}


	/// <summary>
	/// Turns livery-painted slots back to Unpainted. When paintStateOnly is false it also clears
	/// the livery and emblem, resets trim, and resets those slots' colours to the palette defaults.
	/// In both cases it restores the default mesh and reapplies the automatic weapon colouring.
	/// </summary>
	public void ApplyCustomisableLivery(bool paintStateOnly)
	{
        WargearDatabase wd = WargearDatabase.GetInstance();
        if (paintStateOnly==false)
        {
            CurrentSpecialLivery = string.Empty;
            CurrentTrimColor = wd.GetDefaultColor(WargearColorUsage.Trim);
            CurrentEmblem = string.Empty;
        }

		for (int ii = 1; ii < m_slots.Length; ii++) 
		{	
			KnightStateSlot slotData = m_slots[ii];
			// Slots already Painted or Unpainted keep their colours and state. Only SpecialLivery
			// slots are touched.
			if(slotData.PaintState == ItemPaintState.SpecialLivery) {
                if (paintStateOnly == false)
                {
                    slotData.PrimaryColor = wd.GetDefaultColor(WargearColorUsage.Primary);
                    slotData.SecondaryColor = wd.GetDefaultColor(WargearColorUsage.Secondary);
                }
                slotData.PaintState = ItemPaintState.Unpainted;
			}
		}

		KnightMesh = KnightModel.MeshType.ImperialKnight;
		this.ApplyAutomatedColoring();
	}

	/// <summary>
	/// Only slots that hold an item count, so a livery paint state left on an empty slot is
	/// ignored.
	/// </summary>
	public bool HasSpecialLiveryEquipped()
	{
		for (int ii = 1; ii < m_slots.Length; ii++) 
		{
			KnightStateSlot slotData = m_slots[ii];
			if(slotData.Item != null && slotData.PaintState == ItemPaintState.SpecialLivery)
			{
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Looks up CurrentSpecialLivery, not anything stored on the slot. Returns null when no
	/// equipped slot has a livery paint state.
	/// </summary>
	public WargearLiveryData GetEquippedSpecialLivery()
	{
		for (int ii = 1; ii < m_slots.Length; ii++) 
		{
			KnightStateSlot slotData = m_slots[ii];
			if(slotData.Item != null && slotData.PaintState == ItemPaintState.SpecialLivery)
			{
				return WargearDatabase.GetInstance().GetLivery( CurrentSpecialLivery);
			}
		}
		return null;
	}


	/// <summary>
	/// Empty slots are skipped, so a knight with no items counts as fully liveried. IsFullyPainted
	/// below behaves the same way.
	/// </summary>
	public bool IsFullyLiveried()
	{
		for (int ii = 1; ii < m_slots.Length; ii++) 
		{
			KnightStateSlot slotData = m_slots[ii];
			if(slotData.Item != null && slotData.PaintState != ItemPaintState.SpecialLivery)
			{
				return false;
			}
		}
		return true;
	}

	public bool IsFullyPainted()
	{
		for (int ii = 1; ii < m_slots.Length; ii++) 
		{
			KnightStateSlot slotData = m_slots[ii];
			if(slotData.Item != null && slotData.PaintState != ItemPaintState.Painted)
			{
				return false;
			}
		}
		return true;		
	}

	/// <summary>
	/// Slot value 0 means every slot. Only Unpainted slots with an item become Painted, so livery
	/// slots keep their state. The mesh always goes back to ImperialKnight.
	/// </summary>
	public void MarkAsPainted(ItemSlot slot)
	{
		for (int ii = 1; ii < m_slots.Length; ii++) 
		{
			KnightStateSlot slotData = m_slots[ii];
			ItemSlot tgtSlot = (ItemSlot)ii;
			if(slotData.Item != null && 
			   ( tgtSlot == slot || ((int)slot==0) )
			   )
			{
				if(slotData.PaintState == ItemPaintState.Unpainted)
					slotData.PaintState = ItemPaintState.Painted;
			}
		}		
		this.KnightMesh = KnightModel.MeshType.ImperialKnight;
	}

	/// <summary>
	/// Unlike the secondary setter, this one also writes slots with no item. A null colour stores
	/// an empty id. Slot value 0 applies the colour to all slots.
	/// </summary>
	public void SetPrimaryColor( ItemSlot slot, WargearColor col )
	{
		for (int ii = 1; ii < m_slots.Length; ii++)
		{
			KnightStateSlot slotData = m_slots[ii];
			ItemSlot tgtSlot = (ItemSlot)ii;
			if(( tgtSlot == slot || ((int)slot==0) ) )
			{
				slotData.PrimaryColor = (col==null ? string.Empty : col.m_id);
				if(slotData.PaintState == ItemPaintState.Unpainted)
					slotData.PaintState = ItemPaintState.Painted;
			}
		}
		KnightMesh = KnightModel.MeshType.ImperialKnight;
	}


	/// <summary>
	/// Looks at the primary colour across the matching equipped slots. It returns null if they
	/// differ or if the shared id is empty. Example: the chest and legs both "red" gives red, but
	/// "red" and "blue" gives null.
	/// </summary>
	public WargearColor GetCurrentPrimaryColor( ItemSlot slot)
	{
		string primary = null;
		bool noMatch = false;
		for (int ii = 1; ii < m_slots.Length; ii++)
		{
			KnightStateSlot slotData = m_slots[ii];
			ItemSlot tgtSlot = (ItemSlot)ii;
			if(slotData.Item != null && 
			   ( tgtSlot == slot || ((int)slot==0) )
			   )
			{
				if(primary == null) { primary = slotData.PrimaryColor; }
				else if( primary != slotData.PrimaryColor) { noMatch = true;}
			}
		}
		// An empty id means no colour was chosen, so it is reported as no colour rather than
		// looked up.
		if( noMatch || primary==string.Empty) 
			return null;
		else
		{
			return WargearDatabase.GetInstance().GetWargearColor(WargearColorUsage.Primary ,primary);
		}
	}

	/// <summary>
	/// Only slots that hold an item are changed. Slot value 0 means all slots. Unpainted slots
	/// become Painted.
	/// </summary>
	public void SetSecondaryColor( ItemSlot slot, WargearColor col )
	{
		for (int ii = 1; ii < m_slots.Length; ii++)
		{
			KnightStateSlot slotData = m_slots[ii];
			ItemSlot tgtSlot = (ItemSlot)ii;
			if(slotData.Item != null && 
			   ( tgtSlot == slot || ((int)slot==0) )
			   )
			{
				slotData.SecondaryColor = (col==null ? string.Empty : col.m_id);
				if(slotData.PaintState == ItemPaintState.Unpainted)
					slotData.PaintState = ItemPaintState.Painted;
			}
		}
		this.KnightMesh = KnightModel.MeshType.ImperialKnight;
	}
	
	
	/// <summary>
	/// Same rule as GetCurrentPrimaryColor, but for the secondary colour and palette.
	/// </summary>
	public WargearColor GetCurrentSecondaryColor( ItemSlot slot)
	{
		string secondary = null;
		bool noMatch = false;
		for (int ii = 1; ii < m_slots.Length; ii++)
		{
			KnightStateSlot slotData = m_slots[ii];
			ItemSlot tgtSlot = (ItemSlot)ii;
			if(slotData.Item != null && 
			   ( tgtSlot == slot || ((int)slot==0) )
			   )
			{
				if(secondary == null) { secondary = slotData.SecondaryColor; }
				else if( secondary != slotData.SecondaryColor) { noMatch = true;}
			}
		}
		if( noMatch || secondary==string.Empty)
		{
			return null;
		}
		else
		{
			return WargearDatabase.GetInstance().GetWargearColor(WargearColorUsage.Secondary ,secondary);
		}
	}

	/// <summary>checks if a secondary has been assigned to ANY slot
	/// This is largely used on customisation to copy up colors across slots </summary>
	public bool IsSecondaryColorAssigned()
	{
		for (int ii = 1; ii < m_slots.Length; ii++)
		{
			KnightStateSlot slotData = m_slots[ii];
			ItemSlot tgtSlot = (ItemSlot)ii;
			// A slot counts only if it has an item, is an armour slot, is Painted, and has a
			// secondary id that is neither empty nor the livery marker "none".
			if(slotData.Item != null && IsCustomisableSlot(tgtSlot) &&
			   slotData.SecondaryColor!=string.Empty && slotData.SecondaryColor!="none" &&
			   slotData.PaintState == ItemPaintState.Painted)
			   return true;
		}
		return false;
	}

	/// <summary>
	/// The helm and the four weapon slots are not customisable here. Every other slot value,
	/// including ones added later, counts as customisable.
	/// </summary>
	private bool IsCustomisableSlot( ItemSlot slot )
	{
		if(slot == ItemSlot.Helm) return false;
		if(slot == ItemSlot.Weapon_Cannon) return false;
		if(slot == ItemSlot.Weapon_Carapace) return false;
		if(slot == ItemSlot.Weapon_Gun) return false;
		if(slot == ItemSlot.Weapon_Melee) return false;
		return true;
	}

	/// <summary>
	/// Falls back to the first trim palette entry when the stored id doesn't match any palette
	/// colour.
	/// </summary>
	public WargearColor GetCurrentTrimColor()
	{
		List<WargearColor> trimColors = WargearDatabase.GetInstance().GetPalette(WargearColorUsage.Trim);
		for(int ii=0;ii<trimColors.Count;ii++)
		{
			if(trimColors[ii].m_id == CurrentTrimColor) { return trimColors[ii];}
		}
		return trimColors[0];
	}

	public string KnightName {
		get {
			return m_knightName;
		}
		set {
			m_knightName = value;
		}
	}

	public int Level {
		get {
			return m_level;
		}
		set {
			m_level = value;
		}
	}

	public string CurrentTrimColor {
		get {
			return m_currentTrimColor;
		}
		set {
			m_currentTrimColor = value;
		}
	}

	public string CurrentSpecialLivery {
		get {
			return m_currentSpecialLivery;
		}
		set {
			m_currentSpecialLivery = value;
		}
	}

	public string CurrentPattern {
		get {
			return m_currentPattern;
		}
		set {
			m_currentPattern = value;
		}
	}

	public string CurrentPatternLayout {
		get {
			return m_currentPatternLayout;
		}
		set {
			m_currentPatternLayout = value;
		}
	}

	public string CurrentEmblem {
		get {
			return m_currentEmblem;
		}
		set {
			m_currentEmblem = value;
		}
	}

	public KnightModel.MeshType KnightMesh {
		get {
			return m_knightMesh;
		}
		set {
			m_knightMesh = value;
		}
	}

	public CustomisationPreviewStateInfo CustomisationPreviewState {
		get {
			return m_CustomisationPreviewState;
		}
		set {
			m_CustomisationPreviewState = value;
		}
	}

	/// <summary>
	/// Writes one root element with a Knight child, a Customisation child and one Slot child per
	/// equipped-slot index. The result is UTF-8 encoded and base64 encoded.
	/// DeserialiseFromBase64EncodedXML reads this same layout back.
	/// </summary>
	public string SerialiseAsBase64EncodedXML()
	{
		// Apply coloring doesn't really belong here - old legacy thing from WA
		this.ApplyAutomatedColoring();

		// This is the standard serialiser that save player profiles down.
		// its the same serialisation method as the GameData serialisation
		// 
		XmlDocument doc = new System.Xml.XmlDocument();
		XmlElement root = doc.CreateElement("KnightState");
		doc.AppendChild(root);

		// Create an XML element of Node Knight - to represent this knight
		XmlElement nodeKnight = doc.CreateElement("Knight");
		root.AppendChild(nodeKnight);
		nodeKnight.SetAttribute( "displayName", this.KnightName);
		XmlUtil.SetInt( nodeKnight, "level", this.Level );

		XmlElement nodeCustomisation = doc.CreateElement("Customisation");
		root.AppendChild(nodeCustomisation);
		nodeCustomisation.SetAttribute( "currentTrimColor", m_currentTrimColor );
		nodeCustomisation.SetAttribute( "currentSpecialLivery", m_currentSpecialLivery );
		nodeCustomisation.SetAttribute( "currentPattern", m_currentPattern );
		nodeCustomisation.SetAttribute( "currentPatternLayout", m_currentPatternLayout );
		nodeCustomisation.SetAttribute( "currentEmblem", m_currentEmblem );
		nodeCustomisation.SetAttribute( "knightModelMesh", KnightMesh.ToString() );

		// Slot indices above Weapon_Melee are not written, so they are lost on a round trip.
		int numSlots = (int)ItemSlot.Weapon_Melee + 1; // the slots a knight equips (not Named, a crate's)
		for (int ii = 1; ii < numSlots; ii++) 
		{	
			KnightStateSlot srcKnightSlot = m_slots [ii];
			XmlElement nodeSlot = doc.CreateElement("Slot");
			nodeSlot.SetAttribute( "id", ((ItemSlot)ii).ToString() );
			root.AppendChild(nodeSlot);

			// An empty slot still writes its Slot element and colour attributes, just with no Item
			// child.
			if(srcKnightSlot.Item != null )
			{
				XmlElement nodeItem = doc.CreateElement("Item");
				nodeSlot.AppendChild(nodeItem);
				srcKnightSlot.Item.SaveToXml(doc, nodeItem );
			}
			// Save the Customisation - similar to get/set customisation data.
			nodeSlot.SetAttribute( "primaryColor", srcKnightSlot.PrimaryColor);
			nodeSlot.SetAttribute( "secondaryColor", srcKnightSlot.SecondaryColor);
			nodeSlot.SetAttribute( "setID", srcKnightSlot.SetID);
			nodeSlot.SetAttribute( "paintState", srcKnightSlot.PaintState.ToString());
		}

		// then, finally, encode the XML as base64 to create the string.
		byte[] encData_byte = System.Text.Encoding.UTF8.GetBytes(doc.OuterXml);
		m_knightStateAsBase64 = Convert.ToBase64String(encData_byte);		
		return m_knightStateAsBase64;
	}


	/// <summary>
	/// Returns false for bad base64, bad XML, a missing element, a bad slot id, an item that won't
	/// load, or a required slot left empty. Fields are written as parsing goes, so a false return
	/// can leave this state partly overwritten.
	/// </summary>
	public bool DeserialiseFromBase64EncodedXML(string knightProfileAsBase64EncodedXML)
	{
		// load up the state encoded in the xml
		string xmlStr = string.Empty;
		try
		{
			// reverse what we did in the serialisation process above
			byte[] decodedDataAsBytes = System.Convert.FromBase64String(knightProfileAsBase64EncodedXML);
	    	xmlStr = System.Text.Encoding.UTF8.GetString(decodedDataAsBytes);
		}
		catch(System.Exception)
		{
		    return false;
		}

		XmlDocument doc = new System.Xml.XmlDocument();
		// With no resolver, the parser fetches no external DTDs or entities named in the loaded
		// text.
		doc.XmlResolver = null;
		try
		{
			doc.LoadXml(xmlStr);
		}
		catch(System.Exception)
		{
			return false;
		}
		
		#region Load the KnightProfile from the serialized XML
		// XPath is relative to the document, so this finds the root element written by the
		// serialiser.
		XmlNode rootNode = doc.SelectSingleNode("KnightState");
		if (rootNode == null)
		{
			return false;
		}
		int numSlots = (int)ItemSlot.Weapon_Melee + 1; // the slots a knight equips (not Named, a crate's)
		XmlElement knightElement = rootNode.SelectSingleNode("Knight") as XmlElement;
		XmlElement customisationElement = rootNode.SelectSingleNode("Customisation") as XmlElement;
		if(knightElement == null || customisationElement == null ) return false; // cant load without the knight and customisation elements
		
		// A missing name falls back to the player's default name, and a missing level falls back
		// to 1.
		this.m_knightName = XmlUtil.GetString( knightElement, "displayName", GameData.GetInstance().GetPlayerData().GetDefaultKnightName());
		this.m_level = XmlUtil.GetInt( knightElement, "level", 1);
		m_currentTrimColor = XmlUtil.GetString( customisationElement, "currentTrimColor", string.Empty);
		m_currentSpecialLivery = XmlUtil.GetString( customisationElement, "currentSpecialLivery", string.Empty);
		m_currentPattern = XmlUtil.GetString( customisationElement, "currentPattern", string.Empty);
		m_currentPatternLayout = XmlUtil.GetString( customisationElement, "currentPatternLayout", string.Empty);
		m_currentEmblem = XmlUtil.GetString( customisationElement, "currentEmblem", string.Empty);

		// Chooses the mesh in this order: the saved mesh name, then the older hasChaosKnightLivery
		// flag, then the mesh of the saved special livery. If none apply it stays ImperialKnight.
		// A mesh name that doesn't parse fails the whole load.
		string knightMeshAsString = XmlUtil.GetString( customisationElement, "knightModelMesh", string.Empty);
		KnightModel.MeshType knightMesh = KnightModel.MeshType.ImperialKnight;
		if(!string.IsNullOrEmpty(knightMeshAsString))
		{
			try
			{
				knightMesh = (KnightModel.MeshType)System.Enum.Parse(typeof(KnightModel.MeshType), knightMeshAsString);
			}
			catch(System.Exception)
			{
				return false;
			}
		}
		else
		{
			// hack here for before we saved off a mesh type
			string hasChaosKnightLivery = XmlUtil.GetString( customisationElement, "hasChaosKnightLivery", string.Empty);
			// The flag counts only when it reads "true" in any letter case. Any other non-empty
			// value keeps the default mesh and skips the livery lookup.
			if(!string.IsNullOrEmpty( hasChaosKnightLivery ))
			{
				if(hasChaosKnightLivery.ToLower().Equals("true"))
				{
					knightMesh = KnightModel.MeshType.ChaosKnight;
				}
			}
			else if(!string.IsNullOrEmpty(m_currentSpecialLivery))
			{
				WargearLiveryData liveryData = WargearDatabase.GetInstance().GetLivery (m_currentSpecialLivery);
				if(liveryData!=null)
				{
					knightMesh = liveryData.KnightModelMeshType;
				}
			}
		}
		KnightMesh = knightMesh;

		// Slots with no Slot element in the XML are not cleared, so they keep whatever item they
		// held before this call.
		XmlNodeList slotNodes = rootNode.SelectNodes("Slot");
		if(slotNodes == null || slotNodes.Count == 0)  return false; // cant load anything without the item list
		
		foreach(XmlNode childNode in slotNodes )
		{
			XmlElement slotElement = childNode as XmlElement;
			// A missing or unknown id gives None and ends the load with false.
			ItemSlot slotId = XmlUtil.GetEnum<ItemSlot>( slotElement, "id", ItemSlot.None );
			if(slotId == ItemSlot.None)  return false; // bad slot id... probably not a PD file at all
			
			// Only the item is reset here. The colours are overwritten from attributes below, with
			// empty-string and Unpainted defaults.
			KnightStateSlot slot = m_slots[(int)slotId];
			slot.Item = null; // clear the slot. we'll set it to something later.
			
			// check if we have an item to set in this slot.
			XmlElement itemElement = childNode.SelectSingleNode("Item") as XmlElement;
			if(itemElement != null )
			{
				InventoryItem item = new InventoryItem();
				try
				{
					if(item.LoadFromXml( itemElement)==false )
					{
						// cant load the item.... knight is bad...
						return false;
					}
					slot.Item = item;
				}
				catch(System.Exception)
				{
					return false;
				}
			}
			else if(slotId != ItemSlot.Weapon_Carapace)
			{
				// only the carapace can be left blank by choice. If no item specified in a slot - its an invalid deserialisation					
				return false;
			}
			// Apply the customisation
			slot.PrimaryColor = XmlUtil.GetString( slotElement, "primaryColor", string.Empty );
			// Missing colour or set attributes load as empty strings, and a missing paint state
			// loads as Unpainted.
			slot.SecondaryColor = XmlUtil.GetString( slotElement, "secondaryColor", string.Empty );
			slot.SetID = XmlUtil.GetString( slotElement, "setID", string.Empty );
			slot.PaintState = XmlUtil.GetEnum<ItemPaintState>( slotElement, "paintState", ItemPaintState.Unpainted );
		}

		// have we got items for all required slots
		for (int ii = 1; ii < numSlots; ii++) 
		{
			// Checks the final state of every equipped-slot index, including ones set before this
			// call, so one left empty fails the load. Weapon_Carapace is the only slot allowed to
			// be empty.
			if(m_slots [ii].Item == null && ii != (int)ItemSlot.Weapon_Carapace)
			{
				return false;
			}
		}		
		#endregion

		return true;
	}

	/// <summary>
	/// Calculates the total gear score
	/// </summary>
	/// <returns>The total gear score</returns>
	public int CalcTotalGearScore()
	{
		// Walks the raw array, so the null element 0 is skipped by the null check.
		int totalScore = 0;
		foreach( KnightStateSlot slot in m_slots )
		{
			if( slot != null && slot.m_item != null )
			{
				totalScore += slot.m_item.CalcGearScore();
			}
		}
		return totalScore;
	}

	/// <summary>
	/// Starts from 1.0 and adds each item's value. Example: two items giving 0.1 and 0.05 give
	/// 1.15.
	/// </summary>
	public float CalcTotalMultiplayerOpponentDmgMultiplier()
	{
		float totalScore = 1.0f;
		foreach( KnightStateSlot slot in m_slots )	
		{
			if( slot != null && slot.m_item != null )
			{
				totalScore += slot.m_item.GetMultiplayerOpponentDmgMultiplier();
			}
		}
		return totalScore;
	}
	
	public float CalcTotalMultiplayerOpponentDmgResistance()
	{
		float totalScore = 1.0f;
		foreach( KnightStateSlot slot in m_slots )
		{
			if( slot != null && slot.m_item != null )
			{
				totalScore += slot.m_item.GetMultiplayerOpponentDmgResist();
			}
		}
		return totalScore;
	}
	
	public float CalcTotalMultiplayerFuryMeterBuildupMultiplier()
	{
		float totalScore = 1.0f;
		foreach( KnightStateSlot slot in m_slots )
		{
			if( slot != null && slot.m_item != null )
			{
				totalScore += slot.m_item.GetMultiplayerFuryBuildupMultiplier();
			}
		}
		return totalScore;
	}
	
	public float CalcTotalMultiplayerFuryMeterBuildupResistance()
	{
		// Unlike the three totals above, this one starts from 0, so with no items it returns 0
		// instead of 1.
		float totalScore = 0.0f;
		foreach( KnightStateSlot slot in m_slots )
		{
			if( slot != null && slot.m_item != null )
			{
				totalScore += slot.m_item.GetMultiplayerFuryBuildupResistance();
			}
		}
		return totalScore;
	}

	/// <summary>
	/// Gets the PVP damage type stats cumulatively from the equipment.
	/// </summary>
	/// <returns>The PVP damage type stats cumulatively from equipment.</returns>
	public float[] GetPVPStatsPercentages()
	{
		// Returns the four PvP stat sums in a fixed order: opponent damage multiplier, opponent
		// damage resistance, fury buildup multiplier and fury buildup resistance.
		// GetPVPStatsSpread relies on that order.
		float OppDamMult       = 0.0f;
		float OppDmgResist     = 0.0f;
		float FuryBuildupMult  = 0.0f;
		float FuryBuildupResist= 0.0f;

		foreach( KnightStateSlot slot in m_slotsAsList )
		{
			if( slot.Item != null )
			{
				ItemStats itemStats = slot.Item.GetStats();
				OppDamMult        += itemStats.GetValue( ItemStats.StatID.PVPOpponentDmgMult, slot.Item );
				OppDmgResist      += itemStats.GetValue( ItemStats.StatID.PVPOpponentDmgResist, slot.Item );
				FuryBuildupMult   += itemStats.GetValue( ItemStats.StatID.PVPFuryBuildupMult, slot.Item );
				FuryBuildupResist += itemStats.GetValue( ItemStats.StatID.PVPFuryBuildupResist, slot.Item );
			}
		}
		return new float[] { OppDamMult, OppDmgResist, FuryBuildupMult, FuryBuildupResist };
	}

	/// <summary>
	/// Turns four stat totals into shares that add up to 1. Each share is squeezed into 0.05 to
	/// 0.85 so none is zero. Example: [10, 30, 0, 0] has total 40, giving 0.25, 0.75, 0, 0, then
	/// 0.25, 0.65, 0.05, 0.05. The array must have at least four entries, and only the first four
	/// are used in the result.
	/// </summary>
	public float[] GetPVPStatsSpread( float[] statsPercentages)
	{
		float totalSum = 0;
		for( int i=0; i<statsPercentages.Length;i++)
		{
			totalSum += statsPercentages[i];
		}
		float OppDamMultSpread = 0;
		float OppDmgResistSpread = 0;
		float FuryBuildupMultSpread = 0;
		float FuryBuildupResistSpread = 0;

		// A total of zero or less leaves every share at zero, which the next branch then spreads
		// evenly.
		if( totalSum > 0 )
		{
			OppDamMultSpread = statsPercentages[0]/totalSum;
			OppDmgResistSpread = statsPercentages[1]/totalSum;
			FuryBuildupMultSpread = statsPercentages[2]/totalSum;
			FuryBuildupResistSpread = statsPercentages[3]/totalSum;
		}
		if( OppDamMultSpread==0 && 
			OppDmgResistSpread==0  && 
			FuryBuildupMultSpread==0 && 
			FuryBuildupResistSpread==0 )
		{
            // spread out evenly
            OppDamMultSpread =0.25f;
            OppDmgResistSpread =0.25f;
            FuryBuildupMultSpread =0.25f;
            FuryBuildupResistSpread =0.25f;            
		}
        else
        {
            // add a min value to all 
            OppDamMultSpread      = (OppDamMultSpread      *0.8f)+0.05f;
            OppDmgResistSpread    = (OppDmgResistSpread    *0.8f)+0.05f;
            FuryBuildupMultSpread = (FuryBuildupMultSpread *0.8f)+0.05f;
            FuryBuildupResistSpread=(FuryBuildupResistSpread*0.8f)+0.05f;            
        }

		return new float[] { OppDamMultSpread, OppDmgResistSpread, FuryBuildupMultSpread, FuryBuildupResistSpread };
	}
}

/// <summary>
/// Holds one equipment slot's item reference and its customisation: two colour ids, a set ID and a
/// paint state. KnightState reads and writes it, and ApplyToItem copies it onto the item.
/// </summary>
public class KnightStateSlot 
{
	public InventoryItem m_item;
	private ItemPaintState m_ePaintState;
	private string m_colA = string.Empty;
	private string m_colB= string.Empty;
	private string m_strSetID= string.Empty;
	
	public KnightStateSlot() {}
	/// <summary>
	/// Returns the slot to its new state: no item, empty colours and set ID, Unpainted.
	/// </summary>
	public void Clear()
	{
		m_item = null;
		m_colA = string.Empty;
		m_colB = string.Empty;
		m_strSetID = string.Empty;
		m_ePaintState = ItemPaintState.Unpainted;
	}
	
	/// <summary>
	/// Takes colours, set ID and paint state from the item itself. The item must not be null.
	/// </summary>
	public void PopulateFromItem(InventoryItem itm)
	{
		Item = itm;
		PrimaryColor = itm.GetMainColor();
		SecondaryColor = itm.GetSecondaryColor();
		SetID = itm.GetSetID();
		PaintState = itm.GetPaintState();
	}

	/// <summary>
	/// The reverse of PopulateFromItem. An empty slot is left untouched.
	/// </summary>
	public void ApplyToItem()
	{
		if(m_item != null)
		{
			m_item.SetMainColor(this.PrimaryColor);
			m_item.SetSecondaryColor(this.SecondaryColor);
			m_item.SetSetID( this.SetID);
			m_item.SetPaintState( this.PaintState );
		}
	}

	public void CopyCustomisation(KnightStateSlot src)
	{
		this.PrimaryColor = src.PrimaryColor;
		this.SecondaryColor= src.SecondaryColor;
		this.PaintState = src.PaintState;
		// dont copy setID - its per slot.
	}


	/// <summary>
	/// Copies the set ID too, unlike CopyCustomisation. The item reference is shared, not cloned.
	/// </summary>
	public void CopyFrom(KnightStateSlot src)
	{
		this.Item = src.Item;
		this.PrimaryColor = src.PrimaryColor;
		this.SecondaryColor= src.SecondaryColor;
		this.PaintState = src.PaintState;
		this.SetID = src.SetID;
	}

	public InventoryItem Item {
		get {
			return m_item;
		}
		set {
			m_item = value;
		}
	}
	public string PrimaryColor {
		get {
			return m_colA;
		}
		set {
			m_colA = value;
		}
	}
	public string SecondaryColor {
		get {
			return m_colB;
		}
		set {
			m_colB = value;
		}
	}
	public string SetID {
		get {
			return m_strSetID;
		}
		set {
			m_strSetID = value;
		}
	}
	public ItemPaintState PaintState {
		get {
			return m_ePaintState;
		}
		set {
			m_ePaintState = value;
		}
	}
}
