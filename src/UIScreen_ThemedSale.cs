/*
 * Shows a themed in-app sale: the static Init records the sale before the screen opens, Enter
 * fills one shop panel per sale item plus the title, savings and timer texts, and ViewDetails
 * sends the player to the shop page that matches the theme. The sale lives in static fields, so
 * Init must run before Enter. Exit clears the sale, so entering again without a new Init just goes
 * back.
 */
using System.Collections.Generic;
using UnityEngine;

public class UIScreen_ThemedSale : UIFrontEndScreen
{
	[SerializeField]
	DrateLinMeshPro		m_saleTitleText;			// reference set in editor.
	[SerializeField]
	DrateLinMeshPro		m_saleTimerText;			// reference set in editor.
	[SerializeField]
	DrateLinMeshPro		m_saleSavingText;			// reference set in editor.
	[SerializeField]
	List<UIShopPanel>	m_itemPanels = new List<UIShopPanel>();

	/// <summary>
	/// Only a non-null sale flagged as themed is stored; otherwise any sale and theme recorded
	/// earlier stay as they were.
	/// </summary>
	public static void	Init(IAPSale themedSale)
	{
		if (themedSale != null && themedSale.IsThemed == true)
		{
			s_themedSale	= themedSale;
			s_themeType		= s_themedSale.Theme;
		}
	}


	public override void Enter()
	{
		base.Enter();

		// With no sale recorded, for example when Init was skipped or Exit already cleared it,
		// there is nothing to show, so the screen returns at once.
		if (s_themedSale == null)
		{
			PTUIScreenManager.GoBackToPreviousScreen(PTUIScreenActivate.Normal);
		}
		else
		{
			List<PTIAPItem> items = s_themedSale.SaleItems_All;
			// Panels are filled by index, so the sale must have exactly as many items as there are
			// panels in the editor; three items against four panels makes the screen go back.
			if (items.Count != m_itemPanels.Count)
			{
				PTUIScreenManager.GoBackToPreviousScreen(PTUIScreenActivate.Normal);
			}
			else
			{
				for (int loop = 0; loop < m_itemPanels.Count; loop++)
				{
					UIShopPanel itemPanel = m_itemPanels[loop];
					// The `as` cast passes null to SetUp for any item that is not an FB_IAPItem.
					itemPanel.SetUp(items[loop] as FB_IAPItem);
				}

				if (m_saleSavingText != null)
				{
					m_saleSavingText.text = string.Format(GameText.Get("STR_SHOP_PERCENTAGE_OFFSAVE"), s_themedSale.GetHighestSalePercentage());
				}

				if (m_saleTitleText != null)
				{
					m_saleTitleText.text = GameText.Get("STR_SALE");
				}

				if (m_saleTimerText != null)
				{
					// The remaining time is formatted once, on entry; Process does not update it.
					m_saleTimerText.text = ScoreData.FormatTimeSpan(s_themedSale.TimeRemaining, true);
				}
			}
		}


	}


	public override void Process(float fTimeStep)
	{
		base.Process(fTimeStep);
	}


	public override void Exit()
	{ 
		base.Exit();

		s_themedSale = null;
	}


	void Update ()
	{
	}


	public void				ViewDetails()
	{
		if (s_themedSale == null)
		{
			PTUIScreenManager.GoBackToPreviousScreen(PTUIScreenActivate.Normal);
		}
		else
		{
			// The name of the screen before this one is read before navigating, so it can then be
			// set as the shop's back target and this sale screen is skipped on the way back.
			string backScreen = PTUIScreenManager.GetInstance().GetPreviousScreenName();

			switch (s_themeType)
			{
			case IAPSale.ThemedSaleTypes.gw_customisation:
				UIActions.GetInstance().GoToShopCosmeticBundles();
				PTUIScreenManager.GetInstance().SetBackScreen("Shop", backScreen);
				break;
			default:
				UIActions.GetInstance().GoToShopHardCurrency();
				PTUIScreenManager.GetInstance().SetBackScreen("Shop", backScreen);
				break;
			}
		}
	}


	////////////////////////////////////////////////////////////////////////////////////////
	//-------------static data throughout sale----------------

	static		IAPSale					s_themedSale = null;
	/// <summary>
	/// Survives Exit, which clears only the sale, so it holds the last themed sale's theme until
	/// Init stores another.
	/// </summary>
	static		IAPSale.ThemedSaleTypes s_themeType;
}
