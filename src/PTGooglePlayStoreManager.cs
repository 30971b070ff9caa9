/*
 * Adapts the shared PTStoreManager interface to Google Play billing through the GoogleIAB plugin.
 * Initialise subscribes handlers to GoogleIABManager events and starts the plugin, and a
 * billing-supported event must arrive before RequestStoreProductData will query inventory. The
 * inventory reply fills the SKU list that the title and price getters search, and the list of
 * owned non-consumables that IsOwned and RestoreCompletedTransactions read. Consumables found in
 * that reply are consumed and granted at once. Purchases start in purchaseProduct, and the
 * success, failure and consume events report through base-class callbacks and clear the tracked
 * purchase id.
 */
using Prime31;
using UnityEngine;
using System;
using System.Collections.Generic;

public class PTGooglePlayStoreManager : PTStoreManager 
{
	/// <summary>
	/// Passed to GoogleIAB.init when the manager is first initialised.
	/// </summary>
	private static string s_PublicKey = "YOUR_GOOGLE_PLAY_LICENSE_PUBLIC_KEY";

	/// <summary>
	/// Stays null until an inventory reply holds at least one SKU, so CanPurchase and the getters
	/// treat null as "no product data yet".
	/// </summary>
	private List<GoogleSkuInfo> m_ProductList;
	/// <summary>
	/// Set only by the billing events, so inventory queries are skipped until the plugin reports
	/// support.
	/// </summary>
	private bool m_billingSupportedFlag = false;
	/// <summary>
	/// Holds the id in the caller's casing. The owned-item retry in purchaseFailedEvent reads it,
	/// and success, failure and both consume events clear it.
	/// </summary>
	private string m_purchaseIDInProgress = null;

	// This is a list and not a dictionary as Google allows the same product to be bought multiple times
	// so it's possible to have the same key inserted into the table (which will fail.). 
	// Therefore, a list is the answer.
	private List<GooglePurchase> m_PurchasedProducts = new List<GooglePurchase>();

	public static string	GetPublicKey()
	{
		return s_PublicKey;
	}
	
	public override void		Initialise( PTStoreManager.PurchaseEndedDelegate purchaseEnded, PTStoreManager.SimplePurchaseDelegate purchaseInProg = null )
    {
        // The guard makes repeat calls no-ops, so event handlers are subscribed only once and the
        // first callbacks stay in place.
        if( !m_Initialised )
        {
			m_PurchaseResult					= purchaseEnded;
            m_PurchaseAwaitingConfirmation		= purchaseInProg;
			
			EnableEventListeners();
			m_Initialised						= true;
			// Billing is treated as unsupported until billingSupportedEvent arrives after init.
			m_billingSupportedFlag				= false;

			PTStoreManager.Log("PTStoreKitManager.Initialise() " + DateTime.Now);
			GoogleIAB.init( s_PublicKey );
			GoogleIAB.setAutoVerifySignatures(true);
		}
	}


	public override bool      IsOwned( string purchaseID )
	{
		// Only non-consumables are stored here, so a consumable always reports false. The match
		// ignores case.
		if( m_PurchasedProducts.Count > 0 )
		{
			foreach( GooglePurchase itemig in m_PurchasedProducts )
			{
				if( itemig.productId.ToLower() == purchaseID.ToLower() )
				{
					return true;
				}
			}
		}

		return false;
	}


	public override bool      CanPurchase()
	{
		// The SKU list exists only after a reply with at least one product, so purchasing waits
		// for product data.
		if( m_Initialised && m_ProductList != null )
		{
			return true;
		}

		return false;
	}

	
	public override void RequestStoreProductData( string[] productIds )
    {
		// Lowercases the caller's array in place, so the caller sees the changed ids afterwards.
		for( int iID=0; iID<productIds.Length; iID++)
		{
			productIds[iID]	= productIds[iID].ToLower();
		}

		// Already-held data moves to Updating, while anything else moves to Requested. The state
		// changes even when no query is sent.
		if( m_ProductDataState == PTStoreManager.EProductDataState.Available )
		{
			m_ProductDataState			= PTStoreManager.EProductDataState.Updating;
		}
		else
		{
			m_ProductDataState			= PTStoreManager.EProductDataState.Requested;
		}

		if( m_billingSupportedFlag )
		{
			// The reply arrives later through queryInventorySucceededEvent.
			GoogleIAB.queryInventory( productIds );
		}
		else
		{
			// Cannot query when isn't supported 
		}
	}


	private void		EnableEventListeners()
    {
		GoogleIABManager.queryInventorySucceededEvent		+= queryInventorySucceededEvent;
		GoogleIABManager.billingSupportedEvent 				+= billingSupportedEvent;
		GoogleIABManager.billingNotSupportedEvent 			+= billingNotSupportedEvent;

		GoogleIABManager.purchaseCompleteAwaitingVerificationEvent += purchaseCompleteAwaitingVerificationEvent;
		GoogleIABManager.purchaseSucceededEvent 			+= purchaseSucceededEvent;
		GoogleIABManager.purchaseFailedEvent 				+= purchaseFailedEvent;

		GoogleIABManager.consumePurchaseSucceededEvent 		+= consumePurchaseSucceededEvent;
		GoogleIABManager.consumePurchaseFailedEvent 		+= consumePurchaseFailedEvent;
	}




    public override string      GetProductTitle( string strID )
    {
        // Titles and descriptions share one source, the store title.
        return GetProductDescription( strID );
    }

    public override string      GetProductDescription( string strID )
    {
        if( m_ProductList == null )
        {
            return null;
        }

		// Only the requested id is lowercased here, so a stored productId matches only if it is
		// already lowercase.
		string strTest = strID.ToLower();
		foreach( GoogleSkuInfo itemgs in m_ProductList )
		{
			if( itemgs.productId == strTest )
			{
				int iIndex	= itemgs.title.IndexOf("(");
				// Cuts the title before its first "(", so "Gold Pack (My Game)" becomes "Gold Pack
				// " with the trailing space. A title that starts with "(" has index 0 and is
				// returned whole.
				if( iIndex > 0 )
				{
					string sub = itemgs.title.Substring(0,iIndex);
					return sub;
				}
				return itemgs.title;
			}
		}

        return null;
    }

    public override string      GetProductPrice( string strID )
    {
		if( m_ProductList == null )
		{
			// "???" is returned both before data arrives and for an unknown id.
			return "???";
		}

		foreach( GoogleSkuInfo itemgs in m_ProductList )
		{
			if( itemgs.productId.ToLower() == strID.ToLower() )
			{
				return itemgs.price;
			}
		}
		
		return "???";
    }

    public override string      GetProductFormattedPrice( string strID )
    {
        if( m_ProductList == null )
        {
            // Returns null when there is no data yet but "???" for an unknown id, unlike
            // GetProductPrice.
            return null;
        }

		foreach( GoogleSkuInfo itemgs in m_ProductList )
		{
			if( itemgs.productId.ToLower() == strID.ToLower() )
			{
				return itemgs.price;
			}
		}
		
		return "???";
    }


	public override string GetProductCurrencyCode( string strID )
	{
		if( m_ProductList == null )
		{
			// "?" means no product data yet, and "!" means the id is unknown or has an empty
			// currency code.
			return "?";
		}

		foreach( GoogleSkuInfo itemgs in m_ProductList )
		{
			if( itemgs.productId.ToLower() == strID.ToLower() )
			{
				if( !string.IsNullOrEmpty(itemgs.priceCurrencyCode))
				{
					return itemgs.priceCurrencyCode;
				}
			}
		}

		return "!";
	}

	public override string GetProductCurrencySymbol( string strID )
	{
		if( m_ProductList == null )
		{
			return null;
		}

		// Takes the first character of the formatted price, so "$0.99" gives "$".
		string strPriceAndSymbol = GetProductFormattedPrice(strID);

		if( string.IsNullOrEmpty( strPriceAndSymbol ))
		{
			return "?";
		}

		return string.Empty + strPriceAndSymbol.ToCharArray()[0];
	}


	private bool IsProductConsumable( string productId )
	{
		bool bIsConsumable = PTIAPs.GetInstance().IsProductConsumable(productId);

		// Debug - Always consumable during play testing 
		bIsConsumable |= productId.Contains("android.test");

		return bIsConsumable;
	}

	public override float       GetProductPriceNum( string strID )
    {
        if( m_ProductList == null )
        {
            // 99.99 is the fallback both when there is no data and for an unknown id.
            return 99.99f;
        }
		
		foreach( GoogleSkuInfo itemgs in m_ProductList )
		{
			if( itemgs.productId.ToLower() == strID.ToLower() )
			{
				return itemgs.priceNum;
			}
		}
		
		return 99.99f;
    }


    public override void        RestoreCompletedTransactions( SimplePurchaseDelegate restoreSuccess, SimplePurchaseDelegate restoreFailed )
    {
		m_onRestoreSuccess		= restoreSuccess;
		m_onRestoreFailure		= restoreFailed;

		// Restore fails if any owned non-consumable has no matching PTIAPs item. Consumables are
		// skipped, and an empty list counts as success.
		bool bFailed			= false;

		if( m_PurchasedProducts != null )
		{
			foreach( GooglePurchase itemgp in m_PurchasedProducts )
			{
				PTStoreManager.Log("Attempting to complete transaction for: " + itemgp.productId);

				if( IsProductConsumable(itemgp.productId) == false )
				{
					if( PTIAPs.GetInstance().GetItem(itemgp.productId, false) != null )
					{
						// We cannot trust the verification code... so trust OURSELVES!
						purchaseSuccessful( "Restoring Product", string.Empty, string.Empty, string.Empty, itemgp.productId );
					}
					else
					{
						bFailed				= true;
					}
				}
			}
		}

		if( !bFailed )
		{
			m_onRestoreSuccess();
		}
		else
		{
			m_onRestoreFailure();
		}

    }

	// Used to stop Google eating purchases when there's time-out issues etc
	private void		EnforcePurchase( string productID )
	{
		// Grants the item locally and saves at once, so a consumable consumed from inventory is
		// not lost if the app stops.
		PTIAPItem purchaseableItem = PTIAPs.GetInstance().GetItem(productID, false);
		if(purchaseableItem != null)
		{
			purchaseableItem.PurchasedOrRestored(false);
		}
		GameData.GetInstance().SaveGameNow();
	
	}


  //**********************************************************************************
  // EVENT HANDLING
    #region event listening

	public void		queryInventorySucceededEvent( List<GooglePurchase> purchases, List<GoogleSkuInfo> skus )
	{
		// Each reply appends to the existing list, which is created sized to the first batch.
		if( skus.Count > 0 )
		{
			if( m_ProductList == null )
			{
				m_ProductList		= new List<GoogleSkuInfo>(skus.Count);
			}

			foreach( GoogleSkuInfo itemgs in skus )
			{
				m_ProductList.Add( itemgs );
			}

			m_ProductDataTime		= DateTime.Now;
			m_ProductDataState		= PTStoreManager.EProductDataState.Available;
		}
		else
		{
			m_ProductDataState		= PTStoreManager.EProductDataState.Unavailable;
		}


		// Consumables found in inventory are consumed and granted, while non-consumables are kept
		// for IsOwned and restore.
		if( purchases.Count > 0 )
		{
			if( m_PurchasedProducts == null )
			{
				m_PurchasedProducts	= new List<GooglePurchase>(purchases.Count);
			}

			foreach( GooglePurchase itemgp in purchases )
			{
				Debug.Log( itemgp.productId + " has been purchased");

				if( IsProductConsumable(itemgp.productId) )
				{
					GoogleIAB.consumeProduct ( itemgp.productId );
					
					EnforcePurchase( itemgp.productId );
				}
				else
				{
					// THIS ISN'T ADDED ELSEWHERE
					m_PurchasedProducts.Add( itemgp );
				}
			}
		}
		else
		{
			// No purchases 
		}
	}

	
	public void		billingSupportedEvent()
	{
		m_billingSupportedFlag		= true;
	}
	
	public void		billingNotSupportedEvent( string errorMsg )
	{
		m_billingSupportedFlag		= false;
	}


	public override void 	productListReceivedEvent( System.Object productList_ )
	{ 
		// Reads the SKU list filled by queryInventorySucceededEvent, and does not read
		// productList_.
		if( m_ProductList.Count > 0 )
		{
			m_ProductDataTime		= DateTime.Now;
			m_ProductDataState		= PTStoreManager.EProductDataState.Available;
		}
		else
		{
			m_ProductDataState		= PTStoreManager.EProductDataState.Unavailable;
		}
		
	
	}	
    
	private void	productListRequestFailed( string error )
	{
		PTStoreManager.Log(System.DateTime.Now + "Product List Request ERROR : " + error);

		m_ProductDataState			= PTStoreManager.EProductDataState.Unavailable;
		m_ProductList				= null;
		m_ProductDataTime			= DateTime.Now;
	}



	
	public override void		purchaseProduct( string PurchaseID, int quantity )
	{
		// Keeps the unlowered id for the retry path, while the plugin gets the lowercased one.
		m_purchaseIDInProgress			= PurchaseID;
		string productID				= PurchaseID.ToLower();
		GoogleIAB.purchaseProduct( productID );
	}

	private void		purchaseCompleteAwaitingVerificationEvent( string purchaseData, string signature )
	{
		if( m_PurchaseAwaitingConfirmation != null ) 
		{
			m_PurchaseAwaitingConfirmation();
		}
	}
	
	private void		purchaseSucceededEvent( GooglePurchase purchase )
	{
		// Reports success before consuming, so the item is granted even if the consume later
		// fails.
		purchaseSuccessful( purchase.ToString(), string.Empty, purchase.originalJson, purchase.signature, purchase.productId );

		if( IsProductConsumable(purchase.productId) )
		{
			GoogleIAB.consumeProduct ( purchase.productId );
		}

		EtceteraAndroid.enableImmersiveMode(true);

		m_purchaseIDInProgress = null;
	}

	private void		purchaseFailedEvent( string error, int responseCode )
	{
		Analytics.GetCastedInstance().RecordEvent_PurchaseError( error, responseCode.ToString() );
		bool bUserCancelled = false;

		switch( responseCode )
		{
		case 1:			// User cancelled
		case -1005:		// User cancelled (helper)
			error = "STRIAP_PURCHASE_CANCELLED";
			bUserCancelled = true;
			break;
		default:
			error = "STRIAP_STOREERROR";
			break;
		}

		// The error text is now the localised string for one of the two keys, so the "owned" test
		// checks that text and not the store's message.
		error = GameText.Get( error, false );

		if( error.Contains("owned") || error.Contains("Owned"))
		{
			// For a consumable, it consumes and buys again, then returns without any callback and
			// keeps the tracked id for the retry.
			if( IsProductConsumable( m_purchaseIDInProgress))
			{
				GoogleIAB.consumeProduct ( m_purchaseIDInProgress );
				GoogleIAB.purchaseProduct ( m_purchaseIDInProgress );
				return;
			}
		}
		
		if(bUserCancelled)
		{
			purchaseCancelled(error);
		}
		else
		{
			purchaseFailed(error);
		}
		EtceteraAndroid.enableImmersiveMode(true);
		m_purchaseIDInProgress = null;
	}


	private void		consumePurchaseSucceededEvent( GooglePurchase purchase )
	{
		// Clears the id in case a consume follows the owned-item retry path.
		m_purchaseIDInProgress = null;
	}


	private void		consumePurchaseFailedEvent( string error )
	{
		m_purchaseIDInProgress = null;
	}



	public override int GetSavedTransactionsCount()
	{
		// Nothing to do yet / here
		return 0;
	}

	public override void	RefreshStoreReceipt()
	{
		// Do Nothing 
	}


    #endregion

  //**********************************************************************************
}
