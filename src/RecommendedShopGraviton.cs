/*
 * Promotes one specific weapon bundle from the shop. CheckWantsToBeShown finds the first available
 * bundle whose lowercased store ID contains "pack_weapon_graviton_base" and caches it.
 * OnAboutToShow hides the object when nothing was cached. Selecting the activity opens a
 * pack-details dialog for that bundle, wired to buy it.
 */
using System;
using UnityEngine;

public class RecommendedShopGraviton : PTRecommendedActivityBase
{
	/// <summary>
	/// Set as a side effect of every CheckWantsToBeShown call, including back to null when no
	/// bundle matches.
	/// </summary>
	FB_IAPItem m_displayedDealPack = null;
	
	public override void Refresh()
	{

	}

	protected override bool CheckWantsToBeShown()
	{
		System.Collections.Generic.List<FB_IAPItem> bundles = GameData.GetInstance().IAPCollection.GetCurrentAvailableIAPList(FB_IAPItem.IAPType.AllBundles);
		FB_IAPItem bundle = bundles.Find(t => t.StoreConnectID.ToLower().Contains("pack_weapon_graviton_base"));

		// List.Find returns null when nothing matches, so this both stores the result and reports
		// whether anything was found.
		return (m_displayedDealPack = bundle) != null;
	}

	protected override void OnAboutToShow()
	{
		if (m_displayedDealPack == null)
		{
			m_ControlledObject.SetActive(false);
			return;
		}
	}

	public override void ActivitySelected()
	{
		UIDialog_ShopPackDetails pcui = (UIDialog_ShopPackDetails)PTUIDialogManager.GetListedDialog("UIDialog_ShopPackDetails");
		PTUIDialogManager.QueueDialog(pcui, PTUIDialogManager.BackgroundMode.Blur);

		pcui.SetUp(m_displayedDealPack);						//Pass the iapItem to the popup
		// The lambda reads the field when the purchase button is pressed, not when the activity
		// was selected, so a later CheckWantsToBeShown call can change which pack is bought.
		pcui.SetPurchaseFunction((fn) =>
								 {
									 UIActions.GetInstance().ShopPurchase(m_displayedDealPack);
								 }
								);

		//Re-evaluate to update
		m_ActivityHolder.ReEvaluateAndTransitionOnDialogClose();
	}

	public override string GetAnalyticsName()
	{
		return "ShopGraviton";
	}
}
