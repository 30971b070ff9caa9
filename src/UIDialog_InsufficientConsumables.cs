/*
 * A dialog that offers packs to buy for a consumable the player lacks. PopulatePanels scans the
 * current boost purchase list, takes the bundle-type item and the first two single packs that
 * contain the consumable, orders those two by amount, and fills three shop panels and a
 * description label. Purchase queues the stored completion callbacks with the purchase helper,
 * then either spends in-game currency or goes straight to the shop purchase. Open clears the
 * helper's action stack before opening.
 */
using UnityEngine;
using System.Collections.Generic;

public class UIDialog_InsufficientConsumables : PTUIDialogBase
{
	[SerializeField] UIShopPanel m_panel01;
	[SerializeField] UIShopPanel m_panel02;
	[SerializeField] UIShopPanel m_panel03;
	[SerializeField] protected DrateLinMeshPro m_InfoLabel = null;

	FB_IAPItem m_selectedItem;
	UIPurchaseHelper.PurchaseFlowCompletedFunc m_purchaseCompletedAction;
	UIPurchaseHelper.PurchaseFlowAcknowledgedFunc m_purchaseAcknowledgedFunction;

	public void PopulatePanels(EConsumable type, UIPurchaseHelper.PurchaseFlowCompletedFunc purchaseCompletedAction, UIPurchaseHelper.PurchaseFlowAcknowledgedFunc purchaseAcknowledgedFunction)
	{
		m_purchaseCompletedAction = purchaseCompletedAction;
		m_purchaseAcknowledgedFunction = purchaseAcknowledgedFunction; 

		List<FB_IAPItem> iapList = GameData.GetInstance().IAPCollection.GetCurrentIAPList(FB_IAPItem.IAPType.Boost | FB_IAPItem.IAPType.BoostBundle);
		FB_IAPItem lowBundle = null;
		FB_IAPItem highBundle = null;
		FB_IAPItem mainBundle = null;

		// Find the 2 bundles that gives this consumble and put them in order of cheapest first
		for (int i = 0;i<iapList.Count;i++)
		{
			// A later BoostBundle item replaces an earlier one, so the last in the list wins; for
			// single packs, only the first two matches are kept.
			if (iapList[i].Type == FB_IAPItem.IAPType.BoostBundle)
			{
				mainBundle = iapList[i];
			}
			else
			{
				if (iapList[i].GetConsumableCount(type) > 0)
				{
					if (lowBundle == null)
					{
						lowBundle = iapList[i];
					}
					else if (highBundle == null)
					{
						highBundle = iapList[i];
					}
				}
			}
		}

		// The swap puts the pack with fewer of this consumable on panel 1; for example, counts of
		// 10 then 3 end up as 3 then 10.
		if (lowBundle.GetConsumableCount(type) > highBundle.GetConsumableCount(type))
		{
			FB_IAPItem temp = lowBundle;
			lowBundle = highBundle;
			highBundle = temp;
		}

        if ( PTInternet.IsConnected() )
        {            
		    // If we have the bronze bundle
		    m_panel03.SetUp(mainBundle);
		    m_panel03.gameObject.SetActive(true);
        }
        else
        {
            // Offline, the bundle panel is hidden and not set up.
            m_panel03.gameObject.SetActive(false);
        }

		// Setup the lower bundle in panel 1 even though the consumables appear 2nd left a the UI is arranged this way left to right bronze, gold, silver.
		m_panel01.SetUp(lowBundle);
		m_panel02.SetUp(highBundle);

		// The description follows the first nonzero boost field of the smaller pack, checked in
		// this order; if all of them are zero, the label keeps its previous text.
		if (lowBundle.BoostCurrency > 0)
		{
			m_InfoLabel.text = GameText.Get("STR_CONSUMABLE_DESC_BOOSTCURRENCY");
		}
		else if (lowBundle.BoostKnight > 0)
		{
			m_InfoLabel.text = GameText.Get("STR_CONSUMABLE_DESC_BOOSTKNIGHT");
		}
		else if (lowBundle.BoostLoot > 0)
		{
			m_InfoLabel.text = GameText.Get("STR_CONSUMABLE_DESC_BOOSTLOOT");
		}
		else if (lowBundle.BoostXP > 0)
		{
			m_InfoLabel.text = GameText.Get("STR_CONSUMABLE_DESC_BOOSTXP");
		}
		else if (lowBundle.Revives > 0)
		{
			m_InfoLabel.text = GameText.Get("STR_CONSUMABLE_DESC_REVIVE");
		}
	}

	public void Purchase(UIShopPanel pack)
	{
		// The callbacks are queued before either purchase path starts.
		UIPurchaseHelper.GetInstance().PushPostPurchaseAction(m_purchaseCompletedAction, m_purchaseAcknowledgedFunction);
		m_selectedItem = pack.GetIAPItem();
		if (m_selectedItem.InGamePurchase)
		{
			string strName = GameText.Get(m_selectedItem.PackName);
			// PurchaseAcknowledged is passed as a callback; when it is called, it leads to the
			// same ShopPurchase call as the real-money path.
			UIActions.GetInstance().SpendCurrency(strName, false, m_selectedItem.InGameCurrencyCostType, m_selectedItem.InGameCurrencyCost, null, PurchaseAcknowledged, true, false, false, false, false);
		}
		else
		{
			PurchaseConsumables();
		}
	}

	void PurchaseConsumables()
	{
		UIActions.GetInstance().ShopPurchase(m_selectedItem);
	}

	public void PurchaseAcknowledged()
	{
		PurchaseConsumables();
	}

	public override void Open()
	{
		// Clearing before base.Open drops any post-purchase actions left over from earlier.
		UIPurchaseHelper.GetInstance().ClearPostPurchaseActionStack();
		base.Open();
	}

	public void CloseWithoutMakingPurchase()
	{
		Close();
	}

}
