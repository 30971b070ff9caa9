// Stand-in for Prime31's Google Play billing plug-in: billing answers unpaid; the store lists no products and every purchase fails.
using System;
using System.Collections.Generic;

namespace Prime31
{
	/// <summary>
	/// Answers come at once, through GoogleIABManager's events. No key is held and no purchase,
	/// receipt or signature is ever made.
	/// </summary>
	public static class GoogleIAB
	{
		/// <summary>
		/// Google Play's response code for "billing unavailable".
		/// </summary>
		private const int c_billingUnavailable = 3;

		private static List<GoogleSkuInfo> s_testProducts = new List<GoogleSkuInfo>();

		/// <summary>
		/// Test hook; the game never calls it. Sets the products that queryInventory lists (none
		/// by default). Purchases of them fail all the same.
		/// </summary>
		public static void SetTestProducts(List<GoogleSkuInfo> products)
		{
			s_testProducts = products ?? new List<GoogleSkuInfo>();
		}

		public static void init(string publicKey)
		{
			GoogleIABManager.OnBillingSupported();
		}

		/// <summary>
		/// No purchase is ever made, so there is no signature to check.
		/// </summary>
		public static void setAutoVerifySignatures(bool shouldVerify)
		{
		}

		public static void queryInventory(string[] skus)
		{
			List<GoogleSkuInfo> listed = s_testProducts.FindAll(product => Array.IndexOf(skus, product.productId) >= 0);
			GoogleIABManager.OnQueryInventorySucceeded(new List<GooglePurchase>(), listed);
		}

		public static void purchaseProduct(string sku)
		{
			GoogleIABManager.OnPurchaseFailed("Unpaid: billing unavailable for " + sku, c_billingUnavailable);
		}

		public static void consumeProduct(string sku)
		{
			GoogleIABManager.OnConsumePurchaseFailed("Not owned: " + sku);
		}
	}
}
