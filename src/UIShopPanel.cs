/*
 * Fills one shop entry from an IAP item: title, price, sale or deal visuals, percentage badge and
 * image. Each label prefers its TMPro text and switches to a Unity Text when characters are
 * missing. An item that expires counts as a deal, and its full price comes from the item named by
 * StoreConnectIDExpired; otherwise the item's own sale query decides. SetUp picks a timer type,
 * and Update then refreshes the countdown, rewriting the text only when the whole-second value
 * changes. Purchase hands the item to the delegate from SetPurchaseFunction, or to
 * UIActions.ShopPurchase when none is set.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class UIShopPanel : MonoBehaviour
{
    [SerializeField]
    protected DrateLinMeshPro m_nameText;
    
    [SerializeField]
    protected Text m_nameText_Fallback;
    
    [SerializeField]
    protected DrateLinMeshPro m_priceText;
    
    [SerializeField]
    protected Text m_priceText_Fallback;
    
    [SerializeField]
    protected RawImage m_image;

    [SerializeField]
    protected DrateLinMeshPro m_vipTokens;

    [SerializeField]
    protected GameObject m_percentagePanel;    
    [SerializeField]
    protected DrateLinMeshPro m_percentageText;
    /// <summary>
    /// Format string with a {0} slot, used both for the percentage badge and for the saving text of
    /// expiring deals.
    /// </summary>
    [SerializeField]
    protected string m_percentageStringID;
    
    [SerializeField]
    protected GameObject[] m_saleObjects;
    [SerializeField]
    protected DrateLinMeshPro m_saleTitleText;
    [SerializeField]
    protected DrateLinMeshPro m_saleSavingText;
    [SerializeField]
    protected DrateLinMeshPro m_preSalePriceText;
    [SerializeField]
    protected Text m_preSalePriceText_Fallback;
    [SerializeField]
    protected DrateLinMeshPro m_saleTimer;

    /// <summary>
    /// Chooses which clock UpdateSaleTimerString reads; with None, Update leaves the timer text
    /// alone.
    /// </summary>
    protected enum TimerTypes
    {
        None,
        DealExpiry,
        SaleEnd
    }

    /// <summary>
    /// Kept after SetUp so Purchase, GetIAPItem and the deal timer can use it.
    /// </summary>
    protected FB_IAPItem m_IAPItem;
    protected PurchaseFunction m_purchaseFunction;
    protected UIShopPanel.TimerTypes m_timerType = UIShopPanel.TimerTypes.None;
    /// <summary>
    /// Used only by the SaleEnd timer; SetUp fills it from IsCurrentlyOnSale.
    /// </summary>
    private DateTime m_saleEndTime = DateTime.MinValue;
    /// <summary>
    /// Sentinel that no ordinary countdown matches, so the next UpdateSaleTimerString call always
    /// writes the text.
    /// </summary>
    private int m_lastTimerSeconds = int.MinValue;

    public delegate void PurchaseFunction(FB_IAPItem item);

    /// <summary>
    /// Each optional sale label is written only when it is assigned; m_image is used without a null
    /// check, so it must be set.
    /// </summary>
    public virtual void SetUp(FB_IAPItem item)
    {
        m_IAPItem = item;

        SetTMProStringOrDynamicFallback(m_nameText, m_nameText_Fallback, item.GetProductTitle());
        SetTMProStringOrDynamicFallback(m_priceText, m_priceText_Fallback, item.GetProductFormattedPrice());

        bool onSale = false;

        if (m_IAPItem.Expires)
        {
            onSale = true;

            // Looks up the full-price item to show as the struck price; when the lookup gives
            // null, that label keeps its old text.
            FB_IAPItem fullPriceItem = (FB_IAPItem)PTIAPs.GetInstance().GetItem(item.StoreConnectIDExpired);

            if (m_preSalePriceText != null)
            {
                if (fullPriceItem != null)
                {
                    SetTMProStringOrDynamicFallback(m_preSalePriceText, m_preSalePriceText_Fallback, fullPriceItem.GetProductFormattedPrice());
                }
            }

            if (m_saleSavingText != null)
            {
                // A deal shows the item's own save percentage here, while a regular sale uses the
                // string from IsCurrentlyOnSale.
                m_saleSavingText.text = String.Format(GameText.Get(m_percentageStringID),item.GetSavePercentage());
            }

            if (m_saleTitleText != null)
            {
                m_saleTitleText.text = GameText.Get("STR_SPECIAL_DEAL");
            }
            
            if (m_saleTimer != null)
            {
                m_timerType = UIShopPanel.TimerTypes.DealExpiry;
                // Resets the sentinel so the first timer write happens even if the previous item
                // left the same second count.
                m_lastTimerSeconds = int.MinValue;

                UpdateSaleTimerString();
            }
        }
        else
        {
            string beforePrice;
            string percentage;
            string savePrice;
            DateTime endDateTime;

            // The out values feed the pre-sale price, saving text and end time; the timer is read
            // again from m_saleEndTime in later frames.
            if (item.IsCurrentlyOnSale(out beforePrice, out percentage, out savePrice, out endDateTime))
            {
                onSale = true;

                if (m_preSalePriceText != null)
                {
                    SetTMProStringOrDynamicFallback(m_preSalePriceText, m_preSalePriceText_Fallback, beforePrice);
                }

                if (m_saleSavingText != null)
                {
                    m_saleSavingText.text = savePrice;
                }

                if (m_saleTitleText != null)
                {
                    m_saleTitleText.text = GameText.Get("STR_SALE");
                }

                m_saleEndTime = endDateTime;
                if (m_saleTimer != null)
                {
                    m_timerType = UIShopPanel.TimerTypes.SaleEnd;
                    m_lastTimerSeconds = int.MinValue;

                    UpdateSaleTimerString();
                }
            }
        }

        // Sale decorations follow onSale, so they are hidden again when a panel is set up with a
        // full-price item.
        if (m_saleObjects != null)
        {
            foreach (GameObject item2 in m_saleObjects)
            {
                item2.SetActive(onSale);
            }
        }

        if (m_percentageText != null)
        {
            // When m_percentagePanel is unassigned, the text's own object is shown or hidden
            // instead.
            if (item.Percentage > 0)
            {
                (m_percentagePanel != null ? m_percentagePanel : m_percentageText.gameObject ).SetActive(true);
                m_percentageText.text = String.Format(GameText.Get(m_percentageStringID),item.Percentage.ToString());
            }
            else
            { 
                (m_percentagePanel != null ? m_percentagePanel : m_percentageText.gameObject ).SetActive(false);
            }
        }

        // Resources.Load gives null for a missing path, and that null is still assigned, which
        // leaves the image empty.
        Texture2D tex = Resources.Load<Texture2D>(item.ImageReferences);
        m_image.texture = tex;
    }

    public void Purchase()
    {
        if (m_purchaseFunction != null)
        {
            m_purchaseFunction(m_IAPItem);
        }
        else
        {
            UIActions.GetInstance().ShopPurchase(m_IAPItem);
        }
    }

    public FB_IAPItem GetIAPItem()
    {
        return m_IAPItem;
    }

    public void SetPurchaseFunction(PurchaseFunction purchaseFunction) 
    {
        m_purchaseFunction = purchaseFunction;
    }

    /// <summary>
    /// Called from SetUp and then every frame from Update; it writes text only when the truncated
    /// second count changes.
    /// </summary>
    private void UpdateSaleTimerString()
    {
        TimeSpan timeDifference = new TimeSpan(0);

        if (m_timerType == UIShopPanel.TimerTypes.SaleEnd)
        {
            timeDifference = m_saleEndTime - PTAntiCheatTime.GetDeviceDateTimeUTC();
        }
        else if (m_timerType == UIShopPanel.TimerTypes.DealExpiry && m_IAPItem != null)
        {
            timeDifference = m_IAPItem.GetLeftExpiryTime();
        }
        else
        { 
        }

        // Example: 90.7 s left stores 90; later frames at 90.2 s return here; at 89.9 s the text
        // is rewritten and 89 is stored.
        if ((int)(timeDifference.TotalSeconds) == m_lastTimerSeconds) //Don't update every frame
            return;

        // A past end time is shown as zero instead of a negative span.
        if (timeDifference.TotalSeconds < 0.0)
        {
            timeDifference = new TimeSpan(0);
        }

        m_saleTimer.text = ScoreData.FormatTimeSpan(timeDifference, true);
        m_lastTimerSeconds = (int)(timeDifference.TotalSeconds);
    }

    protected virtual void Update()
    {
        if (m_timerType != UIShopPanel.TimerTypes.None)
        {
            UpdateSaleTimerString();
        }
    }

    // Use standard TextMesh Pro text element if pass missing character check
    // else fallback to standard Text element.
    protected void SetTMProStringOrDynamicFallback(DrateLinMeshPro tmproText, Text dynamicFallbackText, string text)
    {
        // The fallback is used only when it exists and TMPro reports missing glyphs; tmproText
        // itself must never be null.
        if (dynamicFallbackText == null || !tmproText.CheckForMissingCharacters(text) )
        {
            tmproText.text = text;
            tmproText.gameObject.SetActive(true);
            if (dynamicFallbackText != null)
            {
                dynamicFallbackText.gameObject.SetActive(false);
            }
        }
        else
        {
            dynamicFallbackText.text = text;
            tmproText.gameObject.SetActive(false);
            dynamicFallbackText.gameObject.SetActive(true);
            
        }
    }
}
