/*
 * Shows a card for the first crafting pipeline whose item has finished, once the crafting-collect
 * tutorial is complete. Refresh finds that pipeline and fills the item entry, and
 * CheckWantsToBeShown relies on the item Refresh stored. Selection passes the stored pipeline
 * index to the wargear advisor before opening the crafting screen.
 */
using UnityEngine;

//------------------------------------------------------------------------
public class RecommendedForgeItemReady : PTRecommendedActivityBase
{
    [Header("Activity-Specific UI")]
    [SerializeField] private WargearItemListEntry m_wargearItemUI;

    private InventoryItem m_itemToShow;
    private int m_waitingPipelineIndex;

    //----------------------------------------------------------------------------

    public override void Refresh()
    {
        m_itemToShow = null;

        GameDataCrafting craftingData = GameData.GetInstance().GetCraftingData();
        // A value of -1 means no pipeline has completed; the item then stays null and the card
        // will not want to show.
        m_waitingPipelineIndex = craftingData.GetFirstCompletedPipeline();

        if ( m_waitingPipelineIndex != -1 )
        {
            m_itemToShow = craftingData.GetPipelineItem(m_waitingPipelineIndex);
        }

        if ( m_itemToShow != null )
        {
            m_wargearItemUI.ShowItem(m_itemToShow, null, InventoryItemListMode.WargearNoRequirements, false);
        }

    }

    //----------------------------------------------------------------------------

    protected override bool CheckWantsToBeShown()
    {
        bool isInTutorial = false;

        WargearTutorialsChecker.UpdateTutorialFlags();
        // The tutorial flags are updated first so that this completion check sees the current
        // state.
        isInTutorial |= !WargearTutorialsChecker.IsCraftingCollectTutorialComplete();
        return m_itemToShow != null && !isInTutorial;
    }

    //----------------------------------------------------------------------------

    public override void ActivitySelected()
    {
        // Pre-select this one item.
        WargearAdvisor advisor = FrontEnd.GetInstance().GetWargearAdvisor();
        // Uses the index stored by the last Refresh, so Refresh must have run before the card is
        // selected.
        advisor.SetPreSelectedPipelineIndex(m_waitingPipelineIndex);

        UIActions.GetInstance().GoToScreen("Crafting");
    }
}
