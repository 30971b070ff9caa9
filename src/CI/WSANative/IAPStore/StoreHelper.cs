/*
 * Two enums for store results: how fulfilling a purchase ended, and how a purchase request ended.
 */
using UnityEngine;

namespace CI.WSANative.IAPStore {
	public enum WSAFulfillmentResult {
		NothingToFulfill,
		PurchasePending,
		PurchaseReverted,
		ServerError,
		Succeeded
	}

	public enum WSAPurchaseResultStatus {
		AlreadyPurchased,
		NotFulfilled,
		NotPurchased,
		Succeeded
	}
}
