/*
 * Holds the game's wargear catalogue as a single ScriptableObject asset: the sets and their item
 * names, the liveries, colour palettes, emblems, shared textures and materials, plus two static
 * tables of item and attachment definitions. GetInstance loads the asset from Resources once and
 * caches it. The private scan methods fill m_sets and m_liveries from a scene hierarchy, and the
 * lookup, selection and sorting methods then read those lists. Colour gradients are built on
 * demand and kept in a 16-slot least-recently-used cache. UpdateItemSubTypeUnlocking writes unlock
 * flags into the shared static item table, so GetUnlockedItemSubTypes only reflects them after it
 * has run.
 */
using UnityEngine;
using System.Collections.Generic;

public class WargearDatabase : ScriptableObject
{
	/// <summary>
	/// GetInstance joins the resource path and asset name into "Wargear/WargearDatabase" for
	/// Resources.Load.
	/// </summary>
	const string k_strWargearDatabaseAssetName = "WargearDatabase";
	const string k_strWargearDatabaseResourcePath = "Wargear";
	const string k_strWargearDatabaseAssetPath = "BravaDex/Wargear/Resources/Wargear";

	/// <summary>
	/// ResourcePath constants are relative to a Resources folder and carry no extension, as
	/// Resources.Load expects. AssetPath constants start at the project's Assets folder.
	/// </summary>
	const string k_strWargearItemResourcePath = "Wargear/WargearItems";
	const string k_strWargearItemAssetPath = "Assets/BravaDex/Wargear/Resources/Wargear/WargearItems";
	const string k_strWargearLiveryResourcePath = "Wargear/Liveries";
	const string k_strWargearLiveryAssetPath = "Assets/Bravadex/Wargear/Resources/Wargear/Liveries";
	const string k_strWargearEmblemsResourcePath = "Wargear/Emblems";
	const string k_strWargearEmblemsAssetPath = "Assets/Bravadex/Wargear/Resources/Wargear/Emblems";
	const string k_strWargearItemTextureResourcePath = "Wargear/ItemTextures";
	const string k_strWargearItemTextureAssetPath = "Assets/Bravadex/Wargear/Resources/Wargear/ItemTextures";
	const string k_strWargearAssetPath = "Assets/Bravadex/Wargear/Resources/Wargear";

	/// <summary>
	/// Shared textures and materials, serialized into the asset and exposed through the properties
	/// further down.
	/// </summary>
	[SerializeField]
	protected Texture2D m_checkerboardTexture;
	[SerializeField]
	protected Texture2D m_plainBlackTexture;
	[SerializeField]
	protected Material m_simpleBlitMtl;
	[SerializeField]
	protected Material m_maskedColourizeMtl;
	[SerializeField]
	protected Material m_emblemsAndPatternMtl;

	/// <summary>
	/// Filled by AddSet. Each entry's m_items holds item GameObject names, which SelectValidSet
	/// matches against item definition ids by substring.
	/// </summary>
	[SerializeField]
	protected List<WargearSetData>		m_sets = new List<WargearSetData>();
	[SerializeField]
	protected List<WargearLiveryData>	m_liveries = new List<WargearLiveryData>();
	/// <summary>
	/// One material list per knight mesh, indexed by ItemSlot value. GetItemSlotMaterials rebuilds
	/// a list whenever its length differs from the number of ItemSlot values.
	/// </summary>
	[SerializeField]
	protected List<Material>			m_itemSlotMaterials = new List<Material>();
	[SerializeField]
	protected List<Material>			m_chaosknightItemSlotMaterials = new List<Material>();
	[SerializeField]
	protected List<Material>			m_questorisKnightItemSlotMaterials = new List<Material>();
	/// <summary>
	/// The three palettes that GetPalette returns for Primary, Trim and Secondary usage.
	/// </summary>
	[SerializeField]
	protected List<WargearColor>		m_colorsPrimary = new List<WargearColor>();
	[SerializeField]
	protected List<WargearColor>		m_colorsTrim = new List<WargearColor>();
	[SerializeField]
	protected List<WargearColor>		m_colorsSecondary = new List<WargearColor>();

	[SerializeField]
	protected List<WargearTextureListEntry> m_emblemOverlays = new List<WargearTextureListEntry>();

	/// <summary>
	/// Set on the first successful GetInstance call and reused by every later call.
	/// </summary>
	static WargearDatabase s_Instance = null;

	/// <summary>
	/// A cached gradient keyed by colour id together with usage, so the same id in two palettes
	/// gets two entries. lastUsed drives eviction.
	/// </summary>
	class GradientCacheEntry {
		public string id;
		public WargearColorUsage usage;
		public Texture2D	gradient;
		public System.DateTime lastUsed;
	}

	/// <summary>
	/// Slots stay null until AddToGradientCache first fills them. After that, the slot with the
	/// oldest lastUsed is overwritten.
	/// </summary>
	GradientCacheEntry[] m_gradientCache = new GradientCacheEntry[16];

	PTRandom m_SeededRandom;

	/// <summary>
	/// The set name is used as both the folder and the file prefix. For example, set "WT1" and item
	/// "Chainsword" give "Wargear/WargearItems/WT1/WT1_Chainsword" for loading. With
	/// bPrefabSavePath they give the Assets-rooted path ending in "WT1_Chainsword.prefab".
	/// </summary>
	public static string GetWargearItemPrefabFilename(string setName, string itemID, bool bPrefabSavePath = false) {
		string assetToLoad = bPrefabSavePath ? string.Format("{0}/{1}/{2}_{3}.prefab",k_strWargearItemAssetPath, setName, setName, itemID):
			string.Format("{0}/{1}/{2}_{3}",k_strWargearItemResourcePath, setName, setName, itemID);
		return assetToLoad;
	}
	public static string GetWargearLiveryResourceFileName(string relativeFileName) {
		return string.Format("{0}/{1}",k_strWargearLiveryResourcePath, relativeFileName);
	}
	public static string GetWargearLiveryBaseAssetPath() {
		return k_strWargearLiveryAssetPath;
	}
	public static string GetWargearEmblemsBaseAssetPath() {
		return k_strWargearEmblemsAssetPath;
	}
	public static string GetWargearItemTextureBaseAssetPath() {
		return k_strWargearItemTextureAssetPath;
	}
	public static string GetWargearLiveryBaseResourcePath() {
		return k_strWargearLiveryResourcePath;
	}
	public static string GetWargearEmblemsBaseResourcePath() {
		return k_strWargearEmblemsResourcePath;
	}
	public static string GetWargearItemTextureBaseResourcePath() {
		return k_strWargearItemTextureResourcePath;
	}

	public static WargearDatabase GetInstance() {
		// ReferenceEquals skips Unity's overloaded null test, so only a genuinely null reference
		// triggers a load. If the load or the cast fails, s_Instance stays null and the next call
		// tries again.
		if (System.Object.ReferenceEquals(s_Instance, null)) {
			s_Instance = Resources.Load(WargearDatabase.k_strWargearDatabaseResourcePath + "/" + WargearDatabase.k_strWargearDatabaseAssetName) as WargearDatabase;
		}

		return s_Instance;
	}

	public int GetNumSets()
	{
		return m_sets.Count;
	}

	/// <summary>
	/// Item names are counted per set, so a name listed in two sets is counted twice.
	/// </summary>
	public int GetNumItems()
	{
		int count = 0;
		foreach(WargearSetData wgs in m_sets) {
			count += wgs.m_items.Count;
		}
		return count;
	}

	public int GetNumLiveries()
	{
		return m_liveries.Count;
	}

	public WargearAttachmentDef[] GetAttachmentDefs()
	{
		return s_AttachmentDefs;
	}

	/// <summary>
	/// Order matters: GetItemDef indexes this array by casting an ItemSubType, and
	/// UpdateItemSubTypeUnlocking treats index 0 as the Chainsword entry. Livery items carry pixel
	/// rects whose extents reach 1024, such as Shield at x 850 + 174 and Carapace at y 414 + 610.
	/// The other items carry Rect(0, 0, 1, 1). Because the array is static, unlock flags written
	/// into it are shared by every caller.
	/// </summary>
	static WargearItemDef[] s_ItemDefs = new WargearItemDef[] {
		new WargearItemDef(
			"Chainsword", ItemSlot.Weapon_Melee, ItemSubType.Chainsword, true, false, "WT1",
			new Rect(0, 0, 1, 1)
		),
		new WargearItemDef(
			"PowerFist", ItemSlot.Weapon_Melee, ItemSubType.PowerFist, true, false, "WT1",
			new Rect(0, 0, 1, 1)
		),
		new WargearItemDef(
			"Stubber", ItemSlot.Weapon_Gun, ItemSubType.Stubber, true, false, "WT1",
			new Rect(0, 0, 1, 1)
		),
		new WargearItemDef(
			"Melta", ItemSlot.Weapon_Gun, ItemSubType.Melta, true, false, "WT1",
			new Rect(0, 0, 1, 1)
		),
		new WargearItemDef(
			"BattleCannon", ItemSlot.Weapon_Cannon, ItemSubType.BattleCannon, true, false, "WT1",
			new Rect(0, 0, 1, 1)
		),
		new WargearItemDef(
			"ThermalCannon", ItemSlot.Weapon_Cannon, ItemSubType.ThermalCannon, true, false, "WT1",
			new Rect(0, 0, 1, 1)
		),
		new WargearItemDef(
			"GatlingCannon", ItemSlot.Weapon_Cannon, ItemSubType.GatlingCannon, true, false, "WT1",
			new Rect(0, 0, 1, 1)
		),
		new WargearItemDef(
			"Rockets", ItemSlot.Weapon_Carapace, ItemSubType.RocketLauncher, true, false, "WT1",
			new Rect(0, 0, 1, 1)
		),
		new WargearItemDef(
			"Missiles", ItemSlot.Weapon_Carapace, ItemSubType.MissileLauncher, true, false, "WT1",
			new Rect(0, 0, 1, 1)
		),
		new WargearItemDef(
			"AutoCannon", ItemSlot.Weapon_Carapace, ItemSubType.AutoCannon, true, false, "WT1",
			new Rect(0, 0, 1, 1)
		),
		new WargearItemDef(
			"Helm", ItemSlot.Helm, ItemSubType.Helm, false, false, "AT1",
			new Rect(0, 0, 1, 1)
		),
		new WargearItemDef(
			"Shield", ItemSlot.Shield, ItemSubType.Shield, false, true, "LC1",
			new Rect(850, 0, 174, 425)
		),
		new WargearItemDef(
			"Carapace", ItemSlot.Carapace, ItemSubType.Carapace, false, true, "LC1",
			new Rect(0, 414, 620, 610)
		),
		new WargearItemDef(
			"Pauldrons", ItemSlot.Pauldrons, ItemSubType.Pauldrons, false, true, "LC1",
			new Rect(620, 414, 404, 610)
		),
		new WargearItemDef(
			"Chest", ItemSlot.Chest, ItemSubType.Chest, false, true, "LC1",
			new Rect(390, 0, 460, 416)
		),
		new WargearItemDef(
			"Legs", ItemSlot.Legs, ItemSubType.Legs, false, true, "LC1",
			new Rect(0, 0, 390, 414)
		),
		new WargearItemDef(
			"LightningCannon", ItemSlot.Weapon_Cannon, ItemSubType.LightningCannon, true, false, "WT1",
			new Rect(0, 0, 1, 1)
		),
		new WargearItemDef(
			"Graviton", ItemSlot.Weapon_Gun, ItemSubType.Graviton, true, false, "WT1",
			new Rect(0, 0, 1, 1)
		),
	};

	/// <summary>
	/// Maps an attachment id to the attach point name it uses. FindAttachmentDef looks entries up
	/// by exact id.
	/// </summary>
	static WargearAttachmentDef[] s_AttachmentDefs = new WargearAttachmentDef[] {
		new WargearAttachmentDef(
			"Weapon_Gun", "SmallGunAttach"
		),
		new WargearAttachmentDef(
			"Weapon_Cannon", "RightHandFix"
		),
		new WargearAttachmentDef(
			"Weapon_Carapace", "CarapaceWeaponAttach"
		),
		new WargearAttachmentDef(
			"Weapon_Melee_Upper", "LeftForeArm"
		),
		new WargearAttachmentDef(
			"Weapon_Melee_Lower", "LeftHand"
		),
		new WargearAttachmentDef(
			"Armor_Helm", "Head"
		)
	};

	/// <summary>
	/// Depth-first walk. Once a child holds a WargearSet it is added and its own children are not
	/// searched, so a set nested under another set is never found. Results are appended to m_sets,
	/// and nothing here clears the list first.
	/// </summary>
	private void ScanForSetsRecursive(Transform t)
	{
		for (int i=0; i<t.childCount; i++) {
			Transform child = t.GetChild(i);
			WargearSet wgs = child.GetComponent<WargearSet>();
			if (wgs != null) {
				AddSet(wgs);
			} else {
				ScanForSetsRecursive(child);
			}
		}
	}

	/// <summary>
	/// Same walk as the set scan. StoreAndValidateLiveryData runs before GetLiveryData so that the
	/// stored data is current before it is appended to m_liveries.
	/// </summary>
	private void ScanForLiveriesRecursive(Transform t)
	{
		for (int i=0; i<t.childCount; i++) {
			Transform child = t.GetChild(i);
			WargearLivery wgl = child.GetComponent<WargearLivery>();
			if (wgl != null) {
				wgl.StoreAndValidateLiveryData();
				m_liveries.Add(wgl.GetLiveryData());
			} else {
				ScanForLiveriesRecursive(child);
			}
		}
	}

	/// <summary>
	/// RescanData runs first so that m_Items is current before it is copied. The set id is taken
	/// from the GameObject's name, and items are recorded only by their names.
	/// </summary>
	private void AddSet(WargearSet wgs)
	{
		wgs.RescanData();

		WargearSetData set = new WargearSetData(wgs.name);
		set.m_minLevel = wgs.m_minLevel;
		set.m_maxLevel = wgs.m_maxLevel;
		set.m_namedItemsOnly = wgs.m_namedItemsOnly;
		foreach(WargearItem wgi in wgs.m_Items) {
			set.m_items.Add(wgi.name);
		}

		m_sets.Add(set);
	}

	/// <summary>
	/// The definition loop has no break, so the last matching definition wins. For Weapon_Cannon
	/// with ItemSubType.None, the matches are BattleCannon, ThermalCannon, GatlingCannon and
	/// LightningCannon, so slot1 becomes "LightningCannon" and the default is "WT1". If nothing
	/// matches, slot1 stays empty and defaultSet is returned as an empty string.
	/// </summary>
	public string SelectValidSet( ItemSlot slot, ItemSubType subType, ItemQuality qual, int level, PTRandom seededRNG )
	{
		string slot1 = string.Empty;
		string defaultSet = string.Empty;
		foreach (WargearItemDef wid in s_ItemDefs) {
			if (wid.slot == slot) {
				if(subType == ItemSubType.None || wid.subType == subType) {
					slot1 = wid.id;
					defaultSet = wid.defaultSetId;
				}
			}
		}

		// Iterate possibilities.
		List<WargearSetData> validSets = new List<WargearSetData>();
		foreach(WargearSetData set in m_sets) {
			foreach(string item in set.m_items) {
				// The level range is inclusive at both ends. A set is added once for each matching
				// item, so a set with more matching items is more likely to be picked. An empty
				// slot1 is contained in every string, which lets any in-range set qualify.
				if (item.Contains(slot1) && level >= set.m_minLevel && level <= set.m_maxLevel && !set.m_namedItemsOnly) {
					validSets.Add(set);
				}
			}
		}

		if (validSets.Count == 0) {
			return defaultSet;
		}

		return validSets[seededRNG.Range(0, validSets.Count)].m_setId;
	}

	/// <summary>
	/// Uses the same last-match lookup as SelectValidSet but ignores level limits and
	/// m_namedItemsOnly. An empty slot1 makes any item in a matching set count as a match.
	/// </summary>
	public bool IsSetValid(string setID, ItemSlot slot, ItemSubType subType)
	{
		string slot1 = string.Empty;
		foreach (WargearItemDef wid in s_ItemDefs) {
			if (wid.slot == slot) {
				if(subType == ItemSubType.None || wid.subType == subType) {
					slot1 = wid.id;
				}
			}
		}

		foreach(WargearSetData set in m_sets) {
			if (set.m_setId == setID) {
				foreach(string item in set.m_items) {
					if (item.Contains(slot1)) {
						return true;
					}
				}
			}
		}
		return false;
	}

	/// <summary>
	/// Relies on the subtype's numeric value being a position in s_ItemDefs. A value past the end
	/// throws IndexOutOfRangeException.
	/// </summary>
	public WargearItemDef GetItemDef(ItemSubType defIndex)
	{
		return s_ItemDefs[(int)defIndex];
	}

	public WargearItemDef FindItemDef(string id)
	{
		for (int i=0; i<s_ItemDefs.Length; i++) {
			if (s_ItemDefs[i].id == id) {
				return s_ItemDefs[i];
			}
		}
		return null;
	}

	/// <summary>
	/// Returns the first match, whereas SelectValidSet keeps the last. For example, Weapon_Cannon
	/// with None gives BattleCannon here.
	/// </summary>
	public WargearItemDef FindItemDef(ItemSlot slot, ItemSubType subType = ItemSubType.None) {
		for (int i=0; i<s_ItemDefs.Length; i++) {
			if (s_ItemDefs[i].slot == slot) {
				if(subType == ItemSubType.None || subType == s_ItemDefs[i].subType) {
					return s_ItemDefs[i];
				}
			}
		}
		return null;
	}

	/// <summary>
	/// Uses exact name equality, unlike the substring test in SelectValidSet. Every set carrying
	/// the given id is searched.
	/// </summary>
	public bool DoesItemExist(string wargearItemId, string setId)
	{
		for (int lp=0; lp<m_sets.Count; lp++) {
			if( setId == m_sets[lp].m_setId ) {
				List<string> itemList = m_sets[lp].m_items;
				for (int i=0; i<itemList.Count; i++) {
					if( itemList[i] == wargearItemId ) {
						return true;
					}
				}
			}
		}
		return false;
	}

	/// <summary>
	/// Compares the argument against the livery id, m_id.
	/// </summary>
	public bool DoesLiveryExist(string setId)
	{
		for (int lp=0; lp<m_liveries.Count; lp++) {
			if( setId == m_liveries[lp].m_id ) {
				return true;
			}
		}
		return false;
	}

	public WargearLiveryData GetLivery(string setId)
	{
		for (int lp=0; lp<m_liveries.Count; lp++) {
			if( setId == m_liveries[lp].m_id ) {
				return m_liveries[lp];
			}
		}
		return null;
	}

	public List<WargearLiveryData> GetLiveries()
	{
		return m_liveries;
	}

	/// <summary>
	/// A fresh pseudo livery is created on every call and exists only in the returned list. Apart
	/// from it, only non-hidden Premium liveries are included, and the result is ordered by
	/// GetSortedLiveriesList.
	/// </summary>
	public List<WargearLiveryData> GetLiveriesForCustomisationScreen()
	{
		List<WargearLiveryData> liveries = new List<WargearLiveryData>();

		// Add a pseudo livery to represent the "customizable" livery such that it appears in the UI.
		// Don't add this into the main m_liveries list otherwise it'll appear in the game.
		var custom001 = new WargearLiveryData();
		custom001.m_id = "custom001";
		custom001.m_name = "[Customizable]";
		custom001.m_type = WargearLiveryType.Customizable;
		custom001.m_unlockId = string.Empty;
		liveries.Add(custom001);

		// Add in the regular liveries
		foreach( WargearLiveryData livery in m_liveries ) {
			if ( !livery.m_hidden &&
				 ( livery.m_type == WargearLiveryType.Premium ) ) {
				liveries.Add(livery);
			}
		}

		// Sort liveries.
		List<WargearLiveryData> sortedLiveries = GetSortedLiveriesList(liveries);

		return sortedLiveries;
	}

	public WargearAttachmentDef FindAttachmentDef(string id)
	{
		for (int i=0; i<s_AttachmentDefs.Length; i++) {
			if (s_AttachmentDefs[i].id == id) {
				return s_AttachmentDefs[i];
			}
		}
		return null;
	}

	public Texture2D CheckerboardTexture {
		get {
			return m_checkerboardTexture;
		}
		set {
			m_checkerboardTexture = value;
		}
	}

	public Texture2D PlainBlackTexture {
		get {
			return m_plainBlackTexture;
		}
		set {
			m_plainBlackTexture = value;
		}
	}

	public Material SimpleBlitMaterial {
		get {
			return m_simpleBlitMtl;
		}
		set {
			m_simpleBlitMtl = value;
		}
	}

	public Material MaskedColourizeMtl {
		get {
			return m_maskedColourizeMtl;
		}
		set {
			m_maskedColourizeMtl = value;
		}
	}

	public Material EmblemsAndPatternMtl {
		get {
			return m_emblemsAndPatternMtl;
		}
		set {
			m_emblemsAndPatternMtl = value;
		}
	}

	/// <summary>
	/// Returns the live list, so callers can assign materials into it. When a list's count no
	/// longer equals the number of ItemSlot values, it is replaced by one filled with nulls and its
	/// previous materials are dropped. Mesh types not listed return null.
	/// </summary>
	public List<Material> GetItemSlotMaterials(KnightModel.MeshType knightMesh)
	{
		int numItemSlots = System.Enum.GetValues( typeof(ItemSlot) ).Length;

		switch( knightMesh ) {
		case KnightModel.MeshType.ImperialKnight:
			if( m_itemSlotMaterials.Count != numItemSlots ) {
				m_itemSlotMaterials = new List<Material>(numItemSlots);
				for(int lp=0; lp<numItemSlots; lp++) {
					m_itemSlotMaterials.Add(null);
				}
			}
			return m_itemSlotMaterials;
		case KnightModel.MeshType.ChaosKnight:
			if( m_chaosknightItemSlotMaterials.Count != numItemSlots ) {
				m_chaosknightItemSlotMaterials = new List<Material>(numItemSlots);
				for(int lp=0; lp<numItemSlots; lp++) {
					m_chaosknightItemSlotMaterials.Add(null);
				}
			}
			return m_chaosknightItemSlotMaterials;
		case KnightModel.MeshType.QuestorisKnight:
			if( m_questorisKnightItemSlotMaterials.Count != numItemSlots ) {
				m_questorisKnightItemSlotMaterials = new List<Material>(numItemSlots);
				for(int lp=0; lp<numItemSlots; lp++) {
					m_questorisKnightItemSlotMaterials.Add(null);
				}
			}
			return m_questorisKnightItemSlotMaterials;
		default:
			return null;
		};
	}

	public List<WargearSetData> GetSets()
	{
		return m_sets;
	}

	public List<WargearTextureListEntry> GetEmblems()
	{
		return m_emblemOverlays;
	}

	/// <summary>
	/// An unknown id falls back to the first emblem. The method returns null only when the emblem
	/// list is empty.
	/// </summary>
	public WargearTextureListEntry GetEmblem(string id)
	{
		for (int lp=0; lp<m_emblemOverlays.Count; lp++) {
			if ( id == m_emblemOverlays[lp].m_id ) {
				return m_emblemOverlays[lp];
			}
		}
		// If not found, just bung the default first one in.
		if (m_emblemOverlays.Count > 0) {
			return m_emblemOverlays[0];
		}
		return null;
	}

	/// <summary>
	/// Any usage other than the three listed returns null. Callers that loop over the result, such
	/// as GetWargearColor, would then throw NullReferenceException.
	/// </summary>
	public List<WargearColor> GetPalette(WargearColorUsage usage)
	{
		if (usage == WargearColorUsage.Primary) {
			return m_colorsPrimary;
		} else if (usage == WargearColorUsage.Secondary) {
			return m_colorsSecondary;
		} else if (usage == WargearColorUsage.Trim) {
			return m_colorsTrim;
		}

		return null;
	}

	/// <summary>
	/// A four-bucket stable sort. Weight 0 is unlocked, 1 is currency-locked with no hard currency,
	/// 2 is currency-locked with hard currency, and 3 is any other state. For example, states
	/// [hard-currency locked, Unlocked, soft locked] come out as [Unlocked, soft locked,
	/// hard-currency locked]. Entries within a bucket keep their palette order.
	/// </summary>
	public List<WargearColor> GetSortedPalette(WargearColorUsage usage)
	{
		List<WargearColor> srcList = null;

		if (usage == WargearColorUsage.Primary) {
			srcList = m_colorsPrimary;
		} else if (usage == WargearColorUsage.Secondary) {
			srcList = m_colorsSecondary;
		} else if (usage == WargearColorUsage.Trim) {
			srcList = m_colorsTrim;
		}

		if (srcList == null)
			return null;

		UnlockDefs unlocks = GameData.GetInstance().GetUnlockDefs();

		// Precalc sort weightings based on unlock state.
		int[] weights = new int[srcList.Count];
		for (int lp = 0; lp < srcList.Count; lp++) {
			UnlockDef item = unlocks.GetUnlockDef(srcList[lp].m_unlockId);
			switch(item.GetUnlockState()) {
			case UnlockState.Unlocked:
				weights[lp] = 0;
				break;
			case UnlockState.CurrencyLocked:
				if(item.m_hardCurrency > 0) {
					weights[lp] = 2;
				} else {
					weights[lp] = 1;
				}
				break;
			default:
				weights[lp] = 3;
				break;
			}
		}

		// Now construct a sorted list.
		List<WargearColor> sortedList = new List<WargearColor>();

		// Iterate "weights" (priorities) and add matching
		for (int w = 0; w <= 3; w++) {
			for (int lp = 0; lp < srcList.Count; lp++) {
				if (weights[lp] == w) {
					sortedList.Add(srcList[lp]);
				}
			}
		}

		return sortedList;
	}

	/// <summary>
	/// Applies the same weighting and bucket order as GetSortedPalette to emblem or pattern
	/// entries. The source list itself is left unchanged.
	/// </summary>
	public List<WargearTextureListEntry> GetSortedTextureList(List<WargearTextureListEntry> src)
	{
		UnlockDefs unlocks = GameData.GetInstance().GetUnlockDefs();

		// Precalc sort weightings based on unlock state.
		int[] weights = new int[src.Count];
		for (int lp = 0; lp < src.Count; lp++) {
			UnlockDef item = unlocks.GetUnlockDef(src[lp].m_unlockId);
			switch(item.GetUnlockState()) {
			case UnlockState.Unlocked:
				weights[lp] = 0;
				break;
			case UnlockState.CurrencyLocked:
				if(item.m_hardCurrency > 0) {
					weights[lp] = 2;
				} else {
					weights[lp] = 1;
				}
				break;
			default:
				weights[lp] = 3;
				break;
			}
		}

		// Now construct a sorted list.
		List<WargearTextureListEntry> sortedList = new List<WargearTextureListEntry>();

		// Iterate "weights" (priorities) and add matching
		for (int w = 0; w <= 3; w++) {
			for (int lp = 0; lp < src.Count; lp++) {
				if (weights[lp] == w) {
					sortedList.Add(src[lp]);
				}
			}
		}

		return sortedList;
	}

	/// <summary>
	/// Applies the same weighting and bucket order to liveries. GetLiveriesForCustomisationScreen
	/// uses it to order the customisation list.
	/// </summary>
	public List<WargearLiveryData> GetSortedLiveriesList(List<WargearLiveryData> src)
	{
		UnlockDefs unlocks = GameData.GetInstance().GetUnlockDefs();

		// Precalc sort weightings based on unlock state.
		int[] weights = new int[src.Count];
		for (int lp = 0; lp < src.Count; lp++) {
			UnlockDef item = unlocks.GetUnlockDef(src[lp].m_unlockId);
			switch(item.GetUnlockState()) {
			case UnlockState.Unlocked:
				weights[lp] = 0;
				break;
			case UnlockState.CurrencyLocked:
				if(item.m_hardCurrency > 0) {
					weights[lp] = 2;
				} else {
					weights[lp] = 1;
				}
				break;
			default:
				weights[lp] = 3;
				break;
			}
		}

		// Now construct a sorted list.
		List<WargearLiveryData> sortedList = new List<WargearLiveryData>();

		// Iterate "weights" (priorities) and add matching
		for (int w = 0; w <= 3; w++) {
			for (int lp = 0; lp < src.Count; lp++) {
				if (weights[lp] == w) {
					sortedList.Add(src[lp]);
				}
			}
		}

		return sortedList;
	}

	/// <summary>
	/// A cache hit refreshes lastUsed so that the entry survives eviction longer.
	/// </summary>
	public Texture2D FindInGradientCache(WargearColorUsage usage, string col)
	{
		for (int i=0; i<m_gradientCache.Length; i++) {
			GradientCacheEntry entry = m_gradientCache[i];
			if (entry != null && entry.id == col && entry.usage == usage && entry.gradient != null) {
				entry.lastUsed = System.DateTime.Now;
				return entry.gradient;
			}
		}
		// A palette colour that isn't cached yet returns null so that it can be built.
		if (GetWargearColor(usage, col) != null) {
			return null;
		}
		// Otherwise, return the first colour gradient as a default.
		List<WargearColor> srcList = GetPalette(usage);
		// The Unity object test skips entries whose gradient texture is missing. If none is found,
		// the method returns null, and AddToGradientCache then returns null as well for the
		// unknown id.
		for( int lp = 0; lp < srcList.Count; lp++ ) {
			// Return the first colour soon as we find one that's loaded.
			if (srcList[lp].m_gradientTex)
				return srcList[lp].m_gradientTex;
		}

		return null;
	}

	/// <summary>
	/// Builds a 256-pixel horizontal gradient for a palette colour and stores it in the cache. An
	/// id not in the palette returns null without evicting anything.
	/// </summary>
	public Texture2D AddToGradientCache(WargearColorUsage usage, string col) {
		List<WargearColor> srcList = GetPalette(usage);

		for (int lp=0; lp<srcList.Count; lp++) {
			if ( srcList[lp].m_id == col ) {
				// Find LRU entry...
				System.DateTime lruTime = System.DateTime.MaxValue;

				int lruIndex = -1;
				for (int i=0; i<m_gradientCache.Length; i++) {
					GradientCacheEntry entry = m_gradientCache[i];
					// An empty slot sets lruTime to MinValue so that occupied slots seen after it
					// cannot win. A later empty slot still overrides it, because it assigns
					// unconditionally.
					if (System.Object.ReferenceEquals(entry, null)) {
						lruIndex = i;
						lruTime = System.DateTime.MinValue;
						continue;
					}

					// If less than the last found LKG entry, it's the new LKG entry.
					if (entry.lastUsed <= lruTime) {
						lruIndex = i;
						lruTime = entry.lastUsed;
					}
				}

				if (System.Object.ReferenceEquals(m_gradientCache[lruIndex], null)) {
					m_gradientCache[lruIndex] = new GradientCacheEntry();
				}
				GradientCacheEntry cacheEntry = m_gradientCache[lruIndex];

				// Now replace the LKG entry...
				cacheEntry.lastUsed = System.DateTime.Now;
				cacheEntry.id = col;
				cacheEntry.usage = usage;
				cacheEntry.gradient = new Texture2D(256, 1, TextureFormat.RGBA32, false);

				Color[] gr = new Color[256];

				// Primary and Secondary ramp from black to the solid colour over pixels 0 to 219,
				// then toward a colour 25% of the way to white. Trim splits at 180 and lifts the
				// colour 50% toward white.
				float textureSplitPoint = 0.25f;
				int	colorSplitPoint = 220;
				if (usage == WargearColorUsage.Trim) {
					textureSplitPoint = 0.5f;
					colorSplitPoint = 180;
				}
				Color solidColor = srcList[lp].m_uiColor;
				Color texColor = Color.Lerp(solidColor, Color.white, textureSplitPoint);

				float torange = colorSplitPoint;

				// For example, with split 220, pixel 110 gives value 0.5, halfway between black
				// and the solid colour.
				for (int j = 0; j < colorSplitPoint; j++) {
					float value = j/torange;
					gr[j] = Color.Lerp(Color.black, solidColor, value);
				}
				// The divisor is 256 minus the split, so pixel 255 at split 220 gives 35/36, about
				// 0.97, and never fully reaches texColor.
				for ( int k = colorSplitPoint; k < 256; k++) {
					float value = (k - colorSplitPoint) / (256 - torange);
					gr[k] = Color.Lerp(solidColor, texColor, value);
				}

				cacheEntry.gradient.SetPixels(gr);
				// Apply uploads the pixels set above; SetPixels alone does not.
				cacheEntry.gradient.Apply();

				return cacheEntry.gradient;
			}
		}
		return null;
	}

	/// <summary>
	/// Serves from the cache first and builds only on a miss. Unknown ids may receive a fallback
	/// gradient from FindInGradientCache.
	/// </summary>
	public Texture2D GetColorGradient(WargearColorUsage usage, string col)
	{
		Texture2D gradient = FindInGradientCache(usage, col);
		if (gradient == null) {
			return AddToGradientCache(usage, col);
		}
		return gradient;
	}

	public WargearColor GetWargearColor(WargearColorUsage usage, string col)
	{
		List<WargearColor> srcList = GetPalette(usage);
		for (int lp=0; lp<srcList.Count; lp++) {
			if ( srcList[lp].m_id == col ) {
				return srcList[lp];
			}
		}
		return null;
	}

	/// <summary>
	/// Takes the first palette entry, so an empty palette throws ArgumentOutOfRangeException.
	/// </summary>
	public string GetDefaultColor(WargearColorUsage usage)
	{
		List<WargearColor> srcList = GetPalette( usage );
		// Hard-code the first-in-the-list colour.
		return srcList[0].m_id;
	}

	/// <summary>
	/// Picks only colours that are flagged for loot and currently unlocked, using the caller's
	/// seeded generator rather than UnityEngine.Random.
	/// </summary>
	public WargearColor GetRandomDropColor(WargearColorUsage usage, PTRandom seededRNG)
	{
		List<WargearColor> srcList = GetPalette( usage );

		List<WargearColor> validList = new List<WargearColor>();
		UnlockDefs unlocks = GameData.GetInstance().GetUnlockDefs();
		foreach(WargearColor col in srcList) {
			if(col.m_validForLoot) {
				UnlockDef item = unlocks.GetUnlockDef(col.m_unlockId);
				if(item.GetUnlockState() == UnlockState.Unlocked) {
					validList.Add(col);
				}
			}
		}

		int i = seededRNG.Range(0, validList.Count);
		return validList[i];
	}

	public WargearColor GetRandomColor(WargearColorUsage usage)
	{
		List<WargearColor> srcList = GetPalette( usage );

		List<WargearColor> validList = new List<WargearColor>();
		UnlockDefs unlocks = GameData.GetInstance().GetUnlockDefs();
		foreach(WargearColor col in srcList) {
			UnlockDef item = unlocks.GetUnlockDef(col.m_unlockId);
			if(item.GetUnlockState() == UnlockState.Unlocked) {
				validList.Add(col);
			}
		}

		// The integer Range excludes its maximum, so each unlocked colour is equally likely. If
		// none are unlocked, Range(0, 0) returns 0 and the indexer throws.
		int i = UnityEngine.Random.Range(0, validList.Count);
		return validList[i];
	}

	public WargearTextureListEntry GetRandomEmblem()
	{
		UnlockDefs unlocks = GameData.GetInstance().GetUnlockDefs();

		List<WargearTextureListEntry> validList = new List<WargearTextureListEntry>();
		foreach(WargearTextureListEntry emblem in m_emblemOverlays) {
			UnlockDef item = unlocks.GetUnlockDef(emblem.m_unlockId);
			if(item.GetUnlockState() == UnlockState.Unlocked) {
				validList.Add(emblem);
			}
		}

		// Behaves like GetRandomColor: a uniform pick among unlocked emblems, which throws if none
		// are unlocked.
		int i = UnityEngine.Random.Range(0, validList.Count);
		return validList[i];
	}

	/// <summary>
	/// Emblem thumbnails load from the Emblems resource folder, while the pattern and livery
	/// loaders below use the Liveries folder. A missing asset, or one that is not a Texture2D,
	/// yields null through the as cast.
	/// </summary>
	public Texture2D LoadEmblemThumbnail(WargearTextureListEntry tle)
	{
		if (tle == null) {
			return null;
		}

		string assetToLoad = string.Format("{0}/{1}", GetWargearEmblemsBaseResourcePath(), tle.m_thumbnailFileName);
		return Resources.Load(assetToLoad) as Texture2D;
	}

	public Texture2D LoadPatternThumbnail(WargearTextureListEntry tle)
	{
		if (tle == null) {
			return null;
		}

		string assetToLoad = string.Format("{0}/{1}", GetWargearLiveryBaseResourcePath(), tle.m_thumbnailFileName);
		return Resources.Load(assetToLoad) as Texture2D;
	}

	public Texture2D LoadLiveryThumbnail(WargearLiveryData liv)
	{
		if (liv == null) {
			return null;
		}

		string assetToLoad = string.Format("{0}/{1}", GetWargearLiveryBaseResourcePath(), liv.m_thumbnailFileName);
		return Resources.Load(assetToLoad) as Texture2D;
	}

	/// <summary>
	/// Refreshes the static unlock flags that GetUnlockedItemSubTypes reads. availableForCrafting
	/// also requires full crafting to be available.
	/// </summary>
	public void UpdateItemSubTypeUnlocking(bool checkChainsword = false)
	{
		// check full crafting function
		bool bfullcrafting = GameDataUnlocking.IsFullCraftingAvailable();

		for (int lp=0; lp<s_ItemDefs.Length; lp++) {
			ItemSubType subType = s_ItemDefs [lp].subType;

			// local ref
			bool bunlocked = GameData.GetInstance().IsItemSubTypeUnlockedForCrafting ( subType );

			s_ItemDefs [lp].unlocked = bunlocked;
			s_ItemDefs [lp].availableForCrafting = bunlocked && bfullcrafting;
		}

		// Overrides the Chainsword entry at index 0, making it craftable exactly when the selected
		// mission's level id is "RS03". This override can enable it even without full crafting. A
		// negative mission index leaves the flag computed above.
		if (checkChainsword) {
			int missionIndex = UIActions_Missions.GetInstance ().GetSelectedMissionIndex ();
			if (missionIndex >= 0) {
				bool bChainswordCraftable = GameData.GetInstance ().GetLevel (missionIndex).GetID () == "RS03";
				s_ItemDefs [0].availableForCrafting = bChainswordCraftable;
			}
		}
	}


	/// <summary>
	/// Reads the cached flags, so the result reflects the last UpdateItemSubTypeUnlocking call, and
	/// every entry is false before the first one.
	/// </summary>
	public List<ItemSubType> GetUnlockedItemSubTypes()
	{
		List<ItemSubType> ret = new List<ItemSubType> ();
		for (int lp = 0; lp < s_ItemDefs.Length; lp++) {

			if (s_ItemDefs [lp].unlocked) {
				ret.Add( s_ItemDefs [lp].subType );
			}
		}
		return ret;
	}


	/// <summary>
	/// Queries GameData directly on each call, so it neither depends on the cached flags nor
	/// applies the full-crafting check.
	/// </summary>
	public List<ItemSubType> GetUnlockedForCraftingItemSubTypes()
	{
		List<ItemSubType> ret = new List<ItemSubType> ();
		for (int lp = 0; lp < s_ItemDefs.Length; lp++) {

			if (GameData.GetInstance ().IsItemSubTypeUnlockedForCrafting ( s_ItemDefs[lp].subType ) ) {
				ret.Add( s_ItemDefs [lp].subType );
			}
		}
		return ret;
	}

}

/// <summary>
/// A mutable definition shared through the static table. unlocked and availableForCrafting start
/// false and are changed only by UpdateItemSubTypeUnlocking.
/// </summary>
public class WargearItemDef
{
	public string		id;
	public ItemSlot		slot;
	public ItemSubType	subType;
	public bool			weapon;
	public bool			liveryItem;
	public bool			unlocked;
	public bool			availableForCrafting;
	public string		defaultSetId;
	public Rect			uvRect;

	public WargearItemDef( string id, ItemSlot slot, ItemSubType subType, bool weapon, bool liveryItem, string defaultSetId, Rect uvRect )
	{
		this.id = id;
		this.slot = slot;
		this.subType = subType;
		this.weapon = weapon;
		this.liveryItem = liveryItem;
		this.defaultSetId = defaultSetId;
		this.uvRect = uvRect;

		this.unlocked = false;
		this.availableForCrafting = false;
	}

	/// <summary>
	/// For example, a Melta weapon gives "STRI_WEAPONSUBTYPE_Melta" with the enum name's case kept,
	/// while Pauldrons gives "STR_ITEMSLOTNAME_PAULDRONS".
	/// </summary>
	public string GetStringID()
	{
		// Concisely named weapons for display in crafting menu etc.
		if (weapon) {
			return "STRI_WEAPONSUBTYPE_" + subType.ToString ();
		}

		// other STRINGS NAMES are based on the slot and item's ID,
		// but must handle cases of mismatch between e.g. "Pauldrons" and its string "PAULDRON",
		// or the legs "item" having two main components "Legs" and "Feet"
		// Just use the ItemSubType(equivalent of Wargear Item) name, and upper case for simplicity
		return "STR_ITEMSLOTNAME_" + subType.ToString ().ToUpper ();
	}
}

/// <summary>
/// Pairs an attachment id with the attach point name used for it.
/// </summary>
public class WargearAttachmentDef
{
	public string	id;
	public string	attachPoint;
	public WargearAttachmentDef( string id, string attachPoint )
	{
		this.id = id;
		this.attachPoint = attachPoint;
	}
}

/// <summary>
/// Serializable so Unity stores these entries inside the database asset. The defaults give a level
/// range of 0 to 100 and allow random selection unless m_namedItemsOnly is set.
/// </summary>
[System.Serializable] public class WargearSetData
{
	public WargearSetData(string id) { m_setId = id; }
	public string				m_setId = string.Empty;
	public List<string>			m_items = new List<string>();
	public int					m_minLevel;
	public int 					m_maxLevel = 100;
	public bool					m_namedItemsOnly;
}
