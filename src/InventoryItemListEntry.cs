/*
 * A pooled inventory list row that shows one item with tinted name, gear score, icons, PVP flames,
 * comparison arrows, upgrade dots, an equipped marker and a hold-to-scrap button. Bit flags in
 * InventoryItemListMode decide which of these parts ShowItem turns on. Presses, drags and scrap
 * events clear the item's new flag and pass this entry to the owning InventoryItemList. ShowItem
 * must run first, because the event handlers use the stored item.
 */
using UnityEngine;
using UnityEngine.UI;

public class InventoryItemListEntry : PTPoolable 
{

	public DrateLinMeshPro NameLabel;
	public DrateLinMeshPro GearScoreLabel;

    public Image SelectedFrame;
    public Image IconBackground;
    public Image Icon;

    public Image PVPFlames;

	public PTUIScreenButton MainButton;
    public PTUIHoldableScreenButton ScrapButton;
    public InventoryItemList InventoryItemList;
    public Image[] ComparisonArrows;
    public ItemUpgradeDots UpgradeDots;
    public GameObject EquippedObject;

    // the glow
    [SerializeField]
    private WargearSlotNotification m_notification;
    /// <summary>
    /// Set back to false by every ShowItem call; only SetWasSeen sets it to true.
    /// </summary>
    private bool m_wasSeen = false;

    private InventoryItem m_Item;

	/// <summary>
	/// With a null item, only m_Item is cleared and the visuals keep whatever they last showed.
	/// </summary>
	public virtual void ShowItem(InventoryItem itm, InventoryItem equippedItem, InventoryItemListMode mode, bool selected = false) 
    {
        m_Item = itm;
        if (itm != null)
        {
            // text colours
            Color textColour;
            Color labelStatColour;
            // The warning colour is used only when the RequirementsWarning flag is set and the
            // item fails the mission entry conditions; otherwise the quality colour is used and
            // the stat labels stay white.
            if (!CheckModeFlag(mode, InventoryItemListMode.RequirementsWarning) || itm.GetSatisfiesMissionEntryConditions() == true)
            {
                // item is fine setup normally
                textColour = itm.GetQualityColor();
                labelStatColour = Color.white;
            }
            else
            {
                // item doesn not meet mission entry requirements, warning colour mode
                textColour = InventoryItem.GetWarningColor();
                labelStatColour = textColour;
            }
            NameLabel.text = itm.GetNameText_NoColour();
            NameLabel.color = textColour;

            if (GearScoreLabel != null)
            {
                GearScoreLabel.text = GameText.GetGearScoreString(itm.CalcGearScore());
                GearScoreLabel.color = labelStatColour;
            }

            // icon backgrounds
            if (IconBackground != null)
            {
                IconBackground.color = Color.white;
                // The same subtype yields two sprites: a white background and a foreground tinted
                // with the name colour.
                IconBackground.sprite = 
                    UIIcons.GetInstance().GetWargearIconSmall(
                        itm.GetSubType(), 
                        true /* background */ );
            }

            if (Icon != null)
            {
                Icon.color = textColour;
                Icon.sprite = 
                    UIIcons.GetInstance().GetWargearIconSmall(
                        itm.GetSubType(), 
                        false /* foreground */ );
            }

            // PVP stats
            if (null != PVPFlames)
            {
                PVPFlames.gameObject.SetActive(itm.HasPVPStats());
                PVPFlames.material = UIIcons.GetInstance().GetItemQualityPVPFlameMaterial(itm.GetQuality());
            }

			if (MainButton != null) 
			{
				MainButton.image.color = labelStatColour;
			}

			// Clears the frame and the seen flag; the selected argument is applied to the frame
			// further down, so that later line decides its final state.
			SetSelected(false, false);
            m_wasSeen = false;
            UpdateNewFlag(mode);
            if (CheckModeFlag(mode, InventoryItemListMode.ShowComparisonArrows))
            {
                UpdateComparisonArrows(equippedItem, itm, labelStatColour);
            }
            else
            {
                // Passing no equipped item hides every arrow.
                UpdateComparisonArrows(null, itm, labelStatColour);
            }
            if (UpgradeDots != null)
            {
                if (CheckModeFlag(mode, InventoryItemListMode.ShowUpgradeDots))
                {
                    UpgradeDots.SetUp(itm.GetMaxNumUpgrades(), itm.GetNumUpgrades());
                }
                else
                {
                    // Zero maximum and zero current upgrades shows no dots when the mode does not
                    // ask for them.
                    UpgradeDots.SetUp(0, 0);
                } 
            }
            UpdateScrapButton(itm, mode);
            if (SelectedFrame != null)
    			SelectedFrame.gameObject.SetActive(selected);

            if (EquippedObject != null)
            {
                EquippedObject.SetActive(itm.IsEquipped());
            }
        }
    }

    /// <summary>
    /// True when mode shares any bit with modeFlag. For example, a mode with DisplayNew and
    /// ShowUpgradeDots returns true for either flag alone, and false for ScrappingAllowed.
    /// </summary>
    public static bool CheckModeFlag(InventoryItemListMode mode, InventoryItemListMode modeFlag)
    {
        if ((mode & modeFlag) == 0)
        {
            return false;
        }
        return true;
    }

    void UpdateNewFlag(InventoryItemListMode mode)
    {
        if (m_notification != null)
        {
            // The glow shows only when the mode asks for new markers and the item is still flagged
            // new, and it takes the item's quality colour.
            if (CheckModeFlag(mode, InventoryItemListMode.DisplayNew) && m_Item.IsNew())
            {
                m_notification.gameObject.SetActive(true);
                m_notification.OverrideGlowColor(m_Item.GetQualityColor());
                m_notification.SetState(true);
            }
            else
            {
                m_notification.gameObject.SetActive(false);
            }
        }
    }

    void UpdateComparisonArrows(InventoryItem equippedItem, InventoryItem itm, Color neutralColour)
    {
        if (ComparisonArrows.Length > 0)
        {
            // arrow lts
            ComparisonArrows[0].gameObject.SetActive(false);
            ComparisonArrows[1].gameObject.SetActive(false);
            ComparisonArrows[2].gameObject.SetActive(false);
            if (equippedItem != null)
            {
                ItemStats newItemStats = itm.GetStats();
                ItemStats currItemStats = equippedItem.GetStats();
                // The sign of the result picks the arrow direction and its size picks how many
                // arrows show. For example, a result of -2 lights arrows 0 and 1 and sets their y
                // scale to -1, which flips them; a result of 0 leaves all arrows hidden.
                int comparisonResult = newItemStats.Compare(currItemStats);
                int comparisonLevel = Mathf.Abs(comparisonResult);
                float comparisonDir = Mathf.Sign(comparisonResult);
                for (int i = 0; i < comparisonLevel; ++i)
                {
                    ComparisonArrows[i].gameObject.SetActive(true);
                    ComparisonArrows[i].color = neutralColour;
                    Vector3 scale = ComparisonArrows[i].gameObject.transform.localScale;
                    scale.y = comparisonDir;
                    ComparisonArrows[i].gameObject.transform.localScale = scale;
                }
            }
        }
    }

    void UpdateScrapButton(InventoryItem itm, InventoryItemListMode mode)
    {
        if (ScrapButton != null)
        {
            // The button shows only when the scrapping feature is unlocked, the mode sets
            // ScrappingAllowed and the item is not equipped. Its reset value is the scrapping rate
            // at the item's quality index.
            bool scrappingActive = GameData.GetInstance().IsFeatureUnlocked(GameData.FeatureAccess.Scrapping);
            if (!CheckModeFlag(mode, InventoryItemListMode.ScrappingAllowed) || itm.IsEquipped())
            {
                scrappingActive = false;
            }
            if (scrappingActive)
            {
                ScrapButton.gameObject.SetActive(true);
                ScrapButton.Reset(CoreValues.Get().ScrappingRates[(int)itm.GetQuality()]);
            }
            else
            {
                ScrapButton.gameObject.SetActive(false);
            }
        }
    }

	/// <summary>
	/// The frame shows only when both bSel and highlight are true.
	/// </summary>
	public virtual void SetSelected(bool bSel, bool highlight)
	{
        if (SelectedFrame != null)
            SelectedFrame.gameObject.SetActive(bSel && highlight);
	}
	
	public void OnPressed() 
	{
        // Pressing marks the item as no longer new and hides its glow before the list hears about
        // the selection.
        m_Item.SetNew(false);
        if(m_notification != null)
            m_notification.gameObject.SetActive(false);
	    if (InventoryItemList != null)
            InventoryItemList.OnItemSelected(this);
    }

	public void OnCancel()
	{
        if (InventoryItemList != null)
            InventoryItemList.OnItemDeselected(this);
    }

    public void OnDragEquip()
    {
        if (InventoryItemList != null)
        {
            InventoryItemList.OnItemEquipped(this);
            TutorialCallOut.CloseCurrent();
        }
        // Runs even when no owning list is set.
        PTInterventionSystem.Refresh();
    }

    public void OnScrapStarted()
    {
        m_Item.SetNew(false);
        if (m_notification != null)
            m_notification.gameObject.SetActive(false);
        if (InventoryItemList != null)
            InventoryItemList.OnItemScrapStart(this);
    }

    public void OnScrap()
    {
        if (InventoryItemList != null)
            InventoryItemList.OnItemScrapped(this);
    }

    public void EndScrap()
    {
        // Called with no rate argument, unlike the rate-based reset in UpdateScrapButton.
        ScrapButton.Reset();
    }

    public void OnDragStart()
    {
        // Main button presses are blocked for the whole drag, and OnDragEnd turns them back on.
        if(MainButton != null)
            MainButton.SetInteractable(false);
        m_Item.SetNew(false);
        if(m_notification != null)
            m_notification.gameObject.SetActive(false);
        if (InventoryItemList != null)
            InventoryItemList.OnItemDragStart(this);
    }

    public void OnDragEnd()
    {
        if (InventoryItemList != null)
            InventoryItemList.OnItemDragEnd(this);
        if(MainButton != null)
            MainButton.SetInteractable(true);
    }

    public InventoryItem GetItem()
    {
        return m_Item;
    }

    public void SetWasSeen()
    {
        m_wasSeen = true;
    }

    public bool GetWasSeen()
    {
        return m_wasSeen;
    }

}
