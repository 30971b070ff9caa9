/*
 * Holds one collection campaign's progress: a target count, the count collected so far, and
 * introduced and rewarded flags. It persists them in a RenleRen key-value store under keys built
 * from a fixed prefix, the campaign reference and a per-field suffix. Load rebuilds a campaign
 * only when both counts were stored. Save writes all five fields. Increment caps the count at the
 * total and requests a game save.
 */
using UnityEngine;

public class PTCollectableCampaign
{
    private const string KVS_prefix               = "coll_campaign_";
    private const string KVS_suffix_total         = "_total";
    private const string KVS_suffix_current       = "_current";
    private const string KVS_suffix_introd        = "_introd";
    private const string KVS_suffix_rewarded      = "_reward";
    private const string KVS_suffix_token         = "_token";
    
    public string Reference;
    public string TokenReference;
    public int TotalCollectables = 10;
    public int CurrentCollected;
    public bool Introduced;
    public bool Rewarded;

    /// <summary>
    /// Kept private so every instance gets its fields from the public constructor or from Load.
    /// </summary>
    private PTCollectableCampaign()
    {

    }

    public PTCollectableCampaign(string reference, string tokenReference, int totalCount, int currentCount, bool introduced, bool rewarded)
    {
        Reference = reference;
        TokenReference = tokenReference;
        TotalCollectables = totalCount;
        CurrentCollected = currentCount;
        Introduced = introduced;
        Rewarded = rewarded;
    }

    /// <summary>
    /// Also true when TotalCollectables is zero or negative; such a campaign counts as complete
    /// from the start.
    /// </summary>
    public bool IsComplete { get { return CurrentCollected >= TotalCollectables; } }
    /// <summary>
    /// The localised name is looked up by appending the reference to a fixed text key.
    /// </summary>
    public string GetString_CampaignName { get { return GameText.Get("STR_COLLECTION_CAMPAIGN_TITLE_" + Reference, false); } }
    public string GetString_CampaignDesc { get { return GameText.Get("STR_COLLECTION_CAMPAIGN_DESC_" + Reference, false); } }

    public void Increment(int increment = 1)
    {
        if(!IsComplete)
        {
            // Example: total 10, current 8, increment 5 gives 13, which is capped to 10. There is
            // no lower bound, so a negative increment reduces the count.
            CurrentCollected += increment;
            CurrentCollected = Mathf.Min(CurrentCollected, TotalCollectables);
            GameData.GetInstance().RequestSaveGame();
        }
        else
        {
            Debug.LogWarning("Campaign '" + Reference + "' is already complete and so cannot be incremented.");
        }
    }

    private static string GetKVS_total(string reference)
    {
        // Example: reference "alpha" gives the key "coll_campaign_alpha_total". Every field key
        // follows this prefix + reference + suffix pattern.
        return KVS_prefix + reference + KVS_suffix_total;
    }
    private static string GetKVS_current(string reference)
    {
        return KVS_prefix + reference + KVS_suffix_current;
    }
    private static string GetKVS_introd(string reference)
    {
        return KVS_prefix + reference + KVS_suffix_introd;
    }
    private static string GetKVS_rewarded(string reference)
    {
        return KVS_prefix + reference + KVS_suffix_rewarded;
    }
    private static string GetKVS_token(string reference)
    {
        return KVS_prefix + reference + KVS_suffix_token;
    }

    private string KVS_total
    {
        get { return GetKVS_total(Reference); }
    }
    private string KVS_current
    {
        get { return GetKVS_current(Reference); }
    }
    private string KVS_introd
    {
        get { return GetKVS_introd(Reference); }
    }
    private string KVS_rewarded
    {
        get { return GetKVS_rewarded(Reference); }
    }
    private string KVS_token
    {
        get { return GetKVS_token(Reference); }
    }

    public static PTCollectableCampaign Load(RenleRen kvs, string campaignReference)
    {
        // -1 marks a value that was not stored
        int total = kvs.GetInt(GetKVS_total(campaignReference), -1);
        int current = kvs.GetInt(GetKVS_current(campaignReference), -1);
        bool introduced = kvs.GetBool(GetKVS_introd(campaignReference), false);
        bool rewarded = kvs.GetBool(GetKVS_rewarded(campaignReference), false);
        string token = kvs.GetString(GetKVS_token(campaignReference), string.Empty);

        // Missing counts (or counts stored as -1) drop the campaign entirely. The flags and token
        // fall back to false, false and an empty string.
        if(-1 != total && -1 != current)
        {
            return new PTCollectableCampaign(campaignReference, token, total, current, introduced, rewarded);
        }
        return null;
    }

    public void Save(RenleRen kvs)
    {
        kvs.SetInt(KVS_total, TotalCollectables);
        kvs.SetInt(KVS_current, CurrentCollected);
        kvs.SetBool(KVS_introd, Introduced);
        kvs.SetBool(KVS_rewarded, Rewarded);
        kvs.SetString(KVS_token, TokenReference);
    }
}
