/*
 * Recommends one currency or bundle item from the next ending sale that is not themed. Refresh
 * rebuilds the candidate list, and CheckWantsToBeShown needs a connection, store data and at least
 * one candidate. OnAboutToShow picks a purchasable item at random and sets up one panel, plus a
 * matching sparkle for a currency pack. Selection and the analytics name use the item picked by
 * the last show, so they depend on OnAboutToShow having run.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

//------------------------------------------------------------------------
public class RecommendedSaleItems : PTRecommendedActivityBase
{
    [Header("Activity-Specific UI")]
    [SerializeField] private UIShopPackPanel m_valuePackPanel;
    [SerializeField] private UIShopCurrencyPanel m_currencyPackPanel;
    [SerializeField] private GameObject[] m_softCurrencySparkles;
    [SerializeField] private GameObject[] m_hardCurrencySparkles;

    private List<FB_IAPItem> m_allValidSaleItems = new List<FB_IAPItem>();
    private FB_IAPItem m_displayedSaleItem;

    //----------------------------------------------------------------------------

    protected override void OnAboutToShow()
    {
        if (!PTIAPs.GetInstance().IsStoreDataAvailable()) { m_ControlledObject.SetActive(false); return; }

        ShowRandomItem();
    }

    //----------------------------------------------------------------------------

    public override void Refresh()
    {
        // The item's now on sale.
        m_allValidSaleItems.Clear();

        IAPSale saleToDisplay = null;
        // Themed sales are skipped below, so the list stays empty for them.
        bool gettingSaleStatus = IAPSaleManager.GetInstance().GetNextEndingSale(out saleToDisplay, false, true);
        if (gettingSaleStatus && saleToDisplay != null)
        {
            if (!saleToDisplay.IsThemed)
            {
                // Replaces the cleared list with a new one holding only currency and bundle items.
                m_allValidSaleItems = GetAppropriateSaleItems(saleToDisplay);
            }
        }
    }

    //----------------------------------------------------------------------------

    protected override bool CheckWantsToBeShown()
    {
        if (!PTInternet.IsConnected())
        {
            return false;
        }

        if (!PTIAPs.GetInstance().IsStoreDataAvailable())
        {
            return false;
        }

        return m_allValidSaleItems.Count > 0;
    }

    //----------------------------------------------------------------------------

    public override void ActivitySelected()
    {
        UIActions.GetInstance().TryGoToShopPackDetails(m_displayedSaleItem.Type);
    }

    //----------------------------------------------------------------------------

    public override string GetAnalyticsName()
    {
        return    "SaleItem("
                + m_displayedSaleItem.StoreConnectID
                + ")";
    }

    //----------------------------------------------------------------------------

    private void ShowRandomItem()
    {
        if (m_allValidSaleItems.Count <= 0)
        {
            return;
        }

        m_displayedSaleItem = null;
        // Starts from a random index and wraps around, so each item is tried at most once. For
        // example, 4 items starting at 2 try 2, 3, 0, 1 and take the first that could be
        // purchased.
        int indexToTake = UnityEngine.Random.Range(0, m_allValidSaleItems.Count);

        for (int n = 0; n < m_allValidSaleItems.Count; ++n)
        {
            int indexToTry = (indexToTake + n) % m_allValidSaleItems.Count;
            FB_IAPItem itemToTake = m_allValidSaleItems[indexToTry];
            if (itemToTake != null && itemToTake.CouldBePurchased())
            {
                m_displayedSaleItem = itemToTake;
                break;
            }
        }

        // When no item can be bought, the card hides.
        if (m_displayedSaleItem == null)
        {
            m_ControlledObject.SetActive(false);
            return;
        }

        // Every sparkle is turned off before at most one is turned back on.
        for (int i = 0; i < m_softCurrencySparkles.Length; i++)
        {
            m_softCurrencySparkles[i].SetActive(false);
        }
        for (int i = 0; i < m_hardCurrencySparkles.Length; i++)
        {
            m_hardCurrencySparkles[i].SetActive(false);
        }

        GameObject visibleElementGO = null;

        if (m_displayedSaleItem.IsABundleType)
        {
            visibleElementGO = m_valuePackPanel.gameObject;
            m_valuePackPanel.SetUp(m_displayedSaleItem);
        }
        else if (m_displayedSaleItem.IsACurrencyType)
        {
            visibleElementGO = m_currencyPackPanel.gameObject;
            m_currencyPackPanel.SetUp(m_displayedSaleItem);

            GameObject sparkles = GetSparklesForImage(m_displayedSaleItem.ImageReferences);
            if (sparkles != null)
            {
                sparkles.SetActive(true);
            }
        }

        // Only the chosen panel stays active, and an item that is neither a bundle nor a currency
        // type leaves both hidden.
        m_currencyPackPanel.gameObject.SetActive(visibleElementGO == m_currencyPackPanel.gameObject);
        m_valuePackPanel.gameObject.SetActive(visibleElementGO == m_valuePackPanel.gameObject);
    }

    //----------------------------------------------------------------------------

    private List<FB_IAPItem> GetAppropriateSaleItems(IAPSale sale)
    {
        List<FB_IAPItem> matchingSaleItems = new List<FB_IAPItem>();

        foreach (PTIAPItem saleItemBase in sale.SaleItems_Available)
        {
            FB_IAPItem fb_iapItem = saleItemBase as FB_IAPItem;

            // Only currency and bundle items are kept.
            if (fb_iapItem.IsACurrencyType || fb_iapItem.IsABundleType)
            {
                matchingSaleItems.Add(fb_iapItem);
            }
        }

        return matchingSaleItems;
    }

    //----------------------------------------------------------------------------

    private GameObject GetSparklesForImage(string imageRef)
    {
        // Maps each listed image reference to a sparkle object by index, so both arrays need at
        // least six entries. Any other reference returns null and no sparkle shows.
        switch (imageRef)
        {
        case "ore_40000":       return m_softCurrencySparkles[0];
        case "ore_96000":       return m_softCurrencySparkles[1];
        case "ore_168000":      return m_softCurrencySparkles[2];
        case "ore_342000":      return m_softCurrencySparkles[3];
        case "ore_860000":      return m_softCurrencySparkles[4];
        case "ore_1970000":     return m_softCurrencySparkles[5];
        case "gold_250":        return m_hardCurrencySparkles[0];
        case "gold_600":        return m_hardCurrencySparkles[1];
        case "gold_1050":       return m_hardCurrencySparkles[2];
        case "gold_2140":       return m_hardCurrencySparkles[3];
        case "gold_5360":       return m_hardCurrencySparkles[4];
        case "gold_12300":      return m_hardCurrencySparkles[5];
        }

        return null;
    }
}
