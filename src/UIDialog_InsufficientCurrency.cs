/*
 * Shows the player one or two currency packs that would cover a purchase they can't afford, or a
 * warning in their place. PopulatePanels must run before Open: it stores the previous dialog and
 * the post-purchase callbacks, and Open pushes those callbacks onto UIPurchaseHelper's stack.
 * Leaving through CloseWithoutMakingPurchase either queues the previous dialog again and clears
 * that whole stack, or pops only the entry this dialog pushed. Close then forgets both stored
 * fields, so the dialog holds no state between uses.
 */
using UnityEngine;


/// <summary>
/// Dialog will pop-up when the player cant afford some expense
/// </summary>
internal class UIDialog_InsufficientCurrency
	: PTUIDialogBase
{
    [SerializeField]
	private UIShopPanel                     	m_panel01;
    [SerializeField]
    private UIShopPanel                     	m_panel02;
    [SerializeField]
    private DrateLinMeshPro                   	m_warningText;
    [SerializeField]
    private GameObject                      	m_shopButton;

    /// <summary>
    /// Dialog that was hidden to show this one; when set, closing without buying queues it again.
    /// </summary>
    private PTUIDialogBase                      m_previousDialog = null;
    /// <summary>
    /// Built in PopulatePanels and pushed in Open; nulled whenever there is nothing to buy, so Open
    /// then pushes nothing.
    /// </summary>
    private UIPurchaseHelper.PostPurchaseAction m_postPurchaseAction = null;

    public void PopulatePanels(
        ECurrencyType                             type,
        int                                       costOfPurchase,
        UIPurchaseHelper.PurchaseFlowCompletedFunc purchaseFlowCompletedFunc,
        UIPurchaseHelper.PurchaseFlowAcknowledgedFunc purchaseFlowAcknowledgedFunc,
        PTUIDialogBase                      previousDialog )
    {
        // Offline, no callbacks or previous dialog are stored, and OnItemsUnavailable shows the
        // offline message.
        if( PTInternet.IsConnected() == true )
        {
            m_postPurchaseAction = new UIPurchaseHelper.PostPurchaseAction( purchaseFlowCompletedFunc, purchaseFlowAcknowledgedFunc );
            m_previousDialog = previousDialog;

            FB_IAPItem.IAPType purchaseType = FB_IAPItem.IAPType.SoftCurrency;
            if( type == ECurrencyType.Hard )
                purchaseType = FB_IAPItem.IAPType.HardCurrency;

            // Amount still missing, e.g. a cost of 500 with 120 held gives 380; packs are compared
            // against this shortfall, not the full cost.
            int difference = costOfPurchase - GameData.GetInstance().GetPlayerData().GetCurrency( type );

            System.Collections.Generic.List<FB_IAPItem> list = GameData.GetInstance().IAPCollection.GetCurrentAvailableIAPList( purchaseType );
            if( list != null && list.Count > 0 )
            {
                FB_IAPItem iapItem01 = null;
                FB_IAPItem iapItem02 = null;
                int i = 0;
                // Picks the first pack in list order whose amount covers the shortfall; i is kept
                // after the loop so the second pack can be located from it.
                for( ; i < list.Count; ++i )
                {
                    int amount = 0;
                    if( type == ECurrencyType.Soft )
                        amount = list[i].SoftCurrency;
                    else
                        amount = list[i].HardCurrency;

                    // A shortfall of zero or less lets the very first pack match.
                    if( amount >= difference )
                    {
                        iapItem01 = list[i];
                        break;
                    }
                }

                // Packs exist but none covers the shortfall: the warning and the shop button are
                // shown instead of any pack.
                if( iapItem01 == null )
                {
                    m_warningText.text = GameText.Get( "STRDLG_PURCHASE_WARNING" );
                    m_warningText.gameObject.SetActive( true );
                    m_shopButton.SetActive( true );
                    m_panel01.gameObject.SetActive( false );
                    m_panel02.gameObject.SetActive( false );
                }
                else
                {
                    // Skip one above the selected item if possible
                    int index = i + 2;
                    // With 5 packs, a first pick at 1 gives index 3; a pick at 3 gives 5, which
                    // falls back to 4; a pick at 4 gives 6, which falls back to 5, still out of
                    // range, so no second panel is shown.
                    if( index >= list.Count )
                    {
                        --index;
                    }

                    // Get the next item for the second panel
                    if( index < list.Count )
                    {
                        iapItem02 = list[index];
                    }

                    m_warningText.gameObject.SetActive( false );
                    m_shopButton.SetActive( false );
                    m_panel01.gameObject.SetActive( true );

                    // Set up panel one
                    UIShopPanel panel01 = m_panel01.GetComponent<UIShopPanel>();
                    panel01.SetUp( iapItem01 );

                    // If there's more than one use this for the second panel
                    if( iapItem02 == null )
                    {
                        m_panel02.gameObject.SetActive( false );
                    }
                    else
                    {
                        m_panel02.gameObject.SetActive( true );

                        // Set up panel two
                        UIShopPanel panel02 = m_panel02.GetComponent<UIShopPanel>();
                        panel02.SetUp( iapItem02 );
                    }
                }
            }
            else
            {
                // Online, but no packs are offered for this currency type.
                OnItemsUnavailable();
            }
        }
        else
        {
            OnItemsUnavailable();
        }
    }

    /// <summary>
    /// Hides both panels and the shop button and shows a message chosen by connectivity; nulling
    /// the post-purchase action keeps Open from pushing anything.
    /// </summary>
    private void OnItemsUnavailable()
    {
        if( PTInternet.IsConnected() == false )
        {
            m_warningText.text = GameText.Get( "STRDLG_INSUFFICIENT_CURRENCY_OFFLINE" );
        }
        else
        {
            m_warningText.text = GameText.Get( "STRIAP_COULDNT_CONNECT" );
        }

        m_warningText.gameObject.SetActive( true );
        m_shopButton.SetActive( false );
        m_panel01.gameObject.SetActive( false );
        m_panel02.gameObject.SetActive( false );
        m_postPurchaseAction = null;
    }

    /// <summary>
    /// Used when the player backs out. A stored previous dialog is queued again and the whole
    /// post-purchase stack is cleared; with none stored, only the entry this dialog pushed in Open
    /// is popped.
    /// </summary>
    public void CloseWithoutMakingPurchase()
    {
        if( m_previousDialog != null )
        {
            // Push the previous dialog and ignore any cleanup code
            PTUIDialogManager.QueueDialog( 
                m_previousDialog, 
                PTUIDialogManager.BackgroundMode.Blur );

            m_previousDialog = null;

            // Clear all other post actions as the above dialog will cover
            // us back up
            UIPurchaseHelper.GetInstance().ClearPostPurchaseActionStack();
        }
        else
        {
            // We didnt get kicked out, so we should pop our stuff
            UIPurchaseHelper.GetInstance().PopPostPurchaseAction();
        }

        Close();
    }

    public override void Close()
    {
        // Clearing both fields means a later Open without a new PopulatePanels pushes nothing.
        m_postPurchaseAction = null;
        m_previousDialog = null;

        base.Close();
    }

	public override void Open()
	{
        // An action exists only when PopulatePanels ran online and found packs.
        if( m_postPurchaseAction != null )
            UIPurchaseHelper.GetInstance().PushPostPurchaseAction( m_postPurchaseAction );

		base.Open();        
    }
}
