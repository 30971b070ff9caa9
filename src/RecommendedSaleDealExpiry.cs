/*
 * Recommends the current unlocked deal pack while the device is online. Refresh checks for
 * unlocked deals and stores the current one, and OnAboutToShow fills the panel or hides the card
 * when there is none. Selection queues a pack-details dialog whose purchase callback buys the
 * stored pack, then re-evaluates the cards once the dialog closes.
 */
using UnityEngine;

//------------------------------------------------------------------------
public class RecommendedSaleDealExpiry : PTRecommendedActivityBase
{
    [Header("Activity-Specific UI")]
    [SerializeField] private UIShopPackPanel m_valuePackPanel;

    private FB_IAPItem m_displayedDealPack;

    //----------------------------------------------------------------------------

    protected override void OnAboutToShow()
    {
        if (m_displayedDealPack == null) { m_ControlledObject.SetActive(false); return; }

        m_valuePackPanel.SetUp(m_displayedDealPack);
    }

    //----------------------------------------------------------------------------

    public override void Refresh()
    {
        // Offline, the previously stored pack is kept, but the show check still fails while
        // offline.
        if (!PTInternet.IsConnected())
        {
            return;
        }

        IAPPackManager.CheckForUnlockedDeals();
        m_displayedDealPack = IAPPackManager.GetCurrentPackDeal();
    }

    //----------------------------------------------------------------------------

    protected override bool CheckWantsToBeShown()
    {
        if (!PTInternet.IsConnected())
        {
            return false;
        }

        return m_displayedDealPack != null;
    }

    //----------------------------------------------------------------------------

    public override void ActivitySelected()
    {
        UIDialog_ShopPackDetails dlg = (UIDialog_ShopPackDetails)PTUIDialogManager.GetListedDialog("UIDialog_ShopPackDetails");
        // The dialog is queued first, and the same instance is configured afterwards.
        PTUIDialogManager.QueueDialog(dlg, PTUIDialogManager.BackgroundMode.Blur);

        dlg.SetUp(m_displayedDealPack);
        dlg.SetPurchaseFunction(
            (FB_IAPItem fn) =>
            {
                // The callback ignores its argument and buys the pack stored on this card.
                UIActions.GetInstance().ShopPurchase(m_displayedDealPack);
            }
        );

        m_ActivityHolder.ReEvaluateAndTransitionOnDialogClose();
    }

    //----------------------------------------------------------------------------

    public override string GetAnalyticsName()
    {
        // Produces, for example, "SalePackExpiring(<store ID>)".
        return    "SalePackExpiring("
                + m_displayedDealPack.StoreConnectID
                + ")";
    }
}
