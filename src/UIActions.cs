using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// The actions the menus share: moving between screens, the shop and inventory-cap flows, spending
/// in-game currency, and the sound and text settings. Its object is made on first use and lives
/// across scenes.
/// </summary>
public class UIActions : MonoBehaviour
{
	/// <summary>
	/// How SpendCurrency runs the spend.
	/// </summary>
	public class SpendCurrencyOptions
	{
		// The cost is not added to the confirmation message (the message already names it).
		public bool dontAppendCost = false;
		// The caller takes the currency itself; only affordability is checked.
		public bool dontDeductCurrency = false;
		// Confirm even a spend that holds no hard currency.
		public bool forceConfirmation = false;
		// Called after the success handler, once the spend is done.
		public UIPurchaseHelper.PurchaseFlowAcknowledgedFunc purchaseAcknowledgedFunc = null;
	}

	/// <summary>
	/// Listed dialog definitions these flows show: the spend confirmation (button A confirms,
	/// button B cancels) and the inventory cap warning for each limit status, which is named
	/// after the status (button A scraps the worst items).
	/// </summary>
	private const string k_spendConfirmDialogDef = "DialogDef_SpendCurrency";
	private const string k_inventoryCapDialogDefPrefix = "DialogDef_InventoryCap_";
	private const string k_insufficientCurrencyDialog = "UIDialog_InsufficientCurrency";

	private static UIActions s_instance = null;
	private static Action<bool> s_scrapWorstItemsCallback = null;

	private WargearScreenMode m_wargearScreenMode = WargearScreenMode.Normal;
	private CustomiseScreenMode m_customiseScreenMode = CustomiseScreenMode.Normal;
	private string m_screenPriorToShop = string.Empty;
	private string m_screenPriorToVIP = string.Empty;
	private string m_delayedGoToScreenID = string.Empty;
	private Inventory.LimitStatus m_lastLimitStatus = Inventory.LimitStatus.OK;

	[SerializeField]
	private string m_faqURL = string.Empty;

	public static UIActions GetInstance()
	{
		if (s_instance == null)
		{
			GameObject oNewGameObject = new GameObject("[UIActions]");
			DontDestroyOnLoad(oNewGameObject);
			s_instance = oNewGameObject.AddComponent<UIActions>();
		}
		return s_instance;
	}

	/// <summary>
	/// The screen to refresh after ScrapWorstItems; null for none.
	/// </summary>
	public static void SetScrapWorstItemsCallback(Action<bool> callback)
	{
		s_scrapWorstItemsCallback = callback;
	}

	#region Screens

	public void GoToScreen(string strScreenID)
	{
		PTUIScreenManager.ActivateScreen(strScreenID, PTUIScreenActivate.Normal);
	}

	public void GoBackToScreen(string strScreenID)
	{
		PTUIScreenManager.GoBackToScreen(strScreenID, PTUIScreenActivate.Normal);
	}

	/// <summary>
	/// Leaves the VIP and shop screens for the screen they were entered from; other screens go
	/// back through the screen history.
	/// </summary>
	public void GoToPreviousScreen()
	{
		string strCurrent = GetCurrentScreenName();
		if (strCurrent == PTUIScreenManager.VIP_SCREEN_ID && m_screenPriorToVIP != string.Empty)
		{
			GoBackToScreen(m_screenPriorToVIP);
		}
		else if (IsShopScreen(strCurrent) && m_screenPriorToShop != string.Empty)
		{
			GoBackToScreen(m_screenPriorToShop);
		}
		else
		{
			PTUIScreenManager.GoBackToPreviousScreen(PTUIScreenActivate.Normal);
		}
	}

	public void ReEnterScreen()
	{
		PTUIScreenManager.ActivateScreen(GetCurrentScreenName(), PTUIScreenActivate.Normal, true);
	}

	/// <summary>
	/// Goes to a screen that hands out items, unless the inventory is too full for it.
	/// </summary>
	public void GoToScreenWithInventoryLimitCheck(string strScreenID)
	{
		Inventory inventory = GameData.GetInstance().GetInventory();
		if (inventory.UpdateAndCheckLimitStatus(Inventory.LimitStatus.SuperHard))
		{
			GoToScreen(strScreenID);
		}
		else
		{
			ThrowInventoryCapDialog(inventory.GetLimitStatus());
		}
	}

	/// <summary>
	/// Remembers the screen the player came to the shop screens from (the current one, or the one
	/// before a shop screen).
	/// </summary>
	public void StoreScreenPriorToShop()
	{
		string strScreen = GetCurrentScreenName();
		if (IsShopScreen(strScreen))
		{
			strScreen = PTUIScreenManager.GetInstance().GetPreviousScreenName();
		}
		if (strScreen != string.Empty && !IsShopScreen(strScreen))
		{
			m_screenPriorToShop = strScreen;
		}
	}

	public void StoreScreenPriorToVIP()
	{
		string strScreen = GetCurrentScreenName();
		if (strScreen == PTUIScreenManager.VIP_SCREEN_ID)
		{
			strScreen = PTUIScreenManager.GetInstance().GetPreviousScreenName();
		}
		if (strScreen != string.Empty && strScreen != PTUIScreenManager.VIP_SCREEN_ID)
		{
			m_screenPriorToVIP = strScreen;
		}
	}

	public string GetDelayedGoToScreenID()
	{
		return m_delayedGoToScreenID;
	}

	public void ClearDelayedGoToScreenID()
	{
		m_delayedGoToScreenID = string.Empty;
	}

	public WargearScreenMode GetWargearScreenMode()
	{
		return m_wargearScreenMode;
	}

	public void SetWargearScreenMode(WargearScreenMode mode)
	{
		m_wargearScreenMode = mode;
	}

	public CustomiseScreenMode GetCustomiseScreenMode()
	{
		return m_customiseScreenMode;
	}

	public void SetCustomiseScreenMode(CustomiseScreenMode mode)
	{
		m_customiseScreenMode = mode;
	}

	/// <summary>
	/// True when the customisation screen is being left for a shop or VIP screen, which returns
	/// to it, so the edit in progress is kept.
	/// </summary>
	public bool IsExitingCustomisationTemporarily()
	{
		PTUIScreen nextScreen = PTUIScreenManager.GetInstance().GetNextScreen();
		return nextScreen != null && (IsShopScreen(nextScreen.GetName()) || nextScreen.GetName() == PTUIScreenManager.VIP_SCREEN_ID);
	}

	public void RequestDialog(PTUIDialogDefinition definition)
	{
		PTUIDialogManager.QueueDialog(definition, PTUIDialogManager.BackgroundMode.Blur);
	}

	public void RequestDialog(PTUIDialogBase dialog)
	{
		PTUIDialogManager.QueueDialog(dialog, PTUIDialogManager.BackgroundMode.Blur);
	}

	#endregion

	#region Shop

	/// <summary>
	/// Opens the pack details screen on the given kinds of pack.
	/// </summary>
	public void TryGoToShopPackDetails(FB_IAPItem.IAPType filter)
	{
		UIScreen_ShopPackDetails.SetFilter(filter);
		GoToScreen(PTUIScreenManager.SHOP_DETAILS_SCREEN_ID);
	}

	public void GoToShopHardCurrency()
	{
		GoToShop(FB_IAPItem.IAPType.HardCurrency);
	}

	public void GoToShopCosmeticBundles()
	{
		GoToShop(FB_IAPItem.IAPType.CosmeticBundle);
	}

	public void GoToShopWargearAndBoostBundles()
	{
		GoToShop(FB_IAPItem.IAPType.WargearBundle | FB_IAPItem.IAPType.BoostBundle);
	}

	public void GoToShopMultiplayer()
	{
		GoToShop(FB_IAPItem.IAPType.ValorCurrency | FB_IAPItem.IAPType.ValorBundle);
	}

	/// <summary>
	/// Opens the pack details screen, whose back step then leads to the shop.
	/// </summary>
	private void GoToShop(FB_IAPItem.IAPType filter)
	{
		TryGoToShopPackDetails(filter);
		PTUIScreenManager.GetInstance().SetBackScreen(PTUIScreenManager.SHOP_DETAILS_SCREEN_ID, PTUIScreenManager.SHOP_SCREEN_ID);
	}

	public void ShopPurchase(PTIAPItem item)
	{
		UIPurchaseHelper.GetInstance().StartPurchase(item);
	}

	public bool IsRestorePurchasesInProgress()
	{
		return UIPurchaseHelper.GetInstance().IsRestorePurchasesInProgress();
	}

	#endregion

	#region Currency

	/// <summary>
	/// Spends cost of one currency, then calls purchaseSuccessHandler and purchaseAcknowledgedFunc.
	/// A spend holding hard currency (or forced) asks for confirmation first with itemInfo (a text,
	/// or a string ID starting "STR") and the cost, put in at {0} or added at the end. Short of
	/// soft or hard currency, the insufficient currency dialog offers packs; with
	/// UseShardProvisioning the spend is retried once a pack is bought. No caller sets the third
	/// and fourth flags and they change nothing.
	/// </summary>
	public void SpendCurrency(string itemInfo, bool UseShardProvisioning, ECurrencyType currency, int cost,
		UIPurchaseHelper.PurchaseFlowCompletedFunc purchaseSuccessHandler,
		UIPurchaseHelper.PurchaseFlowAcknowledgedFunc purchaseAcknowledgedFunc = null,
		bool dontDeductCurrency = false, bool dontAppendCost = false, bool reserved3 = false, bool reserved4 = false,
		bool forceConfirmation = false)
	{
		int[] costs = new int[(int)ECurrencyType.Count];
		costs[(int)currency] = cost;

		SpendCurrencyOptions options = new SpendCurrencyOptions();
		options.dontDeductCurrency = dontDeductCurrency;
		options.dontAppendCost = dontAppendCost;
		options.forceConfirmation = forceConfirmation;
		options.purchaseAcknowledgedFunc = purchaseAcknowledgedFunc;

		SpendCurrencies(itemInfo, UseShardProvisioning, costs, purchaseSuccessHandler, options);
	}

	/// <summary>
	/// The same for a price in several currencies at once. The last flag changes nothing.
	/// </summary>
	public void SpendCurrency(string itemInfo, bool UseShardProvisioning, int hardCost, int softCost, int oreCost,
		UIPurchaseHelper.PurchaseFlowCompletedFunc purchaseSuccessHandler, SpendCurrencyOptions options = null, bool reserved = false)
	{
		int[] costs = new int[(int)ECurrencyType.Count];
		costs[(int)ECurrencyType.Hard] = hardCost;
		costs[(int)ECurrencyType.Soft] = softCost;
		costs[(int)ECurrencyType.Ore] = oreCost;

		SpendCurrencies(itemInfo, UseShardProvisioning, costs, purchaseSuccessHandler, options ?? new SpendCurrencyOptions());
	}

	private void SpendCurrencies(string itemInfo, bool useShardProvisioning, int[] costs,
		UIPurchaseHelper.PurchaseFlowCompletedFunc purchaseSuccessHandler, SpendCurrencyOptions options)
	{
		GameDataPlayer playerData = GameData.GetInstance().GetPlayerData();

		// Hard currency is checked first, so it is the one offered when both fall short.
		ECurrencyType[] order = { ECurrencyType.Hard, ECurrencyType.Soft, ECurrencyType.Ore, ECurrencyType.ValourMedal };
		foreach (ECurrencyType type in order)
		{
			int cost = costs[(int)type];
			if (cost > 0 && playerData.GetCurrency(type) < cost)
			{
				UIPurchaseHelper.PurchaseFlowCompletedFunc retry = null;
				if (useShardProvisioning)
				{
					retry = () => SpendCurrencies(itemInfo, useShardProvisioning, costs, purchaseSuccessHandler, options);
				}
				OnInsufficientCurrency(type, cost, retry);
				return;
			}
		}

		if (costs[(int)ECurrencyType.Hard] > 0 || options.forceConfirmation)
		{
			PTUIDialogDefinition confirmation = PTUIDialogManager.GetListedDialogDef(k_spendConfirmDialogDef);
			confirmation.SetMessageStringID(null);
			confirmation.SetExtendedMessage(BuildSpendMessage(itemInfo, costs, order, options.dontAppendCost));

			UnityEvent onConfirm = new UnityEvent();
			onConfirm.AddListener(() => CompleteSpend(costs, purchaseSuccessHandler, options));
			confirmation.SetOnButtonAEvent(onConfirm);
			confirmation.SetOnButtonBEvent(new UnityEvent());

			RequestDialog(confirmation);
		}
		else
		{
			CompleteSpend(costs, purchaseSuccessHandler, options);
		}
	}

	private void CompleteSpend(int[] costs, UIPurchaseHelper.PurchaseFlowCompletedFunc purchaseSuccessHandler, SpendCurrencyOptions options)
	{
		if (!options.dontDeductCurrency)
		{
			GameDataPlayer playerData = GameData.GetInstance().GetPlayerData();
			for (int i = 0; i < costs.Length; i++)
			{
				if (costs[i] > 0)
				{
					playerData.SubtractCurrency(costs[i], (ECurrencyType)i);
				}
			}
			PTAudio.GetInstance().PlayUIButtonSound(costs[(int)ECurrencyType.Hard] > 0 ? PTAudio.EUIButtonAudio.HardCurrencySpent : PTAudio.EUIButtonAudio.SoftCurrencySpent);
			GameData.GetInstance().RequestSaveGame();
		}

		if (purchaseSuccessHandler != null)
		{
			purchaseSuccessHandler();
		}
		if (options.purchaseAcknowledgedFunc != null)
		{
			options.purchaseAcknowledgedFunc();
		}
	}

	private void OnInsufficientCurrency(ECurrencyType type, int cost, UIPurchaseHelper.PurchaseFlowCompletedFunc retry)
	{
		if (type != ECurrencyType.Soft && type != ECurrencyType.Hard)
		{
			// No packs sell the other currencies.
			PTAudio.GetInstance().PlayUIButtonSound(PTAudio.EUIButtonAudio.Denied);
			return;
		}

		UIDialog_InsufficientCurrency dialog = (UIDialog_InsufficientCurrency)PTUIDialogManager.GetListedDialog(k_insufficientCurrencyDialog);
		dialog.PopulatePanels(type, cost, retry, null, null);
		RequestDialog(dialog);
	}

	private static string BuildSpendMessage(string itemInfo, int[] costs, ECurrencyType[] order, bool dontAppendCost)
	{
		string message = (itemInfo != null && itemInfo.StartsWith("STR")) ? GameText.Get(itemInfo) : itemInfo;
		if (dontAppendCost)
		{
			return message ?? string.Empty;
		}

		string costString = string.Empty;
		foreach (ECurrencyType type in order)
		{
			if (costs[(int)type] > 0)
			{
				costString += (costString == string.Empty ? string.Empty : " ") + GameText.GetCurrencyString(type, costs[(int)type]);
			}
		}

		if (string.IsNullOrEmpty(message))
		{
			return costString;
		}
		return message.Contains("{0}") ? string.Format(message, costString) : message + " " + costString;
	}

	#endregion

	#region Inventory

	public void ScrapItem(InventoryItem item)
	{
		ECurrencyType currencyType = ECurrencyType.Soft;
		GameData.GetInstance().ScrapItemForCurrency(item, ref currencyType);
	}

	/// <summary>
	/// Warns that the inventory is full up to the given status, offering to scrap the worst
	/// items.
	/// </summary>
	public void ThrowInventoryCapDialog(Inventory.LimitStatus status)
	{
		m_lastLimitStatus = status;

		PTUIDialogDefinition definition = PTUIDialogManager.GetListedDialogDef(k_inventoryCapDialogDefPrefix + status.ToString());
		UnityEvent onScrap = new UnityEvent();
		onScrap.AddListener(ScrapWorstItems);
		definition.SetOnButtonAEvent(onScrap);
		RequestDialog(definition);
	}

	/// <summary>
	/// Warns only when the inventory has reached a worse limit than when last looked at here.
	/// </summary>
	public void ThrowInventoryCapDialogIfStatusWorsened()
	{
		Inventory.LimitStatus status = GameData.GetInstance().GetInventory().GetLimitStatus();
		if (status > m_lastLimitStatus)
		{
			ThrowInventoryCapDialog(status);
		}
		m_lastLimitStatus = status;
	}

	/// <summary>
	/// Scraps unequipped items, lowest gear score first, until the inventory is under its first
	/// limit, then lets the screen that asked refresh.
	/// </summary>
	public void ScrapWorstItems()
	{
		Inventory inventory = GameData.GetInstance().GetInventory();
		List<InventoryItem> candidates = inventory.GetAllItems().FindAll(item => !item.IsEquipped() && !item.IsCrate());
		candidates.Sort((a, b) => a.CalcGearScore().CompareTo(b.CalcGearScore()));

		for (int i = 0; i < candidates.Count && !inventory.UpdateAndCheckLimitStatus(Inventory.LimitStatus.Hard); i++)
		{
			ScrapItem(candidates[i]);
		}
		m_lastLimitStatus = inventory.GetLimitStatus();
		GameData.GetInstance().RequestSaveGame();

		if (s_scrapWorstItemsCallback != null)
		{
			s_scrapWorstItemsCallback(true);
		}
	}

	#endregion

	#region Settings and links

	public void ToggleSFX()
	{
		GameDataSettings settings = GameData.GetInstance().GetSettings();
		settings.SfxVolume = (settings.SfxVolume > 0.0f) ? 0.0f : 1.0f;
		PTAudio.SetMasterVolume(settings.SfxVolume);
		GameData.GetInstance().RequestSaveGame();
	}

	public void ToggleMusic()
	{
		GameDataSettings settings = GameData.GetInstance().GetSettings();
		// Back on, music returns to its default level.
		settings.MusicVolume = (settings.MusicVolume > 0.0f) ? 0.0f : 0.4f;
		PTMusic.SetMasterVolume(settings.MusicVolume);
		GameData.GetInstance().RequestSaveGame();
	}

	public void ToggleVO()
	{
		GameDataSettings settings = GameData.GetInstance().GetSettings();
		settings.VOVolume = (settings.VOVolume > 0.0f) ? 0.0f : 1.0f;
		PTAudio.GetInstance().ToggleMuteTaggedAudioSources("VO", settings.VOVolume == 0.0f);
		GameData.GetInstance().RequestSaveGame();
	}

	public void ToggleCombatDamageText()
	{
		GameDataSettings settings = GameData.GetInstance().GetSettings();
		settings.CombatDamageTextEnabled = !settings.CombatDamageTextEnabled;
		GameFeatures.GetInstance().SetCombatDamageText(settings.CombatDamageTextEnabled);
		GameData.GetInstance().RequestSaveGame();
	}

	public void LinkOutToWebpage(string strURL)
	{
		Application.OpenURL(strURL);
	}

	public void LinkOutToFAQ()
	{
		Application.OpenURL(m_faqURL);
	}

	/// <summary>
	/// Opens the app's page in the device settings, where notifications are allowed.
	/// </summary>
	public void JumpToiOSSettings()
	{
		Application.OpenURL("app-settings:");
	}

	public void AcceptNotifications()
	{
		GameData.GetInstance().GetNotifications().SetHasAttemptedToRegisterForNotifications(true);
		PTNotifications.GetInstance().RegisterForRemoteNotifications(null, null, true);
		GameData.GetInstance().RequestSaveGame();
	}

	#endregion

	/// <summary>
	/// Asks the back end for the valour chest data again after fDelay seconds.
	/// </summary>
	public void RefreshValourChestDataWithDelay(Action<ValourCrateData> onReceived, float fDelay)
	{
		StartCoroutine(RefreshValourChestData(onReceived, fDelay));
	}

	private IEnumerator RefreshValourChestData(Action<ValourCrateData> onReceived, float fDelay)
	{
		yield return new WaitForSecondsRealtime(fDelay);
		BackEnd.GetInstance().RequestValourCrateData(onReceived);
	}

	private static string GetCurrentScreenName()
	{
		PTUIScreen current = PTUIScreenManager.GetInstance().GetCurrentScreen();
		return (current != null) ? current.GetName() : string.Empty;
	}

	private static bool IsShopScreen(string strScreen)
	{
		return strScreen == PTUIScreenManager.SHOP_SCREEN_ID ||
			strScreen == PTUIScreenManager.SHOP_DETAILS_SCREEN_ID ||
			strScreen == PTUIScreenManager.SUPPLY_DROPS_SCREEN_ID;
	}
}
