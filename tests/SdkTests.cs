/*
 * Checks how the game reacts when its outside services fail. A pending-rewards request must hand
 * back an empty, non-null list after one engine step. A purchase of a product that billing lists
 * must report Failed and leave the product unowned. The constructor and Dispose reset the engine
 * loop around every test, and Dispose also clears the billing test products so the listed SKU
 * reaches no later test.
 */
using System;
using System.Collections.Generic;
using Prime31;
using UnityEngine;
using Xunit;

/// <summary>
/// The game against the outside services it calls (stubs/): its server never answers but with an
/// error, and billing never takes payment.
/// </summary>
[Collection("Engine")]
public class SdkTests : IDisposable
{
	public SdkTests()
	{
		EngineLoop.Reset();
	}

	public void Dispose()
	{
		GoogleIAB.SetTestProducts(null);
		EngineLoop.Reset();
	}

	[Fact]
	public void PendingServerRewardsRequestEndsWithNoRewardsForThePlayer()
	{
		GSManager.Init(null, null, null, null, null, null);
		List<GSRewardsData> rewards = null;

		GSManager.GetInstance().RequestPendingRewards(list => rewards = list);
		EngineLoop.Step();

		Assert.NotNull(rewards);
		Assert.Empty(rewards);
	}

	[Fact]
	public void PurchaseThatBillingRefusesEndsFailedAndGrantsNothing()
	{
		GoogleIAB.SetTestProducts(new List<GoogleSkuInfo>
		{
			new GoogleSkuInfo { productId = "pack_gold_1", title = "Gold (Game)", price = "£4.99", priceCurrencyCode = "GBP", priceNum = 4.99f }
		});
		PTStoreManager.CreateInstance();
		PTStoreManager store = PTStoreManager.GetInstance();
		List<EPurchaseResult> results = new List<EPurchaseResult>();
		store.Initialise((result, message, transactionId, receipt, signature, productID) => results.Add(result));
		store.RequestStoreProductData(new string[] { "pack_gold_1" });
		Assert.True(store.CanPurchase());

		store.purchaseProduct("pack_gold_1", 1);

		// Comparing whole lists also proves the callback ran exactly once, with no result reported
		// before Failed.
		Assert.Equal(new List<EPurchaseResult> { EPurchaseResult.Failed }, results);
		Assert.False(store.IsOwned("pack_gold_1"));
	}
}
