/*
 * Shows and handles a locked pipeline. Refresh shows the unlock price in hard currency, read from
 * PUC for the selected pipeline, and draws the slots in their locked look. UnlockPipeline starts a
 * currency spend flow with PurchaseSuccessful as its callback. That callback unlocks the stored
 * pipeline, refreshes the parent screen and records an analytics purchase.
 */
using UnityEngine;

public class Crafting_LockedPipeline : MonoBehaviour
{
    [SerializeField]
    private DrateLinMeshPro       m_lockedPipelineButtonText;
    [SerializeField]
    private GameObject          m_slotsParent;

    [SerializeField]
    private UIScreen_Crafting   m_parentScreen;

    private int                 m_pipelineToUnlock;
    /// <summary>
    /// Collected once in Awake from the slots parent's children and reused by every Refresh.
    /// </summary>
    private CraftingSlot[]      m_slots;

    private void Awake()
    {
        m_slots = m_slotsParent.GetComponentsInChildren<CraftingSlot>();
    }

    public void Refresh()
    {
        int pipelineIndex = GameData.GetInstance().GetCraftingData().GetCurrentlySelectedPipelineIndex();
        int cost = CoreValues.Get().PUC[pipelineIndex];
        m_lockedPipelineButtonText.text = GameText.GetCurrencyString(ECurrencyType.Hard, cost);
        for (int i = 0; i < m_slots.Length; ++i)
        {
            m_slots[i].Refresh(false, true);
        }
    }

    public void UnlockPipeline()
    {
        int pipelineIndex = GameData.GetInstance().GetCraftingData().GetCurrentlySelectedPipelineIndex();
        UnlockPipeline(pipelineIndex);
    }

    public void UnlockPipeline(int pipelineIndex)
    {
        ECurrencyType currencyType = ECurrencyType.Hard;
        int cost = CoreValues.Get().PUC[pipelineIndex];
        // Stored because the purchase callback takes no arguments; a second unlock request before
        // the first completes would replace this index.
        m_pipelineToUnlock = pipelineIndex;

        UIActions.GetInstance().SpendCurrency(GameText.Get("STR_ADVISOR_UNLOCK_PIPELINE"), false, currencyType, cost, new UIPurchaseHelper.PurchaseFlowCompletedFunc(PurchaseSuccessful));
    }

    public void PurchaseSuccessful()
    {
        GameData.GetInstance().GetCraftingData().UnlockPipeline(m_pipelineToUnlock);
        m_parentScreen.RefreshAll();

        // The cost is read again from the same table for the analytics record, rather than passed
        // from UnlockPipeline.
        int cost = CoreValues.Get().PUC[m_pipelineToUnlock];
        string itemName = "Pipeline unlocked [" + m_pipelineToUnlock + "]";
        PTDeltaDNATransaction transaction = AnalyticsHelper.CreatePurchaseTransaction("Crafting", itemName, ECurrencyType.Hard, cost);
        Analytics.GetCastedInstance().RecordEvent_Transaction(transaction, false);
    }
}
