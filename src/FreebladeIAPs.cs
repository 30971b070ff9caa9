/*
 * Holds the full list of in-app purchase items, loaded through the XML-serialised IAPList
 * property, and builds a current list from it. The current list keeps items whose set matches the
 * active set letter and whose starter-pack variant matches the starter price group, then drops
 * items flagged as hidden. Initialise builds the current list with default groups and only then
 * hands this collection to PTIAPs. Later calls to RefreshCurrentIAPList read both groups from
 * server variables. The getters return new filtered lists built from the current list.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Xml.Serialization;


public class FreebladeIAPs : PTXmlResource , IIAPCollection
{
    public enum CurrencyIAPSets
    {
        GroupA = 0,
        GroupB,
        GroupC,
    };

    public enum StarterPackPriceSets
    {
        GroupA = 0,
        GroupB
    };

    /// <summary>
    /// The setter discards its value, so the attribute always holds the same fixed string and
    /// deserialising it has no effect.
    /// </summary>
    [XmlAttributeAttribute("Type")]
    public string Type
    {
        get { return "FreebladeIAPs"; }
        set {}
    }

    public List<FB_IAPItem> IAPList
    {
        get { return m_fullIAPList; }
        set { m_fullIAPList = value; }
    }


    /// <summary>
    /// The refresh runs with isInitFlow true, so it uses GroupA for both groups without querying
    /// DDNACampaignManager.
    /// </summary>
    public void Initialise()
    {
        RefreshCurrentIAPList(true);

        PTIAPs.GetInstance().InitialiseIAPs(this);
    }

    /// <summary>
    /// m_fullIAPList must already be assigned through IAPList; the refresh clears and rebuilds
    /// m_currentIAPlist from it each time.
    /// </summary>
    public void RefreshCurrentIAPList(bool isInitFlow = false)
    {
        CurrencyIAPSets currencySet = CurrencyIAPSets.GroupA;
        if (!isInitFlow)
            currencySet = (CurrencyIAPSets)DDNACampaignManager.GetInstance().GetServerVariableOrFallback<CurrencyIAPSets>(DDNACampaignManager.ServerVarTypes.currencyIAPSet);
    
        string setToCheck;
        switch( currencySet )
        {
            case CurrencyIAPSets.GroupB:
                setToCheck = "B";
                break;
            case CurrencyIAPSets.GroupC:
                setToCheck = "C";
                break;
            default:
                setToCheck = "A";
                break;
        }
        //always A
        setToCheck = "A";

        StarterPackPriceSets starterPriceSet = StarterPackPriceSets.GroupA;
        if( !isInitFlow )
            starterPriceSet = (StarterPackPriceSets)DDNACampaignManager.GetInstance().GetServerVariableOrFallback<StarterPackPriceSets>(DDNACampaignManager.ServerVarTypes.starterPackPriceGroup);
       
        var showCheaperStarterPack = false;
        switch(starterPriceSet)
        {
        case StarterPackPriceSets.GroupA:
            break;
        case StarterPackPriceSets.GroupB:
            showCheaperStarterPack = true;
            break;
        }

        m_currentIAPlist.Clear();

        for( int index = 0; index < m_fullIAPList.Count; index++ )
        {
            FB_IAPItem itemToCheck = m_fullIAPList[index];
            bool isItemActive = true;

            string SetType = itemToCheck.Set;
            // An empty Set puts the item in every set; otherwise the set letter must appear in it,
            // so a Set of "AB" is active for A.
            if( SetType != string.Empty && !SetType.Contains(setToCheck) )
                isItemActive = false;

            // Starter packs are kept only when their _B variant status matches the price group:
            // for GroupA (false), the plain starter stays and "..._Starter_B..." is dropped; for
            // GroupB, the reverse.
            if( itemToCheck.StoreConnectID.StartsWith("W40kFreeBlade_Pack_Starter") && 
                itemToCheck.StoreConnectID.StartsWith("W40kFreeBlade_Pack_Starter_B") != showCheaperStarterPack )
                isItemActive = false;
        

            if( isItemActive )
                m_currentIAPlist.Add(m_fullIAPList[index]);
        }

        //Strip out any that are on the hidden item list
        List<FB_IAPItem> hiddenList = new List<FB_IAPItem>();
        // Hidden items are collected first and removed afterwards, because removing inside this
        // index loop would skip the item after each removal.
        for( int index = 0; index < m_currentIAPlist.Count; index++ )
        {
            FB_IAPItem itemToCheck = m_currentIAPlist[index];
            if( itemToCheck.HideItem )
                hiddenList.Add(itemToCheck);
        }     

        foreach( FB_IAPItem itemToRemove in hiddenList )
            m_currentIAPlist.Remove(itemToRemove);

    }
   
    /// <summary>
    /// This counts the full list rather than the current one, so valid indexes for GetPTIAPItem run
    /// from 0 to Count - 1 of all loaded items.
    /// </summary>
    public int GetNumItems()
    {
        return m_fullIAPList.Count;
    }

    public PTIAPItem GetPTIAPItem(int index)
    {
        return (PTIAPItem)m_fullIAPList[index];
    }
        
    /// <summary>
    /// This returns the internal list itself, so changes made by a caller also change the current
    /// list.
    /// </summary>
    public List<FB_IAPItem> GetCurrentIAPList()
    {
        return m_currentIAPlist;
    }

    public List<FB_IAPItem> GetCurrentAvailableIAPList(FB_IAPItem.IAPType filter)
    {
        return GetCurrentIAPList(filter, true);
    }

    public List<FB_IAPItem> GetCurrentIAPList(FB_IAPItem.IAPType filter)
    {
        return GetCurrentIAPList(filter, false);
    }

    public List<FB_IAPItem> GetCurrentIAPList(FB_IAPItem.IAPType filter, bool onlyAvailable)
    {
        List<FB_IAPItem> filteredList = new List<FB_IAPItem>();

        for (int i = 0; i < m_currentIAPlist.Count; ++i)
        {
            FB_IAPItem item = m_currentIAPlist[i];

            // The filter is tested as bit flags, so combined flags match any of their members, and
            // a filter of 0 matches nothing.
            if ((item.Type & filter) != 0)
            {
                if (onlyAvailable && item.IsAvailable())
                    filteredList.Add(item);
                else if (!onlyAvailable)
                    filteredList.Add(item);
            }
        }

        return filteredList;
    }
    public List<FB_IAPItem> GetCurrentIAPDefaultDealList()
    {
        List<FB_IAPItem> filteredList = new List<FB_IAPItem>();

        for (int i = 0; i < m_currentIAPlist.Count; ++i)
        {
            FB_IAPItem item = m_currentIAPlist[i];

            if (item.CanBeDefaultDeal)
            {
                filteredList.Add(item);
            }
        }

        return filteredList;
    }

    private List<FB_IAPItem> m_fullIAPList; 
    private List<FB_IAPItem> m_currentIAPlist = new List<FB_IAPItem>();

}
