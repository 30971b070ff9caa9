/*
 * Builds the visible wargear on a knight model from a KnightState. For each slot it either loads
 * and attaches an armour prefab or resolves a paint livery, keeps one private material copy per
 * slot, and has WargearTexturer regenerate textures when the state changes. RefreshKnight does
 * nothing until Init sets m_isInitialised, and OnExitFE or OnExitGame clear that flag again. Each
 * refresh compares the state with values cached here and in every WargearSlotState, rebakes
 * textures only when something differs, then rematches renderer materials by name on the knight
 * and its optional reflection copy. Animation triggers and bools go to both roots, and Update
 * fades a per-slot front-end glow pulse.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class WargearManager : MonoBehaviour
{
    /// <summary>
    /// Shared by every instance; each SetInstance call replaces it, so the knight that called it
    /// last owns the log.
    /// </summary>
    public static PTModuleLog s_Log = null;

    /// <summary>
    /// Set by Init and cleared by OnExitFE and OnExitGame; RefreshKnight and PlayEquippedAnim do
    /// nothing while it is false.
    /// </summary>
    private bool m_isInitialised;
    /// <summary>
    /// Reinit clears this to force a rebuild, and Init rebuilds the slot materials whenever it is
    /// false.
    /// </summary>
    private bool m_isMaterialsInitialised;
    private WargearTexturer m_texturer;
    private bool m_isFrontEnd;
    private KnightState m_knightState;
    private GameObject m_knightRoot;
    private GameObject m_knightReflectionRoot;
    /// <summary>
    /// One entry per slot value from 1 up to Weapon_Melee; index i holds the slot whose value is i
    /// + 1.
    /// </summary>
    private WargearSlotState[] m_slotState;
    private Animator m_powerFistAnimator = null;

    /// <summary>
    /// Starts at the enum's default value; Init compares it with the state's mesh to decide whether
    /// slot materials must be rebuilt for a different mesh.
    /// </summary>
    private KnightModel.MeshType m_previousKnightMesh;
    /// <summary>
    /// Holds Count until SetInstance runs; GetTexCacheKnightInst maps it, like any value other than
    /// Player or Opponent, to TexCacheKnightInstance.None.
    /// </summary>
    private KnightInstance m_knightInstance = KnightInstance.Count;

    /// <summary>
    /// These hold the appearance values last applied by RefreshKnight; a mismatch with the knight
    /// state marks the whole color set dirty and triggers a texture rebake.
    /// </summary>
    private string m_currentTrimColor = String.Empty;
    private string m_currentSpecialLivery = String.Empty;
    private string m_currentPattern = String.Empty;
    private string m_currentPatternLayout = String.Empty;
    private string m_currentEmblem = String.Empty;

    /// <summary>
    /// RefreshKnight copies and clears this at its start, so a forced material reassignment happens
    /// on the next refresh only; Init and Reinit set it, and OnExitFE clears it.
    /// </summary>
    private bool m_bForceReassignMaterials = true;

    /// <summary>
    /// Indexed from zero here, while SetStanceAnim takes a one-based index.
    /// </summary>
    private string[] m_aStanceTriggers = new string[] { "Photo_Pose01", "Photo_Pose02", "Photo_Pose03", "Photo_Pose04", "Photo_Pose05" };

    public void Awake()
    {
        int slotCount = (int)ItemSlot.Weapon_Melee;
        m_slotState = new WargearSlotState[slotCount];

        WargearDatabase db = WargearDatabase.GetInstance();

        for (int i = 0; i < slotCount; ++i)
        {
            // Slot values start at 1, so index 0 holds slot 1; the same offset is used in
            // PulseSlot, InitMaterials and AssignMaterialsRecursive.
            ItemSlot slot = (ItemSlot)(i + 1);
            WargearSlotState ss = new WargearSlotState();
            // Each slot starts on its subtype-None definition, which RefreshKnight replaces per
            // equipped item; the definition's liveryItem flag decides whether the slot is handled
            // as armour or paint.
            ss.m_itemDef = db.FindItemDef(slot, ItemSubType.None);
            m_slotState[i] = ss;
            m_slotState[i].m_slot = slot;
        }
    }

    public void SetInstance(KnightInstance inst)
    {
        m_knightInstance = inst;
        s_Log = PTModuleLog.Create("WargearManager: " + inst.ToString());
    }

    /// <summary>
    /// Builds one private copy of the database's slot material per slot for the current state's
    /// mesh type, or for ImperialKnight when no state has been set. Each copy gets the texturer's
    /// texture for its slot, or the database checkerboard when the texturer has none.
    /// </summary>
    private void InitMaterials()
    {
        WargearDatabase db = WargearDatabase.GetInstance();

        int slotCount = (int)ItemSlot.Weapon_Melee;

        if (m_texturer == null)
        {
            // Created on the first call and kept afterwards, so its texture caches survive later
            // material rebuilds.
            m_texturer = new WargearTexturer();
        }

        List<Material> slotMats;
        if (m_knightState == null)
        {
            slotMats = db.GetItemSlotMaterials(KnightModel.MeshType.ImperialKnight);
        }
        else
        {
            slotMats = db.GetItemSlotMaterials(m_knightState.KnightMesh);
        }
        for (int i = 0; i < slotCount; ++i)
        {
            ItemSlot slot = (ItemSlot)(i + 1);

            // The list is indexed by the slot's integer value, so entry 0 is never read here.
            Material wgdbItemSlotMtl = slotMats[(int)slot];
            // A slot without a database material keeps whatever instanced copy it already had.
            if (wgdbItemSlotMtl != null)
            {
                if (m_slotState[i].m_instancedMtl != null)
                {
                    // The previous copy was created by this method, so it is destroyed before
                    // being replaced.
                    Destroy(m_slotState[i].m_instancedMtl);
                }
                m_slotState[i].m_instancedMtl = new Material(wgdbItemSlotMtl);

                Texture2D initialTexture = m_texturer.GetTextureForSlot(slot);

                if (initialTexture != null)
                {
                    m_slotState[i].m_instancedMtl.SetTexture("_MainTex", initialTexture);
                    // The appended slot tag keeps the database material's name as a prefix, which
                    // lets AssignMaterialsRecursive match these copies again on later passes.
                    m_slotState[i].m_instancedMtl.name = wgdbItemSlotMtl.name + " [WGDBSlot:" + slot.ToString() + "]";
                }
                else
                {
                    m_slotState[i].m_instancedMtl.SetTexture("_MainTex", db.CheckerboardTexture);
                    // The "!CHKB" tag in the name marks a slot that fell back to the checkerboard
                    // texture.
                    m_slotState[i].m_instancedMtl.name = wgdbItemSlotMtl.name + " [!CHKB WGDBSlot:" + slot.ToString() + "]";
                }
            }
        }

        m_isMaterialsInitialised = true;
    }

    /// <summary>
    /// Rebuilds the slot materials, then sets the cached special livery to "-". The livery
    /// comparison in RefreshKnight then sees a change unless the state holds that same string, and
    /// the refresh also reassigns materials.
    /// </summary>
    public void Reinit()
    {
        m_isMaterialsInitialised = false;
        InitMaterials();
        m_currentSpecialLivery = "-";
        m_bForceReassignMaterials = true;
        RefreshKnight();
    }

    /// <summary>
    /// Stores the roots and state, then destroys each slot's attachments and clears its glow, so
    /// RefreshKnight reattaches every equipped prefab from scratch. After the refresh, every slot
    /// material is set to NO_FRONTEND_FX with a transparent black glow.
    /// </summary>
    public void Init(KnightState knightState, GameObject knightRoot, GameObject knightReflection, bool isFrontEnd)
    {
        m_isFrontEnd = isFrontEnd;
        m_knightState = knightState;
        m_knightRoot = knightRoot;
        m_knightReflectionRoot = knightReflection;
        m_bForceReassignMaterials = true;

        m_isInitialised = true;

        foreach (WargearSlotState st in m_slotState)
        {
            st.Reset();
        }

        // This rebuilds materials when the mesh type differs from the last Init; the check below
        // covers the case where the mesh is unchanged but the materials were never built or were
        // reset.
        if (m_previousKnightMesh != m_knightState.KnightMesh)
        {
            InitMaterials();
            m_previousKnightMesh = m_knightState.KnightMesh;
        }

        if (!m_isMaterialsInitialised)
        {
            InitMaterials();
        }

        // Must come after m_isInitialised is set above, otherwise RefreshKnight returns at once.
        RefreshKnight();

        Color FE_NoGlow = new Color(0.0f, 0.0f, 0.0f, 0.0f);
        foreach (WargearSlotState st in m_slotState)
        {
            // Clears any glow left from an earlier pulse, including on the non-customisable copies
            // collected during the refresh.
            SetMaterialGlow(st.m_instancedMtl, false, FE_NoGlow);

            if (st.m_otherMtls != null)
            {
                for (int i = 0; i < st.m_otherMtls.Count; ++i)
                {
                    SetMaterialGlow(st.m_otherMtls[i], false, FE_NoGlow);
                }
            }
        }
    }

    /// <summary>
    /// The value 2.0 is clamped to 1.0 on the next Update, so the glow starts at full strength and
    /// fades out over about one second. The slot's array index is its value minus one, as in Awake.
    /// </summary>
    public void PulseSlot(ItemSlot slot)
    {
        m_slotState[(int)slot - 1].m_FEGlow = 2.0f;
    }

    public void PlayEquippedAnim(ItemSlot slot)
    {
        // Indexed by the slot's integer value; entry 0 is empty because slot values start at 1.
        string[] triggerName = new string[] { string.Empty, "Equip_Helm", "Equip_Carapace", "Equip_Shoulders", "Equip_Chest", "Equip_Legplates", "Equip_Shield", "Equip_LightWpn", "Equip_HeavyWpn", "Equip_CarapaceWpn", "Equip_MeleeWpn" };

        if (m_isInitialised)
        {
            string triggerToSet = triggerName[(int)slot];

            // When the last melee attachment produced a power fist animator, that animator plays
            // the equip trigger and the knight animators get none.
            bool usepowerFistAnim = (slot == ItemSlot.Weapon_Melee && m_powerFistAnimator != null);

            if (!usepowerFistAnim) // If we are using the powerFistAnim, we want to play power fist equip anim instead
            {
                m_knightRoot.GetComponent<Animator>().SetTrigger(triggerToSet);

                if (m_knightReflectionRoot != null)
                {
                    m_knightReflectionRoot.GetComponent<Animator>().SetTrigger(triggerToSet);
                }
            }
            else
            {
                m_powerFistAnimator.SetTrigger("PlayEquipAnim");
            }
        }
    }

    /// <summary>
    /// idx is one-based: idx 2 sets Photo_Pose02 true and the other four false, while 0 or any
    /// value above five sets all five false. The same bools go to the reflection's animator when
    /// there is one.
    /// </summary>
    public void SetStanceAnim(int idx)
    {
        for (int i = 0; i < m_aStanceTriggers.Length; ++i)
        {
            bool enable = (i == (idx - 1));
            m_knightRoot.GetComponent<Animator>().SetBool(m_aStanceTriggers[i], enable);

            if (m_knightReflectionRoot != null)
            {
                m_knightReflectionRoot.GetComponent<Animator>().SetBool(m_aStanceTriggers[i], enable);
            }
        }
    }

    /// <summary>
    /// Clears every pose bool, then cuts straight to Idle on both animators with a zero-length
    /// cross-fade.
    /// </summary>
    public void ClearStanceAnim()
    {
        SetStanceAnim(0);
        m_knightRoot.GetComponent<Animator>().CrossFade("Idle", 0.0f);
        if (m_knightReflectionRoot != null)
        {
            m_knightReflectionRoot.GetComponent<Animator>().CrossFade("Idle", 0.0f);
        }
    }

    /// <summary>
    /// Sets AR_DemoSequence on the knight and reflection animators once per entry of
    /// m_aStanceTriggers.
    /// </summary>
    public void PlayARDemoSequence()
    {
        for (int i = 0; i < m_aStanceTriggers.Length; ++i)
        {
            m_knightRoot.GetComponent<Animator>().SetTrigger("AR_DemoSequence");

            if (m_knightReflectionRoot != null)
            {
                m_knightReflectionRoot.GetComponent<Animator>().SetTrigger("AR_DemoSequence");
            }
        }
    }

    private void Update()
    {
        // Glow fading runs only while a FrontEnd instance exists; otherwise pulsed values stay
        // where they are.
        if (FrontEnd.GetInstance() != null)
        {
            Color PulseColor = new Color(1.0f, 0.6f, 0.3f);

            for (int si = 0; si < m_slotState.Length; ++si)
            {
                WargearSlotState st = m_slotState[si];

                if (st.m_FEGlow > 0.0f)
                {

                    // Example: after PulseSlot, 2.0 minus a 0.02 s frame is 1.98, clamped to 1.0,
                    // which gives the full color (1, 0.6, 0.3). Ten more such frames bring it to
                    // 0.8, which gives (0.8, 0.48, 0.24).
                    st.m_FEGlow = Mathf.Clamp(st.m_FEGlow - Time.deltaTime, 0.0f, 1.0f);
                    float I = Mathf.Clamp01(st.m_FEGlow);
                    Color FEGColor = PulseColor * I;
                    // Alpha is the glow minus 1, clamped to 0..1, which is 0 once the value has
                    // been clamped to at most 1 above.
                    FEGColor.a = Mathf.Clamp01(st.m_FEGlow - 1.0f);
                    // On the frame the glow reaches 0, the keyword is switched off; after that the
                    // slot fails the check above and is skipped.
                    bool keywordEnable = st.m_FEGlow > 0.0f;

                    SetMaterialGlow(st.m_instancedMtl, keywordEnable, FEGColor);

                    if (st.m_otherMtls != null)
                    {
                        for (int i = 0; i < st.m_otherMtls.Count; ++i)
                        {
                            SetMaterialGlow(st.m_otherMtls[i], keywordEnable, FEGColor);
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Switches FRONTEND_FX and NO_FRONTEND_FX as an opposite pair and sets _FEGlow in both cases;
    /// a null material is skipped.
    /// </summary>
    private void SetMaterialGlow(Material mtl, bool enable, Color glow)
    {
        if (mtl != null)
        {
            if (enable)
            {
                mtl.EnableKeyword("FRONTEND_FX");
                mtl.DisableKeyword("NO_FRONTEND_FX");
                mtl.SetColor("_FEGlow", glow);
            }
            else
            {
                mtl.DisableKeyword("FRONTEND_FX");
                mtl.EnableKeyword("NO_FRONTEND_FX");
                mtl.SetColor("_FEGlow", glow);
            }
        }
    }

    /// <summary>
    /// Only swaps the state; nothing is rebuilt until RefreshKnight runs, and the mesh-change
    /// material check happens only in Init.
    /// </summary>
    public void SetKnightState(KnightState ks)
    {
        m_knightState = ks;
    }

    public KnightState GetKnightState()
    {
        return m_knightState;
    }

    /// <summary>
    /// Flushes the texturer with true and clears the initialised flag, so later RefreshKnight calls
    /// do nothing until Init runs again.
    /// </summary>
    public void OnExitFE()
    {
        m_texturer.FlushUnusedTextures(true);
        m_bForceReassignMaterials = false;
        m_isInitialised = false;
    }

    public void OnExitGame()
    {
        m_isInitialised = false;
    }

    /// <summary>
    /// Brings the model in line with the knight state. Appearance strings and per-slot prefabs,
    /// liveries and colors are compared with cached values. Any difference re-caches and rebakes
    /// textures, and a difference or the force flag reassigns materials on both roots.
    /// </summary>
    public void RefreshKnight()
    {
        if (!m_isInitialised)
            return;

        WargearDatabase db = WargearDatabase.GetInstance();
        // Automated coloring is applied first, so the comparisons below see its result.
        m_knightState.ApplyAutomatedColoring();

        // Copied and cleared up front, so a forced reassign happens once even if this refresh
        // finds nothing changed.
        bool forceReassign = m_bForceReassignMaterials;
        m_bForceReassignMaterials = false;

        bool colorSetDirty = false;
        if (m_knightState.CurrentTrimColor != m_currentTrimColor)
        {
            colorSetDirty = true;
            m_currentTrimColor = m_knightState.CurrentTrimColor;
        }

        if (m_knightState.CurrentSpecialLivery != m_currentSpecialLivery)
        {
            colorSetDirty = true;
            m_currentSpecialLivery = m_knightState.CurrentSpecialLivery;
        }

        if (m_knightState.CurrentPattern != m_currentPattern)
        {
            colorSetDirty = true;
            m_currentPattern = m_knightState.CurrentPattern;
        }

        if (m_knightState.CurrentPatternLayout != m_currentPatternLayout)
        {
            colorSetDirty = true;
            m_currentPatternLayout = m_knightState.CurrentPatternLayout;
        }

        if (m_knightState.CurrentEmblem != m_currentEmblem)
        {
            colorSetDirty = true;
            m_currentEmblem = m_knightState.CurrentEmblem;
        }

        // Starts from appearance changes; the slot loop adds a newly loaded prefab, a different
        // livery, or changed slot colors or paint state.
        bool dirty = colorSetDirty;

        foreach (WargearSlotState slotState in m_slotState)
        {
            // liveryItem false means armour, which gets a prefab attached; true means paint, for
            // which only livery data is resolved.
            bool isArmour = !slotState.m_itemDef.liveryItem;
            KnightStateSlot stateSlot = m_knightState.GetSlot(slotState.m_slot);
            InventoryItem item = m_knightState.GetEquippedItem(slotState.m_slot);

            if (isArmour)
            {
                bool hasItem = false;
                string setId = string.Empty;

                // Do we have this item in our inventory?
                if (item != null)
                {
                    ItemSubType sub = item.GetSubType();
                    // Falls back to the subtype-None definition when there is none for the
                    // equipped subtype.
                    slotState.m_itemDef = db.FindItemDef(slotState.m_slot, sub);
                    if (slotState.m_itemDef == null)
                    {
                        slotState.m_itemDef = db.FindItemDef(slotState.m_slot, ItemSubType.None);
                    }

                    setId = stateSlot.SetID;
                    hasItem = db.DoesItemExist(slotState.m_itemDef.id, setId);
                    // An empty or unknown set ID falls back to the definition's default set; if
                    // that does not exist either, the slot is treated as empty.
                    if (!hasItem || setId == string.Empty)
                    {
                        setId = slotState.m_itemDef.defaultSetId;
                        hasItem = db.DoesItemExist(slotState.m_itemDef.id, setId);
                    }
                }

                bool questorisHelmetCrest = false;
                if (!hasItem)
                {
                    // Both prefab references are cleared along with the attachments, so equipping
                    // again forces a fresh load and attach.
                    slotState.m_loadedPrefab = null;
                    slotState.m_attachedPrefab = null;
                    slotState.DestroyAttachments();
                }
                else
                {
                    // Strip off the team indicator ('_C') if if there
                    if (setId.Contains("_C"))
                    {
                        // Only the first "_C" is removed, and "_Q" is checked only when there is
                        // no "_C". Example: "X_C" becomes "X"; a Chaos knight then gets "X_C"
                        // back, an Imperial knight keeps "X", a Questoris helm becomes "X_Q" and
                        // other Questoris slots keep "X".
                        setId = setId.Remove(setId.IndexOf("_C"), 2);
                    }
                    else if (setId.Contains("_Q"))
                    {
                        setId = setId.Remove(setId.IndexOf("_Q"), 2);
                    }

                    switch (GetKnightState().KnightMesh)
                    {
                        case KnightModel.MeshType.ImperialKnight: break;
                        case KnightModel.MeshType.ChaosKnight: setId += "_C"; break;
                        case KnightModel.MeshType.QuestorisKnight:
                            if (slotState.m_slot == ItemSlot.Helm)
                            {
                                setId += "_Q";
                                questorisHelmetCrest = true;
                            }
                            break;
                        default: break;
                    }

                    string prefabFilename = WargearDatabase.GetWargearItemPrefabFilename(setId, slotState.m_itemDef.id, false);
                    // Loads only when the resolved filename changed or nothing is loaded yet; a
                    // load marks the refresh dirty so textures are rebuilt for the new prefab.
                    if (slotState.m_loadedPrefabFilename != prefabFilename || slotState.m_loadedPrefab == null)
                    {
                        slotState.m_loadedPrefabFilename = prefabFilename;
                        slotState.m_loadedPrefab = Resources.Load(prefabFilename) as GameObject;
                        dirty = true;
                    }

                    // Reattaches whenever the loaded prefab differs from the one last attached,
                    // which includes after Init's Reset cleared m_attachedPrefab.
                    bool prefabChanged = (slotState.m_attachedPrefab != slotState.m_loadedPrefab);
                    if (prefabChanged)
                    {
                        slotState.DestroyAttachments();

                        // A temporary copy is instantiated, attached from, and destroyed below;
                        // only the objects returned by Attach stay on the knight.
                        GameObject tempWGItem = GameObject.Instantiate(slotState.m_loadedPrefab);
                        WargearItem wgItem = tempWGItem.GetComponent<WargearItem>();
                        if (m_isFrontEnd)
                        {
                            // In the front end, every behaviour on the copy is destroyed except
                            // those on objects tagged WargearManagerIgnore, the WargearItem itself
                            // and any PlayerMeleeWeapon.
                            MonoBehaviour[] allMBehaviours = tempWGItem.GetComponentsInChildren<MonoBehaviour>(true);

                            foreach (MonoBehaviour mb in allMBehaviours)
                            {
                                if (!mb.CompareTag("WargearManagerIgnore") && // WargearManagerIgnore tag, bypasses this destruction
                                    !(mb == wgItem) &&                  // Not the WargearItem in the hierarchy
                                    !(mb as PlayerMeleeWeapon)          // We want the PlayerMeleeWeapon for animation stuff!
                                  )
                                {
                                    Destroy(mb);
                                }
                            }
                        }

                        // Material copies are made on the temporary instance before Attach is
                        // called with it; the list stays on the slot state so Update and Init can
                        // drive its glow.
                        FindAndInstanceNonCustomisableMaterials(slotState, tempWGItem);
                        slotState.m_attachedObjects = wgItem.Attach(m_knightRoot, questorisHelmetCrest);
                        slotState.m_attachedPrefab = slotState.m_loadedPrefab;
                        slotState.m_setId = setId;

                        foreach (GameObject instance in slotState.m_attachedObjects)
                        {
                            // Each attached object's name gets the prefab path appended.
                            instance.name = instance.name + " [" + slotState.m_loadedPrefabFilename + "]";

                            WeaponWargearAttachData data = new WeaponWargearAttachData(m_knightRoot, m_knightInstance); // probably a bit lame
                            // Every attached object receives OnAttach with the knight root and
                            // instance; DontRequireReceiver lets objects without a handler ignore
                            // it.
                            instance.SendMessage("OnAttach", data, SendMessageOptions.DontRequireReceiver);
                        }

                        // Unity's Destroy takes effect after the current update, so the copy still
                        // exists for the rest of this refresh.
                        Destroy(tempWGItem);

                        if (slotState.m_slot == ItemSlot.Weapon_Melee)
                        {
                            // Cleared first, so a melee weapon without a PlayerMeleeWeapon
                            // component under the knight root leaves PlayEquippedAnim on the
                            // knight animators.
                            m_powerFistAnimator = null;
                            PlayerMeleeWeapon comp = m_knightRoot.GetComponentInChildren<PlayerMeleeWeapon>();
                            if (comp != null)
                            {
                                m_powerFistAnimator = comp.GetPowerFistAnimatorComponent();
                            }
                        }
                    }
                }
            }
            else
            {
                if (item != null)
                {
                    WargearLiveryData livery = null;

                    string setId = item.GetSetID();

                    // The special livery replaces the item's set only when one is active and this
                    // slot's paint state is SpecialLivery.
                    if (m_currentSpecialLivery != String.Empty && stateSlot.PaintState == ItemPaintState.SpecialLivery)
                    {
                        setId = m_currentSpecialLivery;
                    }

                    bool hasLivery = db.DoesLiveryExist(setId);
                    // Same fallback as armour; if the default set has no livery either, the slot
                    // keeps its previous livery and set ID.
                    if (!hasLivery || setId == string.Empty)
                    {
                        setId = slotState.m_itemDef.defaultSetId;
                        hasLivery = db.DoesLiveryExist(setId);
                    }

                    if (hasLivery)
                    {
                        livery = db.GetLivery(setId);
                        slotState.m_setId = setId;

                        // Compared by reference, so only a different livery object marks the
                        // refresh dirty.
                        if (livery != slotState.m_livery)
                        {
                            slotState.m_livery = livery;
                            dirty = true;
                        }
                    }
                }
            }

            if (item != null)
            {
                // Checked for armour and paint slots alike whenever an item is equipped; an empty
                // slot keeps its last stored values.
                if (stateSlot.PrimaryColor != slotState.m_primaryCol ||
                    stateSlot.SecondaryColor != slotState.m_secondaryCol ||
                    stateSlot.PaintState != slotState.m_paintState)
                {
                    slotState.m_primaryCol = stateSlot.PrimaryColor;
                    slotState.m_secondaryCol = stateSlot.SecondaryColor;
                    slotState.m_paintState = stateSlot.PaintState;
                    dirty = true;
                }
            }
        }

        // A dirty refresh always reassigns materials; otherwise only the flag taken at the start
        // can force it.
        forceReassign |= dirty;
        if (dirty)
        {
            // Marks this knight instance's cached textures unused before re-caching below;
            // FlushUnusedTextures(false) runs after this block on every refresh.
            m_texturer.MarkCachedTexturesAsUnused(GetTexCacheKnightInst());

            // We only need to update the data structures of the textures needs changing
            foreach (WargearSlotState slotState in m_slotState)
            {
                if (!slotState.m_itemDef.liveryItem) // armour, regenerate texture data if we have changed prefabs
                {
                    // Armour slots with nothing loaded add nothing to the cache.
                    if (slotState.m_loadedPrefab != null)
                    {
                        // Put all data needed by the texturer to create the texture for this item into its cache.
                        WargearItem wi = slotState.m_loadedPrefab.GetComponent<WargearItem>();
                        if (wi != null)
                        {
                            m_texturer.CacheTexturesForItem(GetTexCacheKnightInst(), wi);
                            m_texturer.UpdateItemTexture(m_knightState, slotState);
                            // Rebuilds the slot materials after each armour texture update so they
                            // pick up the texture from GetTextureForSlot; RebakeMainTexture below
                            // rebuilds them once more.
                            InitMaterials();
                        }
                    }
                }
                else // paint
                {
                    m_texturer.CacheTexturesForLivery(GetTexCacheKnightInst(), m_knightState, slotState.m_livery);
                }
            }

            RebakeMainTexture();
        }

        m_texturer.FlushUnusedTextures(false);

        // The case for knight primary and secondary colour changes we still need to call AssignMaterialsRecursive because we are changing
        // knight/ model.
        // This is expensive so only do this if the combination of prefabs has changed.
        if (forceReassign)
        {
            List<Renderer> allOtherRenderers = new List<Renderer>();

            // Both roots receive the same slot material copies, so a rebake shows on the
            // reflection too; the reflection pass turns its shadows off.
            AssignMaterialsRecursive(m_knightRoot.transform, db.GetItemSlotMaterials(m_knightState.KnightMesh), allOtherRenderers, false);

            if (m_knightReflectionRoot != null)
            {
                AssignMaterialsRecursive(m_knightReflectionRoot.transform, db.GetItemSlotMaterials(m_knightState.KnightMesh), allOtherRenderers, true);
            }
        }

        if (m_isFrontEnd)
        {
            // In the front end, every DamageFXElement under both roots is deactivated after each
            // refresh, including any on newly attached wargear.
            DamageFXElement[] dfxe = m_knightRoot.GetComponentsInChildren<DamageFXElement>();
            foreach (DamageFXElement e in dfxe)
            {
                e.gameObject.SetActive(false);
            }

            if (m_knightReflectionRoot != null)
            {
                dfxe = m_knightReflectionRoot.GetComponentsInChildren<DamageFXElement>();
                foreach (DamageFXElement e in dfxe)
                {
                    e.gameObject.SetActive(false);
                }
            }
        }
    }

    public Texture2D GetMainTexture()
    {
        // The texture the texturer holds for the Chest slot serves as the main texture.
        return m_texturer.GetTextureForSlot(ItemSlot.Chest);
    }

    /// <summary>
    /// Destroys the slot's previous material copies, then copies every material found under rootObj
    /// except the slot's own instanced material.
    /// </summary>
    private void FindAndInstanceNonCustomisableMaterials(WargearSlotState slotState, GameObject rootObj)
    {
        if (slotState.m_otherMtls != null)
        {
            foreach (Material m in slotState.m_otherMtls)
            {
                Destroy(m);
            }
        }

        slotState.m_otherMtls = new List<Material>();

        FindAndInstanceNonCustomisableMaterialsRecursive(slotState, rootObj.transform);
    }

    private void FindAndInstanceNonCustomisableMaterialsRecursive(WargearSlotState slotState, Transform obj)
    {
        bool isValid = true;
        // Objects whose name contains "muzzle" in any letter case keep their materials, but their
        // children are still visited.
        if (obj.name.ToLower().Contains("muzzle"))
        {
            isValid = false;
        }

        if (isValid)
        {
            Renderer r = obj.GetComponent<Renderer>();

            if (r != null)
            {
                // The sharedMaterials getter returns a new array, so the renderer sees changes
                // only when the array is assigned back below.
                Material[] materials = r.sharedMaterials;
                bool anyMaterialsModified = false;

                for (int i = 0; i < materials.Length; ++i)
                {
                    Material mat = materials[i];

                    // Skipping m_instancedMtl keeps the slot's customised material as one shared
                    // copy rather than a per-renderer copy.
                    if (mat != null && mat != slotState.m_instancedMtl)
                    {
                        Material instMat = new Material(mat);
                        slotState.m_otherMtls.Add(instMat);
                        materials[i] = instMat;
                        anyMaterialsModified = true;
                    }
                }

                if (anyMaterialsModified)
                {
                    r.sharedMaterials = materials;
                }
            }
        }

        for (int i = 0; i < obj.childCount; ++i)
        {
            FindAndInstanceNonCustomisableMaterialsRecursive(slotState, obj.GetChild(i));
        }
    }

    /// <summary>
    /// Replaces every material whose name starts with a database slot material's name by that
    /// slot's instanced copy. InitMaterials keeps that name as a prefix, so copies assigned on
    /// earlier passes still match.
    /// </summary>
    private void AssignMaterialsRecursive(Transform transform, List<Material> wgdbItemSlotMaterials, List<Renderer> renderers, bool isKnightReflection)
    {
        Renderer parentRenderer = transform.GetComponent<Renderer>();

        if (parentRenderer != null)
        {
            // Shadow settings come from PerformanceManager for the front end or the game;
            // reflection renderers never cast or receive shadows.
            parentRenderer.receiveShadows = PerformanceManager.SelfShadowingEnabled(m_isFrontEnd) && !isKnightReflection;
            parentRenderer.shadowCastingMode = PerformanceManager.ShadowsEnabled(m_isFrontEnd) && !isKnightReflection ? UnityEngine.Rendering.ShadowCastingMode.On : UnityEngine.Rendering.ShadowCastingMode.Off;

            Material[] materials = parentRenderer.sharedMaterials;

            bool anyMaterialsModified = false;
            for (int i = 0; i < materials.Length; ++i)
            {
                if (materials[i] == null)
                    continue;

                // j starts at 1 because the list is indexed by slot value, and slot j lives at
                // m_slotState[j - 1]; when several slot names are prefixes of one material name,
                // the highest j wins.
                for (int j = 1; j < wgdbItemSlotMaterials.Count; ++j)
                {
                    if (wgdbItemSlotMaterials[j] != null)
                    {
                        bool matchesSlotMat = materials[i].name.StartsWith(wgdbItemSlotMaterials[j].name);
                        if (matchesSlotMat)
                        {
                            materials[i] = m_slotState[j - 1].m_instancedMtl;
                            anyMaterialsModified = true;
                        }
                    }
                }
            }

            if (anyMaterialsModified)
            {
                parentRenderer.sharedMaterials = materials;
                // Only renderers whose materials were replaced are added to the caller's list.
                renderers.Add(parentRenderer);
            }
        }

        for (int i = 0; i < transform.childCount; ++i)
        {
            Transform tfm = transform.GetChild(i);
            AssignMaterialsRecursive(tfm, wgdbItemSlotMaterials, renderers, isKnightReflection);
        }
    }

    /// <summary>
    /// Disables every given keyword on each shared material of t and all its descendants; a null t
    /// or null keyword array changes nothing. Because shared materials are edited, any renderer
    /// elsewhere using the same material is affected too.
    /// </summary>
    public void ClearKeyWordOnMaterialsRecursively(string[] keywords, Transform t)
    {
        if (null != t)
        {
            Renderer r = t.GetComponent<Renderer>();
            if (r != null)
            {
                Material[] materials = r.sharedMaterials;
                if (materials != null)
                {
                    // Clear the keyword on all materials
                    for (int i = 0; i < materials.Length; ++i)
                    {
                        if (null != materials[i] && null != keywords)
                        {
                            for (int j = 0; j < keywords.Length; j++)
                            {
                                materials[i].DisableKeyword(keywords[j]);
                            }
                        }
                    }
                }
            }

            for (int i = 0; i < t.childCount; ++i)
            {
                Transform tfm = t.GetChild(i);
                ClearKeyWordOnMaterialsRecursively(keywords, tfm);
            }
        }
    }

    /// <summary>
    /// Rebuilds the livery texture between the Begin and End calls from every paint slot, then
    /// rebuilds the slot materials so they use the newly baked textures.
    /// </summary>
    private void RebakeMainTexture()
    {
        m_texturer.BeginLiveryTextureUpdate();

        foreach (WargearSlotState slotState in m_slotState)
        {
            if (slotState.m_itemDef.liveryItem)
            {
                m_texturer.UpdateLiveryTextureRegion(m_knightState, slotState);
            }
        }

        m_texturer.EndLiveryTextureUpdate();

        InitMaterials();
    }

    private TexCacheKnightInstance GetTexCacheKnightInst()
    {
        if (m_knightInstance == KnightInstance.Player)
        {
            return TexCacheKnightInstance.Player;
        }
        else if (m_knightInstance == KnightInstance.Opponent)
        {
            return TexCacheKnightInstance.Opponent;
        }
        else
        {
            return TexCacheKnightInstance.None;
        }
    }

    private void OnApplicationQuit()
    {
    }

    public GameObject GetKnightRoot()
    {
        return m_knightRoot;
    }
}

/// <summary>
/// Per-slot record held by WargearManager: the loaded and attached prefabs, the private material
/// copies, the resolved set and livery, and the colors and paint state from the last refresh, all
/// used to detect changes.
/// </summary>
public class WargearSlotState
{
    /// <summary>
    /// Holds what the current set resolves to; m_attachedPrefab below holds what is on the knight,
    /// and a difference between the two triggers reattachment.
    /// </summary>
    public GameObject m_loadedPrefab;
    public Material m_instancedMtl;
    public List<Material> m_otherMtls;
    public WargearItemDef m_itemDef;
    public ItemSlot m_slot;
    public WargearLiveryData m_livery;
    public GameObject m_attachedPrefab;
    public ItemPaintState m_paintState;
    /// <summary>
    /// Glow level set by PulseSlot; 0 means no pulse is running.
    /// </summary>
    public float m_FEGlow;
    public string m_loadedPrefabFilename = string.Empty;
    public List<GameObject> m_attachedObjects = new List<GameObject>();
    public string m_setId = string.Empty;
    public string m_primaryCol = string.Empty;
    public string m_secondaryCol = string.Empty;

    /// <summary>
    /// Unlike DestroyAttachments, also clears m_attachedPrefab so the next RefreshKnight reattaches
    /// even an unchanged prefab, and zeroes the glow; the loaded prefab is kept, so no reload is
    /// needed.
    /// </summary>
    public void Reset()
    {
        m_attachedPrefab = null;
        foreach (GameObject g in m_attachedObjects)
        {
            UnityEngine.Object.Destroy(g);
        }
        m_attachedObjects.Clear();
        m_FEGlow = 0.0f;
    }

    public void DestroyAttachments()
    {
        foreach (GameObject g in m_attachedObjects)
        {
            UnityEngine.Object.Destroy(g);
        }

        m_attachedObjects.Clear();
    }
}

/// <summary>
/// Payload that RefreshKnight sends with the OnAttach message to every attached object.
/// </summary>
public class WeaponWargearAttachData
{
    private GameObject m_knightRoot;
    private KnightInstance m_knightInst;

    public WeaponWargearAttachData(GameObject knightRoot, KnightInstance knightInst)
    {
        m_knightRoot = knightRoot;
        m_knightInst = knightInst;
    }

    public GameObject KnightRoot { get { return m_knightRoot; } }
    public KnightInstance KnightInstance { get { return m_knightInst; } }
}
