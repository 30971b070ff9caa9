/*
 * Fills a deal dialog from an in-app purchase item. It sets the title, banner, price block and
 * item icons, then shows the pack image that matches the item's store ID. The price panel appears
 * only when the item returns a formatted price. The old price comes from the item found under the
 * expired store ID. SetUp creates the icons and Close destroys them, so SetUp must run before
 * Close.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

public class UIDialog_LastChanceDeal : PTUIDefaultDialog
{
	[SerializeField]
	private DrateLinMeshPro m_dealPackText = null;
	[SerializeField]
	private RawImage m_bannerImage = null;
	[SerializeField]
	protected DrateLinMeshPro m_percentageText = null;
	[SerializeField]
	protected DrateLinMeshPro m_newPriceText = null;
	[SerializeField]
	private DrateLinMeshPro m_oldPriceText = null;
	[SerializeField]
	private GameObject m_pricePanel = null;
	
	[SerializeField]
	private GameObject m_itemTemplate = null;
	
	[SerializeField]
	private GameObject[] m_packImages;
	
	/// <summary>
	/// SetUp builds this array and Close destroys its contents, so it is null until SetUp runs.
	/// </summary>
	private GameObject[] m_itemIcons;

	public void SetUp(FB_IAPItem item)
	{
		m_dealPackText.text = item.GetProductTitle();
		m_bannerImage.texture = UIScreen_Deal.GetBannerTexture(item);
		String price = item.GetProductFormattedPrice();
		if (price != null)
		{
			m_pricePanel.SetActive(true);
			m_percentageText.text = String.Format(GameText.Get("STR_SHOP_PERCENTAGE_SAVE", false), item.GetSavePercentage());
			m_newPriceText.text = price;
			
			// If no item is found under StoreConnectIDExpired, the old price text keeps whatever
			// it showed before.
			FB_IAPItem oldItem = (FB_IAPItem)PTIAPs.GetInstance().GetItem(item.StoreConnectIDExpired, false);
			if (oldItem != null)
			{
				m_oldPriceText.text = oldItem.GetProductFormattedPrice();
			}
		}
		else
		{
			m_pricePanel.SetActive(false);
		}
		
		m_itemIcons = UIScreen_Deal.CreateItemIcons(item, m_itemTemplate);
		
		// Hides every pack image first so that at most one is visible. A store ID with no matching
		// case leaves them all hidden.
		for(int i = 0; i < m_packImages.Length; i++)
		{
			m_packImages[i].SetActive(false);
		}
		// Each store ID maps to a fixed index, up to 10, so m_packImages needs at least 11 entries
		// in this order.
		switch(item.StoreConnectID)
		{
		case "W40kFreeBlade_Pack_Starter":
		case "W40kFreeBlade_Pack_Starter_B":
			m_packImages[0].SetActive(true);
			break;
		case "W40kFreeBlade_Pack_TarnisianHero":
			m_packImages[1].SetActive(true);
			break;

		case "W40kFreeBlade_Pack_HeroicKnight":
			m_packImages[2].SetActive(true);
			break;
		case "W40kFreeBlade_Pack_LegendaryKnight":
			m_packImages[3].SetActive(true);
			break;
		case "W40kFreeBlade_Pack_ReadyForWar":
			m_packImages[4].SetActive(true);
			break;
		case "W40kFreeBlade_Pack_Warpbane":
			m_packImages[5].SetActive(true);
			break;
		case "W40kFreeBlade_Pack_Warpspite":
			m_packImages[6].SetActive(true);
			break;
		case "W40kFreeBlade_Pack_Thunderstrike":
			m_packImages[7].SetActive(true);
			break;
        case "W40kFreeBlade_Pack_Daemonslayers_Hoard":
            m_packImages[8].SetActive(true);
            break;
        case "W40kFreeBlade_Pack_Heavenly_Lightning":
            m_packImages[9].SetActive(true);
            break;
        case "pack_weapon_graviton_base":
            m_packImages[10].SetActive(true);
            break;
		}
	}
	
	public override void Close()
	{
		// Destroys each icon that SetUp created and clears its slot before the base dialog closes.
		for (int i = 0; i < m_itemIcons.Length; ++i)
		{
			Destroy(m_itemIcons[i]);
			m_itemIcons[i] = null;
		}
		base.Close();
	}
}
