/*
 * Keeps the list of collection campaigns and routes token pickups to them. Init creates the single
 * instance, whose constructor registers Load and Save with GameData. Load rebuilds the list from a
 * stored index of references plus each campaign's own keys. Save writes the index and every
 * campaign back. OnCollectTokens increments every campaign that tracks the token and then notifies
 * the listeners. Lookups return null until Load has created the list.
 */
using System.Collections.Generic;
using UnityEngine;

public class PTCollectablesManager
{
    public enum KnownTokenTypes { Unset, ChaosKnight, QuestorisKnight_S };

    // singleton logic
    private static PTCollectablesManager s_instance = null;
    private PTCollectablesManager()
    {
        // Hooks this manager's Load and Save into GameData's save game; Load is what creates the
        // campaign list.
        GameData.GetInstance().RegisterSaveGameHandlers(Load, Save);
    }
    public static PTCollectablesManager Instance { get { return s_instance; } }
    public static void Init()
    {
        // Repeated Init calls keep the first instance, so the save handlers are registered only
        // once.
        if (null != s_instance)
            return;

        s_instance = new PTCollectablesManager();
    }
    
    /// <summary>
    /// Key of the stored list of campaign references. Each campaign's own fields live under keys
    /// built by PTCollectableCampaign.
    /// </summary>
    private const string KVS_LIST_INDEX = "Coll_Man_Campaign_List";

    private List<PTCollectableCampaign> m_listOfKnownCampaigns;
    
    /// <summary>
    /// Multicast delegate called with the token reference and increment after campaigns are
    /// updated. It is null while no listener is added.
    /// </summary>
    System.Action<string, int> m_tokenCollectListeners;

    public bool CampaignExists(string campaignReference)
    {
        return !(null == GetCampaignByRef(campaignReference));
    }

    public PTCollectableCampaign CreateCampaign(string campaignReference, string tokenReference, int totalCount)
    {
        // Zero or negative totals are rejected with null, just like a duplicate reference.
        if (totalCount <= 0)
            return null;
        
        PTCollectableCampaign newCampaign = CreateNewCampaign(campaignReference, tokenReference, totalCount);
        // Null here means a campaign with that reference already exists. The existing campaign is
        // not returned to the caller.
        if (null != newCampaign)
        {
            m_listOfKnownCampaigns.Add(newCampaign);
            GameData.GetInstance().RequestSaveGame();
        }

        return newCampaign;
    }

    public PTCollectableCampaign GetCollectionCampaign(string campaignReference)
    {
        return GetCampaignByRef(campaignReference);
    }

    public void OnCollectToken(string tokenReference)
    {
        OnCollectTokens(tokenReference, 1);
    }

    public void OnCollectTokens(string tokenReference, int increment)
    {
        List<PTCollectableCampaign> campaignsForToken = GetCampaignsByToken(tokenReference);
        // Every campaign tracking this token gets the same increment. Campaigns that are already
        // complete log a warning inside Increment and stay unchanged.
        foreach (PTCollectableCampaign collectCampaign in campaignsForToken)
        {
            collectCampaign.Increment(increment);
        }
        // Listeners are notified even when no campaign matches the token.
        if (null != m_tokenCollectListeners)
        {
            m_tokenCollectListeners(tokenReference, increment);
        }
    }

    public void DeleteCampaign(string campaignReference)
    {
        PTCollectableCampaign campaign = GetCampaignByRef(campaignReference);

        if (null != campaign)
        {
            // Removes the campaign from the in-memory list only. Its reference leaves the stored
            // index at the next Save, so Load will no longer pick up its keys.
            m_listOfKnownCampaigns.Remove(campaign);
            GameData.GetInstance().RequestSaveGame();
        }
    }

    public void AddTokenCollectListener(System.Action<string, int> listenerAction)
    {
        m_tokenCollectListeners += listenerAction;
    }

    public void RemoveTokenCollectListener(System.Action<string, int> listenerAction)
    {
        m_tokenCollectListeners -= listenerAction;
    }

    private PTCollectableCampaign GetCampaignByRef(string campaignRef)
    {
        if (null == m_listOfKnownCampaigns)
            return null;

        // otherwise check full list
        return m_listOfKnownCampaigns.Find(t => t.Reference == campaignRef);
    }

    private List<PTCollectableCampaign> GetCampaignsByToken(string tokenTypeRef)
    {
        if (null == m_listOfKnownCampaigns)
            return null;

        // otherwise check full list
        return m_listOfKnownCampaigns.FindAll(t => t.TokenReference == tokenTypeRef);
    }

    private PTCollectableCampaign CreateNewCampaign(string campaignReference, string tokenReference, int totalCount)
    {
        // don't create campaign if one already exists
        if (null != GetCampaignByRef(campaignReference))
            return null;

        // New campaigns start with 0 collected, not introduced and not rewarded.
        return new PTCollectableCampaign(campaignReference, tokenReference, totalCount, 0, false, false);
    }

    private void Load(RenleRen kvs)
    {
        // Replaces the list wholesale, so campaigns created before Load runs are discarded.
        m_listOfKnownCampaigns = new List<PTCollectableCampaign>();

        // load list of valid references
        List<string> campaignReferences = kvs.GetStringList(KVS_LIST_INDEX);

        foreach (string campaignRef in campaignReferences)
        {
            if (string.IsNullOrEmpty(campaignRef))
                continue;

            // Load on each reference
            PTCollectableCampaign campaign = PTCollectableCampaign.Load(kvs, campaignRef);
            // References whose counts were not stored are skipped.
            if (null != campaign)
            {
                // add to list
                m_listOfKnownCampaigns.Add(campaign);
            }
        }
    }

    private void Save(RenleRen kvs)
    {
        // just in case
        if (null == m_listOfKnownCampaigns)
            return;

        List<string> campaignReferences = new List<string>();
        foreach (PTCollectableCampaign collection in m_listOfKnownCampaigns)
        {
            // A campaign with a null or empty reference is neither indexed nor saved, so it does
            // not survive a reload.
            if (string.IsNullOrEmpty(collection.Reference))
                continue;

            // campaign was found, so add it to list and store
            campaignReferences.Add(collection.Reference);
            collection.Save(kvs);
        }

        // store the campaign references themselves
        kvs.SetStringList(KVS_LIST_INDEX, campaignReferences);
    }
}
