/*
 * Presents a themed IAP sale: the highest saving across the sale, a localised title and banner
 * looked up from its theme reference, and a countdown to its UTC end. Update refreshes the
 * countdown, writing the text only when the whole-second value changes. A click first initialises
 * the themed sale screen with this sale, then asks IAPSaleManager to show its interstitial.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class UIThemedSalePanel : MonoBehaviour
{
    /// <summary>
    /// Filled with the upper-cased theme, so theme "summer" gives STR_GENERIC_SALE_SUMMER.
    /// </summary>
    private const string c_saleTitleStringID = "STR_GENERIC_SALE_{0}";
    /// <summary>
    /// Filled with the theme as given, so "summer" loads ThemedSaleAssets/summer_banner.
    /// </summary>
    private const string c_saleImagePath_Banner = "ThemedSaleAssets/{0}_banner";

    [SerializeField] protected DrateLinMeshPro m_nameText;
    [SerializeField] protected RawImage m_image;
    [SerializeField] protected DrateLinMeshPro m_saleTitleText;
    [SerializeField] protected DrateLinMeshPro m_saleSavingText;
    [SerializeField] protected DrateLinMeshPro m_saleTimer;

    protected IAPSale m_iapSale;
    /// <summary>
    /// Set from the sale's UTC end time and compared with the device UTC clock from
    /// PTAntiCheatTime.
    /// </summary>
    private System.DateTime m_saleEndTime = System.DateTime.MinValue;
    /// <summary>
    /// Starts true, so Update runs the timer even if SetUp was never called, as long as
    /// m_saleTimer is assigned.
    /// </summary>
    private bool m_updateTimer = true;
    /// <summary>
    /// Sentinel that forces the next timer update to write its text.
    /// </summary>
    private int m_lastTimerSeconds = int.MinValue;

    public virtual void SetUp(IAPSale sale)
    {
        m_iapSale = sale;
        int highestPercentage = sale.GetHighestSalePercentage();

        if (m_saleSavingText != null)
        {
            m_saleSavingText.text = string.Format(GameText.Get("STR_SHOP_PERCENTAGE_OFFSAVE"), highestPercentage);
        }

        if (m_saleTitleText != null)
        {
            m_saleTitleText.text = GameText.Get("STR_SALE");
        }

        m_saleEndTime = sale.UTCEndTime;
        if (m_saleTimer != null)
        {
            m_updateTimer = true;
            // Resets the sentinel so the first countdown is drawn at once.
            m_lastTimerSeconds = int.MinValue;

            UpdateSaleTimerString();
        }

        m_nameText.text = GameText.Get(string.Format(c_saleTitleStringID, m_iapSale.ThemeRef.ToUpper()));
        
        string bannerFullPath = string.Format(c_saleImagePath_Banner, sale.ThemeRef);
        Texture2D tex = Resources.Load<Texture2D>(bannerFullPath);
        // Unlike the shop panel, a missing banner keeps whatever texture the image already had.
        if (tex != null)
        {
            m_image.texture = tex;
        }
    }

    public void OnClick()
    {
        // The screen is initialised with the sale before the interstitial is requested.
        UIScreen_ThemedSale.Init(m_iapSale);
        IAPSaleManager.GetInstance().ShowInterstitialForThemedSale(m_iapSale);
    }

    private void UpdateSaleTimerString()
    {
        TimeSpan timeDifference = m_saleEndTime - PTAntiCheatTime.GetDeviceDateTimeUTC();

        // Example: 45.8 s left stores 45, and frames until 44.9 s return here without touching the
        // text.
        if ((int)(timeDifference.TotalSeconds) == m_lastTimerSeconds) //Don't update every frame
            return;

        // A sale that has already ended shows zero instead of a negative time.
        if (timeDifference.TotalSeconds < 0.0)
        {
            timeDifference = new TimeSpan(0);
        }

        m_saleTimer.text = ScoreData.FormatTimeSpan(timeDifference, true);
        m_lastTimerSeconds = (int)(timeDifference.TotalSeconds);
    }

    protected virtual void Update()
    {
        if (m_updateTimer && m_saleTimer != null)
        {
            UpdateSaleTimerString();
        }
    }
}
