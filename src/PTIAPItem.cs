using System;
using System.Xml.Serialization;
using System.Collections.Generic;
using UnityEngine;


    public abstract class PTIAPItem 
    {  
        public string Supersedes;
        public string SaleVariants;
        public bool Consumable;
        public bool UnlockedAtFirstPlay;
        public bool UnlockedByGame;
        public bool Expires;
        public bool InGamePurchase;
        public int ExpiryDuration;
        

    [XmlElement("InGameCurCost")]
    public int InGameCurrencyCost;

     public PTIAPItem()
     {
            StoreConnectID = null; 
            Supersedes = string.Empty;
            SaleVariants = string.Empty;
            Consumable = false;
            UnlockedAtFirstPlay = false;
            UnlockedByGame = false;
            Expires = false;
            ExpiryDuration = 0;
            InGamePurchase = false;
            InGameCurrencyCost = 0;

            PreviouslyPurchased = false;
            LockedByGame = true;
            Expired = false;
            ExpiryTime = System.DateTime.Now;
            JustExpired = false;
            LastTransactionReceipt = null;
            LastTransactionId = null;
            m_saleVariants = new List<SaleLevels>();
            m_currentSaleLevel = SaleLevels.None;
            m_salesAvailable = false;
     }

        private bool PreviouslyPurchased;

        protected bool LockedByGame;
        protected bool Expired;
        private DateTime ExpiryTime;

        private bool JustExpired;

        private string LastTransactionReceipt;
        private string LastTransactionId;
        private string LastTransactionReceiptSignature;

        [XmlElement("StoreID")]
    public string StoreConnectID
    {
        get
        {
            return GetCurrentStoreID();
        }
        set
        {
            m_rawStoreConnectID = value;
        }
    }
    
    public string GetUnSuffixedStoreID
    {
        get
        {
            return m_rawStoreConnectID;
        }
    }

    private string m_rawStoreConnectID;

    // SALES sale-related functionality
    private bool m_salesAvailable;
    public abstract void PurchasedOrRestored(bool isRestore);
    protected abstract void Load(RenleRen kvs);
    protected abstract void Save(RenleRen kvs);

    public abstract void UnlockExpiredEquivalentItem();

    // new no-sale suffix confirmation name
    public const string    c_noSaleSuffix = "_base";
   

    // The ladder of sale levels between iterations of the same IAP, 
    // don't mess with the Sale Levels below.. they're order and assigned specific values!!
    public enum SaleLevels
    {
        None = 0,
        Sale = 1,
        BigSale = 2,
        MegaSale = 3
    }
    
    // current sale level, set from saleinfo, cannot exceed the max sale level
    private SaleLevels m_currentSaleLevel;

    // list of sale variants parsed via status
    private List<SaleLevels> m_saleVariants = new List<SaleLevels>();

    private DateTime m_saleEndTime = DateTime.MinValue;

    // Get some ProductID - StoreConnect ID or Something.
    private string GetCurrentStoreID()
    {
        // The current store ID follows the active sale level, so it changes as sales start and
        // end.
        if(m_salesAvailable)
        { 
            return ProductIDForSaleLevel(m_currentSaleLevel);
        }
        else
        {
            return m_rawStoreConnectID;
        }
    }
    
    // Get all Sale Variants
    private List<SaleLevels> GetAllSaleVariants()
    {
        List<SaleLevels> allIDvariants = new List<SaleLevels>();
        allIDvariants.Add(SaleLevels.None);
        allIDvariants.AddRange(m_saleVariants);
        return allIDvariants;
    }

    // Get the productIDs of all the possible Sale Variants
    public List<string> GetAllStoreIDVariants()
    {
        List<string> allIDvariants = new List<string>();

        // With sales on, this lists the "_base" ID plus one ID per variant. Otherwise it lists
        // only the raw ID.
        if (m_salesAvailable)
        {
        // The non-sale version of the product ID 
        allIDvariants.Add(ProductIDForSaleLevel(SaleLevels.None));

        foreach (SaleLevels var in m_saleVariants)
        {
            allIDvariants.Add(ProductIDForSaleLevel(var));
        }
        }
        else
        {
            allIDvariants.Add(m_rawStoreConnectID);
        }

            return allIDvariants;
    }

    /// <summary>
    /// Get the product ID with the correct sale level.
    /// Products without sale variants need no suffix - just return the raw ID.
    /// Products that do have sale levels get a "_base" suffix when not on sale,
    /// other sale levels get the appropriate _sale, _bigsale, _megasale suffix.
    /// </summary>
    private string ProductIDForSaleLevel(SaleLevels level)
    {
        if(m_salesAvailable)
        { 
            if(level == SaleLevels.None)
            {
                // This ID depends on m_rawStoreConnectID having had "_base" stripped in Init.
                // Otherwise the suffix would be doubled.
                return m_rawStoreConnectID + c_noSaleSuffix;
            }
            else
            {
                // Worked example: for raw ID "gems" at BigSale this returns "gems_bigsale". The
                // enum name is lowercased, so renaming an enum member changes the store product
                // IDs.
                return m_rawStoreConnectID + "_" + level.ToString().ToLower();
            }
        }
        else
        {
            return m_rawStoreConnectID;
        }
    }

    public virtual void Dump(PTModuleLog Log)
    {
    }

    public bool HasBeenPurchased()
    {
        bool hasBeenPurchased = PreviouslyPurchased;
        if (!String.IsNullOrEmpty(Supersedes))
        {
            // Supersedes holds a raw ID after Init converts it, so HasBeenPurchased should only be
            // relied on after Init.
            PTIAPItem superseded = PTIAPs.GetInstance().GetItem(Supersedes, true);
            if (superseded != null)
            { 
                // Buying the item this one supersedes counts as buying this one. Only one level of
                // supersession is followed.
                hasBeenPurchased |= superseded.PreviouslyPurchased;
            }
        }
        return hasBeenPurchased;
    }

    public bool CouldBePurchased()
    {
        // Consumables can always be bought again. Non-consumables can be bought only until they or
        // the item they supersede have been purchased.
        return (Consumable || (!Consumable && !HasBeenPurchased()));
    }

    public string TransactionReceipt
    {
        get
        {
            return LastTransactionReceipt;
        }
        set
        {
            LastTransactionReceipt = value;
        }
    }

    public string TransactionReceiptSignature
    {
        get
        {
            return LastTransactionReceiptSignature;
        }
        set
        {
            LastTransactionReceiptSignature = value;
        }
    }

    public string TransactionID
    {
        get
        {
            return LastTransactionId;
        }
        set
        {
            LastTransactionId = value;
        }
    }

    public bool IsOnTheStore()
    {
        // An item counts as on the store only when the store returns a title for its current ID.
        return (GetProductTitle() != null);
    }

    public bool IsLocked()
    {
        if(UnlockedByGame)
        {
            return LockedByGame;
        }
        else
        {
            return false;
        }
    }

    public void Unlock()
    {
        if (IsLocked() && CouldBePurchased())
        {
            LockedByGame = false;
            
            if (Expires)
            {
                // The expiry clock starts at unlock, measured in hours of UTC device time.
                ExpiryTime = PTAntiCheatTime.GetDeviceDateTimeUTC().AddHours(ExpiryDuration);
            }
        }
    }

    public void Init()
    {
        if (UnlockedAtFirstPlay && Expires)
        {
            ExpiryTime = PTAntiCheatTime.GetDeviceDateTimeUTC().AddHours(ExpiryDuration);
        }

        // SALES Parse sales
        if( string.IsNullOrEmpty(SaleVariants) || !Expires )
        { 
            m_saleVariants = ParseSaleVariants(SaleVariants);
            // Sales also switch on when the ID carries the "_base" suffix but no variants are
            // listed. In that case the only product ID ever produced is raw + "_base".
            m_salesAvailable = (m_saleVariants.Count > 0) || IDHasBaseSuffix(m_rawStoreConnectID);// SALES only applies to products that could have more than 0 saleVariants
                                                                                              // or whose ID has a "_base" suffix
            if(m_salesAvailable)
            {
                // strip down m_rawStoreConnectID to remove any provided suffix
                m_rawStoreConnectID = m_rawStoreConnectID.Replace(c_noSaleSuffix, string.Empty);
            }
        }

        Supersedes = PTIAPs.GetInstance().ConvertStoreIDToRawID(Supersedes);
    }

    private List<SaleLevels> ParseSaleVariants(string variantsList)
    {
        List<SaleLevels> parsedVariants = new List<SaleLevels>();

        if (!String.IsNullOrEmpty(variantsList))
            {
                string[] variants = variantsList.Split(new char[]{ ',' });
                
                foreach (string strVariant in variants)
                {
                    // Enum.IsDefined is case-sensitive and does not trim spaces, so entries like
                    // "sale" or " BigSale" are silently dropped. That makes the ignoreCase flag in
                    // Parse irrelevant.
                    if(Enum.IsDefined(typeof(SaleLevels), strVariant))
                    {
                        parsedVariants.Add( (SaleLevels) Enum.Parse(typeof(SaleLevels), strVariant, true) );
                    }
                }
            }

        return parsedVariants;
    }

    private bool IDHasBaseSuffix(string ID)
    {
        return ID.EndsWith(c_noSaleSuffix);
    }
   
    public bool HasExpired()
    {
        if (Expires)
        {
            return Expired;
        }
        else
        {
            return false;
        }
    }

    public void CheckAndExpireIfNecessary()
    {
        // This method does not check Expires. For an item that does not expire, ExpiryTime was set
        // from local time in the constructor and can soon fall behind UTC now.
        if (!Expired && (ExpiryTime <= PTAntiCheatTime.GetDeviceDateTimeUTC()))
        {
            Expired = true;
            JustExpired = true;

            UnlockExpiredEquivalentItem();
        }
    }

    public bool HasJustExpired()
    {
        // This reads the flag and clears it, so only the first caller after an expiry sees true.
        bool justExpired = JustExpired;
        JustExpired = false;
        return justExpired;
    }

    // Different item types have differing circumstances where a purchase may or may not be
    // available; e.g., Hearts are available if the user does not have the maximum number,
    // some style is available if the user has reached the required level.  Check that this
    // item can currently be purchased.
    public virtual bool IsAvailable()
    {
        if (!IsOnTheStore())
        {
            return false;
        }
        else
        {
            // For an IAP to be available, the IAP must be available in the iTunes store and the game must have granted them
            // to the user and they can only be purchased once (and are not currently expired.)
            if (IsLocked())
            {
                return false;
            }
            else
            {
                if (HasExpired())
                {
                    return false;
                }
                else
                {
                    return CouldBePurchased();
                }
            }
        }
    }
    
    public virtual string GetProductTitle()
    {
        return GetProductTitle(m_currentSaleLevel);
    }

    protected virtual string GetProductTitle(SaleLevels saleLevel)
    {
        // This uses StoreConnectID, meaning the current sale level, and ignores the saleLevel
        // argument.
        return PTStoreManager.GetInstance().GetProductTitle(StoreConnectID);
    }

    public virtual string GetProductDescription()
    {
        return GetProductDescription(m_currentSaleLevel);
    }

    protected virtual string GetProductDescription(SaleLevels saleLevel)
    {
        return PTStoreManager.GetInstance().GetProductDescription( ProductIDForSaleLevel(saleLevel) );
    }

    public virtual string GetProductPriceStr()
    {
        return GetProductPriceStr(m_currentSaleLevel);
    }

    protected virtual string GetProductPriceStr(SaleLevels saleLevel)
    {
        return PTStoreManager.GetInstance().GetProductPrice( ProductIDForSaleLevel(saleLevel) );
    }

    public virtual string GetProductFormattedPrice()
    {
        return GetProductFormattedPrice(m_currentSaleLevel);
    }

    public virtual string GetProductFormattedPrice_NoSale()
    {
        return GetProductFormattedPrice(SaleLevels.None);
    }

    protected virtual string GetProductFormattedPrice( SaleLevels saleLevel)
    {
        string price = PTStoreManager.GetInstance().GetProductFormattedPrice( ProductIDForSaleLevel(saleLevel) );

        return price;
    }

    public virtual float GetProductPrice()
    {
        return GetProductPrice(m_currentSaleLevel);
    }

    protected virtual float GetProductPrice( SaleLevels saleLevel)
    {
        // The fallback of 99.99 is returned when the store gives a negative price, which likely
        // means the price is unknown.
        float fallback = 99.99f;

        if (InGamePurchase)
        {
            return InGameCurrencyCost;
        }

        float productPrice = PTStoreManager.GetInstance().GetProductPriceNum(ProductIDForSaleLevel(saleLevel));
        if (productPrice >= 0)
        {
            fallback = productPrice;
        }
        return fallback;
    }

    public virtual string GetCurrencyCode()
    {
        return PTStoreManager.GetInstance().GetProductCurrencyCode(StoreConnectID);
    }

    public virtual string GetCurrencySymbol()
    {
        return PTStoreManager.GetInstance().GetProductCurrencySymbol(StoreConnectID);
    }

    public DateTime GetExpiryTime()
    {
        return ExpiryTime;
    }

    public void LoadIAPData(RenleRen kvs)
    {
        PreviouslyPurchased = kvs.GetBool("IAP." + m_rawStoreConnectID + ".PreviouslyPurchased", false);
        // This key has no dot before "LockedByGame", unlike the other keys. SaveIAPData writes the
        // same key, so both must change together or the saved lock state is lost.
        LockedByGame = kvs.GetBool("IAP." + m_rawStoreConnectID + "LockedByGame", true);
         
        if (Expires)
        {
            Expired = kvs.GetBool("IAP." + m_rawStoreConnectID + ".Expired", false);

            if (!Expired && !IsLocked() && CouldBePurchased())
            {
                string ticksStr = kvs.GetString("IAP." + m_rawStoreConnectID + ".ExpiryTime", String.Empty);

                if (ticksStr == String.Empty)
                {
                    // With no saved time, the expiry becomes DateTime's minimum value. The next
                    // CheckAndExpireIfNecessary will then expire the item at once.
                    ExpiryTime = new DateTime();
                }
                else
                {
                    // The value is read with DateTime.FromBinary, but SaveIAPData writes
                    // ExpiryTime.Ticks. For a DateTime whose Kind is Unspecified, FromBinary of
                    // the plain ticks gives the same value.
                    long ticks = Convert.ToInt64(ticksStr);
                    ExpiryTime = DateTime.FromBinary(ticks);

                    // This can mark the item expired while loading. UnlockExpiredEquivalentItem is
                    // then called before Load(kvs) has run for this item.
                    if(IsAvailable())
                    {
                     CheckAndExpireIfNecessary();
                    }

                    // This caps a saved expiry at no more than ExpiryDuration hours from now. A
                    // device clock moved backwards therefore cannot stretch the remaining time
                    // beyond one full duration.
                    DateTime expiryDurationLimit = PTAntiCheatTime.GetDeviceDateTimeUTC().AddHours(ExpiryDuration);
                    if (ExpiryTime > expiryDurationLimit)
                    {
                        ExpiryTime = expiryDurationLimit;
                    }
                }
            }
        }

        Load(kvs);
    }

    // Check by the PTIAPItem that this level is supported
    public bool CheckSaleLevel(SaleLevels proposedSaleLevel)
    {
        return m_saleVariants.Contains(proposedSaleLevel);
    }

    // Sets what the desired max sale level is, falling back to the closest
    // if that desired level isn't supported by the iap.
    public void SetSaleTypeOrClosest(SaleLevels desiredSaleLevel, DateTime saleEndTime)
    {
        // Items bought with in-game currency never take a sale level, so their price stays
        // InGameCurrencyCost.
        if(InGamePurchase)
        { 
            return;
        }
        // set it all back to default if we're past the given end time
        if (PTAntiCheatTime.GetDeviceDateTimeUTC() >= saleEndTime)
        {
            m_currentSaleLevel = SaleLevels.None;
            m_saleEndTime = DateTime.MinValue;
            return;
        }
        
        int desiredInt = (int)desiredSaleLevel;

        // This walks down from the desired level and stops at the first one the item lists in its
        // variants. Level 0 (None) is always accepted, so the loop always sets a level. Worked
        // example: asking for MegaSale (3) with variants "Sale" gives Sale (1). This relies on the
        // SaleLevels integer values staying ordered.
        for (int i = desiredInt; i >= 0; i--)
        {
            if (i == 0 || m_saleVariants.Contains( (SaleLevels) i) )
            {
                m_currentSaleLevel = (SaleLevels) i;                
                break;
            }
        }

        m_saleEndTime = saleEndTime;
    }

    public void ClearSale()
    {
        m_currentSaleLevel = SaleLevels.None;
        m_saleEndTime = DateTime.MinValue;
    }

    public bool IsCurrentlyOnSale()
    {
        return m_currentSaleLevel != SaleLevels.None;
    }

    /// Helper to pull the data needed directly from IAP. Returns if on sale or not as well
    public bool IsCurrentlyOnSale( out string basePrice, out string salePrice,out string saveXPercentString)
    {
        DateTime endTime;
        return IsCurrentlyOnSale(out basePrice, out salePrice, out saveXPercentString, out endTime);
    }

    /// Helper to pull the data needed directly from IAP. Returns if on sale or not as well
    public bool IsCurrentlyOnSale(out string basePrice, out string salePrice, 
        out string saveXPercentString,out DateTime saleEndTime)
    {
        basePrice = GetProductFormattedPrice_NoSale();
        salePrice = GetProductFormattedPrice();
        saleEndTime = m_saleEndTime;
        saveXPercentString = string.Format(GameText.Get("STR_SHOP_PERCENTAGE_OFFSAVE", false), GetSalePercentOff()); 
        return m_currentSaleLevel != SaleLevels.None;
    }

    // Returns true if, regardless of current level, this iap has sale variants available
    public bool HasSaleVariants()
    {
        return m_salesAvailable;
    }

    // Get the end time of the sale. Even if the item might end up fallingback to an
    // earlier sale level than the desired one (because it might not be available)
    public DateTime GetSaleEndTime()
    {
        return m_saleEndTime;
    }
    
    // Get the percentage off (rounded down to nearest integer) this item is contributing for its current state.
    public int GetSalePercentOff()
    {
        // Worked example: a current price of 3.99 against a no-sale price of 7.99 gives
        // floor(50.06) = 50. A result of 41 would become 40, and 46 would become 45. If the
        // no-sale price comes back negative, GetProductPrice substitutes 99.99, and the ratio is
        // then taken against that value.
        int percentOff = Mathf.FloorToInt((1f - (float)GetProductPrice() / (float)GetProductPrice(SaleLevels.None))*100f);
        // percentages that end in 1 or 6 after flooring are dropped by one
        if (percentOff % 5 == 1)
        {
            percentOff--;
        }

        return percentOff;
    }

    public void SaveIAPData(RenleRen kvs)
    {
        kvs.SetBool("IAP."+m_rawStoreConnectID+".PreviouslyPurchased", PreviouslyPurchased);
        kvs.SetBool("IAP."+m_rawStoreConnectID+"LockedByGame", LockedByGame);
        kvs.SetBool("IAP."+m_rawStoreConnectID+".Expired", Expired);
        // Ticks are saved as a decimal string. LoadIAPData reads them back with Convert.ToInt64.
        kvs.SetString("IAP."+m_rawStoreConnectID+".ExpiryTime", ExpiryTime.Ticks.ToString());

        Save(kvs);
    }

    public void AwardIAPContent(bool isRestore = false)
    {
        // For a non-consumable that is already owned, a repeat award or restore does nothing, and
        // PurchasedOrRestored is not called.
        if (CouldBePurchased())
        {
            PreviouslyPurchased = true;
            PurchasedOrRestored(isRestore);
        }
    }
}
