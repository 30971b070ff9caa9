/*
 * Defines the abstract store front that game code reaches through one shared instance, which
 * GetInstance builds as a PTGooglePlayStoreManager on first use. Subclasses supply product
 * queries, purchasing and restore. The shared purchaseFailed, purchaseCancelled and
 * purchaseSuccessful methods each turn a store outcome into one call of the handler held in
 * m_PurchaseResult. The restore methods forward to the stored success or failure callbacks.
 */
using System;

public abstract class PTStoreManager
{
	public static PTStoreManager instance;

	protected bool m_Initialised;
	protected PTStoreManager.EProductDataState m_ProductDataState;
	protected PTStoreManager.PurchaseEndedDelegate m_PurchaseResult;
	protected PTStoreManager.SimplePurchaseDelegate m_PurchaseAwaitingConfirmation;
	protected PTStoreManager.SimplePurchaseDelegate m_onRestoreSuccess;
	protected PTStoreManager.SimplePurchaseDelegate m_onRestoreFailure;
	/// <summary>
	/// Set when the manager is constructed and returned unchanged by GetProductDataTime unless a
	/// subclass assigns it.
	/// </summary>
	protected DateTime m_ProductDataTime = DateTime.Now;
	public static PTModuleLog s_log = PTModuleLog.Create ("PTStoreManager");

	public static PTStoreManager.PurchaseEndedDelegate s_PurchaseEndedDelegate = null;

	public static PTStoreManager.SimplePurchaseDelegate s_PurchaseInProgDelegate = null;

	protected PTStoreManager ()
	{
	}

	public static void Log (string strString = "")
	{
	}

	/// <summary>
	/// Replaces any existing instance without checking, so a second call discards the old manager
	/// together with the callbacks it held.
	/// </summary>
	public static void CreateInstance ()
	{
		instance = new PTGooglePlayStoreManager ();
	}

	public static PTStoreManager GetInstance ()
	{
		// The first caller triggers construction, and every later call returns that same object.
		if (instance == null) {
			CreateInstance ();
		}
		return instance;
	}

	public abstract void Initialise (PTStoreManager.PurchaseEndedDelegate purchaseEnded, PTStoreManager.SimplePurchaseDelegate purchaseInProg = null);

	public abstract void RequestStoreProductData (string[] productIds);

	public abstract void productListReceivedEvent (object productList);

	public abstract bool CanPurchase ();

	public abstract void purchaseProduct (string PurchaseID, int quantity);

	public void purchaseFailed (string error)
	{
		PTStoreManager.Log ("Purchase Failed with error: " + error);
		// The null check means an outcome that arrives before any handler is stored is only
		// logged, not thrown.
		if (m_PurchaseResult != null) {
			// Failure and cancellation pass null transaction fields and an empty product ID. Only
			// success fills them, so handlers should read those fields just for Succeeded.
			m_PurchaseResult (EPurchaseResult.Failed, error, null, null, null, string.Empty);
		}
	}

	public void purchaseCancelled (string error)
	{
		PTStoreManager.Log ("Purchase canceled (error: " + error + ")");
		if (m_PurchaseResult != null) {
			m_PurchaseResult (EPurchaseResult.Cancelled, error, null, null, null, string.Empty);
		}
	}

	public void purchaseSuccessful (string result, string transactionId, string transactionReceipt, string transactionReceiptSignature, string productID)
	{
		PTStoreManager.Log ("purchaseSuccessful: result=" + result + ", productID=" + productID);
		if (m_PurchaseResult != null) {
			m_PurchaseResult (EPurchaseResult.Succeeded, result, transactionId, transactionReceipt, transactionReceiptSignature, productID);
		}
	}

	public DateTime GetProductDataTime ()
	{
		return m_ProductDataTime;
	}

	public abstract void RestoreCompletedTransactions (PTStoreManager.SimplePurchaseDelegate restoreSuccess, PTStoreManager.SimplePurchaseDelegate restoreFailed);

	public abstract int GetSavedTransactionsCount ();

	public abstract void RefreshStoreReceipt ();

	public bool IsPendingRestorePrompt { get; set; }

	public abstract string GetProductTitle (string strID);

	public abstract string GetProductDescription (string strID);

	public abstract string GetProductPrice (string strID);

	public abstract float GetProductPriceNum (string strID);

	public abstract string GetProductFormattedPrice (string strID);

	public abstract string GetProductCurrencyCode (string strID);

	public abstract string GetProductCurrencySymbol (string strID);

	public void restoreTransactionsFailed (string error)
	{
		PTStoreManager.Log ("Restore Transaction Failed, error: " + error);
		// The restore callbacks take no arguments, so the error text goes only to the log.
		if (m_onRestoreFailure != null) {
			m_onRestoreFailure ();
		}
	}

	public void restoreTransactionsFinished ()
	{
		PTStoreManager.Log ("Restore Transaction Finished");
		if (m_onRestoreSuccess != null) {
			m_onRestoreSuccess ();
		}
	}

	public PTStoreManager.EProductDataState GetProductDataState ()
	{
		return m_ProductDataState;
	}

	public virtual bool IsOwned (string purchaseID)
	{
		// The base version reports nothing as owned. Subclasses that track ownership must override
		// it.
		return false;
	}

	public virtual void GrantUnfulfilledProducts ()
	{
	}

	/// <summary>
	/// Null is the enum's default, so m_ProductDataState reads Null until some code assigns it.
	/// </summary>
	public enum EProductDataState
	{
		Null,
		Requested,
		Available,
		Updating,
		Unavailable
	}

	public delegate void PurchaseEndedDelegate (EPurchaseResult result, string message, string transactionId, string receipt, string recieptSignature, string productID);

	public delegate void SimplePurchaseDelegate ();
}
