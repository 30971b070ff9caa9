using System.Collections.Generic;

/// <summary>
/// The time-limited pack deals among the IAPs that GameData loads: a deal unlocks when the player
/// reaches the level named by its UnlockAt, runs until its expiry time, and once expired stays on
/// offer as the "last chance" deal until the deal screen has shown it.
/// </summary>
public static class IAPPackManager
{
	private static FB_IAPItem s_lastChanceDeal = null;

	/// <summary>
	/// The first deal that can be bought now, or null.
	/// </summary>
	public static FB_IAPItem GetCurrentPackDeal()
	{
		foreach (FB_IAPItem deal in GetDeals())
		{
			if (deal.IsAvailable())
			{
				return deal;
			}
		}
		return null;
	}

	/// <summary>
	/// Unlocks the locked, unbought deals whose UnlockAt level the player has reached. Deals for new
	/// customers are skipped once a purchase has been made, and those for existing customers until
	/// one has.
	/// </summary>
	public static void CheckForUnlockedDeals()
	{
		bool hasPurchased = PTIAPs.GetInstance().APurchaseHasBeenMade();
		foreach (FB_IAPItem deal in GetDeals())
		{
			if ((deal.NewCustomer && hasPurchased) || (deal.ExistingCustomer && !hasPurchased))
			{
				continue;
			}

			if (deal.IsLocked() && !deal.HasBeenPurchased() && !string.IsNullOrEmpty(deal.UnlockAt) && GameDataUnlocking.GetLevelUnlocked(deal.UnlockAt))
			{
				deal.Unlock();
			}
		}
	}

	/// <summary>
	/// Expires the unlocked deals whose time is up; the one that has just expired becomes the last
	/// chance deal.
	/// </summary>
	public static void CheckForExpiredDeals()
	{
		foreach (FB_IAPItem deal in GetDeals())
		{
			if (!deal.IsLocked() && !deal.HasBeenPurchased())
			{
				deal.CheckAndExpireIfNecessary();
				if (deal.HasJustExpired())
				{
					s_lastChanceDeal = deal;
				}
			}
		}
	}

	public static FB_IAPItem GetLastChanceDeal()
	{
		return s_lastChanceDeal;
	}

	public static void ClearLastChanceDeal()
	{
		s_lastChanceDeal = null;
	}

	private static List<FB_IAPItem> GetDeals()
	{
		return GameData.GetInstance().IAPCollection.GetCurrentIAPList().FindAll(x => x.Expires);
	}
}
