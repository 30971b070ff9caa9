using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Shop screen for the valor currency bundles, with one panel per available bundle.
/// </summary>
public class UIScreen_MultiplayerIAPs : UIFrontEndScreen
{
	[SerializeField]
	List<UIShopPanel>				m_itemPanels = new List<UIShopPanel>();

	public UIScreen_MultiplayerIAPs()
	{
	}

	// Use this for initialization
	public override void Enter()
	{	
		base.Enter();

		// Get the items
		List<FB_IAPItem> items = GameData.GetInstance().IAPCollection.GetCurrentAvailableIAPList( FB_IAPItem.IAPType.ValorBundle);

		// If our item panel isn't synced to the content, close the screen.
		if( m_itemPanels.Count == 0 || m_itemPanels.Count != items.Count )
		{
			PTUIScreenManager.GoBackToPreviousScreen(PTUIScreenActivate.Normal);
		}
		else
		{
			// Generate the multiplayer sale.
			if(GameData.GetInstance().GetMultiplayerData().ValorIAPSaleWasPreviouslyGenerated == false)
			{
				IAPSaleManager.GetInstance().GenerateMultiplayerIAPSale();
				GameData.GetInstance().GetMultiplayerData().ValorIAPSaleWasPreviouslyGenerated = true;
			}

			// Setup the item panels.
			for( int i = 0; i < m_itemPanels.Count; i++ )
			{
				UIShopPanel panel = m_itemPanels[i];
				panel.SetUp( items[i]);
			}
		}

		
	}

	// Update is called once per frame
	public override void Process( float fTimeStep )
	{
		base.Process(fTimeStep);
	}

	public override void Exit()
	{
		base.Exit();
	}

	public void GoToMultiplayerStorePage()
	{
		// Captured before navigating, because GoToShopMultiplayer changes the screen history. Back
		// from the shop then skips this screen.
		string prevScreenName = PTUIScreenManager.GetInstance().GetPreviousScreenName();
		
		UIActions.GetInstance().GoToShopMultiplayer();
		PTUIScreenManager.GetInstance().SetBackScreen ("Shop", prevScreenName );
	}
}
