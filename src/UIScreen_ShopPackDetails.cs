using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class UIScreen_ShopPackDetails : UIScreen
{
    /// The type of item that this screen will filter on.
    /// Permits OR operation to display multiple different filters across the same screen.
    private static FB_IAPItem.IAPType m_filter;

    /// Prefab for currency panel.
    [SerializeField]
    private GameObject m_currencyPanel;

    /// Prefab for pack panel.
    [SerializeField]
    private GameObject m_packPanel;

    /// Prefab for valor pack panel.
    [SerializeField]
    private GameObject m_valorPackPanel;

    /// Prefab for limited pack panel.
    [SerializeField]
    private GameObject m_limitedPackPanel;
    
    /// Prefab for valor pack hyperlink panel.
    [SerializeField]
    private GameObject m_valorHyperlinkPrefab;

    /// Prefab for chaos collection pack hyperlink panel.
    [SerializeField]
    private GameObject m_chaosCollectionHyperlinkPrefab;

    /// Parent object for ScrollView when laying out in standard scroll mode.
    [SerializeField]
    private GameObject m_scrollView;

    /// The panel to scroll.
    [SerializeField]
    private GameObject m_scrollPanel;        

    /// Container for Next Category button.
    [SerializeField]
    private GameObject m_nextCategoryBtnRoot;

    /// Parent for the sparkles that will attach to Soft Currency shop items.
    [SerializeField]
    private GameObject[] m_softCurrencySparkles;
    
    /// Parent for the sparkles that will attach to Hard Currency shop items.
    [SerializeField]
    private GameObject[] m_hardCurrencySparkles;

    /// List of all created instances, so we can destroy them OnExit().
    private List<GameObject> m_createdInstances = new List<GameObject>();

    /// List of valid items which pass the filter provided.
    private List<FB_IAPItem> m_listOfValidItems = new List<FB_IAPItem>();

    /// <summary>
    /// Sets the filter to every bundle type shown on the packs page.
    /// </summary>
    public void SetFilter_AllBundles()
    {
        SetFilter(FB_IAPItem.IAPType.WargearBundle, FB_IAPItem.IAPType.BoostBundle, FB_IAPItem.IAPType.CosmeticBundle);
    }

    /// Set the filter to SoftCurrency only.
    public void SetFilter_SoftCurrency()
    {
        SetFilter(FB_IAPItem.IAPType.SoftCurrency);
    }

    /// Set the filter to HardCurrency only.
    public void SetFilter_HardCurrency()
    {
        SetFilter(FB_IAPItem.IAPType.HardCurrency);
    }

    /// Set the filter to ValorCurrency only.
    public void SetFilter_ValorCurrency()
    {
        SetFilter(FB_IAPItem.IAPType.ValorCurrency);
    }

    /// Set the filter to Wargear and Boost Bundles only.
    public void SetFilter_WargearAndBoostBundles()
    {
        SetFilter(FB_IAPItem.IAPType.WargearBundle, FB_IAPItem.IAPType.BoostBundle);
    }

    /// Set the filter to Cosmetic Bundles only.
    public void SetFilter_CosmeticBundles()
    {
        SetFilter(FB_IAPItem.IAPType.CosmeticBundle);
    }

    /// Arbitrary filter, accepting an array of IAPItem types that will be
    /// OR'd together to create this filter.
    public static void SetFilter(params FB_IAPItem.IAPType[] filters)
    {
        // Starts from Unset and ORs each type in, so an empty argument list leaves the filter at
        // Unset. The filter is static, so the last call wins across every instance of this screen.
        FB_IAPItem.IAPType new_filter = FB_IAPItem.IAPType.Unset;

        foreach (FB_IAPItem.IAPType type in filters)
        {
            new_filter |= type;
        }

        m_filter = new_filter;
    }

    public override void BeginEnter()
    {
        if (!Global.IsInGame())
            FrontEnd.GetInstance().ChangeCamera("FEScreen_Shop");
    }
    
    public override void Enter()
    {
        UIActions.GetInstance().StoreScreenPriorToShop();

        //Double check the unlock deal is still valid.
        IAPPackManager.CheckForUnlockedDeals();

        // Clear the entries as we will be re-populating
        m_listOfValidItems = new List<FB_IAPItem>();

        PopulatePanels();

        // Center the scroll on the item with the sale, if there is one
        m_scrollView.GetComponent<ScrollRect>().StopMovement();
        
        // Resets the scroll before any sale item is looked up, so a re-entry never keeps the
        // previous offset.
        m_scrollView.GetComponent<ScrollRect>().horizontalNormalizedPosition = 0.0f;

        // If there are 2 or less items in the list, then we just center them
        if (m_createdInstances.Count <= 2)
        {
            m_scrollPanel.GetComponent<RectTransform>().pivot = new Vector2(0.5f, 0.5f);
            m_scrollPanel.GetComponent<RectTransform>().anchoredPosition3D = Vector3.zero;
        }
        else
        {
            // A left pivot lets the normalized scroll position measure from the first panel.
            m_scrollPanel.GetComponent<RectTransform>().pivot = new Vector2(0.0f, 0.5f);

            // Stays 0 when nothing is on sale, which leaves the scroll at its start.
            int itemToCenterIndex = 0;

            // Iterate through our list of valid IAP items and find a sale item, we will scroll to it
            for (int i = 0; i < m_listOfValidItems.Count; i++)
            {
                FB_IAPItem item = m_listOfValidItems[i];

                if (item.IsCurrentlyOnSale())
                {
                    itemToCenterIndex = i;
                    break;
                }
            }

            // Dividing by (Count - 2) maps the sale item to a normalized position clamped to 0..1,
            // e.g. index 3 of 6 valid items gives 3/4 = 0.75. Count is at least 3 here only if
            // valid items match created instances, and any index at or past Count - 2 clamps to
            // the far end.
            float normalisedScrollPosition = itemToCenterIndex == 0 ? 0 : Mathf.Clamp01((float)itemToCenterIndex / (m_listOfValidItems.Count - 2));

            m_scrollView.GetComponent<ScrollRect>().horizontalNormalizedPosition = normalisedScrollPosition;
        }

        // The next-category button shows only while the main shop screen exists, since
        // PressNextCategoryButton needs it.
        m_nextCategoryBtnRoot.SetActive(UIScreen_Shop.GetInstanceOrNull() != null);
    }

    public override void Exit()
    {
        // Destroy all the created instances, so we can rebuild the panel when we return
        if (m_createdInstances != null)
        {
            // Each entry is nulled before the list is cleared, and Clear keeps the list usable for
            // the next Enter.
            for (int i = 0; i < m_createdInstances.Count; i++)
            {
                Destroy(m_createdInstances[i]);
                m_createdInstances[i] = null;
            }
            m_createdInstances.Clear();
        }
    }

    /// Checks the player data for a new VIP status to force the UI into the VIP promotion.
    void Update()
    {
        // Runs every frame; the VIP screen opens only when no dialog is showing.
        GameDataPlayer data = GameData.GetInstance().GetPlayerData();

        if (!PTUIDialogManager.IsDialogActive() && data.GetNewVIP())
        {
            UIActions.GetInstance().GoToScreen("VIP");
            GameData.GetInstance().RequestSaveGame();
        }
    }

    /// Action when player hits the purchase button.
    /// Uses item (parameter) to cycle through each purchase option to identify what the player is about to buy.
    /// Click event to pass in item comes from our click event, which passes it to UIActions, which passes it here.
    /// <param name="item"> The item in the shop that we are buying, this comes from the shop option that they player clicks on.</param>
    public void PurchasePack(FB_IAPItem item)
    {
        // The success action is queued before the purchase starts, so it is in place whenever the
        // purchase completes.
        UIPurchaseHelper.GetInstance().PushPostPurchaseAction(PurchaseSuccessful, null);
        UIActions.GetInstance().ShopPurchase(item);
    }

    /// Success function that will refresh the shop screen, so you can no longer buy Limited Offer items e.g. Valor
    public void PurchaseSuccessful()
    {
        // Hide the items that are no longer available.

        int numDestroyed = 0;

        // Some items may already be hidden by the IAPItem availability code.
        // If we find any inactive instances, count them.
        for (int i = 0; i < m_createdInstances.Count; ++i)
        {
            // Panels already inactive count as hidden, so the check below can still tell when
            // every panel is gone.
            if (!m_createdInstances[i].activeInHierarchy)
            {
                ++numDestroyed;
                continue;
            }

            // Hyperlink panels have no UIShopPanel, so they are never hidden here but still count
            // towards the total.
            UIShopPanel shopPanel = m_createdInstances[i].GetComponentInParent<UIShopPanel>();

            if(shopPanel != null && !shopPanel.GetIAPItem().IsAvailable())
            {
                m_createdInstances[i].SetActive(false);
                ++numDestroyed;
            }
        }

        // All panels are hidden, push us back to the shop.
        if (numDestroyed >= m_createdInstances.Count)
        {
            UIActions.GetInstance().GoBackToScreen("Shop");
        }
    }

    /// Populate the panels present on this screen based on the current filter.
    public void PopulatePanels()
    {
        m_listOfValidItems = GameData.GetInstance().IAPCollection.GetCurrentAvailableIAPList(m_filter);

        // With no valid items no panels are created, and Enter then takes the centring path
        // because the instance count is zero.
        if (m_listOfValidItems.Count == 0)
        {
            return;
        }

        // Any bundle bit in the filter selects pack panels; a filter with no bundle bit, such as a
        // currency type, uses currency panels.
        if ((m_filter & FB_IAPItem.IAPType.AllBundles) != 0)
        {
            PopulatePackPanels(m_listOfValidItems);
        }
        else
        {
            PopulateCurrencyPanels(m_listOfValidItems);
        }
    }

    /// Populate the panels with the provided listOfValidItems.
    /// This is a list of all the valid currency purchase options our IAPItem table indicates.
    private void PopulateCurrencyPanels(List<FB_IAPItem> listOfValidItems)
    {
        for (int i = 0, n = listOfValidItems.Count; i < n; i++)
        {
            FB_IAPItem item = listOfValidItems[i];

            // Generate a new currency panel
            GameObject panel = Instantiate(m_currencyPanel);
            m_createdInstances.Add(panel);
            panel.transform.SetParent(m_scrollPanel.transform, false);

            UIShopCurrencyPanel shopPanel = panel.GetComponent<UIShopCurrencyPanel>();
            shopPanel.SetUp(item);
            shopPanel.SetPurchaseFunction(PurchasePack);
            
            // Image references with no entry in the sparkle mapping get no sparkles.
            GameObject sparkles = CreateSparkleObject(item.ImageReferences);

            if (sparkles != null)
            {
                sparkles.transform.SetParent(shopPanel.GetSparklesPosition(), false);
                sparkles.name = "Sparkles [Container]"; 
            }
        }
    }
    
    // Hard coded mapping from the currency image references to their sparkle prefabs.
    private GameObject CreateSparkleObject(string iapImageRef)
    {
        // Each case indexes a fixed slot, so each sparkle array needs at least six entries in the
        // inspector or the lookup throws.
        switch (iapImageRef)
        {
            case "ore_40000":
                return Instantiate(m_softCurrencySparkles[0]);
            case "ore_96000":
                return Instantiate(m_softCurrencySparkles[1]);
            case "ore_168000":
                return Instantiate(m_softCurrencySparkles[2]);
            case "ore_342000":
                return Instantiate(m_softCurrencySparkles[3]);
            case "ore_860000":
                return Instantiate(m_softCurrencySparkles[4]);
            case "ore_1970000":
                return Instantiate(m_softCurrencySparkles[5]);
            case "gold_250":
                return Instantiate(m_hardCurrencySparkles[0]);
            case "gold_600":
                return Instantiate(m_hardCurrencySparkles[1]);
            case "gold_1050":
                return Instantiate(m_hardCurrencySparkles[2]);
            case "gold_2140":
                return Instantiate(m_hardCurrencySparkles[3]);
            case "gold_5360":
                return Instantiate(m_hardCurrencySparkles[4]);
            case "gold_12300":
                return Instantiate(m_hardCurrencySparkles[5]);
        }

        return null;
    }

    /// Populate the packPanels collection.
    /// This may contain different prefabs depending on whether or not the pack selected is a limited pack or not.
    private void PopulatePackPanels(List<FB_IAPItem> listOfValidItems)
    {
        bool isWargearFilter = (((m_filter & FB_IAPItem.IAPType.WargearBundle)) != 0);
        GameDataMultiplayer MultiplayerData = GameData.GetInstance().GetMultiplayerData();

        //only show the chaos collection link if we are in the front end and its campaign has not been rewarded.
        if(isWargearFilter && !Global.IsInGame())
        {
            if (MultiplayerData == null || 
                MultiplayerData.CurrentCollectableCampaign == null || 
                !MultiplayerData.CurrentCollectableCampaign.Rewarded)
            {
                GeneratePrefabPanel(m_chaosCollectionHyperlinkPrefab);
            }
        }

        for (int i = 0; i < listOfValidItems.Count; i++)
        {
            FB_IAPItem item = listOfValidItems[i];

            GameObject panel;
            GameObject purchasingPanel;

            if (item.Type == FB_IAPItem.IAPType.ValorBundle)
            {
                purchasingPanel = m_valorPackPanel;
            }
            else
            {
                purchasingPanel = m_packPanel;
            }

            // Packs that do not expire use the regular panel.
            if (item.HasExpired() || !item.Expires)
            {
                if (purchasingPanel == null)
                {
                    // A missing prefab stops the whole population, so items after this one get no
                    // panel and the valor link is not added.
                    return;
                }

                panel = Instantiate(purchasingPanel);
            }
            else
            {
                if (m_limitedPackPanel == null)
                {
                    return;
                }
                panel = Instantiate(m_limitedPackPanel);
            } 
                        
            m_createdInstances.Add(panel);
            // Activated because the prefabs are switched off at the end of this method.
            panel.SetActive(true);

            panel.transform.SetParent(m_scrollPanel.transform, false);

            // Set up the panel
            UIShopPanel shopPanel = panel.GetComponent<UIShopPanel>();
            shopPanel.SetUp(item);
            shopPanel.SetPurchaseFunction(PurchasePack);
        }

        // Only an exact ValorBundle filter adds the valor link, and it goes last in the scroll
        // panel.
        if ((m_filter == FB_IAPItem.IAPType.ValorBundle) && !Global.IsInGame() && GameData.GetInstance().GetMultiplayerData().IsValourCrateDataAvailable())
        {
            GeneratePrefabPanel(m_valorHyperlinkPrefab);
        }

        // Both pack prefabs are switched off after use, which is why each new instance is switched
        // on above.
        m_packPanel.SetActive(false);
        m_limitedPackPanel.SetActive(false);
    }

    /// Generates a panel using the prefab passed in.
    /// <param name="prefab">Prefab.</param>
    private void GeneratePrefabPanel(GameObject prefab)
    {
        if (prefab == null)
        {
            return;
        }

        GameObject panel = Instantiate(prefab);
        panel.SetActive(true);
        panel.transform.SetParent(m_scrollPanel.transform, false);

        m_createdInstances.Add(panel);
    }

    public void PressPacksButton()
    {
        // The filter is set after ReEnterScreen, so it only takes effect when the screen next
        // populates.
        UIActions.GetInstance().ReEnterScreen();

        SetFilter_AllBundles();
    }
    
    // Must match up to IAPItem::ShopLayout.
    public enum ShopLayoutModes : int
    {
        StandardScroll = 0,     // Displays it in the UIScreenShopPackDetails scroll view window, with left/right scroll buttons. 
        TilePage = 1,           // Fills in the entire looping panel, hiding the left/right scroll buttons and disabling scrolling.
    };

    public void PressNextCategoryButton()
    {
        if (UIScreen_Shop.GetInstanceOrNull() != null)
        {
            // The current filter is handed over so the shop can work out which category follows.
            UIScreen_Shop.GetInstanceOrNull().GotoNextCategory(m_filter);
        }
    }
};
