// Stand-in for Prime31's Google Play billing event hub: GoogleIAB's answers reach the game through these events.
using System;
using System.Collections.Generic;

namespace Prime31
{
	public static class GoogleIABManager
	{
		// GoogleIAB never bills, so the events of a completed purchase are never raised.
#pragma warning disable 0067
		public static event Action billingSupportedEvent;
		public static event Action<string> billingNotSupportedEvent;
		public static event Action<List<GooglePurchase>, List<GoogleSkuInfo>> queryInventorySucceededEvent;
		public static event Action<string, string> purchaseCompleteAwaitingVerificationEvent;
		public static event Action<GooglePurchase> purchaseSucceededEvent;
		public static event Action<string, int> purchaseFailedEvent;
		public static event Action<GooglePurchase> consumePurchaseSucceededEvent;
		public static event Action<string> consumePurchaseFailedEvent;
#pragma warning restore 0067

		/// <summary>
		/// A handler added after GoogleIAB.init misses billingSupportedEvent, since init raises it
		/// at once; Prime31 raises it later, when Google Play replies.
		/// </summary>
		internal static void OnBillingSupported()
		{
			if (billingSupportedEvent != null)
			{
				billingSupportedEvent();
			}
		}

		internal static void OnQueryInventorySucceeded(List<GooglePurchase> purchases, List<GoogleSkuInfo> skus)
		{
			if (queryInventorySucceededEvent != null)
			{
				queryInventorySucceededEvent(purchases, skus);
			}
		}

		internal static void OnPurchaseFailed(string error, int response)
		{
			if (purchaseFailedEvent != null)
			{
				purchaseFailedEvent(error, response);
			}
		}

		internal static void OnConsumePurchaseFailed(string error)
		{
			if (consumePurchaseFailedEvent != null)
			{
				consumePurchaseFailedEvent(error);
			}
		}
	}
}
