/*
 * Tracks in-app purchases for the items in an IIAPCollection and sits between game code and
 * PTStoreManager. PurchaseProduct moves m_State from Idle to Purchasing, and store results arrive
 * in PurchaseResult. A success awards content and finishes at once; a cancel or failure is cached
 * and only finished by Update after a frame delay, so a later success can still overtake it.
 * In-game purchases never reach the store: Update reports a success for them after a few frames.
 * Restores queue one event per store result, and the caller drains them with GetNextRestoreEvent.
 * InitialiseIAPs must run before Load, Save and the store ID helpers, since these read m_IAPs and
 * m_saleVariantStrings.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

public class PTIAPs
{
	private static PTIAPs m_Singleton = null;
	private static PTModuleLog s_Log = PTModuleLog.Create( "PTIAPs" );
	private static IIAPCollection m_IAPs = null;
	private EPurchasingState m_State;
	private PTIAPItem m_PurchasingThisItem;
	/// <summary>
	/// Frames Update waits after a cancel or failure before finishing the purchase with the cached
	/// response.
	/// </summary>
	private const int c_framesToWaitForSuccessAfterFailure = 30;
	/// <summary>
	/// Reset to int.MaxValue by FinishPurchase and only read while m_State is PurchaseEnding, when
	/// it holds the frame of the latest non-success response.
	/// </summary>
	private int m_frameCountOfFirstPurchaseResponse = int.MaxValue;
	/// <summary>
	/// Stores the latest cancel or failure so Update can pass it to FinishPurchase once the wait
	/// runs out.
	/// </summary>
	private CachedPurchaseResponse m_cachedPurchaseResponse = new CachedPurchaseResponse();
	private int m_inGamePurchaseFrameCounter = 0;
	/// <summary>
	/// With 3, an in-game purchase succeeds on the fourth Update spent in Purchasing: the counter
	/// goes 0→1→2→3, then the else branch fires.
	/// </summary>
	private int m_inGamePurchaseTotalFramesToWait = 3;
	private bool m_APurchaseHasBeenMade;
	private DateTime m_lastPurchaseMadeDate = DateTime.MinValue;
	private ERestoringState m_RestoreState;
	/// <summary>
	/// Marks the expected restore count as unknown; PurchaseResult appends no ProcessSuccess while
	/// it holds this value.
	/// </summary>
	private const int c_UnresolvedTransactionCount = -1;
	/// <summary>
	/// Store's saved transaction count taken when a restore starts, subtracted later to find how
	/// many transactions the restore added.
	/// </summary>
	private int m_CountOfPreviousTransactions = 0;
	/// <summary>
	/// Parallel to m_RestoreEventItems: each event is enqueued with exactly one item (null for
	/// process events), so the two Dequeue calls stay paired.
	/// </summary>
	private Queue<ERestoreEvent> m_RestoreEventStates = new Queue<ERestoreEvent>();
	private Queue<PTIAPItem> m_RestoreEventItems = new Queue<PTIAPItem>();
	private int m_CountOfSavedTransactions = c_UnresolvedTransactionCount;
	private const float c_storeQueryCooldown = 3.0f;
	/// <summary>
	/// float.MinValue makes the first Update request store data straight away.
	/// </summary>
	private float m_lastStoreQueryRealtime = float.MinValue;

	private class CachedPurchaseResponse
	{
		public EPurchaseResult Result = EPurchaseResult.Failed;
		public string Message = string.Empty;
		public string TransactionId = string.Empty;
		public string Receipt = string.Empty;          
		public string ReceiptSig = string.Empty;
		public string ProductID = string.Empty;
	}

	private enum EPurchasingState
	{
		Idle,
		Purchasing,
		PurchaseEnding,
		RestoringPreviousTransactions,
		Suspended,
	}

	public static PTIAPs GetInstance()
	{
		if( m_Singleton == null )
		{
			m_Singleton = new PTIAPs();
		}
		return m_Singleton;
	}

	public void InitialiseIAPs( IIAPCollection collection )
	{
        // Builds the list of recognised ID suffixes: index 0 is "base", then each SaleLevels name
        // in lowercase. ConvertStoreIDToRawID and StoreIDHasSaleOrBaseSuffix match against it.
        string[] enumValues = System.Enum.GetNames( typeof( PTIAPItem.SaleLevels ) );
        m_saleVariantStrings = new string[ enumValues.Length + 1 ];
        for ( int i = 0; i < enumValues.Length + 1; i++ )
        {
            if ( i == 0 )
            {
                m_saleVariantStrings[ i ] = "_base".Replace( "_", string.Empty ).ToLower();
                continue;
            }
            // Sale Variants
            m_saleVariantStrings[ i ] = enumValues[ i - 1 ].ToLower();
        }

		m_IAPs = collection;

		for( int i = 0; i < m_IAPs.GetNumItems(); i++ )
		{
			PTIAPItem item = m_IAPs.GetPTIAPItem( i );
			item.Init();
		}

		// Registers PurchaseResult as the callback for every store purchase and restore result.
		PTStoreManager.GetInstance().Initialise( PurchaseResult, null );
	}

	public void Update()
	{
		if( m_IAPs == null )
		{
			return;
		}
			
		// While product data is Null or Unavailable, asks for it again at most once every
		// c_storeQueryCooldown seconds of real time.
		if( PTStoreManager.GetInstance().GetProductDataState() == PTStoreManager.EProductDataState.Null || 
			PTStoreManager.GetInstance().GetProductDataState() == PTStoreManager.EProductDataState.Unavailable )
		{
			if( RealTime.time >= (m_lastStoreQueryRealtime + c_storeQueryCooldown ) )
			{
				RequestStoreData();
				m_lastStoreQueryRealtime = RealTime.time;
			}
		}

		if ( 
			m_PurchasingThisItem != null &&
			m_PurchasingThisItem.InGamePurchase &&
			m_State == EPurchasingState.Purchasing )
		{
			if( m_inGamePurchaseFrameCounter < m_inGamePurchaseTotalFramesToWait )
			{
				m_inGamePurchaseFrameCounter ++;
			}
			else
			{
				// Passes the item's own StoreConnectID as the product ID, so PurchaseResult's ID
				// check matches and the call takes the success path.
				PurchaseResult( EPurchaseResult.Succeeded, "In-game purchase successful", m_PurchasingThisItem.TransactionID,  m_PurchasingThisItem.TransactionReceipt, m_PurchasingThisItem.TransactionReceiptSignature, m_PurchasingThisItem.StoreConnectID );
				m_inGamePurchaseFrameCounter = 0;
			}
		}

		// A purchase success or cancel doesn't always occur, so this is the fallback.
		if ( m_State == EPurchasingState.PurchaseEnding &&  
			Time.frameCount > ( m_frameCountOfFirstPurchaseResponse + c_framesToWaitForSuccessAfterFailure ) )
		{
			// Example: a failure on frame 100 is finished on the first Update after frame 130. A
			// later failure refreshes the frame and restarts the wait.
			FinishPurchase( m_cachedPurchaseResponse.Result, m_cachedPurchaseResponse.Message, m_cachedPurchaseResponse.TransactionId, m_cachedPurchaseResponse.Receipt, m_cachedPurchaseResponse.ReceiptSig, m_cachedPurchaseResponse.ProductID  );
		}

		// Only shown while idle; the flag is cleared first, so the dialog is queued once per
		// request.
		if( m_State == EPurchasingState.Idle && 
			PTStoreManager.GetInstance().IsPendingRestorePrompt )
		{
			PTStoreManager.GetInstance().IsPendingRestorePrompt = false;
			PTUIDialogDefinition standardDialogDef = PTUIDialogManager.GetListedDialogDef( "DialogDef_PromptToRestorePurchases" );
			PTUIDialogManager.QueueDialog( standardDialogDef, PTUIDialogManager.BackgroundMode.Blur, 0.0f );
		}
	}

	/// <summary>
	/// Does nothing when offline. In-game purchases are left out because the store does not sell
	/// them, and every suffix variant of each other item is requested.
	/// </summary>
	public void RequestStoreData()
	{
		if( PTInternet.IsConnected() )
		{
			string[] storeIDs = GetAllStoreConnectIDs( false );
			if( storeIDs != null )
			{
				PTStoreManager.GetInstance().RequestStoreProductData( storeIDs );
			}
		}
	}

	/// <summary>
	/// Item data is loaded in full before the expiry pass, so HasJustExpired sees the loaded state.
	/// </summary>
	public void Load( RenleRen kvs )
	{
		m_APurchaseHasBeenMade = kvs.GetBool( "PTIAPs.APurchaseHasBeenMade", false );
		m_lastPurchaseMadeDate = kvs.GetDateTime("PTIAPs.ALastPurchaseDate", DateTime.MinValue );
		
		for ( int i = 0; i < m_IAPs.GetNumItems(); i++ )
		{
			PTIAPItem item = m_IAPs.GetPTIAPItem( i );
			item.LoadIAPData( kvs );
		}

		// Lets do stuff with the IAPs, if we need to.
		for ( int i = 0; i < m_IAPs.GetNumItems(); i++ )
		{
			PTIAPItem item = m_IAPs.GetPTIAPItem( i );
			if( item.HasJustExpired() )
			{
				item.UnlockExpiredEquivalentItem();
			}
		}
	}

	public void Save( RenleRen kvs )
	{
		// Keys must match those read in Load.
		kvs.SetBool( "PTIAPs.APurchaseHasBeenMade", m_APurchaseHasBeenMade );
		kvs.SetDateTime( "PTIAPs.ALastPurchaseDate", m_lastPurchaseMadeDate );
		for ( int i = 0; i < m_IAPs.GetNumItems(); i++ )
		{
			PTIAPItem item = m_IAPs.GetPTIAPItem( i );
			item.SaveIAPData( kvs );
		}
	}

	public void DumpAll()
	{
		if( m_IAPs == null )
		{
			return;
		}
		for ( int i = 0; i < m_IAPs.GetNumItems(); i++ )
		{
			PTIAPItem item = m_IAPs.GetPTIAPItem( i );
			item.Dump( s_Log );
		}
	}

	/// <summary>
	/// Removes one known suffix unless skipPurposeProcessing is set, then compares
	/// case-insensitively with each item's unsuffixed ID; the first match wins and null entries are
	/// skipped. Example: "gems_base" becomes "gems" and matches an item whose unsuffixed ID is
	/// "Gems".
	/// </summary>
	public PTIAPItem GetItem( string storeConnectID, bool skipSuffixProcessing = false )
	{
		if( m_IAPs == null )
		{
			return null;
		}
		if( string.IsNullOrEmpty( storeConnectID ) )
		{
			return null;
		}
        if (!skipSuffixProcessing)
        {
            string sanitizedName = ConvertStoreIDToRawID(storeConnectID);
            storeConnectID = sanitizedName;
        }
		for( int i = 0; i < m_IAPs.GetNumItems(); i++ )
		{
			PTIAPItem item = m_IAPs.GetPTIAPItem( i );

			if( item == null )
			{
				continue;
			}

			string itemStoreConnectIDLC = item.GetUnSuffixedStoreID.ToLower();

			if( itemStoreConnectIDLC == storeConnectID.ToLower() )
			{
				return item;
			}
		}
		return null;
	}

    private string[] m_saleVariantStrings;

    /// <summary>
    /// Only the part after the last underscore is tested. The removal uses Replace with "_" plus
    /// the lowercased suffix, so it is case-sensitive and removes every occurrence of that text in
    /// the ID.
    /// </summary>
    public string ConvertStoreIDToRawID( string iapStoreID )
    {
        if( string.IsNullOrEmpty( iapStoreID ) )
        {
            return string.Empty;
        }
        string[] IDComponents = iapStoreID.Split( '_' );
        if ( IDComponents.Length > 1 )
        {
            string variant = IDComponents[ IDComponents.Length - 1 ].ToLower();
            for ( int i = 0; i < m_saleVariantStrings.Length; i++ )
            {
                if ( variant == m_saleVariantStrings[ i ] )
                {
                    return iapStoreID.Replace( "_" + variant, string.Empty );
                }
            }
        }
        return iapStoreID;

    }

    /// <summary>
    /// Applies the same suffix test as ConvertStoreIDToRawID without changing the ID; an ID with no
    /// underscore returns false.
    /// </summary>
    public bool StoreIDHasSaleOrBaseSuffix( string storeID )
    {
        if( string.IsNullOrEmpty( storeID ) )
        {
            return false;
        }

        string[] IDComponents = storeID.Split( '_' );
        if ( IDComponents.Length > 1 )
        {
            string variant = IDComponents[ IDComponents.Length - 1 ].ToLower();
            for( int i = 0; i < m_saleVariantStrings.Length; i++ )
            {
                if ( variant == m_saleVariantStrings[ i ] )
                {
                    return true;
                }
            }
        }
        return false;
    }

	public bool IsProductConsumable( string StoreConnectID )
	{
		// An ID that matches no item counts as non-consumable.
		PTIAPItem item = GetItem( StoreConnectID );
		if( item != null )
		{
			return item.Consumable;
		}
		return false;
	}

	/// <summary>
	/// Returns null before InitialiseIAPs; otherwise each item contributes all of its store ID
	/// variants.
	/// </summary>
	public string[] GetAllStoreConnectIDs( bool includeInGamePurchases = true )
	{
		if( m_IAPs == null )
		{
			return null;
		}

		List<string> ret = new List<string>();

		for( int i = 0; i < m_IAPs.GetNumItems(); i++ )
		{
			PTIAPItem item = m_IAPs.GetPTIAPItem( i );

			if( !includeInGamePurchases && item.InGamePurchase )
			{
				continue;
			}

			ret.AddRange( item.GetAllStoreIDVariants() );
		}

		return ret.ToArray();
	}

	public bool APurchaseHasBeenMade()
	{
		return m_APurchaseHasBeenMade;
	}

	public DateTime GetLastPurchaseDate()
	{
		return m_lastPurchaseMadeDate;
	}

	/// <summary>
	/// True only when idle, online and the store manager allows purchasing.
	/// </summary>
	public bool CanPurchase()
	{
		if( m_State == PTIAPs.EPurchasingState.Idle )
		{
			if( !PTInternet.IsConnected() )
			{
				return false;
			}
			return PTStoreManager.GetInstance().CanPurchase();
		}
		return false;
	}

	public bool IsStoreDataAvailable()
	{
		return ( PTStoreManager.GetInstance().GetProductDataState() == PTStoreManager.EProductDataState.Available );
	}

	/// <summary>
	/// Returns true once a purchase has started, not when it completes. It refuses during a
	/// restore, when the item has no StoreConnectID, or when another purchase is active. In-game
	/// items skip the connectivity and store checks.
	/// </summary>
	public bool PurchaseProduct( PTIAPItem item, PTStoreManager.PurchaseEndedDelegate purchaseEnded = null, PTStoreManager.SimplePurchaseDelegate purchaseInProg = null )
	{
		if( m_RestoreState != ERestoringState.Idle )
		{
			return false;
		}

		if( item.StoreConnectID == null )
		{
			return false;
		}

		// Not 'CanPurchase()' because we don't want to query the connectivity every Update tick.
		if( m_State != PTIAPs.EPurchasingState.Idle )
		{
			return false;
		}

		if( !item.InGamePurchase && !CanPurchase() )
		{
			return false;
		}

		// These static delegates are read later by FinishPurchase; passing null clears any earlier
		// callbacks.
		PTStoreManager.s_PurchaseInProgDelegate = purchaseInProg;

		PTStoreManager.s_PurchaseEndedDelegate = purchaseEnded;
		
		m_State = PTIAPs.EPurchasingState.Purchasing;
		m_PurchasingThisItem = item;

		Analytics.GetCastedInstance().RecordEvent_PurchaseStarted( m_PurchasingThisItem, m_RestoreState );

		// The below is for in-game purchases which aren't normally automatically 'purchased' but instead
		// Update() will evaluate whether we are doing an in-game purchase and will manually fire the purchase
		// result from there.
		if( !item.InGamePurchase )
		{
			PTStoreManager.GetInstance().purchaseProduct( item.StoreConnectID, 1 );
		}

		return true;
	}

	/// <summary>
	/// During a restore, each result becomes a queued event with its item, and the item's
	/// transaction data is updated. An unknown product ID queues ItemFailure with a null item.
	/// </summary>
	private void PurchaseResult( EPurchaseResult result, string strMessage, string strTransactionId, string strReceipt, string strRecieptSignature, string productID )
	{
		if( m_RestoreState == ERestoringState.Busy )
		{
			PTIAPItem restoredItem = GetItem( productID );
			if( restoredItem == null )
			{
				m_RestoreEventStates.Enqueue( ERestoreEvent.ItemFailure );
			}
			else
			{
				if( result == EPurchaseResult.Succeeded )
				{
					m_RestoreEventStates.Enqueue( ERestoreEvent.ItemSuccess );
				}
				else
				{
					m_RestoreEventStates.Enqueue( ERestoreEvent.ItemFailure );
				}
					
				restoredItem.TransactionReceipt = strReceipt;
				restoredItem.TransactionReceiptSignature = strRecieptSignature;
				restoredItem.TransactionID = strTransactionId;
			}
			m_RestoreEventItems.Enqueue( restoredItem );

			// Example: with 2 expected transactions, the second item event is followed by
			// ProcessSuccess, which ends the restore when it is dequeued.
			if( m_RestoreEventStates.Count >= m_CountOfSavedTransactions && m_CountOfSavedTransactions != c_UnresolvedTransactionCount )
			{
				m_RestoreEventStates.Enqueue( ERestoreEvent.ProcessSuccess );
				m_RestoreEventItems.Enqueue( null );
			}
			
			Analytics.GetCastedInstance().RecordEvent_PurchaseEnded( restoredItem, m_RestoreState );
			
			return;
		}

		// Android (Google play) doesn't always give back the ID.
		if( m_PurchasingThisItem == null && !string.IsNullOrEmpty( productID ) )
		{
			m_PurchasingThisItem = GetItem( productID );
		}

		if ( result == EPurchaseResult.Cancelled ||
		     result == EPurchaseResult.Failed )
		{
			OnReceiveNONSuccessResponse( result, strMessage, strTransactionId, strReceipt, strRecieptSignature, productID );
		}
		else if ( productID.ToLower() != m_PurchasingThisItem.StoreConnectID.ToLower() )
		{
			OnReceiveNONSuccessResponse( result, strMessage, strTransactionId, strReceipt, strRecieptSignature , productID );
		}
		else
		{
			OnReceiveSuccessResponse( result, strMessage, strTransactionId, strReceipt, strRecieptSignature , productID );
		}
	}

	private void OnReceiveNONSuccessResponse( EPurchaseResult result, string message, string transactionId, string receipt, string receiptSignature, string productID  )
	{
		// Update finishes the purchase from this state unless a success response arrives first.
		m_State = EPurchasingState.PurchaseEnding;
		m_frameCountOfFirstPurchaseResponse = Time.frameCount;
		m_cachedPurchaseResponse = new CachedPurchaseResponse()
		{
			Result = result,
			Message = message,
			TransactionId = transactionId,
			Receipt = receipt,
			ReceiptSig = receiptSignature,
			ProductID = productID
		};
	}

	/// <summary>
	/// Records the purchase time, copies the transaction data onto the item, awards its content and
	/// finishes at once, without the PurchaseEnding wait.
	/// </summary>
	private void OnReceiveSuccessResponse( EPurchaseResult result, string message, string transactionId, string receipt, string receiptSignature, string productID )
	{
		m_APurchaseHasBeenMade = true;
		m_lastPurchaseMadeDate = PTAntiCheatTime.GetDeviceDateTimeUTC();

		if( m_PurchasingThisItem != null )
		{
			m_PurchasingThisItem.TransactionReceipt = receipt;
			m_PurchasingThisItem.TransactionReceiptSignature = receiptSignature;
			m_PurchasingThisItem.TransactionID = transactionId;
			m_PurchasingThisItem.AwardIAPContent();
		}
		
		FinishPurchase( result, message, transactionId, receipt, receiptSignature, productID );
	}

	private void FinishPurchase( EPurchaseResult result, string strMessage, string strTransactionId, string strReceipt, string strRecieptSignature, string productID )
	{
		m_frameCountOfFirstPurchaseResponse = int.MaxValue;
		// Clearing the cache here means a late Update cannot replay a response that has already
		// been handled.
		m_cachedPurchaseResponse = new CachedPurchaseResponse();
		
		// The callback runs while m_State is not yet Idle, so a purchase started from inside it is
		// rejected.
		if( PTStoreManager.s_PurchaseEndedDelegate != null )
		{
			PTStoreManager.s_PurchaseEndedDelegate( result, strMessage, strTransactionId, strReceipt, strRecieptSignature, productID );
		}

		Analytics.GetCastedInstance().RecordEvent_PurchaseEnded( m_PurchasingThisItem, m_RestoreState );

		// Report successful store purchases to AppsFlyer.
		if( result == EPurchaseResult.Succeeded && !m_PurchasingThisItem.InGamePurchase )
		{
			Analytics.GetCastedInstance().ReportIAPPurchaseToAppsFlyer( strTransactionId, strReceipt, strRecieptSignature, productID, m_PurchasingThisItem.GetProductPriceStr(), m_PurchasingThisItem.GetCurrencyCode() );
		}

		IAPSaleManager.GetInstance().RefreshLoadedSales();
		
		m_State = EPurchasingState.Idle;
		m_PurchasingThisItem = null;

		// We save here because purchases need to be saved as soon as possible.
		GameData.GetInstance().SaveGameNow();
	}

	private void PurchaseInProg()
	{
	}

	public enum ERestoringState
	{
		Idle,
		Busy,
		Success,
		Failure,
	}

	public enum ERestoreEvent
	{
		None,
		ProcessFailure,
		ProcessSuccess,
		ItemFailure,
		ItemSuccess,
	}

	/// <summary>
	/// Refuses while a restore or purchase is active. Leftover events from an earlier restore are
	/// discarded and the purchase callbacks are cleared before the store is asked to restore.
	/// </summary>
	public bool RestoreCompletedTransactions()
	{
		if( m_RestoreState == ERestoringState.Busy )
		{
			return false;
		}

		if( m_State != EPurchasingState.Idle )
		{
			return false;
		}

		if( m_RestoreEventStates.Count > 0 || m_RestoreEventItems.Count > 0 )
		{
			m_RestoreEventStates.Clear();
			m_RestoreEventItems.Clear();
		}
		
		m_RestoreState = ERestoringState.Busy;

		ResetPurchaseListeners();
		
		// Resetting to ready.
		m_CountOfSavedTransactions = c_UnresolvedTransactionCount;
		m_CountOfPreviousTransactions = PTStoreManager.GetInstance().GetSavedTransactionsCount();
		
		PTStoreManager.GetInstance().RestoreCompletedTransactions( RestoreProcessSuccess, RestoreProcessFailure );
		
		return true;
	}

	public void ResetPurchaseListeners()
	{
		PTStoreManager.s_PurchaseInProgDelegate = null;
		PTStoreManager.s_PurchaseEndedDelegate = null;
	}

	public bool IsRestoring()
	{
		return ( m_RestoreState == ERestoringState.Busy );
	}

	/// <summary>
	/// Returns false when nothing is queued. ItemSuccess awards content with true; if the item
	/// could not be purchased beforehand, the content is still awarded but the event comes back as
	/// None with a null item. Process events set the restore state back to Idle.
	/// </summary>
	public bool GetNextRestoreEvent( out ERestoreEvent restoreEvent, out PTIAPItem item )
	{
		if( m_RestoreEventStates.Count == 0 )
		{
			restoreEvent = ERestoreEvent.None;
			item = null;
			return false;
		}
		restoreEvent = m_RestoreEventStates.Dequeue();
		item = m_RestoreEventItems.Dequeue();

		if( restoreEvent == ERestoreEvent.ItemSuccess )
		{
			m_APurchaseHasBeenMade = true;
			m_lastPurchaseMadeDate = PTAntiCheatTime.GetDeviceDateTimeUTC();

			bool itemCouldNotBePurchased = !item.CouldBePurchased();
			item.AwardIAPContent( true );
			if( itemCouldNotBePurchased )
			{
				restoreEvent = ERestoreEvent.None;
				item = null;
			}
		}
		else if( restoreEvent == ERestoreEvent.ProcessFailure || restoreEvent == ERestoreEvent.ProcessSuccess )
		{
			m_RestoreState = ERestoringState.Idle;
		}

		return true;
	}

	private void RestoreProcessSuccess()
	{
		// Example: 5 saved transactions before and 7 after means 2 item events are expected. Zero
		// ends the restore at once; otherwise PurchaseResult appends ProcessSuccess after that
		// many item events.
		m_CountOfSavedTransactions = PTStoreManager.GetInstance().GetSavedTransactionsCount() - m_CountOfPreviousTransactions;
		if( m_CountOfSavedTransactions == 0 )
		{
			m_RestoreEventStates.Enqueue( ERestoreEvent.ProcessSuccess );
			m_RestoreEventItems.Enqueue( null );
		}
	}

	private void RestoreProcessFailure()
	{
		// A count of 0 also satisfies PurchaseResult's completion test for any item result that
		// arrives later.
		m_CountOfSavedTransactions = 0; // We have to assume they don't have any transactions to restore because we don't know how many.
		m_RestoreEventStates.Enqueue( ERestoreEvent.ProcessFailure );
		m_RestoreEventItems.Enqueue( null );
	}

	public void GrantUnfulfilledProducts()
	{
		// Passes the request straight to PTStoreManager.
		PTStoreManager.GetInstance().GrantUnfulfilledProducts();
	}
}
