using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// Describes a sale and holds the data for it, including the items a part of this sale, and when it ends by.
/// </summary>
public class IAPSale
{
	private const string _itemFilter = "_itemfilter";
	private const string _saleType = "_saletype";
	private const string _themeRef = "_themeref";
	private const string _endDate = "_enddate";

    private PTIAPItem.SaleLevels m_saleLevel;

	public enum ThemedSaleTypes
	{
		_unset,
        gw_customisation,
	}
	private ThemedSaleTypes m_theme;

	private string m_itemCode = string.Empty;
	private string m_themeRef = string.Empty;
	private DateTime m_utcEndTime = DateTime.MinValue;

    private string m_uniqueSaveID = string.Empty;


    private List<PTIAPItem> m_saleItems = new List<PTIAPItem>();
    private List<PTIAPItem> m_saleItems_Available = new List<PTIAPItem>();

    public IAPSale()
    {
    }

    /// <summary>
    /// Creates an IAPSale instance from the data passed in
    /// </summary>
    /// <param name="itemCode">The filter code of items use in this sale, represented as a string. Items separated by a '/'.</param>
    /// <param name="saleLevel">The sale type to apply to items.</param>
    /// <param name="themeRef">The theme this sale is displayed with.</param>
    /// <param name="endTimeUTC">The time that the sale ends.</param>
    public IAPSale(string uniqueID, string itemCode, PTIAPItem.SaleLevels saleLevel, string themeRef, DateTime endTimeUTC)
    {
        m_uniqueSaveID = uniqueID;

		m_itemCode = itemCode ?? string.Empty;
        m_saleLevel = saleLevel;
		m_themeRef = themeRef ?? string.Empty;
		// The theme is matched in lower case, so a theme ref in any casing of an enum name sets
		// m_theme; anything else leaves it at _unset while IsThemed still reports true for a
		// non-empty ref.
		if(Enum.IsDefined(typeof(ThemedSaleTypes), m_themeRef.ToLower()) == true)
		{
			m_theme = (ThemedSaleTypes)Enum.Parse(typeof(ThemedSaleTypes), themeRef.ToLower());
		}
        m_utcEndTime = endTimeUTC;

		// Item lists are built at construction, so they reflect the game data's IAP collection at
		// this moment until refreshed.
		RefreshSaleItems();
    }

    /// <summary>
    /// Time remaining on this sale. If it is 0, the sale has ended.
    /// </summary>
	public TimeSpan TimeRemaining
	{
		get 
		{
			// Uses the anti-cheat device time rather than the system clock, and clamps to zero so
			// an ended sale never reports a negative span.
			if (m_utcEndTime <= PTAntiCheatTime.GetDeviceDateTimeUTC())
			{
				return TimeSpan.Zero;
			}
			else
			{
                return m_utcEndTime - PTAntiCheatTime.GetDeviceDateTimeUTC();
			}
		}
	}

    /// <summary>
    /// The time that this sale ends.
    /// </summary>
	public DateTime UTCEndTime
	{
		get
		{
			return m_utcEndTime;
		}
	}

	/// <summary>
	/// A list of items that define this sale. This contains all items, available or not.
	/// </summary>
	public List<PTIAPItem> SaleItems_All
	{
		get
		{
			return m_saleItems;
		}
	}

	public int SaleItemCount_All
	{
		get
		{
			return m_saleItems.Count;
		}
	}

	/// <summary>
	/// Refer to this list when displaying the items to the user. Does not contain items that are unavailible for display at the time. Use the SaleItems_All
	/// list to get a list of items of the sale incl. those unavailable for display.
	/// </summary>
	public List<PTIAPItem> SaleItems_Available
	{
		get
		{
			return m_saleItems_Available;
		}
	}

	public int SaleItemCount_Available
	{
		get
		{
			return m_saleItems_Available.Count;
		}
	}

    /// <summary>
    /// Checks if this sale has a theme which would indicate there is a menu specifically designed to go with it.
    /// </summary>
    /// <returns>True if the sale is themed.</returns>
	public bool IsThemed
	{
		get { return !string.IsNullOrEmpty(m_themeRef); }
	}

	/// <summary>
	/// Returns the theme of this sale. May be empty if it is not themed.
	/// </summary>
	public string ThemeRef
	{
		get 
		{
			return m_themeRef;
		}
	}

    /// <summary>
    /// Returns the theme of this sale. May be unset if it is not themed.
    /// </summary>
	public ThemedSaleTypes Theme
	{
		get
		{
			return m_theme;
		}
	}

	public string DEV_GetItemCode
	{
		get { return m_itemCode; }
	}

	public string DEV_GetSaveID
	{
		get { return m_uniqueSaveID; }
	}

    /// <summary>
    /// Applys the sale to the items in the current game data's iap collection.
    /// </summary>
    public void ApplySaleToShopItems()
    {
        // Items are cast to FB_IAPItem here, so every item in m_saleItems must be an FB_IAPItem;
        // RefreshSaleItems only adds items from the FB_IAPItem list.
        foreach (FB_IAPItem saleItem in m_saleItems)
        {
			// The item may take the nearest level it supports rather than m_saleLevel exactly, and
			// keeps this sale's end time.
			saleItem.SetSaleTypeOrClosest(m_saleLevel, m_utcEndTime);
        }
    }

    /// <summary>
    /// Clears this sale from the items it is applied to in the current game data's iap collection.
    /// </summary>
	public void ClearSaleFromShopItems()
	{
        foreach (FB_IAPItem saleItem in m_saleItems)
		{
            saleItem.ClearSale();
		}
	}

    /// <summary>
    /// Retrieve the items from gamedata that match the item filter code. Also update items available to purchase at the moment.
    /// </summary>
	public void RefreshSaleItems()
	{
		// Both lists are rebuilt from scratch on each refresh, so earlier references returned by
		// SaleItems_All or SaleItems_Available see the new contents.
		m_saleItems.Clear();
		m_saleItems_Available.Clear();

        List<FB_IAPItem> gamedataItems = GameData.GetInstance().IAPCollection.IAPList;

        // Split always returns at least one element, so an empty item code gives one empty piece,
        // which every store ID contains; the Length check below never fails.
        string[] splitItemCodes = m_itemCode.Split('/');
		if (splitItemCodes.Length > 0)
		{
            for (int i = 0; i < splitItemCodes.Length; i++) 
            {
				string itemCodePiece = splitItemCodes[i];

                foreach (FB_IAPItem shopItem in gamedataItems)
                {
                    // An item joins only if it is not an in-game purchase, its unsuffixed store ID
                    // contains this piece case-insensitively, and CheckSaleLevel accepts this sale
                    // level. Matching is by substring, so a short piece can match several items,
                    // and an item matched by two pieces is added twice.
                    if (shopItem.InGamePurchase == false
                    && shopItem.GetUnSuffixedStoreID.ToLower().Contains(itemCodePiece.ToLower()) // exists
                    && shopItem.CheckSaleLevel(m_saleLevel)) // not already promoted or valid for a better sale
                    {
						m_saleItems.Add(shopItem);
                        if(shopItem.IsAvailable())
                        {
							m_saleItems_Available.Add(shopItem);
                        }
                    }
                }
            }
		}
	}

    /// <summary>
    /// Utility function to get the highest saving message on offer between all of the sales items.
    /// </summary>
    /// <returns>The highest saving percentage on offer in this sale.</returns>
	public int GetHighestSalePercentage()
	{
		// Starts at zero, so an empty sale or one with no discounted items reports 0.
		int percent = 0;	
		foreach(PTIAPItem item in m_saleItems)
		{
			int itemPercent = item.GetSalePercentOff();
			if(itemPercent > percent)
			{
				percent = itemPercent;
			}
		}
		return percent;
	}

    /// <summary>
    /// Saves the sale to the provided key value store.
    /// </summary>
    /// <param name="kvs">The provided key value store.</param>
    public void Save(RenleRen kvs)
    {
		// A sale with no save ID is never written, because every key is the save ID plus a suffix
		// and an empty ID would collide between sales.
		if (string.IsNullOrEmpty(m_uniqueSaveID)) return;
		
		// Keys are the save ID followed by a fixed suffix, e.g. ID "s1" gives "s1_itemfilter";
		// TryLoad and RemoveFromSave must use the same suffixes.
		kvs.SetString(m_uniqueSaveID + _itemFilter, m_itemCode);
		kvs.SetEnum<PTIAPItem.SaleLevels>(m_uniqueSaveID + _saleType, m_saleLevel);
		kvs.SetString(m_uniqueSaveID + _themeRef, m_themeRef);
        kvs.SetDateTime(m_uniqueSaveID + _endDate, m_utcEndTime);
    }

    /// <summary>
    /// Removes a saved sale from the key value store.
    /// </summary>
    /// <param name="kvs">The provided key value store.</param>
    public void RemoveFromSave(RenleRen kvs)
    {
        kvs.Remove(m_uniqueSaveID + _itemFilter);
		kvs.Remove(m_uniqueSaveID + _saleType);
		kvs.Remove(m_uniqueSaveID + _themeRef);
        kvs.Remove(m_uniqueSaveID + _endDate);
    }

    /// <summary>
    /// Loads a sale from the provided key value store.
    /// </summary>
	/// <param name="kvs">The provided key value store.</param>
    /// <param name="loadedSale">The output of the load. May be incomplete if fields were missing or the sale's end date is in the past.</param>
    /// <returns>TRUE if the sale was loaded successfully and the data wasn't out of date.</returns>
	public static bool TryLoad(RenleRen kvs, string saveID, out IAPSale loadedSale)
    {
        bool success = true;
		// The out value is always a new instance, even when false is returned, so callers must
		// check the result rather than null.
		loadedSale = new IAPSale();

		if(string.IsNullOrEmpty(saveID))
        {
			return false;
        }

		loadedSale.m_uniqueSaveID = saveID;

        if (kvs.ContainsKey(saveID + _itemFilter))
        {
            loadedSale.m_itemCode = kvs.GetString(saveID + _itemFilter, string.Empty);
        }
        else
        {
            success = false;
        }
		if (kvs.ContainsKey(saveID + _saleType))
		{
            loadedSale.m_saleLevel = kvs.GetEnum<PTIAPItem.SaleLevels>(saveID + _saleType, PTIAPItem.SaleLevels.None); ;
		}
		else
		{
			success = false;
		}
		if (kvs.ContainsKey(saveID + _themeRef))
        {
			loadedSale.m_themeRef = kvs.GetString(saveID + _themeRef, string.Empty) ?? string.Empty;
			if (Enum.IsDefined(typeof(ThemedSaleTypes), loadedSale.m_themeRef.ToLower()))
			{
				loadedSale.m_theme = (ThemedSaleTypes)Enum.Parse(typeof(ThemedSaleTypes), loadedSale.m_themeRef.ToLower());
			}
        }
        else
        {
            success = false;
        }
		if (kvs.ContainsKey(saveID + _endDate))
		{
			loadedSale.m_utcEndTime = kvs.GetDateTime(saveID + _endDate, DateTime.MinValue);
		}
		else
		{
			success = false;
		}

		// This check runs even when fields were missing, so an absent end date stays at MinValue
		// and the stored keys for this ID are removed.
		if (loadedSale.TimeRemaining.TotalSeconds <= 0)
		{
            // An expired sale clears its own keys, so the next load for this ID finds nothing and
            // fails on missing fields.
            loadedSale.RemoveFromSave(kvs);
			success = false;
		}

        // Items are only gathered for a complete, unexpired sale; on failure the returned sale has
        // empty item lists.
        if(success)
        {
            loadedSale.RefreshSaleItems();
        }

		return success;
    }

    /// <summary>
    /// Compares the item code, sale level, theme and end date of two sales.
    /// </summary>
    /// <param name="other">The second sale object to compare.</param>
    /// <returns>True if the two sale objects are equal.</returns>
	public bool Equals(IAPSale other)
	{
		// The save ID is left out of the comparison, so two sales saved under different IDs with
		// the same data compare equal; other must not be null.
		return (m_itemCode.Equals(other.m_itemCode) &&
				m_saleLevel == other.m_saleLevel &&
				m_themeRef.Equals(other.m_themeRef) &&
				m_utcEndTime == other.m_utcEndTime);
	}

    /// <summary>
    /// Useful string that will display all of the fields of this sale class.
    /// </summary>
    public string DEBUG_LogString
    {
        get 
        {
            return " > Item Code = " + m_itemCode + "\n" +
                " > Sale Level = " + m_saleLevel + "\n" +
			    " > UI Ref = " + m_themeRef + "\n" +
                " > End Date = " + m_utcEndTime + "\n" +
                " > Time Remaining = " + TimeRemaining;
        }
    }

}
