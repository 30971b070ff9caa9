/*
 * Runs store purchase and restore flows and queues dialogs for their outcomes. Callers push a
 * PostPurchaseAction before buying. StartPurchase pops the top one as the current action,
 * PurchaseEnded runs its completed callback on success, and DoEndOfPurchaseFlow later runs its
 * acknowledged callback and clears it. A restore is started by StartRestorePurchases and then
 * polled in Update, one store event per frame, counting restored items and queuing notifications.
 * The automated variant follows the same steps but shows no dialogs.
 */
using System.Collections.Generic;
using UnityEngine;

public class UIPurchaseHelper : MonoBehaviour
{
	public delegate void PurchaseFlowAcknowledgedFunc();

	public delegate void PurchaseFlowCompletedFunc();

	/// <summary>
	/// Pairs the callback for a store-reported success with the callback for the acknowledged flow;
	/// a null callback is skipped.
	/// </summary>
	public class PostPurchaseAction
	{
		private PurchaseFlowCompletedFunc m_purchaseFlowCompletedAction;

		private PurchaseFlowAcknowledgedFunc m_purchaseFlowAcknowlegedAction;

		public PostPurchaseAction(PurchaseFlowCompletedFunc comp, PurchaseFlowAcknowledgedFunc ack)
		{
			m_purchaseFlowCompletedAction = comp;
			m_purchaseFlowAcknowlegedAction = ack;
		}

		public void ExecuteCompletedAction()
		{
			if (m_purchaseFlowCompletedAction != null)
			{
				m_purchaseFlowCompletedAction();
			}
		}

		public void ExecuteAcknowledgeAction()
		{
			if (m_purchaseFlowAcknowlegedAction != null)
			{
				m_purchaseFlowAcknowlegedAction();
			}
		}

		public void Execute()
		{
			ExecuteCompletedAction();
			ExecuteAcknowledgeAction();
		}
	}

	private const float c_restorePurchaseTimeout = 5f;

	[SerializeField]
	private PTUIDialogDefinition m_Purchasing;

	[SerializeField]
	private PTUIDialogDefinition m_CouldntStartPurchase;

	[SerializeField]
	private PTUIDialogDefinition m_CouldntConnectToStore;

	[SerializeField]
	private PTUIDialogDefinition m_NoInternet;

	[SerializeField]
	private PTUIDialogDefinition m_RestoreItemSuccess;

	[SerializeField]
	private PTUIDialogDefinition m_RestoreItemFail;

	[SerializeField]
	private PTUIDialogDefinition m_RestoreProcessFail;

	[SerializeField]
	private PTUIDialogDefinition m_Restoring;

	/// <summary>
	/// Action of the purchase in flight; StartPurchase sets it, and PurchaseUnsuccessful or
	/// DoEndOfPurchaseFlow clear it.
	/// </summary>
	private PostPurchaseAction m_currentPostPurchaseAction;

	/// <summary>
	/// Each StartPurchase pops one entry, so pushes and purchases must pair up; with an empty stack
	/// the purchase runs with no action.
	/// </summary>
	private Stack<PostPurchaseAction> m_postPurchaseActionStack = new Stack<PostPurchaseAction>();

	private int m_restoredItems;

	private bool m_bRestoreInProgress;

	private bool m_bRestoreIsAutomated;

	/// <summary>
	/// Set when a restore starts so that Update skips one frame before it polls the store.
	/// </summary>
	private bool m_bWaitOneFrame;

	private static UIPurchaseHelper m_Singleton = null;

	public static UIPurchaseHelper GetInstance()
	{
		return m_Singleton;
	}

	private void Awake()
	{
		m_Singleton = this;
	}

	private void OnDestroy()
	{
		m_Singleton = null;
	}

	public void StartPurchase(PTIAPItem item)
	{
		// The pop comes before the store checks, so a purchase that fails to start still uses up
		// the pushed action.
		print("Start purchase: pop current - " + m_postPurchaseActionStack.Count);
		if (m_postPurchaseActionStack.Count > 0)
		{
			m_currentPostPurchaseAction = m_postPurchaseActionStack.Pop();
		}
		else
		{
			print("Start purchase: Set to NULL");
			m_currentPostPurchaseAction = null;
		}
		// In-game purchases skip the CanPurchase check.
		if (item.InGamePurchase || PTIAPs.GetInstance().CanPurchase())
		{
			if (PTIAPs.GetInstance().PurchaseProduct(item, PurchaseEnded, PurchaseInProg))
			{
				PTUIDialogManager.QueueDialog(m_Purchasing, PTUIDialogManager.BackgroundMode.Blur);
				// PurchaseEnded later reuses this default dialog, writing the result message and
				// enabling button B with STR_OK.
				PTUIDialogManager.GetDefaultDialog().EnableButtonB(string.Empty);
			}
			else
			{
				PTUIDialogManager.QueueDialog(m_CouldntStartPurchase, PTUIDialogManager.BackgroundMode.Blur);
			}
		}
		else
		{
			PTUIDialogManager.QueueDialog(m_CouldntConnectToStore, PTUIDialogManager.BackgroundMode.Blur);
		}
	}

	private void PurchaseEnded(EPurchaseResult result, string message, string transactionId, string receipt, string receiptSignature, string productID)
	{
		PTUIDefaultDialog defaultDialog = PTUIDialogManager.GetDefaultDialog();
		switch (result)
		{
		case EPurchaseResult.Cancelled:
			defaultDialog.SetMessage("STRIAP_PURCHASE_CANCELLED", string.Empty);
			PurchaseUnsuccessful();
			break;
		case EPurchaseResult.Failed:
			defaultDialog.SetMessage("STRIAP_PURCHASE_FAILED", message);
			PurchaseUnsuccessful();
			break;
		case EPurchaseResult.Succeeded:
		{
			PTIAPItem item = PTIAPs.GetInstance().GetItem(productID, false);
			defaultDialog.SetMessage("STRIAP_PURCHASE_SUCCEEDED", item.GetProductTitle());
			PTAudio.GetInstance().PlayUIButtonSound(PTAudio.EUIButtonAudio.HardCurrencySpent);
			// Only the completed callback runs here; the acknowledged one waits for
			// DoEndOfPurchaseFlow.
			if (m_currentPostPurchaseAction != null)
			{
				m_currentPostPurchaseAction.ExecuteCompletedAction();
			}
			GameData.GetInstance().RequestSaveGame();
			break;
		}
		}
		defaultDialog.EnableButtonB("STR_OK");
		PTIAPs.GetInstance().ResetPurchaseListeners();
	}

	private void PurchaseInProg()
	{
	}

	private void PurchaseUnsuccessful()
	{
		// After a cancel or failure, store data is requested again and the action is dropped, so a
		// later DoEndOfPurchaseFlow does nothing.
		PTIAPs.GetInstance().RequestStoreData();
		m_currentPostPurchaseAction = null;
	}

	public void StartAutomaticRestorePurchases()
	{
		m_bRestoreIsAutomated = true;
		StartRestorePurchases();
	}

	public void StartRestorePurchases()
	{
		// flag is true for a restore the user started, and only then are dialogs shown.
		bool flag = !m_bRestoreIsAutomated;
		if (!PTInternet.IsConnected())
		{
			if (flag)
			{
				PTUIDialogManager.QueueDialog(m_NoInternet, PTUIDialogManager.BackgroundMode.Blur);
			}
		}
		else if (PTIAPs.GetInstance().CanPurchase())
		{
			if (PTIAPs.GetInstance().RestoreCompletedTransactions())
			{
				if (flag)
				{
					m_Restoring.SetMessageStringID("STRIAP_CONTACTINGSTORE");
					m_Restoring.DisableButtonB(true);
					PTUIDialogManager.QueueDialog(m_Restoring, PTUIDialogManager.BackgroundMode.Blur);
				}
				// The counters and flags are set only if the store accepted the restore; otherwise
				// Update keeps returning early.
				m_restoredItems = 0;
				m_bRestoreInProgress = true;
				m_bWaitOneFrame = true;
			}
			else if (flag)
			{
				PTUIDialogManager.QueueDialog(m_CouldntConnectToStore, PTUIDialogManager.BackgroundMode.Blur);
			}
		}
		else if (flag)
		{
			PTUIDialogManager.QueueDialog(m_CouldntConnectToStore, PTUIDialogManager.BackgroundMode.Blur);
		}
	}

	private void Update()
	{
		if (!m_bRestoreInProgress)
		{
			return;
		}
		if (m_bWaitOneFrame)
		{
			m_bWaitOneFrame = false;
			return;
		}
		bool flag = !m_bRestoreIsAutomated;
		if (PTIAPs.GetInstance().IsRestoring())
		{
			PTIAPs.ERestoreEvent eEvent = PTIAPs.ERestoreEvent.None;
			PTIAPItem eventItem = null;
			// One restore event is handled per frame, and a frame with no pending event returns
			// here.
			if (!PTIAPs.GetInstance().GetNextRestoreEvent(out eEvent, out eventItem))
			{
				return;
			}
			// The restoring dialog is fetched only for user-started restores; for automated ones
			// pTUIDefaultDialog is null, so each use sits behind flag.
			PTUIDefaultDialog pTUIDefaultDialog = (!flag) ? null : ((PTUIDefaultDialog)m_Restoring.GetDialog());
			switch (eEvent)
			{
			case PTIAPs.ERestoreEvent.ItemFailure:
				if (flag)
				{
					PTUIDialogManager.QueueDialog(m_RestoreItemFail, PTUIDialogManager.BackgroundMode.Blur);
				}
				break;
			case PTIAPs.ERestoreEvent.ItemSuccess:
				// Success notifications are queued for automated restores too.
				CreateRestoreNotification(eventItem.GetProductTitle());
				m_restoredItems++;
				break;
			case PTIAPs.ERestoreEvent.ProcessFailure:
				if (flag)
				{
					m_Restoring.DisableButtonB(false);
					pTUIDefaultDialog.UpdateButtons();
					PTUIDialogManager.QueueDialog(m_RestoreProcessFail, PTUIDialogManager.BackgroundMode.Blur);
				}
				// A process failure ends polling at once, while a process success leaves
				// m_bRestoreInProgress set until the else branch below.
				m_bRestoreInProgress = false;
				break;
			case PTIAPs.ERestoreEvent.ProcessSuccess:
				// A user-started restore ending with zero items shows a nothing-to-restore
				// notification; an automated one shows none.
				if (m_restoredItems == 0 && !m_bRestoreIsAutomated)
				{
					CreateRestoreNotification(GameText.Get("STRIAP_NOTHINGTORESTORE", false));
				}
				if (flag)
				{
					m_Restoring.SetMessageStringID("STRIAP_CONTACTINGSTORECOMPLETED");
					pTUIDefaultDialog.UpdateMessage();
					m_Restoring.DisableButtonB(false);
					pTUIDefaultDialog.UpdateButtons();
				}
				break;
			}
		}
		else if (PTUINotificationManager.GetQueuedNotificationCount() == 0 && !PTUINotificationManager.IsNotificationActive())
		{
			// Once the store stops restoring, the restore still counts as in progress until every
			// queued notification has shown; only then is the automated flag cleared.
			m_bRestoreInProgress = false;
			m_bRestoreIsAutomated = false;
		}
	}

	public bool IsRestorePurchasesInProgress()
	{
		return m_bRestoreInProgress;
	}

	private void CreateRestoreNotification(string productTitle)
	{
		// Takes the "UISimpleNotification" template and queues an entry built from the
		// restore-succeeded text and productTitle.
		UINotificationSimple listedNotification = (UINotificationSimple)PTUINotificationManager.GetListedNotification("UISimpleNotification");
		UISimpleNotificationData entry = new UISimpleNotificationData(listedNotification, GameText.Get("STRIAP_RESTORESUCCEEDEDMESSAGE", false), productTitle);
		PTUINotificationManager.QueueEntry(entry);
	}

	public void PushPostPurchaseAction(PurchaseFlowCompletedFunc purchaseFlowCompletedFunc, PurchaseFlowAcknowledgedFunc purchaseFlowAcknowledgedFunc)
	{
		PushPostPurchaseAction(new PostPurchaseAction(purchaseFlowCompletedFunc, purchaseFlowAcknowledgedFunc));
	}

	public void PushPostPurchaseAction(PostPurchaseAction postPurchaseAction)
	{
		m_postPurchaseActionStack.Push(postPurchaseAction);
		print("PPA Stack at: " + m_postPurchaseActionStack.Count);
	}

	/// <summary>
	/// Drops the top action without running it; an empty stack is left alone.
	/// </summary>
	public void PopPostPurchaseAction()
	{
		print("PPA Stack at: " + m_postPurchaseActionStack.Count);
		if (m_postPurchaseActionStack.Count > 0)
		{
			m_postPurchaseActionStack.Pop();
		}
	}

	public void ClearPostPurchaseActionStack()
	{
		m_postPurchaseActionStack.Clear();
	}

	/// <summary>
	/// The field is cleared before the callback runs, so a callback that calls this method again
	/// does not rerun the action.
	/// </summary>
	public void DoEndOfPurchaseFlow()
	{
		if (m_currentPostPurchaseAction != null)
		{
			PostPurchaseAction currentPostPurchaseAction = m_currentPostPurchaseAction;
			m_currentPostPurchaseAction = null;
			currentPostPurchaseAction.ExecuteAcknowledgeAction();
		}
	}
}
