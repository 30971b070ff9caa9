/*
 * Runs the forge screen, which switches between crafting items in pipelines and upgrading owned
 * items. Its mode, entry mode, hotlinked slot, crafting quest and a restart flag are static, so
 * they persist between visits. SetEntryMode or RestartFlowOnReentry makes the next Enter rerun
 * SetUpMode to pick a pipeline. RefreshAll decides which panels are visible from the mode and the
 * selected pipeline, and most actions end by calling it. Dragging into a slot and scrapping go
 * through DestroyItemChecker's early and late checks, which receive this screen's methods as
 * callbacks.
 */
using UnityEngine;


public class UIScreen_Crafting : UIFrontEndScreen {

    [SerializeField]
    private Crafting_MessageArea m_messageArea;

    [SerializeField]
    private GameObject m_forgingRightPanel;

    [SerializeField]
    private GameObject m_pipesRoot;

    [SerializeField]
    private GameObject m_castRoot;

    [SerializeField]
    private Crafting_LockedPipeline m_lockedPipeline;

    [SerializeField]
    private Crafting_UnlockedPipeline m_unlockedPipeline;

    [SerializeField]
    private Crafting_PipelineSelectionArea m_pipelineSelectionArea;

    [SerializeField]
    private Crafting_SourceArea m_sourceItemsArea;

    [SerializeField]
    private Crafting_UpgradesArea m_upgradesArea;

    [SerializeField]
    private GameObject m_upgradesRoot;

    [SerializeField]
    private PTUIScreenButton m_upgradesToggleButton;

    [SerializeField]
    private UINavButton m_supplyDropButton;

    [SerializeField]
    private PTUIScreenButton m_doneButton;

    [SerializeField]
    private DrateLinMeshPro m_upgradesToggleButtonText;

    [SerializeField]
    private PTUIDialogDefinition m_unlockSlotDialogDef;

    [SerializeField]
    private PTUIDialogDefinition m_unlockVIPSlotDialogDef;

	[SerializeField]
	private DestroyItemChecker m_destroyItemChecker;

    [SerializeField]
    private DraggableInventoryItem m_draggableItem;

    [SerializeField]
    private GameObject m_itemDropArea;

    [SerializeField]
    private GameObject m_itemDropAreaTutorialObject;

    [SerializeField]
    private GameObject m_tutorialDragAnimation;

    [SerializeField]
    private DrateLinMeshPro m_titleText;

    [SerializeField]
    private DrateLinMeshPro m_subtitleText;
    
    /// <summary>
    /// Slot the screen was opened for; ItemSlot.None means no hotlink. Cleared when leaving through
    /// ClearAndGoBackToPreviousScreen.
    /// </summary>
    private static ItemSlot s_hotlinkedSlot;

	/// <summary>
	/// Mode currently shown, crafting or upgrading; RefreshAll lays out the panels from it.
	/// </summary>
	private static CraftingScreenMode s_mode;

    /// <summary>
    /// When set, the next Enter runs SetUpMode once and then clears it.
    /// </summary>
    private static bool s_restartFlowOnReentry;

    private static QuestTypeCrafting s_selectedCraftingQuest;

    /// <summary>
    /// Set in Enter and cleared in Exit, so GetInstance returns null while the screen is not open.
    /// </summary>
    private static UIScreen_Crafting s_instance;

    /// <summary>
    /// How the screen was opened; SetUpMode maps it to s_mode and GoBack reads it. Reset to Normal
    /// on leaving.
    /// </summary>
    private static CraftingScreenMode s_entryMode = CraftingScreenMode.Normal;

    private void Awake() {

        m_sourceItemsArea.SetUpReceiver();
        // The drop area is only switched on while an item is being dragged.
        m_itemDropArea.SetActive( false );

		m_castRoot.SetActive(true);
		m_unlockedPipeline.gameObject.SetActive(true);
    }

    public static UIScreen_Crafting GetInstance() {
        return s_instance;
    }

    public static bool IsInstanced() {
        return s_instance != null;
    }

    /// <summary>
    /// Also arms the restart flag, so the mode takes effect on the next Enter rather than right
    /// away.
    /// </summary>
    public static void SetEntryMode( CraftingScreenMode mode, ItemSlot hotlinkedSlot = ItemSlot.None ) {
        s_entryMode = mode;
        s_restartFlowOnReentry = true;
        s_hotlinkedSlot = hotlinkedSlot;
    }

    public override void Enter() {
        
        s_instance = this;

        m_sourceItemsArea.Enter();

        WargearTutorialsChecker.UpdateTutorialFlags();
        FrontEnd.GetInstance().GetWargearAdvisor().Activate();
        
        // A crafting quest sets the counter to its remaining items; without one it is 1.
        if( s_selectedCraftingQuest != null ) {
            m_unlockedPipeline.SetInitiateTemplateSelectorCounter( s_selectedCraftingQuest.GetRemainingItems() );
        }
        else {
            m_unlockedPipeline.SetInitiateTemplateSelectorCounter( 1 );
        }

        if( s_restartFlowOnReentry ) {
            SetUpMode();
            s_restartFlowOnReentry = false;
        }
        
        RefreshAll();

        // Only acts in upgrading mode, and runs after the panels have been laid out by RefreshAll.
        SelectBestUpgradeItemInSourceList();
        m_unlockedPipeline.ClearCraftingCostIsHighFlag();
        // Registers HandleInterventions with UIActions; Exit removes it again by passing null.
        UIActions.SetScrapWorstItemsCallback( HandleInterventions );

    }

    public override void Exit() {
        
        m_sourceItemsArea.Exit();
        s_instance = null;
        UIActions.SetScrapWorstItemsCallback( null );

        base.Exit();
    }

    public static void RestartFlowOnReentry() {
        s_restartFlowOnReentry = true;
    }

    /// <summary>
    /// Maps the entry mode to a display mode and a selected pipeline. An entry mode other than the
    /// three handled leaves s_mode as it was, but the selection area is still refreshed.
    /// </summary>
    private void SetUpMode() {
        
        if( s_entryMode == CraftingScreenMode.Normal ) {
            s_mode = CraftingScreenMode.Crafting;
            m_pipelineSelectionArea.SelectAppropriatePipeline();
        }
        else if( s_entryMode == CraftingScreenMode.Crafting ) {

            GameDataCrafting craftingData = GameData.GetInstance().GetCraftingData();

            WargearAdvisor wargearAdvisor = FrontEnd.GetInstance().GetWargearAdvisor();
            int pipelineIndex = wargearAdvisor.GetPreSelectedPipelineIndex();

            // An advisor-chosen pipeline is selected with no target subtype, which makes
            // RefreshAll show the pipeline selection area instead of the item list.
            if( pipelineIndex >= 0 ) {

                craftingData.SetTargetSubType( pipelineIndex, ItemSubType.None );
                craftingData.SetCurrentlySelectedPipeline( pipelineIndex );
            }
            else {
                
                bool crafting = FrontEnd.GetInstance().GetWargearAdvisor().IsItPossibleToCraftItems();

                // When crafting is possible, the first free pipeline is selected and aimed at the
                // advisor's template subtype; otherwise the first pipeline is just selected.
                if( crafting ) {
                    int pipeline = craftingData.GetFirstFreePipeline();
                    craftingData.SetCurrentlySelectedPipeline( pipeline );
                    craftingData.SetTargetSubType( pipeline, wargearAdvisor.GetTemplateSubType() );
                }
                else {
                    m_pipelineSelectionArea.SelectFirstPipeline();
                }
            }

            s_mode = CraftingScreenMode.Crafting;
        }
        else if( s_entryMode == CraftingScreenMode.Upgrading ) {
            
            m_pipelineSelectionArea.SelectAppropriatePipeline();
            s_mode = CraftingScreenMode.Upgrading;
        }

        m_pipelineSelectionArea.Refresh();
    }
    
    /// <summary>
    /// Recomputes every panel. Upgrading shows the item list and upgrades area and hides all
    /// forging parts. In crafting mode, when nothing can be crafted and no pipeline is selected,
    /// only the message and pipeline selection show. Otherwise a pipeline is auto-selected if
    /// needed, and the locked or unlocked pipeline view is shown.
    /// </summary>
    public void RefreshAll() {

        WargearAdvisor wargearAdvisor = FrontEnd.GetInstance().GetWargearAdvisor();
        wargearAdvisor.Refresh();

        HandleInterventions( true );

        if( s_mode == CraftingScreenMode.Upgrading ) {
            m_titleText.text = GameText.Get( "STR_UPGRADES" );
            m_subtitleText.text = GameText.Get( "STR_UPGRADE_DESC" );

			m_sourceItemsArea.gameObject.SetActive( true );
			m_pipelineSelectionArea.gameObject.SetActive( false );

            m_forgingRightPanel.SetActive( false );
			m_messageArea.gameObject.SetActive( false );
			m_unlockedPipeline.gameObject.SetActive( false );
			m_lockedPipeline.gameObject.SetActive( false );
			m_pipesRoot.SetActive( false );
			m_castRoot.SetActive( false );

            m_upgradesRoot.gameObject.SetActive( true );          
			m_upgradesArea.gameObject.SetActive( true );
            m_upgradesArea.Refresh();

            m_upgradesToggleButtonText.text = GameText.Get( "STR_CRAFTING" );
        }
        else {
            m_titleText.text = GameText.Get( "STR_FORGE" );
            m_subtitleText.text = GameText.Get( "STR_FORGE_DESC" );

            m_upgradesRoot.gameObject.SetActive( false );
			m_upgradesArea.gameObject.SetActive( false );

            m_forgingRightPanel.SetActive( true );
            
            bool crafting = FrontEnd.GetInstance().GetWargearAdvisor().IsItPossibleToCraftItems();
            GameDataCrafting craftingData = GameData.GetInstance().GetCraftingData();
            int pipeIndex = craftingData.GetCurrentlySelectedPipelineIndex();

            if( !crafting && pipeIndex == -1 ) {
                m_sourceItemsArea.gameObject.SetActive( false );
				m_pipelineSelectionArea.gameObject.SetActive( true );

				m_messageArea.gameObject.SetActive( true );
				m_unlockedPipeline.gameObject.SetActive( false );
				m_lockedPipeline.gameObject.SetActive( false );
				m_pipesRoot.SetActive( false );
				m_castRoot.SetActive( false );
                
                m_messageArea.Refresh();

                m_upgradesToggleButtonText.text = GameText.Get( "STR_UPGRADES" );
                m_pipelineSelectionArea.Refresh();
            }
            else {
                // -1 means no pipeline is selected; the index is read again after auto-selection
                // so the lookups below use the chosen pipeline.
                if( pipeIndex == -1 ) {
                    m_pipelineSelectionArea.SelectAppropriatePipeline();
                    pipeIndex = craftingData.GetCurrentlySelectedPipelineIndex();
                }

                ItemSubType targetSubType = craftingData.GetTargetSubType( pipeIndex );
                // The item list is offered only for a pipeline that has a target subtype and is
                // neither in progress nor completed; otherwise the user picks a pipeline first.
                if( targetSubType == ItemSubType.None || craftingData.GetCurrentlySelectedPipeline().IsInProgress() || craftingData.GetCurrentlySelectedPipeline().Completed() ) {
                    m_pipelineSelectionArea.gameObject.SetActive( true );
                    m_sourceItemsArea.gameObject.SetActive( false );
                    m_pipelineSelectionArea.Refresh();
                }
                else {
                    m_pipelineSelectionArea.gameObject.SetActive( false );
                    m_sourceItemsArea.gameObject.SetActive( true );
                }

				m_messageArea.gameObject.SetActive( false );
                
                m_castRoot.SetActive( true );

                if( craftingData.IsPipelineUnlocked( pipeIndex ) ) {                                        
			        m_lockedPipeline.gameObject.SetActive( false );

					m_unlockedPipeline.gameObject.SetActive( true );
                    m_unlockedPipeline.Refresh();
                }
                else {
                    m_pipesRoot.SetActive( true );
					m_unlockedPipeline.gameObject.SetActive( false );

                    m_lockedPipeline.gameObject.SetActive( true );                    
                    m_lockedPipeline.Refresh();
                }

                m_upgradesToggleButtonText.text = GameText.Get( "STR_UPGRADES" );
            }
        }

        // Refreshed only when one of the branches above left the item list visible.
        if( m_sourceItemsArea.gameObject.activeSelf ) {
            m_sourceItemsArea.Refresh( s_mode );
        }

        PTInterventionSystem.Refresh();
    }

    /// <summary>
    /// Gates buttons and tutorial hints on crafting-tutorial progress. The bool parameter lets the
    /// method be registered as the UIActions scrap callback in Enter.
    /// </summary>
    private void HandleInterventions( bool unusedVal ) {

        bool tutorialComplete = WargearTutorialsChecker.IsCraftingTutorialComplete();

        if( tutorialComplete ) {
            bool isShopFullyAvailable = GameDataUnlocking.IsFullCraftingAvailable();
            m_supplyDropButton.SetInteractable( isShopFullyAvailable );
            m_doneButton.SetInteractable( true );
            m_sourceItemsArea.SetListExclusions( isShopFullyAvailable ? int.MaxValue : 0 );

            bool lowInventorySpace = GameData.GetInstance().GetInventory().UpdateAndCheckLimitStatus( Inventory.LimitStatus.SuperHard );
            // The semi-interactive state is turned off once the inventory reaches the SuperHard
            // limit.
            m_supplyDropButton.SetSemiInteractible( !lowInventorySpace );

            bool upgradingUnlocked = GameData.GetInstance().IsFeatureUnlocked( GameData.FeatureAccess.CraftingUpgrade );
            m_upgradesToggleButton.SetInteractable( upgradingUnlocked );
        }
        else {
            // During the tutorial the supply drop, upgrades and done buttons are all disabled.
            m_sourceItemsArea.SetListExclusions( 3, true );
            m_supplyDropButton.SetInteractable( false );
            m_supplyDropButton.SetSemiInteractible( false );
            m_upgradesToggleButton.SetInteractable( false );
            m_doneButton.SetInteractable( false );
        }

        // The drag hint is always hidden first and only switched back on below when the tutorial
        // still needs it, so repeated calls settle on the right state.
        if( m_tutorialDragAnimation.activeSelf ) {
            m_tutorialDragAnimation.SetActive( false );
        }

        if( !tutorialComplete ) {            
            GameDataCrafting craftingData = GameData.GetInstance().GetCraftingData();
            int pipelineIndex = craftingData.GetCurrentlySelectedPipelineIndex();

            // Shown while a pipeline is selected and holds fewer than two items, e.g. one filled
            // slot, except on tvOS or when emulating it.
            if( pipelineIndex != -1 && craftingData.GetNumFilledCraftingSlots( pipelineIndex ) < 2  ) {
                if( !PT.ControlsManager.OnOrEmulatingTVOS() ) {

                    m_tutorialDragAnimation.SetActive( true );
                }
            }
        }
        
        // Applied last so an unavailable supply drop overrides the tutorial-complete settings
        // above.
        if( !SupplyDrop.IsSupplyDropAvailable() ) {
            m_supplyDropButton.SetInteractable( false );
            m_supplyDropButton.SetSemiInteractible( false );
        }

        // Passes whether the crafting tutorial is still running.
        WargearDatabase.GetInstance().UpdateItemSubTypeUnlocking( !tutorialComplete );
    }

    public void SkipCrafting( int pipelineIndex ) {
        m_unlockedPipeline.SkipCrafting( pipelineIndex );
    }

    public void GoToPipeline( int pipelineIndex, ItemSubType subType ) {
        
        // Forces crafting mode and aims the pipeline at subType before the refresh, so RefreshAll
        // shows the item list unless subType is None or the pipeline is in progress or completed.
        s_mode = CraftingScreenMode.Crafting;
        GameData.GetInstance().GetCraftingData().SetTargetSubType( pipelineIndex, subType );
        GameData.GetInstance().GetCraftingData().SetCurrentlySelectedPipeline( pipelineIndex );

        RefreshAll();
    }

    public void GoToUpgrading( ItemSubType subType, int gearScore ) {
        
        s_mode = CraftingScreenMode.Upgrading;
        RefreshAll();
    }
    
    public void OnItemSelected( InventoryItemListEntry entry ) {

        InventoryItem item = entry.GetItem();

        // Selecting a list item only has an effect in upgrading mode.
        switch( s_mode ) {
            case CraftingScreenMode.Upgrading:
                m_upgradesArea.SelectItem( item );
                break;
        }
    }

    public void OnItemDragStart( InventoryItemListEntry entry ) {

        // EarlyCheck decides whether the drag may begin and is handed EndPutItemIntoCraftingSlot;
        // when it refuses, the row's button is made interactable again.
        bool start = m_destroyItemChecker.EarlyCheck( DestroyItemChecker.Mode.Crafting, entry, EndPutItemIntoCraftingSlot );

        if( start ) {            
            m_draggableItem.Show( entry, false );
            m_itemDropArea.SetActive( true );
            // The tutorial highlight on the drop area appears only until the crafting tutorial is
            // complete.
            m_itemDropAreaTutorialObject.SetActive( !WargearTutorialsChecker.IsCraftingTutorialComplete() );
        }
        else {
            entry.MainButton.SetInteractable( true );
        }
    }

    public void OnItemPutInCraftingSlot( InventoryItemListEntry entry ) {
        // LateCheck receives PutItemIntoCraftingSlot and EndPutItemIntoCraftingSlot as its two
        // callbacks.
        m_destroyItemChecker.LateCheck( DestroyItemChecker.Mode.Crafting, entry, PutItemIntoCraftingSlot, EndPutItemIntoCraftingSlot );
    }

    public void OnItemDragEnd( InventoryItemListEntry entry ) {
        m_itemDropArea.SetActive( false );
    }

    public void PutItemIntoCraftingSlot( InventoryItemListEntry entry ) {
        
        InventoryItem item = entry.GetItem();

        GameDataCrafting craftingData = GameData.GetInstance().GetCraftingData();
        int pipelineIndex = craftingData.GetCurrentlySelectedPipelineIndex();
        ItemSubType subType = GameData.GetInstance().GetCraftingData().GetTargetSubType( pipelineIndex );

        // Nothing is placed when the selected pipeline has no target subtype.
        if( subType != ItemSubType.None ) {
            bool canPutIntoSlot = true;

            // An equipped item is only used if a replacement is found, with the items already in
            // crafting slots passed to the search; the replacement is equipped first. Without one,
            // the item stays where it is.
            if( item.IsEquipped() ) {
                
                InventoryItem replacement = GameData.GetInstance().GetInventory().FindBestReplacementItem( item, craftingData.GetAllSlotItems() );
                if( replacement == null ) {
                    canPutIntoSlot = false;
                }
                else {
                    GameData.GetInstance().GetInventory().EquipItemAndRefreshKnight( replacement );
                }
            }

            if( canPutIntoSlot ) {
                m_unlockedPipeline.PutItemInNextAvailableCraftingSlot( item );

                RefreshAll();

                // Checked after the refresh, once the new item sits in its slot.
                m_unlockedPipeline.CheckCraftingCostIsHigh();
            }
        }
    }

    public void EndPutItemIntoCraftingSlot( InventoryItemListEntry entry ) {
        m_sourceItemsArea.RestoreItemListScrolling();
    }

    public void ShowSlotUnlockDialog( int slotIndex ) {
        
        // VIP slots name the required tier through a title key built from FL; other slots show FL
        // as a level number.
        if( CoreValues.Get().CrSlots[ slotIndex ].VIP ) {
            string title = GameText.Get( "STR_VIP_TITLE_" + CoreValues.Get().CrSlots[ slotIndex ].FL );
            string message = string.Format( GameText.Get( "STRDLG_CRAFTING_SLOT_AT_VIP" ), title );
            m_unlockVIPSlotDialogDef.SetExtendedMessage( message );
            PTUIDialogManager.QueueDialog( m_unlockVIPSlotDialogDef, PTUIDialogManager.BackgroundMode.Blur );
        }
        else {
            int level = CoreValues.Get().CrSlots[ slotIndex ].FL;
            string message = string.Format( GameText.Get( "STRDLG_CRAFTING_SLOT_AT_X" ), level );
            m_unlockSlotDialogDef.SetExtendedMessage( message );
            PTUIDialogManager.QueueDialog( m_unlockSlotDialogDef, PTUIDialogManager.BackgroundMode.Blur );
        }    
    }

	void AddSpecialItemForFirstVisit()
	{
		// The player flag is set right after the item is added, so the item is granted only once.
		if(! GameData.GetInstance().GetPlayerData().GetDoneCrafting() )
		{
			InventoryItem cIntroItem = GameData.GetInstance().GetItemGenerator().GenerateNamedItem( "default_helm", 1, true, null );
			GameData.GetInstance().GetInventory().AddItem( cIntroItem );
			GameData.GetInstance().GetPlayerData().SetDoneCrafting();
		}
	}

	/// <summary>
	/// Flips between the two modes; the best upgrade item is only selected when the flip lands on
	/// upgrading.
	/// </summary>
	public void ToggleMode()
	{
		if(s_mode == CraftingScreenMode.Upgrading)
		{
			s_mode = CraftingScreenMode.Crafting;
		}
		else
		{
			s_mode = CraftingScreenMode.Upgrading;
		}
		
		RefreshAll();
        SelectBestUpgradeItemInSourceList();
	}
	
	public void UpgradingChanged( bool selectDefaultItem )
	{
        // Selection happens before RefreshAll, so the refresh runs with the new item already
        // selected.
        if( selectDefaultItem ) {
            SelectBestUpgradeItemInSourceList();            
        }

		RefreshAll();
	}

    private void SelectBestUpgradeItemInSourceList() {
        
        if( s_mode == CraftingScreenMode.Upgrading ) {
            InventoryItem bestItem = FrontEnd.GetInstance().GetWargearAdvisor().GetBestUpgradeOption();
            m_sourceItemsArea.SelectItem( bestItem );
        }
    }

    public void GoBack() {

        if( s_mode == CraftingScreenMode.Crafting ) {
            GameDataCraftingPipeline pipeline = GameData.GetInstance().GetCraftingData().GetCurrentlySelectedPipeline();

            // Back first steps out of a chosen but unstarted pipeline by clearing it and staying
            // on the screen. This is skipped when the screen was entered in crafting mode, where
            // back leaves at once.
            if( pipeline != null && pipeline.GetTargetSubType() != ItemSubType.None && 
                !pipeline.IsInProgress() && !pipeline.Completed() && 
                s_entryMode != CraftingScreenMode.Crafting ) 
            {
                
                pipeline.Clear( true );
                RefreshAll();
            }
            else {
                ClearAndGoBackToPreviousScreen();
            }
        }
        else {
            ClearAndGoBackToPreviousScreen();
        }
    }

    public void ClearAndGoBackToPreviousScreen() {
        // Resets the static entry state, so the next visit starts in Normal mode with no hotlink;
        // the crafting quest is dropped after navigation is requested.
        s_entryMode = CraftingScreenMode.Normal;
        s_hotlinkedSlot = ItemSlot.None;

        WargearAdvisor wargearAdvisor = FrontEnd.GetInstance().GetWargearAdvisor();
        wargearAdvisor.ChangeCurrentRequirement( ItemSlot.None );

        GameData.GetInstance().GetCraftingData().ClearInactivePipelines();

        UIActions.GetInstance().GoToPreviousScreen();
        s_selectedCraftingQuest = null;
    }

    public void SetMode( CraftingScreenMode mode ) {
        s_mode = mode;
    }

    public CraftingScreenMode GetMode() {
        return s_mode;
    }
    
    public bool HasHotlinked() {
        return s_hotlinkedSlot != ItemSlot.None;
    }

    public bool ItemHotlinkedAndMeetsRequirement( InventoryItem item ) {

        // True only for a non-null item in the hotlinked slot that is equipped or has an advisor
        // requirement for its slot. Even then, the advisor's assessment must mark it as meeting
        // mission-entry conditions.
        if( item != null && HasHotlinked() && s_hotlinkedSlot == item.GetSlot() ) {

            WargearAdvisor wargearAdvisor = FrontEnd.GetInstance().GetWargearAdvisor();

            if( item.IsEquipped() || wargearAdvisor.DoesRequirementExistForSlot( item.GetSlot() ) ) {
                wargearAdvisor.AssessItemForMissionEntry( item );
                return item.GetSatisfiesMissionEntryConditions();
            }
        }

        return false;
    }

	public void OnItemScrapStart( InventoryItemListEntry itemListEntry )
	{
		// When the early check refuses, the list's scrap state is ended straight away.
		bool checkEarlyStatus = m_destroyItemChecker.EarlyCheck(DestroyItemChecker.Mode.Scrapping,itemListEntry, EndScrapItem);
		if( checkEarlyStatus == false )
		{
			m_sourceItemsArea.EndScrapItem( itemListEntry );
		}
	}

    public void OnItemScrapped( InventoryItemListEntry itemListEntry ) {

		bool checkStatus =m_destroyItemChecker.LateCheck( DestroyItemChecker.Mode.Scrapping, itemListEntry, ScrapItem, EndScrapItem);

        // When LateCheck returns true in upgrading mode, the best upgrade item is reselected; if
        // the scrapped item is still the list's selection, the upgrades area is cleared.
        if( checkStatus == true && s_mode == CraftingScreenMode.Upgrading ) {

            UpgradingChanged( true );

            if( m_sourceItemsArea.IsItemSelected( itemListEntry.GetItem() ) ) {
                m_upgradesArea.SelectItem( null );
                m_upgradesArea.Refresh();
            } 
            else {
                m_sourceItemsArea.Refresh( CraftingScreenMode.Upgrading );
                m_upgradesArea.Refresh();
            }
        }
    }

    public void ScrapItem( InventoryItemListEntry itemListEntry ) {
		
		InventoryItem item = itemListEntry.GetItem();
		UIActions.GetInstance().ScrapItem( item );

        GameData.GetInstance().RequestSaveGame();

        m_sourceItemsArea.EndScrapItem( itemListEntry );
        
        UICurrencySpew.GetInstance().SpewAtMousePos( ECurrencyType.Soft, true, 15 );
        
        RefreshAll();
    }

    public void EndScrapItem( InventoryItemListEntry entry ) {
        m_sourceItemsArea.EndScrapItem( entry );
    }

    public static void SetDoingQuestCrafting( QuestTypeCrafting quest ) {
        s_selectedCraftingQuest = quest;
    }

    public bool InventoryListContainsOneOrMoreItems() {
        return m_sourceItemsArea.LastItemCount > 0;
    }
}
