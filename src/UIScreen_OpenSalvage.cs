/*
 * Runs the crate and reward opening sequence. EnterSalvageScreen gathers crate items from the
 * inventory and pending rewards, then activates the screen. Enter turns them into CrateToOpen
 * records, with rewards first and then items, lays the crates out in the 3D scene and frames the
 * camera on the first one. Update then steps a per-frame state machine that spawns, opens and
 * reveals one pooled crate at a time; holding input speeds up every timer and the camera. When it
 * reaches Done, list entries can be selected and Continue leaves the screen, after which Exit
 * returns the spawned crates to the pool and clears the list.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class UIScreen_OpenSalvage : UIScreen
{
    /// <summary>
    /// Set in the constructor, so GetInstance returns the most recently constructed screen object,
    /// or null before any exists.
    /// </summary>
    static UIScreen_OpenSalvage s_instance = null;

    [SerializeField] DrateLinMeshPro m_titleText;
    [SerializeField] PTUIScreenButton m_continueButton;

    [SerializeField] InventoryItemListEntry m_itemListEntryTemplate;
    [SerializeField] UIRewardView m_rewardListEntryTemplate;
    [SerializeField] OpeningCratePanel m_openingCratePanel;
    [SerializeField] Transform m_listParent;
    [SerializeField] GameObject m_crateSceneRoot;
    [SerializeField] Transform m_crateSpawningParent;
    [SerializeField] Camera m_crateCamera;
    [SerializeField] OffCenterProjection m_crateCameraOffsetProjection;
    [SerializeField] GameObject m_cratePrefab;
    [SerializeField] GameObject m_valourChestPrefab;
    [SerializeField] UIScrollRectFocus m_scrollRectFocus;
    [SerializeField] WargearItemInfoPanel m_selectedItemInfo;

    [SerializeField] GameObject m_lootBoosterPanel;
    [SerializeField] ResultsBoosterTweener m_lootBoosterTweener;
    [SerializeField] GameObject m_fastForwardIcon;

    enum EState
    {
        Init,
        SpawnCrate,
        BringOnCrate,
        OpenCrate,
        MoveToNextCrate,
        Done,
    }

    List<RewardInstance> m_rewardsToOpen;
    List<InventoryItem> m_itemsToOpen;
    /// <summary>
    /// Holds every crate shown in one visit, in opening order, and is rebuilt from scratch by each
    /// Enter; m_crateIdx is the index of the next crate SpawnCrate will take from it.
    /// </summary>
    List<CrateToOpen> m_cratesToOpen = new List<CrateToOpen>();

    Inventory m_inventory;
    RewardSystem m_rewardSystem;
    int m_crateIdx;
    CrateToOpen m_currentCrate;
    /// <summary>
    /// The crate the camera frames and the Update block rotates; it follows the crate being opened
    /// and, once Done, whichever list entry was pressed.
    /// </summary>
    CrateToOpen m_cameraTargetCrate;

    EState m_state;
    float m_stateTimer;

    /// <summary>
    /// Multiplies every timer, the camera step and the scanline scroll; it stays between 1 and
    /// m_maxSpeed.
    /// </summary>
    float m_speedScale = 1.0f;
    float m_maxSpeed = 4.0f;

    /// <summary>
    /// Camera moves blend from the src pose to the dest pose; the cam fields hold the blended pose
    /// from the last frame, so a new target starts from wherever the camera currently is.
    /// </summary>
    Vector3 m_srcCamPos;
    Vector3 m_srcCamLookAt;
    Vector3 m_destCamPos;
    Vector3 m_destCamLookAt;
    Vector3 m_camPos;
    Vector3 m_camLookAt;
    /// <summary>
    /// Counts down from 1 to 0 over a camera move; 0 means the camera sits on its destination.
    /// </summary>
    float m_camLerpTimer;
    float m_fScanlineScroll;
    float m_fCameraXOfs;
    float m_fCameraZoom;

    string m_destinationScreen;
    string m_sourceScreen;
    /// <summary>
    /// Runs from 1 to 0 while the screen fades out, driving how far the crate view slides
    /// vertically.
    /// </summary>
    float m_fFade = 0;

    InventoryItem m_equipThisItem;
    bool m_equippedSomething;

    bool m_showLootBooster;
    /// <summary>
    /// Set when EnterSalvageScreen requests activation and cleared in Enter, so repeat requests in
    /// between are refused.
    /// </summary>
    bool m_enteringSalvageScreen;
    /// <summary>
    /// Counts Active frames spent in the Init state; the crate sequence starts once it reaches 3.
    /// </summary>
    int m_initFrameCount;
    /// <summary>
    /// Set when a Masterwork or Artifact crate spawns; it blocks speed-up until the input is
    /// released, so holding through one of these crates lets it play at normal speed.
    /// </summary>
    bool m_stopFastForwardForEpicCrate;

    public UIScreen_OpenSalvage()
    {
        s_instance = this;
    }

    public static UIScreen_OpenSalvage GetInstance()
    {
        return s_instance;
    }

    //Called by UISCreens that need this view
    public bool EnterSalvageScreen(string destinationScreen = null, InventoryItem equipThisCraftedItem = null, string sourceScreen = null)
    {
        // Refuses a second request that comes in before Enter has run for the first one.
        if (m_enteringSalvageScreen) // player is spamming salvage button
            return false;


        // The crate lists are read here, not in Enter, so that an empty set can be refused before
        // the screen is activated; Enter then reads these same fields.
        m_inventory = GameData.GetInstance().GetInventory();
        m_rewardSystem = GameData.GetInstance().GetRewardSystem();

        m_itemsToOpen = m_inventory.GetAllCrates();
        m_rewardsToOpen = m_rewardSystem.GetPendingRewards();

        // With nothing to open the screen is not shown; the false result lets the caller carry on
        // without it.
        if (m_itemsToOpen.Count == 0 && m_rewardsToOpen.Count == 0)
        {
            return false;
        }

	// These are read later by Update (equip check) and ContinueButtonPressed (navigation), so they
	// must be stored before activation.
	m_destinationScreen = destinationScreen; //nullable
	m_sourceScreen = sourceScreen;
        m_equipThisItem = equipThisCraftedItem;
        m_equippedSomething = false;
        // Either coming from the Crafting screen or passing an item to equip selects the crafting
        // title.
        if (sourceScreen == "Crafting" || equipThisCraftedItem != null)
            m_titleText.text = GameText.Get("STR_CRATESCREEN_TITLE_FROM_CRAFTING");
        else
            m_titleText.text = GameText.Get("STR_CRATESCREEN_TITLE");

        // Set only after every early return, so a refused request never leaves the guard stuck on.
        m_enteringSalvageScreen = true;
        PTUIScreenManager.ActivateScreen("OpenSalvage", PTUIScreenActivate.Normal);
        return true;
    }

    IEnumerator ResetValourchestCarrierAnimsCo()
    {
        Animator valourCrateBringingAnim = FrontEnd.GetInstance().GetValourCrateBringingAnim();
        // Wait some frames to make sure the camera has switched over
        const int NUM_FRAMES = 60;
        // At 60 frames this waits about one second at 60 fps before resetting the carrier
        // animation.
        for (int i = 0; i < NUM_FRAMES; ++i)
            yield return null;

        // The animator is looked up before the wait, and the null check guards the case where
        // there is none.
        if (valourCrateBringingAnim != null)
            valourCrateBringingAnim.SetTrigger("Reset");
    }

    public override void Enter()
    {
        base.Enter();

        // Clears the guard that EnterSalvageScreen set, so the salvage button works again on the
        // next visit.
        m_enteringSalvageScreen = false;

        //Load and show list
        m_itemListEntryTemplate.gameObject.SetActive(false);
        m_rewardListEntryTemplate.gameObject.SetActive(false);
        // Removes the previous visit's entries but keeps the two templates and the opening panel,
        // which live under the same parent.
        ClearList();

        //Add and open cratey items
        if (m_cratesToOpen == null)
            m_cratesToOpen = new List<CrateToOpen>();
        m_cratesToOpen.Clear();
        // If the Back button is hit the foreground UI still needs to lock its buttons
        if (UICurrencyBar.GetInstance() != null)
        {
            // The matching PopLockedState happens when the Done state first runs.
            UICurrencyBar.GetInstance().PushLockedState();
            UICurrencyBar.GetInstance().LockDisplay(true, true, true);
        }

        // Reward crates are added first, so they are opened before any inventory crates.
        if (m_rewardsToOpen != null)
        {
            foreach (RewardInstance reward in m_rewardsToOpen)
            {
                CrateToOpen crateToOpen = new CrateToOpen(reward, null, reward.GetCrateType() == ItemCrateType.ValourChest);
                m_cratesToOpen.Add(crateToOpen);
            }
        }

        // At this point the list holds only the reward crates just added, so each pending reward
        // is opened exactly once here.
        if (m_cratesToOpen != null)
        {
            foreach (CrateToOpen crateToOpen in m_cratesToOpen)
            {
                if (crateToOpen.m_reward != null)
                {
                    GameData.GetInstance().GetRewardSystem().OpenPendingReward(crateToOpen.m_reward);
                }
            }
        }

        if (m_itemsToOpen != null)
        {
            foreach (InventoryItem item in m_itemsToOpen)
            {
                bool isValourChest = item.GetCrateType() == ItemCrateType.ValourChest;
                // Each crate item is replaced by the item it produces; the CrateToOpen keeps that
                // produced item, not the crate.
                InventoryItem itemFromCrate = m_inventory.CreateItemFromCrate(item);
                CrateToOpen crateToOpen = new CrateToOpen(null, itemFromCrate, isValourChest);
                m_cratesToOpen.Add(crateToOpen);
            }
        }

        // Resetting to null lets the SetCameraTarget call below always take its branch and rebuild
        // the camera pose.
        m_crateIdx = 0;
        m_cameraTargetCrate = null;
        m_continueButton.SetInteractable(false);
        m_selectedItemInfo.gameObject.SetActive(false);

        //Activate crate scene
        m_crateSceneRoot.SetActive(true);

        // The prefabs are used as pool sources, so they are kept hidden and only pooled copies
        // appear.
        m_cratePrefab.SetActive(false);
        m_valourChestPrefab.SetActive(false);

        // Positions must be set before SetCameraTarget, which reads the spawn pose of the first
        // crate; EnterSalvageScreen guarantees at least one crate when it is the caller.
        InitCratePositions();
        // The first-time flag snaps the camera straight onto the first crate instead of blending
        // from the last visit's pose.
        SetCameraTarget(m_cratesToOpen[0], true);

        m_state = EState.Init;
        m_initFrameCount = 0;
        m_fScanlineScroll = 0;

        UICurrencyBar.GetInstance().SetButtonsEnabled(false); // No card spamming this screen

        // If the booster is active, show a panel at the bottom of the screen to let the player know. We only want to show this
        // if there are crates to open
        m_showLootBooster = FrontEnd.GetInstance() == null && GameData.GetInstance().GetConsumables().IsCurrentlyActive(EConsumable.BoostLoot);
        // The loot booster panel appears only outside the FrontEnd, and only while that consumable
        // is active.
        m_lootBoosterPanel.SetActive(m_showLootBooster);
        m_lootBoosterTweener.Reset();

        m_openingCratePanel.SetProgress(0);
        m_openingCratePanel.gameObject.SetActive(false);

        float screenAspect = (float)Screen.width / (float)Screen.height;
        // InverseLerp clamps, so 16:9 or wider gives t = 0 (offset 0.135, zoom 1.0) and 4:3 or
        // narrower gives t = 1 (0.17, 0.8); a 16:10 screen (1.6) gives t = 0.4, offset 0.149 and
        // zoom 0.92.
        float t = Mathf.InverseLerp(1.7777778f, 1.3333334f, screenAspect);
        m_fCameraXOfs = Mathf.Lerp(0.135f, 0.17f, t);
        m_fCameraZoom = Mathf.Lerp(1.0f, 0.8f, t);
        m_crateCameraOffsetProjection.XOfs = m_fCameraXOfs;
        m_crateCameraOffsetProjection.YOfs = 0;
        m_crateCameraOffsetProjection.Zoom = m_fCameraZoom;

        // The fade starts full so the slide-out during FadingOut begins at a vertical offset of 0.
        m_fFade = 1;

        if (FrontEnd.GetInstance() != null)
        {
            // With a FrontEnd present, game time is frozen while this screen is up, and Exit sets
            // it back to 1.
            Time.timeScale = 0;

            if (null != InGameUIBanners.GetInstance())
                InGameUIBanners.GetInstance().SetBannerMode(InGameUIBanners.BannerMode.Off, false);

            if (null != InGameUIBackground.GetInstance())
                InGameUIBackground.GetInstance().FadeIn();
        }

        m_fastForwardIcon.SetActive(false);

        // The valour chest carrier animation is reset only when arriving from SupplyRun in valour
        // crate mode.
        if (m_sourceScreen != null && m_sourceScreen.Equals("SupplyRun") && UIScreen_SupplyRun.GetCurrentMode() == SingleCrateScreen.ValourCrates)
        {
            StartCoroutine(ResetValourchestCarrierAnimsCo());
        }
    }

    public override void Exit()
    {
        if (FrontEnd.GetInstance() != null)
        {
            // Undoes the time freeze and background fade that Enter applied when a FrontEnd is
            // present.
            Time.timeScale = 1;
            InGameUIBackground.GetInstance().FadeOut();
        }

        //Stop and release all crates
        List<GameObject> spawnedCrates = new List<GameObject>();
        // The children are copied to a list first, so returning them to the pool cannot affect the
        // iteration over the parent's children.
        for (int i = 0; i < m_crateSpawningParent.childCount; i++)
        {
            spawnedCrates.Add(m_crateSpawningParent.GetChild(i).gameObject);
        }
        foreach (GameObject crate in spawnedCrates)
        {
            PTPoolManager.ReturnToPool(crate);
        }

        // List entries are destroyed, not pooled; the templates and the opening panel are kept.
        ClearList();

        m_crateSceneRoot.SetActive(false);
    }

    //This function handles the states inside the crate-scene, which only runs when this screen is 'activated'
    void Update()
    {
        bool stateDone = false;

        if (m_eScreenState == PTUIScreenState.FadingOut)
        {
            // At a rate of 3 per second the fade takes one third of a second.
            m_fFade = Mathf.Max(0, m_fFade - RealTime.deltaTime * 3);

            // EaseIn of the fade takes the vertical offset from 0 to 1.2 as the screen leaves.
            m_crateCameraOffsetProjection.YOfs = (1 - PTMath.EaseIn(m_fFade)) * 1.2f;
        }

        const float FF_ACCEL = 10.0f;
        // Holding the left mouse button or joystick button 14 requests fast forward.
        bool wantsFastForward = (Input.GetMouseButton(0) || Input.GetKey(KeyCode.JoystickButton14));
        if (wantsFastForward && m_state != EState.Done && !m_stopFastForwardForEpicCrate)
        {
            // At FF_ACCEL 10 the speed rises from 1 to the cap of 4 after 0.3 s of holding, and
            // falls back just as fast on release.
            m_speedScale = Mathf.Min(m_speedScale + RealTime.deltaTime * FF_ACCEL, m_maxSpeed);
        }
        else
        {
            if (!wantsFastForward)
            {
                // The epic-crate block lasts only until the input is released; while it is set, a
                // held input lets the speed decay to 1.
                m_stopFastForwardForEpicCrate = false;
            }
            m_speedScale = Mathf.Max(m_speedScale - RealTime.deltaTime * FF_ACCEL, 1.0f);
        }

        // The icon shows from 1.5 upward, which is about 0.05 s after holding starts, and it is
        // toggled only when its state changes.
        bool isFastForwarding = (m_speedScale > 1.5f);
        if (m_fastForwardIcon.activeSelf != isFastForwarding)
        {
            m_fastForwardIcon.SetActive(isFastForwarding);
        }

        switch (m_state)
        {
            case EState.Init:
                // Nothing advances until the screen has finished activating.
                if (m_eScreenState == PTUIScreenState.Active)
                {
                    // Wait three frames for the loot booster to show and then start spawning crates.
                    if (m_initFrameCount == 0)
                    {
                        // The first Active frame saves first and sets up pools sized to the crate
                        // count for both prefabs, since any crate may use either one.
                        GameData.GetInstance().SaveGameNow(); // flush to disk we can Continue if something bad happens
                        PTPoolManager.InitPool(m_cratePrefab, m_cratesToOpen.Count);
                        PTPoolManager.InitPool(m_valourChestPrefab, m_cratesToOpen.Count);
                    }
                    // Frames 0 to 2 only count, and the switch to SpawnCrate happens on the fourth
                    // Active frame, which gives the loot booster panel time to show before its
                    // tween plays.
                    if (m_initFrameCount == 3)
                    {
                        if (m_showLootBooster)
                        {
                            m_lootBoosterTweener.Play(true);
                            m_showLootBooster = false;
                        }
                        m_state = EState.SpawnCrate;
                    }

                    m_initFrameCount++;
                }
                break;

            case EState.SpawnCrate:
                // Once every crate has been taken, the sequence moves on to Done.
                if (m_crateIdx >= m_cratesToOpen.Count)
                {
                    m_state = EState.Done;
                }
                else
                {
                    m_currentCrate = m_cratesToOpen[m_crateIdx];
                    // The index moves forward as soon as the crate is taken, so each crate is
                    // spawned only once.
                    m_crateIdx += 1;

                    CreateListEntry(m_currentCrate);
                    // Moving the opening panel to sibling 0 keeps it at the top of the list, above
                    // the entries that have already been revealed.
                    m_openingCratePanel.gameObject.transform.SetSiblingIndex(0);
                    m_openingCratePanel.SetProgress(0);
                    m_openingCratePanel.gameObject.SetActive(true);

                    Spawn3DCrate(m_currentCrate);
                    SetCameraTarget(m_currentCrate);

                    m_state = EState.BringOnCrate;
                    // A half-second pause passes before the open animation plays; at the speed cap
                    // of 4 this is 0.125 s.
                    m_stateTimer = 0.5f;

                    m_currentCrate.m_crateScript.SetSpeedScale(m_speedScale);
                }
                break;

            case EState.BringOnCrate:
                // Timers count down by scaled time, so fast forward shortens waits in proportion
                // to the speed.
                m_stateTimer -= RealTime.deltaTime * m_speedScale;
                stateDone = m_stateTimer <= 0;

                m_scrollRectFocus.SetSelectedItem(m_openingCratePanel.gameObject, false);

                if (stateDone)
                {
                    m_state = EState.OpenCrate;
                    m_stateTimer = 1.5f;
                    // The 1.5 assigned to the timer is not read by OpenCrate, which finishes on
                    // the crate's own animation progress.
                    m_currentCrate.m_crateScript.Play();
                }

                m_currentCrate.m_crateScript.SetSpeedScale(m_speedScale);
                break;

            case EState.OpenCrate:
                {
                    // The progress is copied onto the crate, where the camera zoom and the crate
                    // rotation read it.
                    float normalizedTime = m_currentCrate.m_crateScript.GetOpeningProgress();
                    m_currentCrate.m_normalizedAnimTime = normalizedTime;
                    stateDone = normalizedTime >= 1.0f;
                    m_openingCratePanel.SetProgress(normalizedTime);

                    if (stateDone)
                    {
                        m_openingCratePanel.gameObject.SetActive(false);
                        // The entry is created hidden in SpawnCrate and is shown at the top of the
                        // list only once its crate has opened.
                        m_currentCrate.m_listEntry.transform.SetSiblingIndex(0);
                        m_currentCrate.m_listEntry.SetActive(true);

                        OpenItem(m_currentCrate);

                        // Did we open the item that should be equipped?
                        if (m_currentCrate.m_item == m_equipThisItem)
                        {
                            // This compares item references with the item passed to
                            // EnterSalvageScreen, and clears that item after equipping it.
                            GameData.GetInstance().GetInventory().EquipItem(m_equipThisItem);
                            m_equippedSomething = true;
                            m_equipThisItem = null;
                        }

                        Haptics.Instance.TriggerNotification(Haptics.NotificationTypes.Success);
                        if (m_cratesToOpen.Count > 0)
                        {
                            m_stateTimer = 0.5f;
                            m_state = EState.MoveToNextCrate;
                        }
                        else
                        {
                            m_state = EState.Done;
                        }
                    }

                    m_currentCrate.m_crateScript.SetSpeedScale(m_speedScale);
                    break;
                }

            case EState.MoveToNextCrate:
                m_stateTimer -= RealTime.deltaTime * m_speedScale;
                stateDone = m_stateTimer <= 0;

                if (stateDone)
                {
                    m_state = EState.SpawnCrate;
                }
                break;

            case EState.Done:
                // The button's interactable state marks this block as done, so the work below runs
                // on only the first frame of Done.
                if (!m_continueButton.IsInteractable())
                {
                    if (!Global.IsInGame() &&
                        m_equippedSomething)
                    {
                        // For the first gift, apply our shiny new gear
                        WargearManagers.Get(KnightInstance.Player).RefreshKnight();
                    }

                    // Pops the currency bar lock pushed in Enter, then makes Continue available.
                    PTInterventionSystem.Refresh();
                    UICurrencyBar.GetInstance().PopLockedState();
                    UIActions.GetInstance().ThrowInventoryCapDialogIfStatusWorsened();
                    m_continueButton.SetInteractable(true);
                }
                break;
        }

        //Rotate crate
        if ((m_cameraTargetCrate != null) && (m_cameraTargetCrate.m_crateInstance != null))
        {
            // The crate turns from m_rot0 to m_rot1, eased by SmoothStep, as its opening animation
            // moves from 0 to 1.
            float tSS = Mathf.SmoothStep(0, 1, m_cameraTargetCrate.m_normalizedAnimTime);
            float rotY = Mathf.Lerp(m_cameraTargetCrate.m_rot0, m_cameraTargetCrate.m_rot1, tSS);
            m_cameraTargetCrate.m_crateInstance.transform.localRotation = Quaternion.Euler(0, rotY, 0);
        }

        //Update camera
        UpdateCamera(RealTime.deltaTime * m_speedScale);

        //Static/scanline effect
        m_fScanlineScroll -= Time.unscaledDeltaTime * 0.65f * m_speedScale;
        // The scanline offset is set globally on every frame, so every material that reads
        // _ScanlineScroll scrolls with it.
        Shader.SetGlobalFloat("_ScanlineScroll", m_fScanlineScroll);
    }

    public void OnListItemPressed(WargearItemListEntry wgi, RewardItemListEntry rwi)
    {
        // Entries can be selected only after all crates have opened; earlier presses play the
        // denied sound.
        if (m_state == EState.Done)
        {
            PTAudio.GetInstance().PlayUIButtonSound(PTAudio.EUIButtonAudio.Select);
            int listIdx = -1;
            // Finds the crate whose list entry owns the pressed component; if more than one
            // matches, the last match is used.
            for (int i = 0; i < m_cratesToOpen.Count; i++)
            {
                CrateToOpen crate = m_cratesToOpen[i];
                if (wgi != null && wgi == crate.m_listEntry.GetComponent<WargearItemListEntry>())
                    listIdx = i;
                if (rwi != null && rwi == crate.m_listEntry.GetComponent<RewardItemListEntry>())
                    listIdx = i;
            }

            // A press on an entry that belongs to no crate plays the select sound but changes
            // nothing.
            if (listIdx >= 0)
            {
                CrateToOpen selectedCrate = m_cratesToOpen[listIdx];
                SetCameraTarget(selectedCrate);
                ShowItemDetails(selectedCrate);
                m_lootBoosterPanel.SetActive(false);
            }
        }
        else
        {
            PTAudio.GetInstance().PlayUIButtonSound(PTAudio.EUIButtonAudio.Denied);
        }
    }

    void ShowItemDetails(CrateToOpen crate)
    {
        // Only item crates have a details panel; for reward crates the panel is hidden.
        if (crate.m_item != null)
        {
            m_selectedItemInfo.gameObject.SetActive(true);
            m_selectedItemInfo.ShowItem(crate.m_item, WargearItemInfoPanel.TitleModes.SlotName);
        }
        else
        {
            m_selectedItemInfo.gameObject.SetActive(false);
        }
    }

    void UpdateCamera(float timeStep)
    {
        UpdateCameraTarget();

        // The timer drops by 1.65 per scaled second, so a camera move takes about 0.61 s at normal
        // speed and about 0.15 s at speed 4.
        m_camLerpTimer = Mathf.Max(0, m_camLerpTimer - timeStep * 1.65f);
        // SmoothStep eases both ends of the move, and 1 - timer goes from 0 at the start to 1 at
        // the end.
        float camLerp = Mathf.SmoothStep(0, 1, 1 - m_camLerpTimer);
        m_camPos = Vector3.Lerp(m_srcCamPos, m_destCamPos, camLerp);
        m_camLookAt = Vector3.Lerp(m_srcCamLookAt, m_destCamLookAt, camLerp);

        //Update camera
        m_crateCamera.transform.position = m_crateSpawningParent.TransformPoint(m_camPos);
        // The camera poses are kept in the spawning parent's local space and converted to world
        // space only here.
        m_crateCamera.transform.LookAt(m_crateSpawningParent.TransformPoint(m_camLookAt));
    }

    //This function centers the camera target
    void UpdateCameraTarget(bool firstTimeInit = false)
    {
        // This runs on every frame, so the destination keeps up with the crate's zoom while the
        // blend is in progress.
        if (m_cameraTargetCrate != null)
        {
            //Slowly zoom while the crate opens
            float camDist = Mathf.SmoothStep(0, 1, m_cameraTargetCrate.m_normalizedAnimTime);

            //Zoom out
            float zoomOut = Mathf.Lerp(22, 27, camDist);
            // At animation time 0 the camera sits 22 units behind the crate and 10 above its
            // look-at point; at 1 this becomes 27 behind and 12 above.
            float lift = Mathf.Lerp(10, 12f, camDist);

            //Zoom in
            float liftLookAt = Mathf.Lerp(3.75f, 4.25f, camDist);

            // The look-at point sits 3.75 to 4.25 above the spawn position, so with the identity
            // orientation a crate at the origin is first viewed from (0, 13.75, -22).
            Vector3 spawnPos = m_cameraTargetCrate.m_spawnPos;
            // The camera sits opposite to the crate's forward direction, looking back at the
            // crate's front.
            Vector3 spawnDirection = m_cameraTargetCrate.m_spawnOrient * Vector3.forward;
            Vector3 camDirection = -spawnDirection;

            m_destCamLookAt = spawnPos;
            m_destCamLookAt.y += liftLookAt;

            m_destCamPos = m_destCamLookAt + zoomOut * camDirection;
            m_destCamPos.y += lift;
        }
    }

    void SetCameraTarget(CrateToOpen crate, bool firstTimeInit = false)
    {
        // Choosing the crate that is already the target does nothing, so the running blend is not
        // restarted.
        if (m_cameraTargetCrate != crate || firstTimeInit)
        {
            m_cameraTargetCrate = crate;

            if (firstTimeInit)
            {
                UpdateCameraTarget(true);

                // On first setup the source, current and destination poses are all the same, so
                // the camera does not move.
                m_camPos = m_srcCamPos = m_destCamPos;
                m_camLookAt = m_srcCamLookAt = m_destCamLookAt;
            }
            else
            {
                UpdateCameraTarget(false);

                // Otherwise the blend starts from the current pose, which lets a target change
                // part way through a move continue smoothly.
                m_srcCamPos = m_camPos;
                m_srcCamLookAt = m_camLookAt;
            }

            m_camLerpTimer = 1;
        }
    }

    public void ContinueButtonPressed()
    {
        UICurrencyBar.GetInstance().SetButtonsEnabled(true);
        // The lists are cleared so that nothing from this visit is carried into the next one.
        m_itemsToOpen = null;
        m_rewardsToOpen = null;

        GameData.GetInstance().RequestSaveGame();

        // With a destination and a source the screen goes back to the destination; with only a
        // destination it activates it; with neither it goes back to the previous screen.
        if (m_destinationScreen != null)
        {
            //if a screen has been stored, we want to make the destination screen appear to 
            //perform a goback action from this screen.
            //The reason for this is the UIs gets reloaded on reaching back button if we just set them active
	       
	    if( m_sourceScreen != null ) {
		PTUIScreenManager.GoBackToScreen(m_destinationScreen, PTUIScreenActivate.Normal);
	    }
	    else {
	    	PTUIScreenManager.ActivateScreen(m_destinationScreen, PTUIScreenActivate.Normal);
	    }
            m_destinationScreen = null;
        }
        else
        {
            PTUIScreenManager.GoBackToPreviousScreen(PTUIScreenActivate.Normal);
        }

        // If we have just finished rewarding the player this chain of gifts, try to award any more waiting gifts.
        if (ServerRewardManager.GetInstance().BusyAwardingRewards)
        {
            // Once this chain of rewards is finished, the next waiting reward is processed.
            ServerRewardManager.GetInstance().FinishRewardingProcessNextPendingAward();
        }
    }

    void OpenItem(CrateToOpen crate)
    {
        if (crate.m_reward != null)
        {
            // Only currency rewards update the currency bar, with their type and amount.
            RewardInstanceDataCurrency rewardCurrency = crate.m_reward.GetInstanceData() as RewardInstanceDataCurrency;
            if (rewardCurrency != null)
            {
                UICurrencyBar.GetInstance().RevealCurrency(rewardCurrency.m_curType, rewardCurrency.m_count);
            }
        }
        // The quest event fires once for every opened crate, whatever it contained.
        GameData.GetInstance().GetQuestSystem().HandleQuestEvent(EQuestEvent.OpenCrate);
    }

    void CreateListEntry(CrateToOpen crate)
    {
        if (crate.m_reward != null)
        {
            UIRewardView rewardItemView = CreateRewardEntryInstance();
            rewardItemView.ShowReward(crate.m_reward);
            crate.m_listEntry = rewardItemView.gameObject;
        }
        else
        {
            InventoryItemListEntry wargearItemListEntry = CreateItemEntryInstance();
            // The produced item is shown next to whatever is equipped in the same slot.
            InventoryItem currentItem = GameData.GetInstance().GetInventory().GetEquippedItem(crate.m_item.GetSlot());
            wargearItemListEntry.ShowItem(crate.m_item, currentItem, InventoryItemListMode.Rewards);
            crate.m_listEntry = wargearItemListEntry.gameObject;
        }
    }

    InventoryItemListEntry CreateItemEntryInstance()
    {
        GameObject go = Instantiate(m_itemListEntryTemplate.gameObject);
        go.transform.SetParent(m_listParent, false);
        // New entries start hidden and are shown in OpenCrate once their crate has opened.
        go.SetActive(false);

        return go.GetComponent<InventoryItemListEntry>();
    }

    UIRewardView CreateRewardEntryInstance()
    {
        GameObject go = Instantiate(m_rewardListEntryTemplate.gameObject);
        go.transform.SetParent(m_listParent, false);
        go.SetActive(false);

        return go.GetComponent<UIRewardView>();
    }

    void ClearList()
    {
        // Destroy takes effect at the end of the frame, so the child count does not change while
        // this loop runs.
        for (int i = 0; i < m_listParent.transform.childCount; ++i)
        {
            Transform child = m_listParent.transform.GetChild(i);
            // The templates and the opening panel share this parent and must be kept for the next
            // visit.
            if (child != m_itemListEntryTemplate.transform && child != m_rewardListEntryTemplate.transform && child != m_openingCratePanel.transform)
            {
                Destroy(child.gameObject);
            }
        }
    }

    void InitCratePositions()
    {
        // Crates are placed along a diagonal: crate i sits at (17.5 i, 0, 10.5 i), so the third
        // one is at (35, 0, 21).
        Vector3 pos = Vector3.zero;
        for (int i = 0; i < m_cratesToOpen.Count; ++i)
        {
            CrateToOpen crate = m_cratesToOpen[i];
            crate.m_spawnPos = pos;
            pos.x += 17.5f;
            pos.z += 10.5f;

            // A random sign mirrors the swing direction; the start angle is 30 to 35 degrees and
            // the end angle is between -5 and -15 degrees, both multiplied by that sign.
            float s = UnityEngine.Random.value > 0.5f ? -1.0f : 1.0f;
            float r0 = UnityEngine.Random.Range(30f, 35f);
            float r1 = UnityEngine.Random.Range(-5f, -15f);
            crate.m_spawnOrient = Quaternion.identity;
            crate.m_rot0 = (r0) * s;
            crate.m_rot1 = (r1) * s;
        }
    }

    void Spawn3DCrate(CrateToOpen currentCrate)
    {
        // Valour chests come from their own pool, and every other crate uses the standard crate
        // prefab.
        currentCrate.m_crateInstance = PTPoolManager.AllocFromPool(currentCrate.m_isValourChest ? m_valourChestPrefab : m_cratePrefab);
        currentCrate.m_crateInstance.transform.SetParent(m_crateSpawningParent, false);
        currentCrate.m_crateInstance.transform.localPosition = currentCrate.m_spawnPos;
        currentCrate.m_crateInstance.transform.localRotation = currentCrate.m_spawnOrient;
        currentCrate.m_crateInstance.transform.localScale = Vector3.one;
        currentCrate.m_crateInstance.SetActive(true);
        currentCrate.m_crateScript = currentCrate.m_crateInstance.GetComponent<AnimatedCrate>();

        //Set color of crate type
        if (currentCrate.m_item != null)
        {
            // Item quality picks the crate colour, and any quality not listed gets white.
            switch (currentCrate.m_item.GetQuality())
            {
                case ItemQuality.Reinforced: currentCrate.m_crateScript.Init(CrateModelType.Green); break;
                case ItemQuality.Superior: currentCrate.m_crateScript.Init(CrateModelType.Blue); break;
                case ItemQuality.Masterwork:
                    currentCrate.m_crateScript.Init(CrateModelType.Purple);
                    // Masterwork and Artifact crates block fast forward until the input is
                    // released.
                    m_stopFastForwardForEpicCrate = true;
                    break;
                case ItemQuality.Artifact:
                    currentCrate.m_crateScript.Init(CrateModelType.Orange);
                    m_stopFastForwardForEpicCrate = true;
                    break;
		default: currentCrate.m_crateScript.Init(CrateModelType.White); break;
            }
        }
        else
        {
            //Rewards
            RewardInstanceData rid = currentCrate.m_reward.GetInstanceData();
            // Reward crates choose their model by the runtime type of the reward data, and by
            // currency type for currency rewards.
            if (rid is RewardInstanceDataConsumable)
            {
                currentCrate.m_crateScript.Init(CrateModelType.Consumable);
            }
            else if (rid is RewardInstanceDataCurrency)
            {
                RewardInstanceDataCurrency curGift = rid as RewardInstanceDataCurrency;
                if (curGift.m_curType == ECurrencyType.Hard)
                    currentCrate.m_crateScript.Init(CrateModelType.Gold);
                else if (curGift.m_curType == ECurrencyType.Ore)
                    currentCrate.m_crateScript.Init(CrateModelType.Ore);
                else if (curGift.m_curType == ECurrencyType.ValourMedal)
                    currentCrate.m_crateScript.Init(CrateModelType.ValourMedal);
            }
            else if (rid is RewardInstanceDataVIPToken)
            {
                currentCrate.m_crateScript.Init(CrateModelType.VIPToken);
            }
            else if (rid is RewardInstanceDataCollectableToken)
            {
                currentCrate.m_crateScript.Init(CrateModelType.Orange);
            }
            else
            {
                currentCrate.m_crateScript.Init(CrateModelType.White);
            }
        }

        //Set contents
        if (currentCrate.m_item != null)
            currentCrate.m_crateScript.SetContentsWargear(currentCrate.m_item);
        else
            currentCrate.m_crateScript.SetContentsReward(currentCrate.m_reward);
    }
}

/// <summary>
/// Holds one entry of the opening sequence; Enter sets exactly one of m_reward and m_item, and the
/// other fields are filled in as the crate moves through the states.
/// </summary>
class CrateToOpen
{
    public RewardInstance m_reward;
    public InventoryItem m_item;

    public GameObject m_listEntry;

    /// <summary>
    /// The spawn pose and the rotation range are set by InitCratePositions before any crate is
    /// spawned.
    /// </summary>
    public Vector3 m_spawnPos = Vector3.zero;
    public Quaternion m_spawnOrient = Quaternion.identity;
    public float m_rot0;
    public float m_rot1;

    public GameObject m_crateInstance;
    public AnimatedCrate m_crateScript;

    /// <summary>
    /// The opening progress, from 0 to 1, copied from the crate animation while the crate is being
    /// opened.
    /// </summary>
    public float m_normalizedAnimTime;

    public bool m_isValourChest;

    public CrateToOpen(RewardInstance reward, InventoryItem item, bool isValourChest)
    {
        m_reward = reward;
        m_item = item;
        m_isValourChest = isValourChest;
    }
}
