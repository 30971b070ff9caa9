using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Manages the active IAP sales being offered:
/// - Only one sale per slot (broad, targeted, multiplayer) at once
/// - Data is (optionally) downloaded from DDNA
/// - Parameters from DDNA can be specified as itemfilter(item1/item2/...),
///       saletype(sale/bigsale/etc), enddate(2015-10-04 15:46:00),
///       durationmins(12), slot(broad/targeted/multiplayer), themeref(theme)
/// </summary>
public class IAPSaleManager
{
  public const string c_param_itemCode = "itemfilter";
  public const string c_param_saleType = "saletype";
  public const string c_param_themeRef = "themeref";
  public const string c_param_endDate = "enddate";
  public const string c_param_duration = "durationmins";
  public const string c_param_slot = "slot";

  private static PTModuleLog s_Log = PTModuleLog.Create("IAPSaleManager");
  private static IAPSaleManager s_instance = null;
  private const string c_themedSaleInterstitialSceneName = "ThemedSale";
  private enum SaleSlot { Unset, Broad, Targeted, Multiplayer }
  private const string c_slot_broadSale = "broad";
  private const string c_slot_targetedSale = "targeted";
  private const string c_slot_multiplayerIAP = "multiplayer";
  private IAPSale m_currentBroadSale = null;
  private IAPSale m_currentTargetedSale = null;
  private IAPSale m_currentMultiplayerSale = null;
  private List<IAPSale> m_activeSales = new List<IAPSale>();

  /// <summary> Returns the single sale manager instance </summary>
  public static IAPSaleManager GetInstance()
  {
    // Lazily created on first call with no locking, so it assumes access from the main thread
    // only.
    if (s_instance == null) { s_instance = new IAPSaleManager(); }
    return s_instance;
  }

  /// <summary> First step... Register with GameData so that Save/Load events are caught </summary>
  public void Init()
  {
    // Must run before the first save-game load, or OnLoad never fires and saved sales are not
    // restored.
    GameData.GetInstance().RegisterSaveGameHandlers(OnLoad, OnSave);
  }

  /// <summary>
  /// Refreshes all of the loaded sales
  /// </summary>
  public void RefreshLoadedSales()
  {
    //First kill off any sales that are finished up
    RemoveExpiredSales();

    //Now refresh all of the active sales
    if (null != m_currentTargetedSale)
    {
      m_currentTargetedSale.RefreshSaleItems();
    }
    if (null != m_currentBroadSale)
    {
      m_currentBroadSale.RefreshSaleItems();
    }
    if (null != m_currentMultiplayerSale)
    {
      m_currentMultiplayerSale.RefreshSaleItems();
    }
  }


  /// <summary>
  /// Remove any sales that have expired
  /// </summary>
  private void RemoveExpiredSales()
  {
    // All three slots are checked, so after this call every non-null slot holds a sale with time
    // remaining.
    RemoveSaleIfExpired(ref m_currentTargetedSale);
    RemoveSaleIfExpired(ref m_currentBroadSale);
    RemoveSaleIfExpired(ref m_currentMultiplayerSale);
  }


  /// <summary>
  /// Utility function... remove the given sale if it has expired
  /// </summary>
  private void RemoveSaleIfExpired(ref IAPSale ref_saleBeingChecked)
  {
    //If the sale is null, do nothing
    if (null == ref_saleBeingChecked)
    {
      return;
    }

    // If the sale has expired...
    if (null != ref_saleBeingChecked)
    {
      // A sale whose end time equals now counts as expired, the same rule ProcessSaleParams uses
      // to reject new sales.
      if (ref_saleBeingChecked.TimeRemaining.TotalSeconds <= 0)
      {
        KillSale(ref ref_saleBeingChecked);
      }
    }
  }


  /// <summary>
  /// Kill off the given sale and clear it from the game data
  /// </summary>
  private void KillSale(ref IAPSale ref_saleToKill)
  {
    // A null ref is allowed; it is still set to null below, so calling this on an empty slot is
    // harmless.
    if (null != ref_saleToKill)
    {
      // The sale is removed from the save data here, so it will not be restored on the next load.
      ref_saleToKill.RemoveFromSave(GameData.GetInstance().GetSaveData());
      ref_saleToKill.ClearSaleFromShopItems();

      //If this sale is one of the active ones, remove it from the active list
      if (m_activeSales.Contains(ref_saleToKill))
      {
        m_activeSales.Remove(ref_saleToKill);
      }
    }

    // Clears the caller's slot field through the ref, which frees the slot for a later sale.
    ref_saleToKill = null;
  }



  /// <summary>
  /// Generates the multiplayer IAP sale
  /// </summary>
  public void GenerateMultiplayerIAPSale()
  {
    Dictionary<string, string> saleDictionary;
    // Lower-cased because the slot and theme comparisons below are case-sensitive and expect
    // lower-case values.
    string testMPIAPParams = ("slot:multiplayer\n" +
                              "saletype:sale\n" +
                              "itemfilter:pack_valor\n" +
                              "durationmins:2940").ToLower();
    if (DDNACampaignManager.TryParseTSON(testMPIAPParams, out saleDictionary))
    {
      ProcessSaleParams(saleDictionary);
    }
  }


  /// <summary>
  /// Utility function to create a bunch of dummy sales... used for testing
  /// </summary>
  [System.Diagnostics.Conditional("PT_DEBUG")]
  public void DEBUG_GenerateFakeSales()
  {
    // SALE1 - Broad Sale
    System.DateTime curTime = PTAntiCheatTime.GetDeviceDateTimeUTC();
    // One minute before the next midnight, e.g. 2015-10-04 10:00 becomes 2015-10-04 23:59.
    System.DateTime tomorrowMidnight = curTime.Date.AddDays(1).AddMinutes(-1);
    string tomorrowMidnightString = tomorrowMidnight.ToString("yyyy-MM-dd HH:mm:ss");
    Dictionary<string, string> saleDictionary;
    string testSale1Params = ("saletype:sale\nitemfilter:gold_medium/gold_extralarge/ore_large\nenddate:" + tomorrowMidnightString).ToLower();
    if (DDNACampaignManager.TryParseTSON(testSale1Params, out saleDictionary))
    {
      ProcessSaleParams(saleDictionary);
    }

    // SALE2 - Themed Sale
    string testSale2Params = ("saletype:bigsale\nitemfilter:ore_booster/ore_medium\ndurationmins:2").ToLower();
    if (DDNACampaignManager.TryParseTSON(testSale2Params, out saleDictionary))
    {
      ProcessSaleParams(saleDictionary);
    }
  }


  /// <summary>
  /// Grab the parameters from the given table and process them
  /// </summary>
  public void ProcessSaleParams(Dictionary<string, string> saleDetails)
  {
    //Kill off any sales that have expired
    RemoveExpiredSales();

    //Try to process the incoming sale parameters
    if (null == saleDetails)
    {
      return;
    }

    // Stays Unset on every path that sets bError, so the slot switch below is only reached with a
    // real slot.
    SaleSlot slot = SaleSlot.Unset;

    // Read all the sale detail values and try to create a sale from them
    try
    {
      bool bError = false;
      // The ErrorIfMissing flag has no effect; missing item codes are caught by the empty check
      // further down.
      string itemCodesString = TryGetSaleParam(saleDetails, c_param_itemCode, true);
      string saleTypeString = TryGetSaleParam(saleDetails, c_param_saleType, true);
      string themeString = TryGetSaleParam(saleDetails, c_param_themeRef, false);
      string endDateString = TryGetSaleParam(saleDetails, c_param_endDate, false);
      string durationMinsString = TryGetSaleParam(saleDetails, c_param_duration, false);
      string slotString = TryGetSaleParam(saleDetails, c_param_slot, false);

      //Convert strings into proper values
      PTIAPItem.SaleLevels saleType = PTIAPItem.SaleLevels.None;
      bool bTypeIsValid = false;
      if (!string.IsNullOrEmpty(saleTypeString))
      {
        try
        {
          // Case-insensitive parse, so "BigSale" and "bigsale" both match the enum.
          saleType = (PTIAPItem.SaleLevels)Enum.Parse(typeof(PTIAPItem.SaleLevels), saleTypeString, true);
          bTypeIsValid = true;
        }
        catch
        {
          bTypeIsValid = false;
        }
      }
      if (false == bTypeIsValid)
      {
        bError = true;
      }

      // Unknown themes are dropped instead of failing, so the sale still runs unthemed.
      if (!string.IsNullOrEmpty(themeString) && false == Enum.IsDefined(typeof(IAPSale.ThemedSaleTypes), themeString.ToLower()))
      {
        themeString = string.Empty;
      }

      System.DateTime endDateTimeUTC = System.DateTime.MinValue;
      // Exactly one of enddate and durationmins must be present; both present or both absent is an
      // error.
      if (string.IsNullOrEmpty(endDateString) != string.IsNullOrEmpty(durationMinsString))
      {
        bool bHasSlot = false == string.IsNullOrEmpty(slotString);
        bool bHasEndDate = false == string.IsNullOrEmpty(endDateString);
        bool bHasDurationMins = false == string.IsNullOrEmpty(durationMinsString);

        //Target/not set with enddate  or   Broad tag specified
        bool bIsGoingToBeTargetedSale = false;
        bool bIsGoingToBeBroadSale = false;
        bool bIsGoingToBeMPSale = false;
        // With no slot, an end date means broad and a duration means targeted. An explicit slot
        // value overrides that.
        if (false == bHasSlot && bHasEndDate || (bHasSlot && slotString == c_slot_broadSale))
        {
          slot = SaleSlot.Broad;
          bIsGoingToBeBroadSale = true;
        }
        else if (false == bHasSlot && bHasDurationMins || (bHasSlot && slotString == c_slot_targetedSale))
        {
          slot = SaleSlot.Targeted;
          bIsGoingToBeTargetedSale = true;
        }
        else if (bHasSlot && slotString == c_slot_multiplayerIAP)
        {
          slot = SaleSlot.Multiplayer;
          bIsGoingToBeMPSale = true;
        }
        else
        {
          bError = true;
        }

        //Figure out end date time for sale
        if (bIsGoingToBeBroadSale)
        {
          //Broad sale - should be a fixed end date in the future...
          bool bDateIsValid = DDNACampaignManager.TryParseDateTime(endDateString, out endDateTimeUTC);
          if (false == bDateIsValid)
          {
            bError = true;
          }
        }
        else if (bIsGoingToBeTargetedSale || bIsGoingToBeMPSale)
        {
          //Targeted/multiplayer sale - end date is determined by adding the duration in minutes to the current time
          int iDurationToUse = 0;
          bool bParsedSaleDuration = int.TryParse(durationMinsString, out iDurationToUse);
          if (bParsedSaleDuration)
          {
            // Duration counts from the moment the params are processed, so the same params
            // processed later end later.
            endDateTimeUTC = PTAntiCheatTime.GetDeviceDateTimeUTC().AddMinutes(iDurationToUse);
          }
          else
          {
            bError = true;
          }
        }
      }
      else
      {
        bError = true;
      }
      // A missing or empty item list is an error whatever the timing parameters say.
      bError |= string.IsNullOrEmpty(itemCodesString);

      //Make sure there are no errors before activating this sale!
      if (false == bError)
      {
        //Make new sale!
        string saleID = "??";
        switch (slot)
        {
          case SaleSlot.Targeted:
            saleID = c_saveID_Targeted;
            break;
          case SaleSlot.Broad:
            saleID = c_saveID_Broad;
            break;
          case SaleSlot.Multiplayer:
            saleID = c_saveID_Multiplayer;
            break;
        }
        // saleID is one of the fixed save keys, so a new sale overwrites any older save entry for
        // the same slot.
        IAPSale newSale = new IAPSale(saleID, itemCodesString, saleType, themeString, endDateTimeUTC);

        //See if sale has already expired
        if (newSale.TimeRemaining.TotalSeconds <= 0)
        {
          return; //SKIP - this sale is expired before we start!
        }

        // If the sale doesn't have any valid items, ignore it
        if (newSale.SaleItemCount_All <= 0)
        {
          return;
        }

        //==============================================================
        //Only keep this sale if the player doesn't already have a sale
        //==============================================================
        switch (slot)
        {
          case SaleSlot.Targeted:
            if (null != m_currentTargetedSale)
            {
              //MAX ONE TARGETED SALE!
              return;
            }
            else
            {
              m_currentTargetedSale = newSale;
              m_activeSales.Add(m_currentTargetedSale);
            }
            break;
          case SaleSlot.Broad:
            if (null != m_currentBroadSale)
            {
              //MAX ONE BROAD SALE!
              return;
            }
            else
            {
              m_currentBroadSale = newSale;
              m_activeSales.Add(m_currentBroadSale);
            }
            break;
          case SaleSlot.Multiplayer:
            if (null != m_currentMultiplayerSale)
            {
              //MAX ONE MP IAP SALE!
              return;
            }
            else
            {
              m_currentMultiplayerSale = newSale;
              m_activeSales.Add(m_currentMultiplayerSale);
            }
            break;
        }
        //==============================================================

        //Finally, apply this active sale to our store data!
        newSale.ApplySaleToShopItems();
      }
    }
    catch (Exception)
    {
      // Some sort of exception was thrown in trying to parse the ddna script
      // so it must have wrong values.
    }
  }

  /// <summary>
  /// Returns the value for the given key, or null if it is missing
  /// </summary>
  private string TryGetSaleParam(Dictionary<string, string> saleParams, string key, bool ErrorIfMissing)
  {
    if (saleParams.ContainsKey(key))
    {
      return saleParams[key];
    }
    else
    {
      return null;
    }
  }


  /// <summary>
  /// Shows the themed sale interstitial, only when no dialog is open and the current screen is active
  /// </summary>
  public bool ShowInterstitialForThemedSale(IAPSale sale)
  {
    // Only shown when nothing else is on screen; the false return lets the caller try again later.
    if (!PTUIDialogManager.IsDialogActive() && PTUIScreenManager.GetInstance().GetCurrentScreen().GetState() == PTUIScreenState.Active)
    {
      PTUIScreenManager.ActivateScreen(c_themedSaleInterstitialSceneName, PTUIScreenActivate.Normal, false, false);
      return true;
    }

    return false;
  }


  /// <summary>
  /// Return true/false and output the sale that is going to end the soonest
  /// </summary>
  public bool GetNextEndingSale(out IAPSale outSale, bool mustBeThemed = false, bool mustNotBeThemed = false)
  {
    IAPSale sale = null;
    System.DateTime endDate = DateTime.MaxValue;

    //Are we checking for themes OR non themes... make sure you aren't just checking for both
    if (false == (mustBeThemed && mustNotBeThemed))
    {
      foreach (IAPSale activeSale in m_activeSales)
      {
        //Null check
        if (null == activeSale)
        {
          continue;
        }
        //Filter to only themed sales if you wish
        if (activeSale.IsThemed && mustNotBeThemed)
        {
          continue;
        }
        //Filter to only non-themed sales if you wish
        if (!activeSale.IsThemed && mustBeThemed)
        {
          continue;
        }
        //Does this sale end sooner than the one selected already?
        if (activeSale.UTCEndTime < endDate)
        {
          endDate = activeSale.UTCEndTime;
          sale = activeSale;
        }
      }
    }

    outSale = sale;
    return null != sale;
  }

  /// <summary>
  /// Outputs the current broad sale
  /// </summary>
  public bool GetCurrentBroadSale(out IAPSale outSale)
  {
    outSale = m_currentBroadSale;
    return null != outSale;
  }


  /// <summary>
  /// Outputs the current targeted sale
  /// </summary>
  public bool GetCurrentTargetedSale(out IAPSale outSale)
  {
    outSale = m_currentTargetedSale;
    return null != outSale;
  }


  /// <summary>
  /// Outputs the multiplayer IAP sale
  /// </summary>
  public bool GetCurrentMultiplayerSale(out IAPSale outSale)
  {
    outSale = m_currentMultiplayerSale;
    return null != outSale;
  }


  /// <summary>
  /// Handle loading the sales from the shop data...
  /// </summary>
  public void OnLoad(RenleRen kvs)
  {
    // Loaded sales are not rejected when already expired; RefreshLoadedSales below removes them.
    IAPSale sale;

    //Load broad sale
    if (IAPSale.TryLoad(kvs, c_saveID_Broad, out sale))
    {
      m_currentBroadSale = sale;
      // The active list is added to without being cleared, so a second load adds duplicate
      // entries.
      m_activeSales.Add(m_currentBroadSale);
      m_currentBroadSale.ApplySaleToShopItems();
    }

    //Load targeted sale
    if (IAPSale.TryLoad(kvs, c_saveID_Targeted, out sale))
    {
      m_currentTargetedSale = sale;
      m_activeSales.Add(m_currentTargetedSale);
      m_currentTargetedSale.ApplySaleToShopItems();
    }

    //Load Multiplayer IAP sale
    if (IAPSale.TryLoad(kvs, c_saveID_Multiplayer, out sale))
    {
      m_currentMultiplayerSale = sale;
      m_activeSales.Add(m_currentMultiplayerSale);
      m_currentMultiplayerSale.ApplySaleToShopItems();
    }

    //check for expiries
    RefreshLoadedSales();
  }
  private const string c_saveID_Broad = "SaleB";
  private const string c_saveID_Targeted = "SaleT";
  private const string c_saveID_Multiplayer = "SaleMP";


  /// <summary>
  /// Handle saving the data for the shop sale
  /// </summary>
  public void OnSave(RenleRen kvs)
  {
    if (null != m_currentBroadSale)
    {
      m_currentBroadSale.Save(kvs);
    }
    if (null != m_currentTargetedSale)
    {
      m_currentTargetedSale.Save(kvs);
    }
    if (null != m_currentMultiplayerSale)
    {
      m_currentMultiplayerSale.Save(kvs);
    }
  }


  /// <summary>
  /// (Optional) Allows game code to kill off all the sales directly, if a player purchases an item they shouldn't have got
  /// </summary>
  public void KillAllSales()
  {
    // Each sale is removed from the save and the shop before the refresh below runs.
    if (null != m_currentBroadSale)
    {
      KillSale(ref m_currentBroadSale);
    }
    if (null != m_currentTargetedSale)
    {
      KillSale(ref m_currentTargetedSale);
    }
    if (null != m_currentMultiplayerSale)
    {
      KillSale(ref m_currentMultiplayerSale);
    }
    RefreshLoadedSales();
  }


  public string DEBUG_GetStateString()
  {
    string returnDebugOutput = string.Empty;

    if (null != m_currentBroadSale)
    {
      returnDebugOutput += "Broad Sale Currently Active:\n" + m_currentBroadSale.DEBUG_LogString + "\n------------------------------------------------------\n";
    }
    if (null != m_currentTargetedSale)
    {
      returnDebugOutput += "Targeted Sale Currently Active:\n" + m_currentTargetedSale.DEBUG_LogString + "\n------------------------------------------------------\n";
    }
    if (null != m_currentMultiplayerSale)
    {
      returnDebugOutput += "Multiplayer Sale Currently Active:\n" + m_currentMultiplayerSale.DEBUG_LogString + "\n------------------------------------------------------\n";
    }

    if (returnDebugOutput == string.Empty)
    {
      returnDebugOutput = "(no sales currently active)";
    }

    returnDebugOutput = " IAP SALES STATE:\n==========================\n" + returnDebugOutput;

    return returnDebugOutput;
  }
}
