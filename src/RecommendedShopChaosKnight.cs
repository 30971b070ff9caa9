/*
 * Offers a shortcut to the shop's wargear and boost bundles, shown only while at least one
 * available bundle's store ID contains "chaos" in any letter case.
 */
using System;
using UnityEngine;

public class RecommendedShopChaosKnight : PTRecommendedActivityBase
{
	public override void Refresh()
	{

	}

	protected override bool CheckWantsToBeShown()
	{
		System.Collections.Generic.List<FB_IAPItem> bundles = GameData.GetInstance().IAPCollection.GetCurrentAvailableIAPList(FB_IAPItem.IAPType.AllBundles);
		// Lowercasing the store ID before the substring test means "Chaos" and "CHAOS" also match;
		// any number of matches counts the same.
		System.Collections.Generic.List<FB_IAPItem> chaosBundles = bundles.FindAll(t => t.StoreConnectID.ToLower().Contains("chaos"));
		return chaosBundles.Count > 0;
	}

	protected override void OnAboutToShow()
	{
		
	}

	public override void ActivitySelected()
	{
		UIActions.GetInstance().GoToShopWargearAndBoostBundles();
	}

	public override string GetAnalyticsName()
	{
		return "ShopChaosKnight";
	}
}
