/*
 * Runs the upgrade panel of the crafting screen: a selected inventory item moves through a small
 * state machine from selection, to a costed upgrade proposal, to a timed upgrade animation, to a
 * finished view. SelectItem sets the state and calls Refresh. Refresh works out how many upgrades
 * to propose and what they cost, aiming at the gear-score requirement when the parent screen has
 * hotlinked a slot, and lays out the two UpgradingItemStats panels. UpgradeItem spends soft
 * currency, and its success callback records analytics and applies the upgrade; the animation then
 * starts at once or is held in Update until no dialog is open. Update watches the progress bar and
 * calls OnUpgradeFinished when its tween reaches 1. Cost and upgrade count are cached by Refresh
 * and read on the purchase path, so Refresh must have run for the current item before UpgradeItem.
 */
using UnityEngine;
using UnityEngine.UI;

public class Crafting_UpgradesArea : MonoBehaviour
{
    [SerializeField]
    private GameObject m_upgradeRoot;

    [SerializeField]
    private UpgradingItemStats m_leftItemStats;        // Shows just item stats

    [SerializeField]
    private UpgradingItemStats m_rightItemStats;        // Shows stat increase vs your existing item

    [SerializeField]
    private DrateLinMeshPro m_selectAnItemText;

    [SerializeField]
    private DrateLinMeshPro m_itemName;

    [SerializeField]
    private Image m_itemIconBG;

    [SerializeField]
    private Image m_itemIconFG;

    [SerializeField]
    private Image m_itemOnFire;

    [SerializeField]
    private GameObject m_itemTitleElements;
    
    [SerializeField]
    private GameObject m_arrows;

    [SerializeField]
    private UINavButton m_upgradeButton;

    [SerializeField]
    private DrateLinMeshPro m_upgradeButtonText;

    [SerializeField]
    private PTTweenFillImage m_upgradeButtonProgressBar;

    [SerializeField]
    private DrateLinMeshPro m_doneButtonText;

    [SerializeField]
    private GameObject m_preUpgradeElements;

    [SerializeField]
    private GameObject m_postUpgradeElements;

    [SerializeField]
    private UINavButton m_okButton;

    [SerializeField]
    private UIScreen_Crafting m_parentScreen;

    [SerializeField]
    private DrateLinMeshPro m_noItemsForUpgradeText;

    [SerializeField]
    private CanvasGroup m_inventoryCanvasGroup;

    [SerializeField]
    private CanvasGroup m_buttonBarCanvasGroup;

    [SerializeField]
    private string m_upgradeStartSoundID;

    [SerializeField]
    private string m_upgradeCompleteSoundID;

    private Sprite m_normalPanelSprite;
    private Color m_normalPanelColour;
    private Sprite m_highlightPanelSprite;
    private Color m_highlightPanelColour;

    /// <summary>
    /// The item shown and upgraded; every state other than SelectAnItem needs it to be non-null,
    /// because Refresh reads it without a null check in those states.
    /// </summary>
    private InventoryItem m_selectedWargearItem;

    private enum ScreenState
    {
        SelectAnItem,
        ReadyToUpgrade,
        WaitingToUpgrade,
        Upgrading,
        Upgraded,
    };
    /// <summary>
    /// Only WaitingToUpgrade and Upgrading move on by themselves, from Update; every other change
    /// comes from method calls.
    /// </summary>
    private ScreenState m_state;

    enum UpgradeContext
    {
        UnblockingSlot,
        Freeform,
    }
    /// <summary>
    /// Recomputed at the start of every Refresh from the parent screen's hotlink flag, so a value
    /// set elsewhere does not last.
    /// </summary>
    UpgradeContext m_context = UpgradeContext.Freeform;

    /// <summary>
    /// Written by Refresh and read later by UpgradeItem, DoUpgrade and SendAnalytics, so those act
    /// on the last previewed proposal.
    /// </summary>
    private int m_upgradeCost;
    private int m_numUpgradesProposed;
    private bool m_highlightUpgradeButton;
    /// <summary>
    /// Set after an upgrade finishes and cleared by SelectItem; it picks the "upgrade again" label
    /// for the button.
    /// </summary>
    private bool m_useUpgradeAgainText = false;

    private bool SelectedItemCanBeUpgraded
    {
        // Compares upgrades done against the cap and needs a non-null selected item.
        get { return m_selectedWargearItem.GetNumUpgrades() < m_selectedWargearItem.GetMaxNumUpgrades(); }
    }

    //------------------------------------------------------------------------

    void Awake()
    {
    }

    void Update()
    {
        // Per-frame polling only matters for the two in-progress states; the rest do nothing here.
        switch (m_state)
        {
            case ScreenState.SelectAnItem:
                {
                    break;
                }
            case ScreenState.ReadyToUpgrade:
                {
                    break;
                }
            case ScreenState.WaitingToUpgrade:
                {
                    // The item was already upgraded in DoUpgrade; only the visual sequence waits
                    // until no dialog is showing.
                    if (!PTUIDialogManager.IsDialogActive())
                    {
                        StartUpgradeSequence();
                    }
                    break;
                }
            case ScreenState.Upgrading:
                {
                    // The bar's tween doubles as the timer, so the sequence ends on the first
                    // frame its value is at or above 1.0.
                    if (m_upgradeButtonProgressBar.GetTweenValue() >= 1.0f)
                    {
                        OnUpgradeFinished();
                    }
                    break;
                }
            case ScreenState.Upgraded:
                {
                    break;
                }
            default:
                {
                    break;
                }
        }
    }

    //------------------------------------------------------------------------

    public void SelectItem(InventoryItem item)
    {
        m_selectedWargearItem = item;

        // A null item returns to the selection prompt and hides the arrows; any other item goes
        // straight to ReadyToUpgrade.
        if (m_selectedWargearItem != null)
        {
            m_state = ScreenState.ReadyToUpgrade;
        }
        else
        {
            m_state = ScreenState.SelectAnItem;
            m_arrows.SetActive(false);
        }
        // A fresh selection goes back to the plain "upgrade" label.
        m_useUpgradeAgainText = false;

        Refresh();
    }

    //------------------------------------------------------------------------

    public void UpgradeItem()
    {
        // Charges the cost cached by the last Refresh; PurchaseSuccessful is the callback passed
        // in, so the upgrade continues only through it.
        UIActions.GetInstance().SpendCurrency(null, false, ECurrencyType.Soft, m_upgradeCost, PurchaseSuccessful);
    }

    //function to control the following sequencing
    public void PurchaseSuccessful()
    {
        // Analytics is sent before the item changes, using the same cached cost that was charged.
        SendAnalytics();
        DoUpgrade();
    }

    //------------------------------------------------------------------------
    // Purely for display, needs to be the same calcs as in DoUpgrade()

    public void Refresh()
    {
        // Misson-specific settings
        bool showRequirement = false;
        // The -1 values stay in place when no item is selected, since only the item branch assigns
        // them.
        bool showWarningColourOnRequirementText = false;

        // Hotlink-specific settings
        int currentRequirementGearScore = -1;
        
        int futureGearScore = -1;

        // Defaults to a single upgrade; only the reachable-target branch below can raise it,
        // through the out parameter.
        m_numUpgradesProposed = 1;
        {
            // Fudge to handle work with mishmash of state, context (part states)
            m_context = m_parentScreen.HasHotlinked() ? UpgradeContext.UnblockingSlot : UpgradeContext.Freeform;
        }
        if (m_selectedWargearItem != null)
        {
            InventoryItem item = m_selectedWargearItem;

            WargearAdvisor advisor = FrontEnd.GetInstance().GetWargearAdvisor();
            // Freeform always prices one upgrade; UnblockingSlot tries to price enough upgrades to
            // reach the requirement.
            switch (m_context)
            {
                case UpgradeContext.UnblockingSlot:
                    {
                        // Target score for the item's subtype; the requirement line is shown only
                        // when it is positive.
                        currentRequirementGearScore = advisor.GetTargetGearScore(m_selectedWargearItem.GetSubType());
                        showRequirement = (currentRequirementGearScore > 0);

                        // The item qualifies if it meets the entry conditions already or can be
                        // upgraded until it does.
                        bool canUnblockSlotWithThisItem = item.CanBeUpgradedToSatisfyEntryConditions() ||
                                                          item.GetSatisfiesMissionEntryConditions();
                        if (canUnblockSlotWithThisItem)
                        {
                            showWarningColourOnRequirementText = false;

                            // If the target is out of reach, one upgrade is proposed at the
                            // single-upgrade cost.
                            if (item.CanBeUpgradedToGearScore(currentRequirementGearScore))
                            {
                                // Returns the price of reaching the target score and writes the
                                // number of upgrades needed into m_numUpgradesProposed.
                                m_upgradeCost = item.GetCostOfUpgradingToGearScore(currentRequirementGearScore, out m_numUpgradesProposed);
                            }
                            else
                            {
                                m_upgradeCost = item.CalcUpgradeCost();
                            }
                        }
                        else
                        {
                            // An item that can never unblock the slot still gets a one-upgrade
                            // proposal, but the requirement text turns to the warning colour.
                            showWarningColourOnRequirementText = true;
                            m_upgradeCost = item.CalcUpgradeCost();
                        }
                        break;
                    }
                case UpgradeContext.Freeform:
                    {
                        m_upgradeCost = item.CalcUpgradeCost();
                        break;
                    }
            }

            // The preview counts each proposed upgrade as one level, then turns the level into a
            // score by quality; for example, level 3 with 2 proposed gives CalcGearScore(5,
            // quality).
            futureGearScore = m_selectedWargearItem.GetLevel() + m_numUpgradesProposed;
            futureGearScore = InventoryItem.CalcGearScore(futureGearScore, m_selectedWargearItem.GetQuality());
        }

        // Every state except SelectAnItem reads the selected item here, which is why those states
        // need it to be non-null.
        if (m_state != ScreenState.SelectAnItem)
        {
            // The activeSelf checks only skip SetActive calls that would change nothing.
            if (!m_itemTitleElements.activeSelf)
            {
                m_itemTitleElements.SetActive(true);
            }
            m_itemName.text = m_selectedWargearItem.GetNameText();

            ItemSubType subType = m_selectedWargearItem.GetSubType();
            m_itemIconBG.sprite = UIIcons.GetInstance().GetWargearIconSmall(subType, true);
            m_itemIconFG.sprite = UIIcons.GetInstance().GetWargearIconSmall(subType, false);
            m_itemIconFG.color = m_selectedWargearItem.GetQualityColor();
            // The flame is shown only for items with PVP stats, and its material follows quality.
            m_itemOnFire.gameObject.SetActive(m_selectedWargearItem.HasPVPStats());
            m_itemOnFire.material = UIIcons.GetInstance().GetItemQualityPVPFlameMaterial(m_selectedWargearItem.GetQuality());

            m_noItemsForUpgradeText.gameObject.SetActive(false);
            m_selectAnItemText.gameObject.SetActive(false);
        }
        else
        {
            // Hide item title area
            if (m_itemTitleElements.activeSelf)
            {
                m_itemTitleElements.SetActive(false);
            }

            // With nothing selected, one of two prompts is shown: "no items" when the parent list
            // is empty, otherwise "select an item".
            bool hasItemForUpgrade = m_parentScreen.InventoryListContainsOneOrMoreItems();
            m_noItemsForUpgradeText.gameObject.SetActive(!hasItemForUpgrade);
            m_selectAnItemText.gameObject.SetActive(hasItemForUpgrade == true);
        }

        // WaitingToUpgrade falls to default and leaves the panels as they were.
        switch (m_state)
        {
            case ScreenState.SelectAnItem:
                {
                    m_leftItemStats.Hide();
                    m_rightItemStats.Hide();
                    m_arrows.SetActive(false);
                    break;
                }
            case ScreenState.ReadyToUpgrade:
                {
                    m_leftItemStats.ShowAsExistingItem(m_selectedWargearItem);
                    // The right panel's lit dots are current upgrades plus proposed ones, so the
                    // newly proposed dots are the ones that glow.
                    m_rightItemStats.ShowAsFutureItem(futureGearScore, m_selectedWargearItem.GetNumUpgrades() + m_numUpgradesProposed, 
                                                      m_selectedWargearItem, showRequirement, currentRequirementGearScore, showWarningColourOnRequirementText);
                    m_arrows.SetActive(true);
                    break;
                }
            case ScreenState.Upgrading:
                {
                    // Both panels are hidden while upgrading; this runs only if Refresh is called
                    // during the sequence.
                    m_leftItemStats.Hide();
                    m_rightItemStats.Hide();
                    m_arrows.SetActive(true);
                    break;
                }
            case ScreenState.Upgraded:
                {
                    m_leftItemStats.DemoteToPastItem();      // Future item becomes the current
                    // The right panel now shows the upgraded item's real stats.
                    m_rightItemStats.ShowAsExistingItem(m_selectedWargearItem);
                    m_arrows.SetActive(false);
                    break;
                }
            default:
                {
                    break;
                }
        }

        if (m_state == ScreenState.ReadyToUpgrade)
        {
            string upgradeButtonStr = m_useUpgradeAgainText ? "STR_UPGRADE_AGAIN" : "STR_UPGRADE";
            // The button label joins the text and the cached cost with three spaces.
            m_upgradeButtonText.text = string.Format("{0}   {1}", GameText.Get(upgradeButtonStr), GameText.GetCurrencyString(ECurrencyType.Soft, m_upgradeCost));
            m_upgradeButton.SetInteractable(true);
            m_upgradeButton.SetHighlighted(true);
            m_preUpgradeElements.SetActive(true);
        }
        else
        {
            m_preUpgradeElements.gameObject.SetActive(false);
        }

        // The post-upgrade elements, with the done button, are visible only in the Upgraded state.
        if (m_state == ScreenState.Upgraded)
        {
            m_postUpgradeElements.SetActive(true);
        }
        else
        {
            m_postUpgradeElements.SetActive(false);
        }
    }

    //------------------------------------------------------------------------

    private void ClearUpgradedItem()
    {
        // Recovers after the inventory has changed around the selected item.
        if (m_selectedWargearItem != null)
        {
            // Deal with the edge-case of a hotlinked (required) item being removed. The player must equip another item!
            if (m_parentScreen.ItemHotlinkedAndMeetsRequirement(m_selectedWargearItem))      // TFSBUG #462187
            {
                // Clears the advisor's current requirement before equipping, so the hotlinked
                // requirement counts as met.
                FrontEnd.GetInstance().GetWargearAdvisor().ChangeCurrentRequirement(ItemSlot.None, false);
                if (!m_selectedWargearItem.IsEquipped())
                {
                    GameData.GetInstance().GetInventory().EquipItemAndRefreshKnight(m_selectedWargearItem);
                }

                // Can't upgrade the item, so return to the crafting screen
                m_selectedWargearItem = null;
                m_state = ScreenState.SelectAnItem;
                // The early return leaves the screen without calling UpgradingChanged below.
                PTUIScreenManager.GoBackToPreviousScreen();
                return;
            }
            else
            {
                // Update state for the item we're still trying to upgrade (it's inventory state has changed, we must go back to square one
                if (m_selectedWargearItem.GetNumUpgrades() == m_selectedWargearItem.GetMaxNumUpgrades())
                {
                    m_state = ScreenState.SelectAnItem; // We got all the way to maxing out some other item, so return to the crafting screen
                }
                else
                {
                    // Capped items fall back to selection; any other item stays ready for its next
                    // upgrade.
                    m_state = ScreenState.ReadyToUpgrade;
                }
            }
        }
        else
        {
            // Basically nothing to do, we've already selected nothing
            m_selectedWargearItem = null;
            m_state = ScreenState.SelectAnItem;
        }

        // Reached on every path except the hotlinked one, and tells the parent screen that
        // upgrading has stopped.
        m_parentScreen.UpgradingChanged(false);
    }

    //------------------------------------------------------------------------

    private void DoUpgrade()
    {
        // The item changes now, before any animation, so a dialog that delays the sequence does
        // not delay the upgrade itself.
        m_selectedWargearItem.Upgrade(m_numUpgradesProposed);
        if (!PTUIDialogManager.IsDialogActive())
        {
            StartUpgradeSequence();
        }
        else
        {
            // Update will start the sequence once the dialog closes.
            m_state = ScreenState.WaitingToUpgrade;
        }
    }

    //------------------------------------------------------------------------

    void StartUpgradeSequence()
    {
        // Entering Upgrading makes Update start polling the progress bar.
        m_state = ScreenState.Upgrading;

        m_upgradeButtonText.text = GameText.Get("STR_UPGRADE_INPROGRESS_SHORT");
        m_upgradeButton.SetHighlighted(false);
        m_upgradeButton.SetInteractable(false);
        m_arrows.SetActive(false);

        // Both canvas groups stay blocked until EndAndResetUpgradeSequence turns them back on.
        m_buttonBarCanvasGroup.interactable = false;
        m_inventoryCanvasGroup.interactable = false;

        PTAudio.GetInstance().Play2D(m_upgradeStartSoundID, 1.0f);

        m_upgradeButtonProgressBar.gameObject.SetActive(true);
        // Once playing, the bar's tween value is the only thing that ends the sequence.
        m_upgradeButtonProgressBar.Play(glide: true);
    }

    //------------------------------------------------------------------------

    void OnUpgradeFinished()
    {
        // The state is set first so the Upgraded state already holds when the parent screen
        // refreshes below.
        m_state = ScreenState.Upgraded;

        EndAndResetUpgradeSequence();

        // The done button says "continue" for a hotlinked item that now meets its requirement, and
        // "OK" otherwise.
        if (m_parentScreen.ItemHotlinkedAndMeetsRequirement(m_selectedWargearItem))      // TFSBUG #462187
        {
            m_doneButtonText.text = GameText.Get("STR_CONTINUE");
        }
        else
        {
            m_doneButtonText.text = GameText.Get("STR_OK");
        }

        WargearAdvisor advisor = FrontEnd.GetInstance().GetWargearAdvisor();
        // If this item was the advisor's best upgrade suggestion, that suggestion is dropped once
        // it has been upgraded.
        if (m_selectedWargearItem == advisor.GetBestUpgradeOption())
        {
            advisor.ClearBestUpgradeOption();
        }

        // Inventory content and/or current knight will have change
        m_parentScreen.RefreshAll();

        PTAudio.GetInstance().Play2D(m_upgradeCompleteSoundID, 1.0f);
        Haptics.Instance.TriggerNotification(Haptics.NotificationTypes.Success);

        m_rightItemStats.TriggerUpgradedEffects();
        // The next ReadyToUpgrade label reads "upgrade again" until a new item is selected.
        m_useUpgradeAgainText = true;
    }

    //------------------------------------------------------------------------

    void EndAndResetUpgradeSequence()
    {
        // Resets and hides the bar so that StartUpgradeSequence can show it and play it again from
        // the start.
        m_upgradeButtonProgressBar.Reset();
        m_upgradeButtonProgressBar.gameObject.SetActive(false);
        m_buttonBarCanvasGroup.interactable = true;
        m_inventoryCanvasGroup.interactable = true;
    }

    //------------------------------------------------------------------------

    void SendAnalytics()
    {
        // Records a one-product transaction with source "Upgrading", the item's quality as a
        // label, soft currency and the cached cost.
        PTDeltaDNAProducts deltaDNAProducts = new PTDeltaDNAProducts();
        deltaDNAProducts.AddItem(AnalyticsHelper.CreateInventoryItem(m_selectedWargearItem));

        string source = "Upgrading";
        PTDeltaDNATransaction soloTransaction = AnalyticsHelper.CreatePurchaseTransaction(
                                                                    source,
                                                                    m_selectedWargearItem.GetQuality().ToString(),
                                                                    ECurrencyType.Soft,
                                                                    m_upgradeCost,
                                                                    deltaDNAProducts);
        Analytics.GetCastedInstance().RecordEvent_Transaction(soloTransaction, false);
    }
}
