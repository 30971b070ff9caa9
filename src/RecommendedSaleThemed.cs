/*
 * Recommends the next ending themed sale while the device is online. Refresh clears the stored
 * sale and, when the sale manager returns a themed one, stores it and fills the panel. Selection
 * initialises the themed sale screen, asks the manager for its interstitial and re-evaluates the
 * cards once the dialog closes.
 */
using UnityEngine;

//------------------------------------------------------------------------
public class RecommendedSaleThemed : PTRecommendedActivityBase
{
    [Header("Activity-Specific UI")]
    [SerializeField] private UIThemedSalePanel m_themedSalePanel;

    private IAPSale m_saleToDisplay;


    //----------------------------------------------------------------------------

    protected override void OnAboutToShow()
    {
        if (m_saleToDisplay == null)
        {
            m_ControlledObject.SetActive(false);
        }
    }

    //----------------------------------------------------------------------------

    public override void Refresh()
    {
        // Cleared first, so a missing or non-themed sale leaves the card hidden.
        m_saleToDisplay = null;

        IAPSale saleToDisplay = null;
        bool gettingSaleStatus = IAPSaleManager.GetInstance().GetNextEndingSale(out saleToDisplay, true, false);
        if (gettingSaleStatus && saleToDisplay != null)
        {
            if ( saleToDisplay.IsThemed )
            {
                m_saleToDisplay = saleToDisplay;
                m_themedSalePanel.SetUp(m_saleToDisplay);
            }
        }
    }

    //----------------------------------------------------------------------------

    protected override bool CheckWantsToBeShown()
    {
        if ( !PTInternet.IsConnected() )
        {
            return false;
        }

        return m_saleToDisplay != null;
    }

    //----------------------------------------------------------------------------

    public override void ActivitySelected()
    {
        UIScreen_ThemedSale.Init(m_saleToDisplay);
        IAPSaleManager.GetInstance().ShowInterstitialForThemedSale(m_saleToDisplay);

        m_ActivityHolder.ReEvaluateAndTransitionOnDialogClose();
    }

    //----------------------------------------------------------------------------

    public override string GetAnalyticsName()
    {
        // Produces, for example, "SaleThemed(<theme ref>)".
        return    "SaleThemed("
                + m_saleToDisplay.ThemeRef
                + ")";
    }
}
