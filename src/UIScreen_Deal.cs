/*
 * Fills a full-screen offer view for one in-app pack and handles buying, viewing details and
 * leaving it. Enter picks the pack: a last-chance deal stored by the static SetLastChanceDeal, or
 * else the pack manager's current deal. It then fills the title, banner, pack art, reward counts,
 * prices, item icons and countdown. Update keeps the countdown in step with the stored item. Exit
 * destroys the icons Enter created and clears the static last-chance state. Purchase, PurchasePack
 * and ViewDetails all act on the item Enter stored, so they depend on Enter having run first.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIScreen_Deal : UIFrontEndScreen
{
	[SerializeField]
	private DrateLinMeshPro m_title;
	[SerializeField]
	private UIShopPackPanel m_packPanel;

	[SerializeField]
	private GameObject m_defaultLayout;
	[SerializeField]
	private GameObject m_lastChanceLayout;

	[SerializeField]
	RawImage m_bannerImage;
	[SerializeField]
	GameObject[] m_packImages;

	[SerializeField]
	DrateLinMeshPro m_revives;
	[SerializeField]
	protected DrateLinMeshPro m_vipTokens;
	[SerializeField]
	GameObject[] m_vipTokensImages;
	[SerializeField]
	GameObject[] m_reviveImages;
	[SerializeField]
	DrateLinMeshPro m_currency;
	[SerializeField]
	GameObject m_softCurrencyIcon;
	[SerializeField]
	GameObject m_hardCurrencyIcon;
	[SerializeField]
	protected DrateLinMeshPro m_percentageText;
	[SerializeField]
	protected DrateLinMeshPro m_newPriceText;
	[SerializeField]
	DrateLinMeshPro m_oldPriceText;
	[SerializeField]
	DrateLinMeshPro m_itemsCount;
	[SerializeField]
	DrateLinMeshPro m_itemsCountAndLivery;
	[SerializeField]
	GameObject m_itemTemplate;
	[SerializeField]
	UINavButtonTimer m_timer;
	[SerializeField]
	GameObject m_pricePanel;
	[SerializeField]
	PTUIDialogDefinition m_dialogDef;

	/// <summary>
	/// Static, so it survives across screen instances. SetLastChanceDeal writes it before the
	/// screen opens, Enter reads it to choose last-chance mode, and Exit resets it to null.
	/// </summary>
	static FB_IAPItem s_lastChanceDeal = null;
	/// <summary>
	/// Clones made by CreateItemIcons in Enter. This screen owns them, and Exit destroys them.
	/// </summary>
	GameObject[] m_itemIcons = null;
	/// <summary>
	/// The pack shown by the last Enter. Update, Purchase, ViewDetails and ExitDealScreen all read
	/// it.
	/// </summary>
	FB_IAPItem m_IAPItem = null;

	public override void Enter()
	{
		FB_IAPItem item = null;

		if (s_testMode && string.IsNullOrEmpty(s_lastChanceDeal.StoreConnectIDExpired))
		{
			// Test lightning offer popup, when Apple prompts us to change Homepage Recommendation Pack. (from _Expired version to the real version)
			int iExpire = s_lastChanceDeal.StoreConnectID.IndexOf("_Expired");
			if (iExpire >= 0)
			{
				// Removes the last eight characters, the length of "_Expired". For example, an ID
				// ending in "X_Expired" is looked up as "X", and the deal is replaced by that
				// item.
				string realName = s_lastChanceDeal.StoreConnectID.Substring(0, s_lastChanceDeal.StoreConnectID.Length - 8);
				s_lastChanceDeal = (FB_IAPItem)PTIAPs.GetInstance().GetItem(realName, false);
			}
		}

		if (s_lastChanceDeal != null)
		{
            m_title.text = GameText.Get("STR_SHOP_LAST_CHANCE_TO_BUY");
			item = s_lastChanceDeal;
		}
		else
		{
            m_title.text = GameText.Get("STR_SHOP_LIMITED_TIME_OFFER");
			item = IAPPackManager.GetCurrentPackDeal();
		}

		// With no deal to show, the screen backs out before touching any UI. In that case the shop
		// button is not disabled, which Exit would otherwise undo.
		if (item == null)
		{
			UIActions.GetInstance().GoToPreviousScreen();
			return;
		}

		if (item != null)
			item.ApplyItemLevelScaling();

		// Every pack image is hidden first, and then the switch turns on at most one. The indices
		// must match the inspector order of m_packImages. A store ID not listed leaves all of them
		// hidden.
		foreach (var packImage in m_packImages)
			packImage.SetActive(false);

		// Set up the pack image.
		switch (item.StoreConnectID)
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
		}

		// Returns null for IDs that GetBannerTexture does not list, which leaves the banner
		// without a texture.
		m_bannerImage.texture = GetBannerTexture(item);

		// Set the panel's content.
		m_revives.text = item.Revives.ToString();
        m_vipTokens.text = GameText.GetVIPColorString() + item.VIPTokens;

		// Hard currency takes priority over soft. If both are zero, neither branch runs, and the
		// icons and text keep whatever state they already had.
		if (item.HardCurrency > 0)
		{
			m_softCurrencyIcon.SetActive(false);
			m_hardCurrencyIcon.SetActive(true);

			m_currency.text = GameText.GetCurrencyString(ECurrencyType.Hard, item.HardCurrency);
		}
		else if (item.SoftCurrency > 0)
		{
			m_softCurrencyIcon.SetActive(true);
			m_hardCurrencyIcon.SetActive(false);

			m_currency.text = GameText.GetCurrencyString(ECurrencyType.Soft, item.SoftCurrency);
		}

		foreach (var vipTokensImage in m_vipTokensImages)
			vipTokensImage.SetActive(false);

		// Picks a token artwork tier by count. For example, 7 tokens fails the 3, 5 and 6 checks
		// and passes the 8 check, so index 3 is shown. More than 20 tokens leaves every token
		// image hidden.
		if (item.VIPTokens <= 3)
			m_vipTokensImages[0].SetActive(true);
		else if (item.VIPTokens <= 5)
			m_vipTokensImages[1].SetActive(true);
		else if (item.VIPTokens <= 6)
			m_vipTokensImages[2].SetActive(true);
		else if (item.VIPTokens <= 8)
			m_vipTokensImages[3].SetActive(true);
		else if (item.VIPTokens <= 12)
			m_vipTokensImages[4].SetActive(true);
		else if (item.VIPTokens <= 20)
			m_vipTokensImages[5].SetActive(true);

		foreach (var reviveImage in m_reviveImages)
			reviveImage.SetActive(false);

		// Only two revive artwork tiers exist. For example, 10 revives shows index 0 and 11 shows
		// index 1.
		if (item.Revives <= 10)
			m_reviveImages[0].SetActive(true);
		else
			m_reviveImages[1].SetActive(true);

		// Set pricing.
		string packFormattedPrice = item.GetProductFormattedPrice();

		// A null formatted price hides the whole price panel, including the saving percentage and
		// the old price.
		if (packFormattedPrice != null)
		{
			m_pricePanel.SetActive(true);
            m_percentageText.text = string.Format(GameText.Get("STR_SHOP_PERCENTAGE_SAVE"), item.GetSavePercentage());
			m_newPriceText.text = packFormattedPrice;

			// The old price comes from the item registered under the pack's expired ID. If no such
			// item is found, m_oldPriceText keeps its previous text.
			FB_IAPItem oldFBItem = (FB_IAPItem)PTIAPs.GetInstance().GetItem(item.StoreConnectIDExpired, false);

			if (oldFBItem != null)
				m_oldPriceText.text = oldFBItem.GetProductFormattedPrice();
		}
		else
			m_pricePanel.SetActive(false);

		// Setup the items.
		if (item.Items.Count > 0)
		{
			// The livery and non-livery variants share the same count string and differ only in
			// which text object shows it. Exactly one of the two is made active.
			if (IsContainsLivery(item))
			{
				m_itemsCount.gameObject.SetActive(false);
				m_itemsCountAndLivery.gameObject.SetActive(true);
				m_itemsCountAndLivery.text = UIShopPackPanel.GetItemsCountString(item);
			}
			else
			{
				m_itemsCount.gameObject.SetActive(true);
				m_itemsCountAndLivery.gameObject.SetActive(false);
				m_itemsCount.text = UIShopPackPanel.GetItemsCountString(item);
			}
		}
		else
		{
			m_itemsCount.gameObject.SetActive(false);
			m_itemsCountAndLivery.gameObject.SetActive(false);
		}

		// The returned array is kept so that Exit can destroy these clones when the screen closes.
		m_itemIcons = CreateItemIcons(item, m_itemTemplate);
		
		// Seeds the countdown right away. Update then refreshes it every frame with the same
		// arguments.
		m_timer.SetState(true, item.GetLeftExpiryTime(), true, false);
		m_IAPItem = item;

		// The shop button stays disabled while this screen is open, and Exit enables it again.
		UICurrencyBar.GetInstance().SetShopButtonEnabled(false);
	}

	public override void Exit()
	{
		// The currency bar is null-checked here, unlike in Enter, so Exit does not fail when the
		// bar no longer exists.
		if (null != UICurrencyBar.GetInstance())
		{
			UICurrencyBar.GetInstance().SetShopButtonEnabled(true);
		}

		if (m_itemIcons != null)
		{
			for (int i = 0; i < m_itemIcons.Length; i++)
			{
				if (null != m_itemIcons[i])
				{
					// Each slot is set to null after Destroy, so a second Exit without a new Enter
					// skips the already-destroyed icons.
					Destroy(m_itemIcons[i]);
					m_itemIcons[i] = null;
				}
			}
		}

		// Clearing the local state and the pack manager's last-chance deal means the next Enter
		// falls back to the current pack deal.
		s_testMode			= false;
		s_lastChanceDeal	= null;
		IAPPackManager.ClearLastChanceDeal();
	}

	void Update()
	{
		// Recomputes the remaining expiry time every frame so the countdown ticks down while the
		// screen is open.
		if (m_IAPItem != null)
			m_timer.SetState(true, m_IAPItem.GetLeftExpiryTime(), true, false);
	}

	public void PurchaseSuccessful()
	{
		// Registered by Purchase as the post-purchase action, so a completed purchase takes the
		// player back a screen.
		PTUIScreenManager.GoBackToPreviousScreen();
	}

	/// <summary>
	/// The argument is ignored and the item from Enter is bought. The method has this signature so
	/// it can be handed to the details dialog's SetPurchaseFunction.
	/// </summary>
	public void PurchasePack(FB_IAPItem item)
	{
		Purchase();
	}

	public void Purchase()
	{
		// The purchase starts only if the inventory limit check passes. Otherwise the
		// inventory-cap dialog is shown with the current limit status.
		bool bPassedLimitation = GameData.GetInstance().GetInventory().UpdateAndCheckLimitStatus(Inventory.LimitStatus.UltraHard);

		if (bPassedLimitation)
		{
			// The success callback is pushed before ShopPurchase begins, so it is already
			// registered when the purchase completes.
			UIPurchaseHelper.GetInstance().PushPostPurchaseAction(null, PurchaseSuccessful);// +BackScreen and GoTo main menu.
			UIActions.GetInstance().ShopPurchase(m_IAPItem);
		}
		else
		{
			UIActions.GetInstance().ThrowInventoryCapDialog(GameData.GetInstance().GetInventory().GetLimitStatus());
		}
	}

	public void ViewDetails()
	{
		UIDialog_ShopPackDetails dialog = (UIDialog_ShopPackDetails)PTUIDialogManager.GetListedDialog("UIDialog_ShopPackDetails");
		// The dialog is queued first and then set up with the stored item and the purchase
		// callback.
		PTUIDialogManager.QueueDialog(dialog, PTUIDialogManager.BackgroundMode.Blur, 0f);
		dialog.SetUp(m_IAPItem);
		dialog.SetPurchaseFunction(PurchasePack);
	}
	/// <summary>
	/// Must run before Enter so that the screen opens in last-chance mode. testMode enables the
	/// expired-ID swap in Enter.
	/// </summary>
	public static void SetLastChanceDeal(FB_IAPItem lastChance, bool testMode = false)
	{
		s_testMode = testMode;

		s_lastChanceDeal = lastChance;
	}

	public void ExitDealScreen()
	{
        // In last-chance mode, leaving opens the last-chance dialog instead of going straight
        // back. The dialog's definition is assigned before it is queued.
        if (s_lastChanceDeal != null)
        {
            UIDialog_LastChanceDeal dialog = (UIDialog_LastChanceDeal)PTUIDialogManager.GetListedDialog("UIDialog_LastChanceDeal");
            dialog.m_definition = m_dialogDef;
            PTUIDialogManager.QueueDialog(dialog, PTUIDialogManager.BackgroundMode.Blur, 0f);
            dialog.SetUp(m_IAPItem);
        }
        else
        {
            UIActions.GetInstance().GoToPreviousScreen();
        }
	}

	private static bool s_testMode = false;

	/// <summary>
	/// Returns true as soon as any unlock is a livery. An item with no unlocks returns false.
	/// </summary>
	public bool IsContainsLivery(FB_IAPItem item)
	{
		for (int i = 0; i < item.Unlocks.Count; ++i)
		{
			if (item.Unlocks[i].IsLivery == true)
				return true;
		}

		return false;
	}

	/// <summary>
	/// Makes one icon per pack item by cloning the template under the template's own parent. The
	/// template is active while it is cloned, so the clones start active, and it is hidden again
	/// afterwards so that only the clones show. The caller owns the returned array.
	/// </summary>
	public static GameObject[] CreateItemIcons(FB_IAPItem IAPItem, GameObject itemTemplate)
	{
		GameObject[] itemIcons = new GameObject[IAPItem.Items.Count];
		itemTemplate.SetActive(true);
		
		Transform itemParent = itemTemplate.transform.parent;
		ItemDatabase itemDatabase = GameData.GetInstance().GetItemGenerator().GetItemDatabase();

		for (int i = 0; i < IAPItem.Items.Count; i++)
		{
			GameObject newItem = UnityEngine.Object.Instantiate(itemTemplate);

			newItem.transform.SetParent(itemParent, false);

			// We have to retain the scaling of the parent. The 'SetParent' above uses 'Concat' to update the child's
			// transform and this ends up overriding any scaling of the parent. Since it a simple 'multiply'
			// we can no force the scaling similar to the iOS implementation.
			newItem.transform.localScale = itemTemplate.transform.localScale;

			// When new Item becomes child of ItemParent, Z Axis has overlapped even they are transformed as same. We reset ItemParent's only transformation, we don't need to set TransformationMatrix for all child.
			Vector3 vPos = newItem.transform.localPosition;
			vPos.z = 0;
			newItem.transform.localPosition = vPos;

			// Clone names are numbered by item index, for example "Item 0" and "Item 1".
			newItem.name = "Item " + i;

			ItemDatabaseItem item = itemDatabase.FindItem(IAPItem.Items[i].ID);
			
			RawImage itemImage = null;
			// Scans only direct children, and if several have a RawImage, the last one found is
			// used.
			foreach (Transform child in newItem.transform)
			{
				RawImage childImg = child.GetComponent<RawImage>();
				if (childImg != null)
				{
					itemImage = childImg;
				}
			}

			// An item missing from the database is treated as Debug quality.
			// GetInventoryItemTexture has no case for Debug, so it returns null.
			itemImage.texture = GetInventoryItemTexture(IAPItem.Items[i].ItemSubType, item == null ? ItemQuality.Debug : item.GetDefaultQuality());

			itemIcons[i] = newItem;
		}

		itemTemplate.SetActive(false);
		return itemIcons;
	}

	/// <summary>
	/// Maps a sub-type and quality to an icon loaded by path from Resources. Only Masterwork and
	/// Artifact can produce a texture, and many pairs have none and return null. For example,
	/// Chainsword with Artifact loads "Offer_Assets/Legendary_Chainsaw", while Carapace with
	/// Artifact returns null.
	/// </summary>
	public static Texture2D GetInventoryItemTexture(ItemSubType itemSubType, ItemQuality itemQuality)
	{
        Texture2D itemTexture = null;
		switch (itemSubType)
		{
		case ItemSubType.AutoCannon:
			break;
		case ItemSubType.BattleCannon:
			{
				switch (itemQuality)
				{
				case ItemQuality.Masterwork:
					itemTexture = Resources.Load<Texture2D>("Offer_Assets/Epic_Battlecannon_Icon");
					break;
				case ItemQuality.Artifact:
					itemTexture = Resources.Load<Texture2D>("Offer_Assets/Legendary_Battlecannon");
					break;
				}
			}
			break;
		case ItemSubType.Carapace:
			{
				switch (itemQuality)
				{
				case ItemQuality.Masterwork:
					itemTexture = Resources.Load<Texture2D>("Offer_Assets/Epic_Carapace_icon");
					break;
				case ItemQuality.Artifact:
					break;
				}
			}
			break;
		case ItemSubType.Chainsword:
			{
				switch (itemQuality)
				{
				case ItemQuality.Masterwork:
					itemTexture = Resources.Load<Texture2D>("Offer_Assets/Epic_Chainsaw");
						
					break;
				case ItemQuality.Artifact:
					itemTexture = Resources.Load<Texture2D>("Offer_Assets/Legendary_Chainsaw");
					break;
				}
			}
			break;
		case ItemSubType.PowerFist:
			{
				switch (itemQuality)
				{
				case ItemQuality.Masterwork:
					itemTexture = Resources.Load<Texture2D>("Offer_Assets/Epic_PowerFist");
					break;
				case ItemQuality.Artifact:
					itemTexture = Resources.Load<Texture2D>("Offer_Assets/Legendary_PowerFist");
					break;
				}
			}
			break;
		case ItemSubType.LightningCannon:
			{
				switch (itemQuality)
				{
				case ItemQuality.Artifact:
					itemTexture = Resources.Load<Texture2D>("Offer_Assets/Legendary_Lightningcannon");
					break;
				}
			}
			break;
		case ItemSubType.Chest:
			{
				switch (itemQuality)
				{
				case ItemQuality.Masterwork:
					itemTexture = Resources.Load<Texture2D>("Offer_Assets/Epic_Chestplate_icon");
					break;
				case ItemQuality.Artifact:
					break;
				}
			}
			break;
		case ItemSubType.GatlingCannon:
			{
				switch (itemQuality)
				{
				case ItemQuality.Masterwork:
					itemTexture = Resources.Load<Texture2D>("Offer_Assets/Epic_Minigun");
					break;
				case ItemQuality.Artifact:
					itemTexture = Resources.Load<Texture2D>("Offer_Assets/Legendary_Minigun");
					break;
				}
			}
			break;
		case ItemSubType.Helm:
			{
				switch (itemQuality)
				{
				case ItemQuality.Masterwork:
					itemTexture = Resources.Load<Texture2D>("Offer_Assets/Epic_Faceplate_Icon");
					break;
				case ItemQuality.Artifact:
					itemTexture = Resources.Load<Texture2D>("Offer_Assets/LegndaryThermal_helmet");
					break;
				}
			}
			break;
		case ItemSubType.Legs:
			{
				switch (itemQuality)
				{
				case ItemQuality.Masterwork:
					itemTexture = Resources.Load<Texture2D>("Offer_Assets/Epic_Legplates_Icon");
					break;
				case ItemQuality.Artifact:
					break;
				}
			}
			break;
		case ItemSubType.Melta:
			{
				switch (itemQuality)
				{
				case ItemQuality.Masterwork:
					itemTexture = Resources.Load<Texture2D>("Offer_Assets/Epic_Melta");
					break;
				case ItemQuality.Artifact:
					break;
				}
			}
			break;
		case ItemSubType.MissileLauncher:
			{
				switch (itemQuality)
				{
				case ItemQuality.Masterwork:
					itemTexture = Resources.Load<Texture2D>("Offer_Assets/Epic_Missile_icon");
					break;
				case ItemQuality.Artifact:
					break;
				}
			}
			break;
		case ItemSubType.Pauldrons:
			{
				switch (itemQuality)
				{
				case ItemQuality.Masterwork:
					itemTexture = Resources.Load<Texture2D>("Offer_Assets/Epic_Pauldrons_icon");
					break;
				case ItemQuality.Artifact:
					break;
				}
			}
			break;
		case ItemSubType.RocketLauncher:
			{
				switch (itemQuality)
				{
				case ItemQuality.Masterwork:
					itemTexture = Resources.Load<Texture2D>("Offer_Assets/Epic_Rockets_Icon");
					break;
				case ItemQuality.Artifact:
					break;
				}
			}
			break;
		case ItemSubType.Shield:
			break;
		case ItemSubType.Stubber:
			{
				switch (itemQuality)
				{
				case ItemQuality.Masterwork:
					break;
				case ItemQuality.Artifact:
					itemTexture = Resources.Load<Texture2D>("Offer_Assets/Legendary_Stubber");
					break;
				}
			}
			break;
		case ItemSubType.ThermalCannon:
			{
				switch (itemQuality)
				{
				case ItemQuality.Masterwork:
					itemTexture = Resources.Load<Texture2D>("Offer_Assets/Epic_Thermalcannon");
					break;
				case ItemQuality.Artifact:
					itemTexture = Resources.Load<Texture2D>("Offer_Assets/Legendary_Thermal_Cannon");
					break;
				}
			}
			break;
		case ItemSubType.Graviton:
			{
				switch (itemQuality)
				{
				case ItemQuality.Masterwork:
					break;
				case ItemQuality.Artifact:
					itemTexture = Resources.Load<Texture2D>("Offer_Assets/Legendary_Graviton");
					break;
				}
			}
			break;
		}

		return itemTexture;
	}

	/// <summary>
	/// Several packs share one banner. For example, TarnisianHero, ReadyForWar, Warpbane and
	/// Warpspite all load the purple banner. Any store ID not listed returns null.
	/// </summary>
	public static Texture2D GetBannerTexture(FB_IAPItem item)
	{
		switch (item.StoreConnectID)
		{
			case "W40kFreeBlade_Pack_Starter":
			case "W40kFreeBlade_Pack_Starter_B":
				return Resources.Load<Texture2D>("Offer_Assets/Starter_pack_Banner");
			case "W40kFreeBlade_Pack_TarnisianHero":
				return Resources.Load<Texture2D>("Offer_Assets/Purple_quality_banner");
			case "W40kFreeBlade_Pack_HeroicKnight":
				return Resources.Load<Texture2D>("Offer_Assets/Orange_quality_banner");
			case "W40kFreeBlade_Pack_LegendaryKnight":
				return Resources.Load<Texture2D>("Offer_Assets/Orange_quality_banner");
			case "W40kFreeBlade_Pack_ReadyForWar":
				return Resources.Load<Texture2D>("Offer_Assets/Purple_quality_banner");
			case "W40kFreeBlade_Pack_Warpbane":
				return Resources.Load<Texture2D>("Offer_Assets/Purple_quality_banner");
			case "W40kFreeBlade_Pack_Warpspite":
				return Resources.Load<Texture2D>("Offer_Assets/Purple_quality_banner");
			case "W40kFreeBlade_Pack_Thunderstrike":
				return Resources.Load<Texture2D>("Offer_Assets/Thunderstrike_pack_Banner");
			case "W40kFreeBlade_Pack_Daemonslayers_Hoard":
				return Resources.Load<Texture2D>("Offer_Assets/Daemonslayers_Hoard_pack_Banner");
			case "W40kFreeBlade_Pack_Heavenly_Lightning":
				return Resources.Load<Texture2D>("Offer_Assets/Heavenly_Lightning_pack_Banner");
		}
		return null;
	}
}
