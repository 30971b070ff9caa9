/*
 * Describes one exchange as a record: names and IDs, a transaction type, the products spent and
 * received, and an optional store receipt with its signature. Every value is set once by the
 * constructor and exposed only through a getter, with no setters.
 */
using UnityEngine;

public class PTDeltaDNATransaction {

	public enum ETransactionType{ PURCHASE, SALE, TRADE, REWARD, RESTORE };

	private string 								m_transactionName;
	private string 								m_transactionID;
	private string								m_transactorID;

	private string 								m_productID;
	
	private string								m_transactionReceipt;
	private string								m_transactionReceiptSignature;
	
	private ETransactionType 					m_transactionType;

	private PTDeltaDNAProducts					m_productsSpent;
	private PTDeltaDNAProducts					m_productsReceived;

	/// <summary>
	/// Among the product sets only productsSpent is required; productsReceived, the receipt and its
	/// signature default to null when left out, so their getters can return null. Nothing is
	/// checked here, so null names or IDs are stored as given.
	/// </summary>
	public PTDeltaDNATransaction( 	string transactionName, 
									string transactionID, 
									string productID, 
									string transactorID, 
									ETransactionType transactionType, 
									PTDeltaDNAProducts productsSpent,  
									PTDeltaDNAProducts productsReceived = null, 
									string transactionReceipt = null,
									string transactionReceiptSignature = null){

		m_transactionName 					= transactionName;
		m_transactionID 					= transactionID;
		m_productID 						= productID;
		m_transactorID 						= transactorID;
		m_transactionType 					= transactionType;
		m_productsSpent						= productsSpent;
		m_productsReceived					= productsReceived;
		m_transactionReceipt				= transactionReceipt;
		m_transactionReceiptSignature		= transactionReceiptSignature;

	}

	public string 					GetTransactionName() 		{return m_transactionName;}
	public string 					GetTransactionID() 			{return m_transactionID;}
	public string 					GetProductID() 				{return m_productID;}
	public string 					GetTransactorID() 			{return m_transactorID;}
	public ETransactionType 		GetTransactionType() 		{return m_transactionType;}
	public PTDeltaDNAProducts 		GetProductsSpent() 			{return m_productsSpent;}
	public PTDeltaDNAProducts 		GetProductsReceived() 		{return m_productsReceived;}
	public string		 			GetTransactionReceipt() 	{return m_transactionReceipt;}
	public string 					GetTransactionReceiptSignature() 	{return m_transactionReceiptSignature;}

}
