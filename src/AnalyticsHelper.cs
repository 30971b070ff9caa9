using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Builds the transactions, products and items that Analytics records, from the game's
/// currencies, items and rewards. Each transaction gets a new ID.
/// </summary>
public static class AnalyticsHelper
{
	// ---------------------------------------------------------------- transactions

	/// <summary>
	/// Something bought with cost of a currency (0 for free), receiving productsReceived if given.
	/// </summary>
	public static PTDeltaDNATransaction CreatePurchaseTransaction(string transactionName, string productID, ECurrencyType currencyType, int cost, PTDeltaDNAProducts productsReceived = null)
	{
		return CreatePurchaseTransaction(transactionName, productID, null, currencyType, cost, productsReceived);
	}

	/// <summary>
	/// As above, with the ID of who or what the purchase is for (transactorID).
	/// </summary>
	public static PTDeltaDNATransaction CreatePurchaseTransaction(string transactionName, string productID, string transactorID, ECurrencyType currencyType, int cost, PTDeltaDNAProducts productsReceived)
	{
		PTDeltaDNAProducts spent = new PTDeltaDNAProducts();
		spent.AddVirtualCurrency(CreateVirtualCurrency(currencyType, cost));

		return CreatePurchaseTransaction(transactionName, productID, transactorID, spent, productsReceived);
	}

	public static PTDeltaDNATransaction CreatePurchaseTransaction(string transactionName, string productID, string transactorID, PTDeltaDNAProducts productsSpent, PTDeltaDNAProducts productsReceived)
	{
		return new PTDeltaDNATransaction(transactionName, Analytics.GenerateID(), productID, transactorID,
			PTDeltaDNATransaction.ETransactionType.PURCHASE, productsSpent, productsReceived);
	}

	/// <summary>
	/// Products received for nothing.
	/// </summary>
	public static PTDeltaDNATransaction CreateReceiveTransaction(string transactionName, string productID, PTDeltaDNAProducts productsReceived)
	{
		return new PTDeltaDNATransaction(transactionName, Analytics.GenerateID(), productID, null,
			PTDeltaDNATransaction.ETransactionType.REWARD, null, productsReceived);
	}

	/// <summary>
	/// An amount of a currency received as a reward.
	/// </summary>
	public static PTDeltaDNATransaction CreateRewardTransaction(string transactionName, string productID, string transactorID, ECurrencyType currencyType, int amount)
	{
		PTDeltaDNAProducts received = new PTDeltaDNAProducts();
		received.AddVirtualCurrency(CreateVirtualCurrency(currencyType, amount));

		return new PTDeltaDNATransaction(transactionName, Analytics.GenerateID(), productID, transactorID,
			PTDeltaDNATransaction.ETransactionType.REWARD, null, received);
	}

	/// <summary>
	/// A store pack bought (or restored): real money, or an in-game currency for in-game packs,
	/// for its currencies, blessings and items.
	/// </summary>
	public static PTDeltaDNATransaction CreateIAPTransaction(FB_IAPItem iapItem, List<InventoryItem> items, bool isRestore)
	{
		PTDeltaDNAProducts spent = new PTDeltaDNAProducts();
		if (iapItem.InGamePurchase)
		{
			spent.AddVirtualCurrency(CreateVirtualCurrency(iapItem.InGameCurrencyCostType, iapItem.InGameCurrencyCost));
		}
		else
		{
			// Real currency amounts are whole minor units (pence, cents).
			int minorUnits = Mathf.RoundToInt(iapItem.GetProductPrice() * 100f);
			spent.SetRealCurrency(new PTDeltaDNARealCurrency(iapItem.GetCurrencyCode(), minorUnits));
		}

		PTDeltaDNAProducts received = new PTDeltaDNAProducts();
		AddCurrency(received, ECurrencyType.Soft, iapItem.SoftCurrency);
		AddCurrency(received, ECurrencyType.Hard, iapItem.HardCurrency);
		AddCurrency(received, ECurrencyType.ValourMedal, iapItem.ValorCurrency);
		AddConsumable(received, EConsumable.BoostXP, iapItem.BoostXP);
		AddConsumable(received, EConsumable.BoostLoot, iapItem.BoostLoot);
		AddConsumable(received, EConsumable.BoostCurrency, iapItem.BoostCurrency);
		AddConsumable(received, EConsumable.BoostKnight, iapItem.BoostKnight);
		AddConsumable(received, EConsumable.Revive, iapItem.Revives);
		if (iapItem.VIPTokens > 0)
		{
			received.AddItem("VIPToken", "VIPToken", iapItem.VIPTokens);
		}
		if (items != null)
		{
			for (int i = 0; i < items.Count; i++)
			{
				received.AddItem(CreateInventoryItem(items[i]));
			}
		}

		PTDeltaDNATransaction.ETransactionType type = isRestore ? PTDeltaDNATransaction.ETransactionType.RESTORE : PTDeltaDNATransaction.ETransactionType.PURCHASE;
		return new PTDeltaDNATransaction(iapItem.PackName, Analytics.GenerateID(), iapItem.StoreConnectID, null, type, spent, received);
	}

	public static PTDeltaDNAReward CreateReward(string rewardName, ECurrencyType currencyType, int amount)
	{
		PTDeltaDNAProducts products = new PTDeltaDNAProducts();
		products.AddVirtualCurrency(CreateVirtualCurrency(currencyType, amount));

		return new PTDeltaDNAReward(rewardName, products);
	}

	// ---------------------------------------------------------------- products

	/// <summary>
	/// What the rewards (and an extra reward, if given) hold. Rewards without data add nothing.
	/// </summary>
	public static PTDeltaDNAProducts CreateProducts(IEnumerable<RewardInstance> rewards, RewardInstance extraReward = null)
	{
		PTDeltaDNAProducts products = new PTDeltaDNAProducts();
		foreach (RewardInstance reward in rewards)
		{
			AddReward(products, reward);
		}
		if (extraReward != null)
		{
			AddReward(products, extraReward);
		}
		return products;
	}

	/// <summary>
	/// As CreateProducts, and an item naming the index of each reward in its reward set, so the
	/// tier won can be told apart.
	/// </summary>
	public static PTDeltaDNAProducts CreateIndexedProducts(IEnumerable<RewardInstance> rewards)
	{
		PTDeltaDNAProducts products = CreateProducts(rewards);
		foreach (RewardInstance reward in rewards)
		{
			products.AddItem("RewardIndex_" + reward.GetRewardIndex(), "RewardIndex", 1);
		}
		return products;
	}

	public static PTDeltaDNAVirtualCurrency CreateVirtualCurrency(ECurrencyType currencyType, int amount)
	{
		switch (currencyType)
		{
			case ECurrencyType.Hard:
				return new PTDeltaDNAVirtualCurrency("Gold", PTDeltaDNAVirtualCurrency.EType.PREMIUM, amount);
			case ECurrencyType.ValourMedal:
				return new PTDeltaDNAVirtualCurrency("ValourMedals", PTDeltaDNAVirtualCurrency.EType.VALOUR, amount);
			default:
				return new PTDeltaDNAVirtualCurrency("Ore", PTDeltaDNAVirtualCurrency.EType.GRIND, amount);
		}
	}

	/// <summary>
	/// The item by its name IDs and slot; null for no item.
	/// </summary>
	public static PTDeltaDNAItem CreateInventoryItem(InventoryItem item)
	{
		if (item == null)
		{
			return null;
		}

		return new PTDeltaDNAItem(item.GetFullStrNameById(), item.GetSlot().ToString() + "_" + item.GetQuality().ToString(), 1);
	}

	public static PTDeltaDNAItem CreateConsumableItem(EConsumable consumable, int amount)
	{
		return new PTDeltaDNAItem(consumable.ToString(), "Consumable", amount);
	}

	public static PTDeltaDNAItem CreateCustomisationItem(UnlockDef unlockDef)
	{
		return new PTDeltaDNAItem(unlockDef.m_unlockId, "Customisation", 1);
	}

	// ---------------------------------------------------------------- helpers

	private static void AddReward(PTDeltaDNAProducts products, RewardInstance reward)
	{
		RewardInstanceData data = reward != null ? reward.GetInstanceData() : null;

		RewardInstanceDataCurrency currency = data as RewardInstanceDataCurrency;
		if (currency != null)
		{
			products.AddVirtualCurrency(CreateVirtualCurrency(currency.m_curType, currency.m_count));
			return;
		}

		RewardInstanceDataItem item = data as RewardInstanceDataItem;
		if (item != null)
		{
			products.AddItem(item.m_nameStringID, item.m_subType.ToString() + "_" + item.m_quality.ToString(), 1);
			return;
		}

		RewardInstanceDataConsumable consumable = data as RewardInstanceDataConsumable;
		if (consumable != null)
		{
			products.AddItem(CreateConsumableItem(consumable.m_consumable, consumable.m_count));
			return;
		}

		RewardInstanceDataCustomisation customisation = data as RewardInstanceDataCustomisation;
		if (customisation != null)
		{
			products.AddItem(customisation.m_id, "Customisation", 1);
			return;
		}

		RewardInstanceDataVIPToken vipToken = data as RewardInstanceDataVIPToken;
		if (vipToken != null)
		{
			products.AddItem("VIPToken", "VIPToken", vipToken.m_count);
			return;
		}

		RewardInstanceDataCollectableToken token = data as RewardInstanceDataCollectableToken;
		if (token != null)
		{
			products.AddItem(token.m_tokenType.ToString(), "CollectableToken", token.m_count);
		}
	}

	private static void AddCurrency(PTDeltaDNAProducts products, ECurrencyType currencyType, int amount)
	{
		if (amount > 0)
		{
			products.AddVirtualCurrency(CreateVirtualCurrency(currencyType, amount));
		}
	}

	private static void AddConsumable(PTDeltaDNAProducts products, EConsumable consumable, int amount)
	{
		if (amount > 0)
		{
			products.AddItem(CreateConsumableItem(consumable, amount));
		}
	}
}
