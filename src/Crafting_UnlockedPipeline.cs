/*
 * Drives one crafting-screen panel for whichever pipeline the shared crafting data marks as
 * selected, switching between template selection, ingredient preparation, in-progress and collect
 * views. Refresh reads the pipeline state and rebuilds the view, caching recipe parameters that
 * BeginCrafting and PurchaseSuccessful later spend, so a preparation refresh with two or more
 * ingredients must come before a purchase. Purchases go through a currency-spend call whose
 * success callback, PurchaseSuccessful, branches on the purchase type recorded just before the
 * spend. Update polls the pipeline timer every frame and triggers one full screen refresh when a
 * running pipeline completes. Auto-fill, collection and analytics reporting all act on the same
 * selected pipeline index.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;

public class Crafting_UnlockedPipeline : MonoBehaviour 
{
    [SerializeField]
    private GameObject m_templatesPanel;

    [SerializeField]
    private GameObject m_templatesPanelLowestGearScore;

    [SerializeField]
    private CraftingTemplate m_templatesButtonPrefab;

    [SerializeField]
    private Transform m_templatesList;

    /// <summary>
    /// Subtypes listed here are moved to the end of the template list in this order; subtypes not
    /// listed keep their creation order ahead of them.
    /// </summary>
    [SerializeField]
    private ItemSubType[] m_templateSortOrder;

    [SerializeField]
    private DrateLinMeshPro m_pipelineHeadingText;

    [SerializeField]
    private DrateLinMeshPro m_pipelineSubHeadingText;

    [SerializeField]
    private GameObject m_slotsParent;

    [SerializeField]
    private GameObject m_commonElements;

    [SerializeField]
    private UINavButton m_autoFillSlotButton;

    [SerializeField]
    private UINavButton m_hardCurrencyButton;

    [SerializeField]
    private DrateLinMeshPro m_hardCurrencyButtonText;

    [SerializeField]
    private UINavButton m_softCurrencyButton;

    [SerializeField]
    private DrateLinMeshPro m_softCurrencyButtonText;
    
    [SerializeField]
    private UINavButton m_skipCraftingCurrencyButton;

    [SerializeField]
    private DrateLinMeshPro m_skipCraftingCurrencyButtonText;

    [SerializeField]
    private GameObject m_PreCraftingPanel;

    [SerializeField]
    private GameObject m_InProgressPanel;

    [SerializeField]
    private GameObject m_completedPanel;

    [SerializeField]
    private UINavButton m_collectButton;
    [SerializeField]
    private UINavButton m_collectAndEquipButton;

    [SerializeField]
    private GameObject m_pipesRoot;

    [SerializeField]
    private GameObject m_castRoot;

    [SerializeField]
    private GameObject m_qualityChance;

    [SerializeField]
    private Image[] m_chanceBars;

    [SerializeField]
    private GameObject m_pvpChanceRoot;
    [SerializeField]
    private Image m_pvpItemChance;

    [SerializeField]
    private DrateLinMeshPro m_minGearScore;

    /// <summary>
    /// Collected from the slots parent in Awake; its length sets how many data slots every per-slot
    /// loop below reads and writes.
    /// </summary>
    private CraftingSlot[] m_slots;

    [SerializeField]
    private Image m_targetItemIconBG;

    [SerializeField]
    private Image m_targetItemIcon;

    [SerializeField]
    private Crafting_CompletedItem m_completedItemHolder;

    [SerializeField]
    private UIScreen_Crafting m_parentScreen;

    [SerializeField]
    private Crafting_ForgeAnimator m_animator;

    [SerializeField]
    private GameObject m_cappedItemTooltip;
    
    /// <summary>
    /// Recorded before each currency spend so the shared success callback knows which purchase it
    /// is completing.
    /// </summary>
    private enum CraftingPurchaseType
    {
        CraftImmediately,
        CraftWait,
        CraftSkip
    }

    private CraftingPurchaseType m_craftingPurchase;
    /// <summary>
    /// Pipeline chosen for a hurry purchase, kept because PurchaseSuccessful runs later as a
    /// callback with no arguments.
    /// </summary>
    private int m_purchasePipeline;

    /// <summary>
    /// Last recipe result, computed only by a preparation refresh with at least two ingredients;
    /// costs, timing, chance bars and the created item all come from it.
    /// </summary>
    private CraftingRecipe.Parameters m_craftingParameters;
    /// <summary>
    /// Makes the high-cost check run once per crafting session until ClearCraftingCostIsHighFlag
    /// resets it.
    /// </summary>
    private bool m_craftingCostIsHighDialogDone;
    /// <summary>
    /// Set while a pipeline is running (and after an instant craft) so the first timer update that
    /// sees completion refreshes the whole screen exactly once.
    /// </summary>
    private bool m_refresh;
    /// <summary>
    /// While above zero, the next template view builds the template buttons; each build subtracts
    /// one, and later views only refresh the existing buttons.
    /// </summary>
    private int m_initiateTemplateSelectorCounter;

    /// <summary>
    /// Full width of a chance bar at 100 percent; each bar is scaled from this value.
    /// </summary>
    private float m_chanceBarWidth;

    private void Awake()
    {
        // Captures the layout width of the first bar before any bar is resized, because
        // SetUpChanceBars overwrites the bars' widths.
        if(m_chanceBarWidth == 0)
        {
            RectTransform rect = m_chanceBars[0].gameObject.GetComponent<RectTransform>();
            Vector2 sizeDelta = rect.sizeDelta;
            m_chanceBarWidth = sizeDelta.x;
        }
        
        m_slots = m_slotsParent.GetComponentsInChildren<CraftingSlot>();
        // Forces the first template view to create the template buttons.
        m_initiateTemplateSelectorCounter = 1;
    }

    public void ClearCraftingCostIsHighFlag()
    {
        m_craftingCostIsHighDialogDone = false;
    }

    private void Update()
    {
        // Runs every frame so the remaining-time text and hurry cost stay current and completion
        // is noticed.
        UpdatePipelineTimer();

        // if the story popup is up saying how long forging will take, but the forging has already finished, forcefully shut down the popup
        if (!WargearTutorialsChecker.IsCraftingTutorialComplete())
        {
            GameDataCrafting craftingData = GameData.GetInstance().GetCraftingData();
            int pipelineIndex = craftingData.GetCurrentlySelectedPipelineIndex();
            InventoryItem pipelineItem = craftingData.GetPipelineItem(pipelineIndex);
            // During the crafting tutorial, a popup about the forging time is closed once under
            // five seconds remain, so it cannot outlive the craft it describes.
            if (pipelineItem != null && craftingData.GetPipelineTimeRemainingInSeconds(pipelineIndex) < 5)
            {
                UIDialog_StoryPopup storyDialog = PTUIDialogManager.GetActiveDialog() as UIDialog_StoryPopup;
                if (storyDialog != null)
                {
                    storyDialog.CloseAndClearIntervention();
                }
            }
        }
    }

    // Sets up the panel for the currently selected pipeline
    public void Refresh()
    {
        GameDataCrafting craftingData = GameData.GetInstance().GetCraftingData();
        int pipelineIndex = craftingData.GetCurrentlySelectedPipelineIndex();
        ItemSubType targetType = craftingData.GetTargetSubType(pipelineIndex);
        InventoryItem itemInPipeline = craftingData.GetPipelineItem(pipelineIndex);

        // The forge-tier cap tooltip is hidden first and shown again only by a preparation refresh
        // whose recipe was capped.
        if (m_cappedItemTooltip.activeSelf)
        {
            m_cappedItemTooltip.SetActive(false);
        }

        // Four views follow: an item in the pipeline is either completed (collect) or running (in
        // progress); with no item, either no target is chosen (template selector) or a target is
        // chosen (preparation).
        if (itemInPipeline != null)
        {
            m_templatesPanel.SetActive(false);
            m_castRoot.SetActive(true);
            m_pipelineSubHeadingText.gameObject.SetActive(true);
            bool completed = craftingData.GetPipelineCompleted(pipelineIndex);
            if (completed)
            {
                m_completedPanel.SetActive(true);
                m_commonElements.SetActive(false);
                m_PreCraftingPanel.SetActive(false);
                m_InProgressPanel.SetActive(false);
                m_pipesRoot.SetActive(false);
                m_pipelineHeadingText.text = GameText.Get("STR_COLLECT_ITEM", false);
                m_pipelineSubHeadingText.text = GameText.Get("STR_NEW_ITEM_TO_COLLECT", false);

                m_completedItemHolder.Refresh(itemInPipeline);

                bool collectTutorialDone = WargearTutorialsChecker.IsCraftingCollectTutorialComplete();
                // Collect-and-equip stays disabled until the collect tutorial is finished, leaving
                // plain collect as the only choice.
                m_collectAndEquipButton.SetInteractable(collectTutorialDone);

                bool itemApproved = m_parentScreen.ItemHotlinkedAndMeetsRequirement(itemInPipeline);
                // Collect-and-equip is highlighted in both cases; the check only decides whether
                // plain collect is highlighted as well.
                if(itemApproved)
                {
                    m_collectButton.SetHighlighted( false );
                    m_collectAndEquipButton.SetHighlighted( true );
                }
                else
                {
                    m_collectButton.SetHighlighted( true );
                    m_collectAndEquipButton.SetHighlighted( true );
                }

                if (!collectTutorialDone)
                {
                    PTInterventionSystem.Refresh();
                }
            }
            else
            {
                m_completedPanel.SetActive(false);
                m_commonElements.SetActive(true);
                m_PreCraftingPanel.SetActive(false);
                m_InProgressPanel.SetActive(true);
                m_pipesRoot.SetActive(true);

                // Fills the remaining-time text at once instead of waiting for the next frame.
                UpdatePipelineTimer();

                // Both bar setups reuse the parameters cached when crafting was prepared, since
                // the running pipeline keeps no copy here.
                SetUpChanceBars();
                SetupPVPItemChanceBar();

                ItemSubType subType = itemInPipeline.GetSubType();
                WargearItemDef wargearDef = WargearDatabase.GetInstance().GetItemDef(subType);
                m_pipelineHeadingText.text = string.Format(GameText.Get("STR_CRAFTING_NEW_X", false), GameText.Get(wargearDef.GetStringID(), false));
                m_targetItemIconBG.sprite = UIIcons.GetInstance().GetWargearIconSmall(subType, true);
                m_targetItemIcon.sprite = UIIcons.GetInstance().GetWargearIconSmall(subType, false);

                for (int i = 0; i < m_slots.Length; i++)
                {
                    m_slots[i].Refresh(true, false);
                }

                // The hurry button is emphasised only once the remaining time is at or below the
                // pipeline's hurry threshold.
                m_skipCraftingCurrencyButton.SetHighlighted(!craftingData.IsCraftingTimeMoreThanHurryThreshold(pipelineIndex));
            }
        }
        else
        {
            if (targetType == ItemSubType.None)
            {
                m_templatesPanel.SetActive(true);

                // The first template view builds the buttons; later views only refresh them, so
                // buttons are not created again on every refresh.
                if (m_initiateTemplateSelectorCounter > 0)
                {
                    InitiateTemplateSelector();
                }
                else
                {
                    RefreshTemplateSelector();
                }

                m_pipelineHeadingText.text = GameText.Get("STR_CRAFTING_AREA_NO_TEMPLATE", false);
                m_pipelineSubHeadingText.gameObject.SetActive(false);
                m_commonElements.SetActive(false);
                m_PreCraftingPanel.SetActive(false);

                m_pipesRoot.SetActive(false);
                m_castRoot.SetActive(false);
            }
            else
            {
                m_templatesPanel.SetActive(false);
                m_pipesRoot.SetActive(true);
                m_castRoot.SetActive(true);

                WargearItemDef wargearDef = WargearDatabase.GetInstance().GetItemDef(targetType);
                m_pipelineHeadingText.text = string.Format(GameText.Get("STR_PREPARING_NEW_X", false), GameText.Get(wargearDef.GetStringID(), false));
                m_pipelineSubHeadingText.gameObject.SetActive(true);

                //check if crafting tutorials are done or not.
                bool CraftingTutorialsDone = WargearTutorialsChecker.IsCraftingTutorialComplete();

                // Auto-fill needs at least one free slot and a finished crafting tutorial.
                bool autoFillAvailable = (craftingData.GetNumAvailableCraftingSlots(pipelineIndex) > 0)
                    && CraftingTutorialsDone;
                m_autoFillSlotButton.SetInteractable( autoFillAvailable );

                m_targetItemIconBG.sprite = UIIcons.GetInstance().GetWargearIconSmall(targetType, true);
                m_targetItemIcon.sprite = UIIcons.GetInstance().GetWargearIconSmall(targetType, false);

                for (int i = 0; i < m_slots.Length; i++)
                {
                    m_slots[i].Refresh(false, false);
                }

                // The advisor's target gear score for this subtype is the goal the recipe aims at
                // and the requirement shown when ingredients are missing.
                List<InventoryItem> items = GetItemsInCraftingSlots();
                float goal = FrontEnd.GetInstance().GetWargearAdvisor().GetTargetGearScore(targetType);
                m_PreCraftingPanel.SetActive(true);
                // At least two filled slots are needed for a recipe; with zero or one, costs show
                // "-" and both purchase buttons are disabled.
                if (items.Count > 1)
                {
                    // The best recipe for the slot contents is chosen, fed the same items, and
                    // then turned into costs, time, quality chances and a minimum gear score.
                    CraftingRecipe recipe = CraftingRecipe.FindBest(items);
                    recipe.ParseIngredients(items);
                    m_craftingParameters = recipe.CalculateParams(targetType, goal);
                    bool cappedByForgeTier = m_craftingParameters.m_wasCappedByForgeTier;
                    m_cappedItemTooltip.SetActive(cappedByForgeTier);

                    // Seconds are converted to ticks, so 90 seconds becomes 90 × 10,000,000 =
                    // 900,000,000 ticks, a span of one minute thirty.
                    System.TimeSpan span = new System.TimeSpan(((long)m_craftingParameters.m_timeInSeconds) * System.TimeSpan.TicksPerSecond);

                    m_pipelineSubHeadingText.text = string.Format(GameText.Get("STR_CRAFTING_TIME", false), GameText.GetDaysHoursMinsSecs(span));
                    // Paying hard currency to craft instantly is blocked during the crafting
                    // tutorial, while the soft-currency wait purchase is always allowed here.
                    m_hardCurrencyButton.SetInteractable(CraftingTutorialsDone); // hard purchase button
                    m_softCurrencyButton.SetInteractable(true); // soft purchase button

                    m_hardCurrencyButton.SetHighlighted( true );
                    m_softCurrencyButton.SetHighlighted( true );
                    m_hardCurrencyButtonText.text = GameText.GetCurrencyString(ECurrencyType.Hard, m_craftingParameters.m_hardCost);
                    m_softCurrencyButtonText.text = GameText.GetCurrencyString(ECurrencyType.Soft, m_craftingParameters.m_softCost);

                    SetUpChanceBars();
                    SetupPVPItemChanceBar();
                    m_minGearScore.gameObject.SetActive(true);
                    m_minGearScore.text = string.Format(GameText.Get("STR_MIN_GEAR_SCORE", false), m_craftingParameters.m_minGearScore);
                    // Auto-fill is no longer emphasised once a recipe is possible, pointing the
                    // player to the purchase buttons instead.
                    m_autoFillSlotButton.SetHighlighted( false );
                }
                else
                {
                    // Hides the quality bars; the PvP bar hides itself because fewer than two
                    // items are slotted.
                    HideChanceBars();
                    SetupPVPItemChanceBar();

                    m_pipelineSubHeadingText.text = GameText.Get("STR_CRAFTING_ITEMS_TITLE_GOT_TEMPLATE", false);
                    // A zero or negative goal means the advisor has no requirement, so the
                    // gear-score line is hidden.
                    if(goal > 0f)
                    {
                        m_minGearScore.gameObject.SetActive(true);
                        m_minGearScore.text = string.Format(GameText.Get("STR_NEED_GEAR_SCORE", false), goal);
                    }
                    else
                    {
                        m_minGearScore.gameObject.SetActive(false);
                    }

                    m_hardCurrencyButton.SetInteractable(false);
                    m_hardCurrencyButtonText.text = "-";
                    m_hardCurrencyButton.SetHighlighted( false );
                    m_softCurrencyButton.SetInteractable(false);
                    m_softCurrencyButtonText.text = "-";
                    m_softCurrencyButton.SetHighlighted( false );
                    // With too few items, auto-fill is emphasised whenever it is usable, as the
                    // next step for the player.
                    m_autoFillSlotButton.SetHighlighted( autoFillAvailable );
                }
                m_commonElements.SetActive(true);
            }
            m_completedPanel.SetActive(false);
            m_InProgressPanel.SetActive(false);
        }
        // Clears the pending-completion flag; a running pipeline sets it again on the next timer
        // update.
        m_refresh = false;
    }

    public void InitSlots()
    {
        // Initialises every slot widget collected in Awake.
        for (int i = 0; i < m_slots.Length; i++)
        {
            m_slots[i].Init();
        }
    }

    public void UpdatePipelineTimer()
    {
        GameDataCrafting craftingData = GameData.GetInstance().GetCraftingData();
        int pipelineIndex = craftingData.GetCurrentlySelectedPipelineIndex();
        System.TimeSpan span = craftingData.GetPipelineTimeRemaining(pipelineIndex);
        // On completion, one pending refresh (set while the pipeline was running or by an instant
        // purchase) rebuilds the whole screen into the collect view.
        if (craftingData.GetCurrentlySelectedPipeline().Completed())
        {
            if (m_refresh)
            {
                m_parentScreen.RefreshAll();
                m_refresh = false;

                // A tutorial call-out from the running phase is closed so it does not stay over
                // the collect view while the collect tutorial is pending.
                if (!WargearTutorialsChecker.IsCraftingCollectTutorialComplete())
                {
                    TutorialCallOut.CloseCurrent();
                }
            }
        }
        else if (craftingData.GetPipelineIsInProgress(pipelineIndex))
        {
            // Refreshes time and hurry cost every frame while running, and arms the one-time
            // refresh for the moment the pipeline completes.
            m_pipelineSubHeadingText.text = string.Format(GameText.Get("STR_TIME_REMAINING", false), GameText.GetDaysHoursMinsSecs(span));
            m_skipCraftingCurrencyButtonText.text = craftingData.GetHurryCostText( pipelineIndex );
            m_refresh = true;
        }
    }

    public void ClearTemplate()
    {
        GameDataCrafting craftingData = GameData.GetInstance().GetCraftingData();
        int pipelineIndex = craftingData.GetCurrentlySelectedPipelineIndex();
        // Clearing the target returns the pipeline to the template selector on the next refresh.
        craftingData.SetTargetSubType(pipelineIndex, ItemSubType.None);

        // Every slot is emptied, because ingredients chosen for the old target would otherwise
        // stay assigned.
        for (int i = 0; i < m_slots.Length; i++)
        {
            craftingData.GetSlot(pipelineIndex, i).UnassignItem();
        }

        m_parentScreen.RefreshAll();
    }

    /// <summary>
    /// Reads each slot index of the selected pipeline from the crafting data and skips empty ones,
    /// so the list holds only slotted items in slot order.
    /// </summary>
    private List<InventoryItem> GetItemsInCraftingSlots()
    {
        List<InventoryItem> inventoryItems = new List<InventoryItem>();
        GameDataCrafting craftingData = GameData.GetInstance().GetCraftingData();
        int pipelineIndex = craftingData.GetCurrentlySelectedPipelineIndex();

        for (int i = 0; i < m_slots.Length; i++)
        {
            InventoryItem slotItem = craftingData.GetSlotItem(pipelineIndex, i);
            if (slotItem != null)
            {
                inventoryItems.Add(slotItem);
            }
        }

        return inventoryItems;
    }

    /// <summary>
    /// Places the item in the first free slot of the selected pipeline and refreshes only that slot
    /// widget; returns false when every slot is taken.
    /// </summary>
    public bool PutItemInNextAvailableCraftingSlot(InventoryItem item)
    {
        GameDataCrafting craftingData = GameData.GetInstance().GetCraftingData();
        int pipelineIndex = craftingData.GetCurrentlySelectedPipelineIndex();
        for (int i = 0; i < m_slots.Length; i++)
        {
            if (craftingData.IsSlotAvailable(pipelineIndex, i))
            {
                craftingData.SetSlotItem(pipelineIndex, i, item);
                m_slots[i].Refresh(false, false);
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Runs once per session, and only with at least two filled slots, since a cost only exists
    /// then.
    /// </summary>
    public void CheckCraftingCostIsHigh()
    {
        GameDataCrafting craftingData = GameData.GetInstance().GetCraftingData();
        int pipelineIndex = craftingData.GetCurrentlySelectedPipelineIndex();
        if (craftingData.GetNumFilledCraftingSlots(pipelineIndex) > 1 && !m_craftingCostIsHighDialogDone)
        {
            // The warning appears only when the recipe's cost ramp band is above the configured
            // core value; the once-only flag and the advisor notice are set either way.
            if (m_craftingParameters.m_costRampBand > CoreValues.Get().CrBase.CBT)
            {
                print("Cost ramp band: " + m_craftingParameters.m_costRampBand);
                UIDialog_StoryPopup.ThrowFakeStoryPopup("STRDLG_HIGH_COST_CRAFTING", "Friendly_HD_sacristan_Lucius_Irynblud");
            }
            m_craftingCostIsHighDialogDone = true;
            FrontEnd.GetInstance().GetWargearAdvisor().SetCraftingCostHighAdvised();
        }
    }

    private void SetupPVPItemChanceBar()
    {
        List<InventoryItem> items = GetItemsInCraftingSlots();
        // The PvP chance bar is shown only when recipe parameters exist and more than one item is
        // slotted; its fill is the PvP chance used directly as a fill amount.
        if (m_craftingParameters == null || items.Count <= 1)
        {
            m_pvpChanceRoot.SetActive(false);
        }
        else
        {
            m_pvpChanceRoot.SetActive(true);
            m_pvpItemChance.fillAmount = m_craftingParameters.m_pvpItemChance;
        }
    }

    /// <summary>
    /// Reads five percentages from the cached parameters, so both it and the bar array must have at
    /// least five entries.
    /// </summary>
    private void SetUpChanceBars()
    {
        if (m_craftingParameters == null)
        {
            HideChanceBars();
        }
        else
        {
            m_qualityChance.SetActive(true);
            for (int i = 0; i < 5; i++)
            {
                // A bar with zero chance hides its whole row; otherwise it is resized, so a
                // 200-unit bar at 0.25 becomes 50 units wide.
                if (m_craftingParameters.m_percentages[i] > 0.0f)
                {
                    m_chanceBars[i].transform.parent.gameObject.SetActive(true);
                    RectTransform rect = m_chanceBars[i].GetComponent<RectTransform>();
                    Vector2 sizeDelta = rect.sizeDelta;
                    sizeDelta.x = m_chanceBarWidth * m_craftingParameters.m_percentages[i];
                    rect.sizeDelta = sizeDelta;
                }
                else
                {
                    m_chanceBars[i].transform.parent.gameObject.SetActive(false);
                }
            }
        }
    }

    private void HideChanceBars()
    {
        m_qualityChance.SetActive(false);
    }

    /// <summary>
    /// Both paths store the purchase type before the spend, because PurchaseSuccessful runs as the
    /// spend's callback and reads it; costs come from the parameters cached by the last preparation
    /// refresh.
    /// </summary>
    public void BeginCrafting(bool immediate)
    {
        if (immediate)
        {
            m_craftingPurchase = CraftingPurchaseType.CraftImmediately;
            UIActions.GetInstance().SpendCurrency(GameText.Get("STR_CRAFT_IMMEDIATELY", false), 
                            false, ECurrencyType.Hard, m_craftingParameters.m_hardCost, 
                            PurchaseSuccessful, null, false, false, false, false, false);
        }
        else
        {
            m_craftingPurchase = CraftingPurchaseType.CraftWait;
            UIActions.GetInstance().SpendCurrency(null, false, ECurrencyType.Soft, m_craftingParameters.m_softCost, PurchaseSuccessful, null, false, false, false, false, false);
        }

        // SPECIAL CASE for new players who may be in a dialog asking them to do the above.
        // Refresh the dialog state to allow them to proceed.
        if ( WargearTutorialsChecker.IsCraftingTutorialActive )
        {
            PTInterventionSystem.Refresh();
        }
    }

    public void SkipSelectedCrafting()
    {
        GameDataCrafting craftingData = GameData.GetInstance().GetCraftingData();
        int selectedPipelineIndex = craftingData.GetCurrentlySelectedPipelineIndex();

        SkipCrafting( selectedPipelineIndex );
    }

    /// <summary>
    /// Hurrying needs the pipeline index stored for the callback; a zero or negative hurry cost
    /// completes at once without a spend dialog.
    /// </summary>
    public void SkipCrafting( int pipelineIndex )
    {
        m_craftingPurchase = CraftingPurchaseType.CraftSkip;
        m_purchasePipeline = pipelineIndex;
        GameDataCrafting craftingData = GameData.GetInstance().GetCraftingData();
        int cost = craftingData.GetHurryCost( pipelineIndex );

        if (cost > 0) 
        {
            UIActions.GetInstance().SpendCurrency(GameText.Get("STR_ADVISOR_HURRY_PIPELINE", false), false, ECurrencyType.Hard, cost,
                PurchaseSuccessful, null, false, false, false, false, false);
        } 
        else 
        {
            PurchaseSuccessful();
        }
    }

    /// <summary>
    /// Completes whichever purchase was recorded: a hurry ends the stored pipeline, while an
    /// instant or wait purchase consumes the slotted items and starts the selected pipeline.
    /// </summary>
    public void PurchaseSuccessful()
    {
        GameDataCrafting craftingData = GameData.GetInstance().GetCraftingData();

        bool refresh = true;

        if (m_craftingPurchase == CraftingPurchaseType.CraftSkip)
        {
            // The hurry cost is read before the pipeline is ended so the analytics event reports
            // the cost as it stood when the purchase was made.
            int oldCost = craftingData.GetHurryCost(m_purchasePipeline);
            craftingData.EndPipelineNow(m_purchasePipeline);
            // Selecting the hurried pipeline makes the refresh below show it, even if the hurry
            // came from another pipeline.
            craftingData.SetCurrentlySelectedPipeline(m_purchasePipeline);

            string transactorID = craftingData.GetCurrentlySelectedPipeline().GetAnalyticsInstanceID();
            SendCraftingAnalytics("Hurry", transactorID, craftingData.GetPipelineItem(m_purchasePipeline), ECurrencyType.Hard, oldCost);
            Haptics.Instance.TriggerNotification(Haptics.NotificationTypes.Success);
        }
        else
        {
            // The ingredients are taken from the slots before any change and removed from the
            // inventory; the same list is reported as spent items in analytics.
            List<InventoryItem> items = GetItemsInCraftingSlots();
            for (int i = 0; i < items.Count; ++i)
            {
                GameData.GetInstance().GetInventory().RemoveItem(items[i]);
            }

            InventoryItem targetItem = CraftingRecipe.CreateItem(m_craftingParameters);
            int waitTime = 0;
            int hardCost = m_craftingParameters.m_hardCost;
            // A wait purchase takes the recipe's full time; an instant purchase uses zero wait, so
            // the pipeline can report complete on the next timer update.
            if (m_craftingPurchase == CraftingPurchaseType.CraftWait)
            {
                waitTime = m_craftingParameters.m_timeInSeconds;
            }
            else
            {
                // For an instant craft the full refresh is left to the timer's completion path,
                // which sees the armed flag and refreshes once into the collect view.
                m_refresh = true;
                refresh = false;
            }
            int pipelineIndex = craftingData.GetCurrentlySelectedPipelineIndex();

            // The hard cost is passed to the pipeline for every craft, including wait purchases
            // paid in soft currency.
            GameData.GetInstance().GetCraftingData().StartPipeline(pipelineIndex, targetItem, hardCost, waitTime);
            PTAudio.GetInstance().Play("FrontEnd_Crafting", Vector3.zero, false);
            if (m_craftingPurchase == CraftingPurchaseType.CraftWait)
            {
                string transactorID = craftingData.GetCurrentlySelectedPipeline().GetAnalyticsInstanceID();
                SendCraftingAnalytics("Wait", transactorID, targetItem, ECurrencyType.Soft, m_craftingParameters.m_softCost, items);
            }
            else
            {
                // Instant crafts are reported without a transactor ID, unlike wait and hurry
                // purchases.
                SendCraftingAnalytics("Immediate", null, targetItem, ECurrencyType.Hard, m_craftingParameters.m_hardCost, items);
                Haptics.Instance.TriggerNotification(Haptics.NotificationTypes.Success);
            }
            
        }

        // Clears the advisor's current requirement after every successful purchase.
        FrontEnd.GetInstance().GetWargearAdvisor().ChangeCurrentRequirement(ItemSlot.None, false);
        if (refresh)
        {
            m_parentScreen.RefreshAll();
        }
    }

    public void CollectItem(bool equip)
    {
        GameDataCrafting craftingData = GameData.GetInstance().GetCraftingData();
        GameDataCraftingPipeline pipeline = craftingData.GetCurrentlySelectedPipeline();
        int pipelineIndex = craftingData.GetCurrentlySelectedPipelineIndex();

        string transactorID = craftingData.GetCurrentlySelectedPipeline().GetAnalyticsInstanceID();
        // The crafted item is converted to a crate before anything else; a null result stops the
        // collection with no analytics, quest or achievement update.
        InventoryItem inItem = craftingData.ConvertCraftedItemToCrate(pipelineIndex);

        // Something may be wrong. Possibly this was not successfully converted
        if (inItem == null)
        {
            return;
        }
            
        
        // Collection is reported as a soft-currency transaction with zero cost.
        SendCraftingAnalytics("Collect", transactorID, inItem, ECurrencyType.Soft, 0);

        GameData.GetInstance().GetQuestSystem().HandleQuestEvent(EQuestEvent.CraftItem, inItem, null);
        AchievementManager.GetInstance().OnItemCrafted(
            pipeline.IsQualityHigherThanExpected());

        InventoryItem equippedItem = null;
        if (equip)
        {
            equippedItem = inItem;
            // With equip requested and the item meeting the hotlinked requirement outside
            // multiplayer mode, the salvage screen opens in the wargear context and the crafting
            // flow is not restarted.
            if (m_parentScreen.ItemHotlinkedAndMeetsRequirement(equippedItem) &&
                UIActions.GetInstance().GetWargearScreenMode() != WargearScreenMode.Multiplayer)
            {
                UIScreen_OpenSalvage.GetInstance().EnterSalvageScreen(
                    "Wargear",
                    equippedItem,
                    "Crafting");
                return;
            }
        }

        // Otherwise the crafting flow restarts on return, and the salvage screen opens in the
        // crafting context with the item when equipping or null when only collecting.
        UIScreen_Crafting.RestartFlowOnReentry();

        UIScreen_OpenSalvage.GetInstance().EnterSalvageScreen(
            "Crafting",
            equippedItem,
            "Crafting");
    }
    
    /// <summary>
    /// Picks spare items from the inventory and fills the free slots with those closest to a target
    /// gear score. When the advisor has no requirements left, the target is int.MaxValue, which the
    /// comparer receives as the target.
    /// </summary>
    public void AutoFillSlots()
    {
        WargearAdvisor advisor = FrontEnd.GetInstance().GetWargearAdvisor();
        int targetScore = 0;
        GameDataCrafting craftingData = GameData.GetInstance().GetCraftingData();
        int pipelineIndex = craftingData.GetCurrentlySelectedPipelineIndex();
        if (advisor.GetNumRequirementsRemaining() > 0)
        {
            ItemSubType subType = craftingData.GetTargetSubType(pipelineIndex);
            targetScore = advisor.GetTargetGearScore(subType);
        }
        else
        {
            targetScore = int.MaxValue;
        }
        int numAvailableSlots = craftingData.GetNumAvailableCraftingSlots(pipelineIndex);
        List<InventoryItem> sacrificeItems = new List<InventoryItem>();

        bool lastItemEquipped = false;

        // Items already slotted in any pipeline are removed from each subtype list so they are
        // never chosen twice.
        List<InventoryItem> usedInCraftingItems = craftingData.GetAllSlotItems();
        // Subtype values 0 through 17 are checked by casting the loop index.
        for (int i = 0; i < 18; ++i)
        {
            ItemSubType subType = (ItemSubType)i;
            List<InventoryItem> items = GameData.GetInstance().GetInventory().GetItemListBySubType(subType, true, false);

            foreach (var item in usedInCraftingItems)
            {
                if(items.Contains(item))
                {
                    items.Remove(item);
                }
            }

            // A subtype with exactly one remaining item gives no sacrifice; if that item is
            // unequipped, the flag is set that later picks the last-of-subtype popup.
            if (items.Count == 1)
            {
                if (!items[0].IsEquipped())
                {
                    lastItemEquipped = true;
                }
            }
            else if(items.Count > 0)
            {
                // The highest gear-score item of each subtype is kept; with equal scores the later
                // item wins because of >=, so for scores 10, 30, 30 the third item is kept and the
                // first two are candidates.
                InventoryItem highestGSItem = null;
                int highestGS = 0;
                for (int j = 0; j < items.Count; ++j)
                {
                    int gs = items[j].CalcGearScore();
                    if (gs >= highestGS)
                    {
                        highestGSItem = items[j];
                        highestGS = gs;
                    }
                }
                items.Remove(highestGSItem);

                // Only unequipped items among the rest become sacrifices.
                for (int j = 0; j < items.Count; ++j)
                {
                    if (!items[j].IsEquipped())
                    {
                        sacrificeItems.Add(items[j]);
                    }
                }
            }
        }

        bool proceedWithAutofill = true;
        // With no candidates, a popup explains why (last of a subtype, too few items, or nothing
        // more to add) and auto-fill stops.
        if (sacrificeItems.Count == 0)
        {
            if(lastItemEquipped)
            {
                UIDialog_StoryPopup.ThrowFakeStoryPopup("STRDLG_USING_LAST_OF_SUBTYPE_FOR_CRAFTING", "Friendly_HD_sacristan_Lucius_Irynblud");
            }
            else
            {
                
                int numFilledSlots = craftingData.GetNumFilledCraftingSlots(pipelineIndex);
                if (numFilledSlots < 2)
                {
                    UIDialog_StoryPopup.ThrowFakeStoryPopup("STRDLG_NOT_ENOUGH_ITEMS_AVAILABLE_FOR_CRAFTING", "Friendly_HD_sacristan_Lucius_Irynblud");
                }
                else
                {
                    // just leaving this here in case an edge case of running out of Crafting slots comes up...
                    UIDialog_StoryPopup.ThrowFakeStoryPopup("STRDLG_NO_MORE_ITEMS_AVAILABLE_FOR_CRAFTING", "Friendly_HD_sacristan_Lucius_Irynblud");
                }
            }
            
            proceedWithAutofill = false;
        }
        else if(sacrificeItems.Count == 1)
        {
            int numFilledSlots = craftingData.GetNumFilledCraftingSlots(pipelineIndex);
            if (numFilledSlots == 0)
            {
                if (lastItemEquipped)
                {
                    UIDialog_StoryPopup.ThrowFakeStoryPopup("STRDLG_USING_LAST_OF_SUBTYPE_FOR_CRAFTING", "Friendly_HD_sacristan_Lucius_Irynblud");
                }
                else
                {
                    UIDialog_StoryPopup.ThrowFakeStoryPopup("STRDLG_NOT_ENOUGH_ITEMS_AVAILABLE_FOR_CRAFTING", "Friendly_HD_sacristan_Lucius_Irynblud");
                }
                proceedWithAutofill = false;
            }
        }

        if(proceedWithAutofill)
        {
            // Candidates are ordered by the comparer built around the target score, then added in
            // that order until free slots or candidates run out.
            IComparer<InventoryItem> targetGS = new TargetGearScoreOrderComparer(targetScore);
            sacrificeItems.Sort(targetGS);

            for (int i = 0; i < numAvailableSlots && i < sacrificeItems.Count; ++i)
            {
                PutItemInNextAvailableCraftingSlot(sacrificeItems[i]);
            }

            m_parentScreen.RefreshAll();
            // Checked after filling, because auto-fill can take the slot count past one.
            CheckCraftingCostIsHigh();
        }
    }

    /// <summary>
    /// Creates one template button per subtype except None and Count, orders them, refreshes them,
    /// and focuses the scroll view on the advisor's target. With no template subtype from the
    /// advisor, the subtype of the lowest gear-score equipped item is used instead.
    /// </summary>
    private void InitiateTemplateSelector()
    {
        WargearAdvisor advisor = FrontEnd.GetInstance().GetWargearAdvisor();
        ItemSubType targetSubType = advisor.GetTemplateSubType();
        InventoryItem lowestGSItem = advisor.GetLowestGearScoreEquippedItem();

        if (targetSubType == ItemSubType.None)
        {
            targetSubType = lowestGSItem.GetSubType();
        }

        CraftingTemplate[] templates = new CraftingTemplate[18];
        GameObject initiateOn = null;
        GameObject worstItem = null;
        int templateIndex = 0;

        foreach (ItemSubType subType in System.Enum.GetValues(typeof(ItemSubType)))
        {
            if (subType != ItemSubType.None && subType != ItemSubType.Count)
            {
                CraftingTemplate template = GameObject.Instantiate<CraftingTemplate>(m_templatesButtonPrefab);
                GameObject go = template.gameObject;
                go.transform.SetParent(m_templatesList, false);
                go.transform.localPosition = Vector3.zero;
                // The clone suffix of the button name is replaced by the subtype in parentheses.
                go.name = go.name.Replace("(Clone)", "(" + subType + ")");
                template.SetWargearDefIndex(subType);
                templates[templateIndex] = template;
                ++templateIndex;
            }
        }

        // Each listed subtype in turn is moved to the last sibling, so with sort order [A, B] the
        // final order ends with A and then B.
        for (int ts = 0; ts < m_templateSortOrder.Length; ts++)
        {
            foreach (CraftingTemplate template in templates)
            {
                if (template.GetWargearDefIndex() == m_templateSortOrder[ts])
                {
                    template.transform.SetAsLastSibling();
                }
            }
        }

        for (int i = 0; i < templates.Length; ++i)
        {
            CraftingTemplate template = templates[i];
            template.Refresh(ItemSlot.None);
            // Only templates still active after their refresh can receive focus or the
            // lowest-gear-score marker.
            if (template.gameObject.activeSelf)
            {
                if (template.GetWargearDefIndex() == targetSubType) { initiateOn = template.gameObject; }
                if (template.GetWargearDefIndex() == lowestGSItem.GetSubType()) { worstItem = template.gameObject; }
            }
        }
        
        if (initiateOn != null)
        {
            m_templatesPanel.GetComponent<UIScrollRectFocus>().SetSelectedItem(initiateOn, true);
        }

        // Scrolling and the hint arrows are disabled until the crafting tutorial is finished,
        // keeping the focused template in view.
        m_templatesPanel.GetComponent<ScrollRect>().enabled = WargearTutorialsChecker.IsCraftingTutorialComplete();
        
        PTScrollPanelHintArrows arrows = m_templatesPanel.GetComponent<PTScrollPanelHintArrows>();
        if (arrows != null && !WargearTutorialsChecker.IsCraftingTutorialComplete())
        {
            arrows.Hide();
        }

        UpdateWorstItem(worstItem);

        // Once the count reaches zero, later template views go through RefreshTemplateSelector
        // instead.
        m_initiateTemplateSelectorCounter--;
    }

    /// <summary>
    /// The lowest-gear-score marker is moved under the matching template's transform so it appears
    /// with that button, or hidden when no active template matches.
    /// </summary>
    private void UpdateWorstItem(GameObject worstItemGameObject)
    {
        if (worstItemGameObject == null)
        {
            m_templatesPanelLowestGearScore.SetActive(false);
        }
        else
        {
            m_templatesPanelLowestGearScore.SetActive(true);
            m_templatesPanelLowestGearScore.transform.SetParent(worstItemGameObject.transform, false);
        }
    }

    /// <summary>
    /// Refreshes existing buttons, including inactive ones, and moves the marker to the template of
    /// the current lowest gear-score equipped item.
    /// </summary>
    private void RefreshTemplateSelector()
    {
        WargearAdvisor advisor = FrontEnd.GetInstance().GetWargearAdvisor();
        InventoryItem lowestGSItem = advisor.GetLowestGearScoreEquippedItem();

        CraftingTemplate[] templates = m_templatesPanel.GetComponentsInChildren<CraftingTemplate>(true);
        GameObject worstItem = null;
        for (int i = 0; i < templates.Length; ++i)
        {
            CraftingTemplate template = templates[i];
            template.Refresh(ItemSlot.None);
            if (template.gameObject.activeSelf && template.GetWargearDefIndex() == lowestGSItem.GetSubType()) { worstItem = template.gameObject; }
        }

        UpdateWorstItem(worstItem);
    }

    /// <summary>
    /// Setting a positive count makes the next template view create the buttons again.
    /// </summary>
    public void SetInitiateTemplateSelectorCounter( int counter )
    {
        m_initiateTemplateSelectorCounter = counter;
    }

    /// <summary>
    /// Builds one purchase transaction: the product is the given item, and the spend is the
    /// currency amount plus any non-null spent items. A null item sends nothing.
    /// </summary>
    private void SendCraftingAnalytics(string identifier, string transactorID, InventoryItem item, ECurrencyType currencyType, int cost, List<InventoryItem> spentItems = null)
    {
        if (item == null)
        {
            return;
        }

        PTDeltaDNAProducts producets = new PTDeltaDNAProducts();
        PTDeltaDNAProducts spent = new PTDeltaDNAProducts();

        producets.AddItem(AnalyticsHelper.CreateInventoryItem(item));
        spent.AddVirtualCurrency(AnalyticsHelper.CreateVirtualCurrency(currencyType, cost));
        if (spentItems != null)
        {
            for (int i = 0; i < spentItems.Count; ++i)
            {
                if (spentItems[i] != null)
                {
                    PTDeltaDNAItem spentItem = AnalyticsHelper.CreateInventoryItem(spentItems[i]);
                    if (spentItem != null)
                    {
                        spent.AddItem(spentItem);
                    }
                }
            }
        }

        string subtype = item.GetSubType().ToString();
        string quality = item.GetQuality().ToString();
        // The name joins subtype and identifier, giving for example "Forging [<subtype>]
        // [Collect]", and the item quality is passed with it.
        string transactionName = "Forging [" + subtype + "] [" + identifier + "]";
        PTDeltaDNATransaction transaction = AnalyticsHelper.CreatePurchaseTransaction(transactionName, quality, transactorID, spent, producets);
        Analytics.GetCastedInstance().RecordEvent_Transaction(transaction, false);
    }
}
