/*
 * Tracks progress for simple token-collection events and ties it to the collectables system. Init
 * builds one SimpleCollectionCampaign for each SimpleCampaignType from the parallel config arrays
 * and registers Load and Save with GameData. Each campaign listens for token pickups and keeps its
 * own count. That count is saved and loaded, and it is copied into a PTCollectablesManager
 * campaign whenever tokens are refreshed. Init must run before Load, Save or any query, because
 * they all index the array it creates, and the static methods reach the campaigns through the
 * instance Init stores.
 */
using UnityEngine;

public class GameDataSimpleCollectionsManager
{
    /// <summary>
    /// Indexed by (int)SimpleCampaignType and holds one entry for each value below Count.
    /// </summary>
    private SimpleCollectionCampaign[] m_collectionCampaigns;
    /// <summary>
    /// Entry i of this array and of the three arrays below together describe campaign i. With Count
    /// = 1 only index 0 is read, and if Count grew without a new entry in every array, Init would
    /// throw IndexOutOfRangeException.
    /// </summary>
    private readonly string[] CollectabletokenNames = {
                                                        "QuestorisKnight_S"
                                                    };

    // Must match order of tokensString names above
    private readonly int[] CollectablesNeeded = {        // How many tokens the player needs to collect to get the coresponding reward
                                                        // Only count collected tokens
                                                        12
                                                    };

    // Must match order of tokensString names above
    private readonly string[] UnlockedRewards = {       // Unlocked Itmem Name
                                                            "premiumlivery_47",
                                                      };    

    // Must match order of tokensString names above
    private readonly string[] InfoSlashRewardDialogs = { // Name of the dialog we want to show
                                                            "UIDialog_CollectionEvent_Styrix"
                                                                                       };
    /// <summary>
    /// Makes a second Init on the same instance a no-op, so campaigns are not rebuilt and the save
    /// handlers are not registered twice.
    /// </summary>
    bool m_initialised = false;

    // Singleton
    private static GameDataSimpleCollectionsManager s_instance = null;

    public bool Initialised
    {
        get { return m_initialised; }
    }
    /// <summary>
    /// Each instance initialises once and becomes the singleton; GameData makes a new one when it
    /// resets to defaults.
    /// </summary>
    public void Init()
    {
        if (m_initialised)
            return;
        // The static methods below act on whichever instance ran Init most recently.
        s_instance = this;

        m_collectionCampaigns = new SimpleCollectionCampaign[(int)SimpleCampaignType.Count];
        for (int i = 0; i < m_collectionCampaigns.Length; ++i)
        {
            // Each campaign's constructor subscribes to token pickup events, so this loop also
            // wires up collection counting.
            m_collectionCampaigns[i] = new SimpleCollectionCampaign(CollectablesNeeded[i], CollectabletokenNames[i], UnlockedRewards[i], InfoSlashRewardDialogs[i]);
        }

        // Collectable campaign progress saved
        GameData.GetInstance().RegisterSaveGameHandlers(Load, Save);

        m_initialised = true;
    }

    /// <summary>
    /// Sets only each campaign's local count, under a key such as
    /// "SimpleCollection.QuestorisKnight_STokensCollected" and defaulting to 0. The collectables
    /// campaign sees the new value only on the next RefreshCollectableTokens.
    /// </summary>
    public void Load(RenleRen kvs)
    {
        for( int i =0; i < (int)SimpleCampaignType.Count; ++i)
        {
            m_collectionCampaigns[i].m_collectablesCollected = kvs.GetInt("SimpleCollection." + CollectabletokenNames[i] + "TokensCollected", 0);
        }
    }

    /// <summary>
    /// Writes the same keys that Load reads, so a save followed by a load restores every count.
    /// </summary>
    public void Save(RenleRen kvs)
    {
        for (int i = 0; i < (int)SimpleCampaignType.Count; ++i)
        {
            kvs.SetInt("SimpleCollection." + CollectabletokenNames[i] + "TokensCollected", m_collectionCampaigns[i].m_collectablesCollected);
        }
    }

    public bool HasCollectables(SimpleCampaignType tokenType)
    {
        return m_collectionCampaigns[(int)tokenType].HasCollectables;
    }

    public void RefreshCollectableTokens()
    {
        for (int i = 0; i < (int)SimpleCampaignType.Count; ++i)
        {
            m_collectionCampaigns[i].RefreshCollectableTokens();
        }
    }

    public bool HasActiveCollectableCampaign(SimpleCampaignType type)
    {
        return m_collectionCampaigns[(int)type].HasActiveCollectableCampaign;
    }

    public string GetTokenReference(SimpleCampaignType type)
    {
        return CollectabletokenNames[(int)type];
    }

    public void DEV_ResetEntireCollectionEvent(SimpleCampaignType type)
    {
        m_collectionCampaigns[(int)type].DEV_ResetEntireCollectionEvent();
    }

    /// <summary>
    /// The refresh runs first because it finds or creates each collectables campaign, which keeps
    /// CurrentCollectableCampaign from being null below, and it copies in the latest count so
    /// IsComplete is current. Only complete and not yet rewarded campaigns get their dialog queued;
    /// this method does not set Rewarded.
    /// </summary>
    public static void AwardItemsForCompleteCollections()
    {
        s_instance.RefreshCollectableTokens();

        for (int i = 0; i < (int)SimpleCampaignType.Count; ++i)
        {
            PTCollectableCampaign collectableCampaign = s_instance.m_collectionCampaigns[i].CurrentCollectableCampaign();
            if (collectableCampaign.IsComplete && !collectableCampaign.Rewarded)
            {
                s_instance.m_collectionCampaigns[i].ShowCollectionCampaignDialog();
            }
        }
    }

    public static void ShowCollectionCampaignDialog(SimpleCampaignType tokenType)
    {
        s_instance.m_collectionCampaigns[(int)tokenType].ShowCollectionCampaignDialog();
    }

    /// <summary>
    /// Returns null until RefreshCollectableTokens has run for this campaign.
    /// </summary>
    public PTCollectableCampaign CurrentCollectableCampaign(SimpleCampaignType tokenType)
    {
        return m_collectionCampaigns[(int)tokenType].CurrentCollectableCampaign();
    }

    public enum SimpleCampaignType : int 
    { 
        QuestorisKnight_S = 0,
        Count = 1
    }


    public class SimpleCollectionCampaign
    {
        private string m_tokenName = string.Empty;
        int m_totalCollectablesNeeded = 0;
        PTCollectableCampaign m_collectableCampaign = null;
        /// <summary>
        /// This local count is the value that is saved and then pushed into the collectables
        /// campaign. It can go above the number needed.
        /// </summary>
        public int m_collectablesCollected = 0;

        private string m_unlockedLiveryName = string.Empty;
        private string m_collectionCampaignDialogName = string.Empty;

        public SimpleCollectionCampaign(int tokensNeeded, string tokenName, string unlockedLiveryName, string collectionDialogName)
        {
            m_tokenName = tokenName;
            m_totalCollectablesNeeded = tokensNeeded;
            m_unlockedLiveryName = unlockedLiveryName;
            m_collectionCampaignDialogName = collectionDialogName;

            // Subscribes at construction, so pickups are counted even before any refresh links a
            // collectables campaign.
            PTCollectablesManager.Instance.AddTokenCollectListener(OnCollectableTokenCollected);
        }

        public bool HasActiveCollectableCampaign
        {
            // False until a refresh has linked a campaign, and false again once that campaign is
            // rewarded.
            get { return m_collectableCampaign != null && !m_collectableCampaign.Rewarded; }
        }

        public int TokensStillToCollect
        {
            // Clamped at zero, so with 12 needed and 14 collected this gives 0 rather than -2.
            get { return Mathf.Max(0, m_totalCollectablesNeeded - m_collectablesCollected); }
        }

        public bool HasCollectables
        {
            get { return !string.IsNullOrEmpty(m_tokenName) && TokensStillToCollect > 0; }
        }

        string CollectionCampaignRef
        {
            // For example "SC_QuestorisKnight_S"; the same reference is used to look up, create
            // and delete the campaign.
            get { return "SC_" + m_tokenName; }
        }
        public PTCollectableCampaign CurrentCollectableCampaign()
        {
            return m_collectableCampaign;
        }

        public void ShowCollectionCampaignDialog()
        {
            UIDialog_CollectionCampaign dialog = (UIDialog_CollectionCampaign)PTUIDialogManager.GetListedDialog(m_collectionCampaignDialogName);
            dialog.SetupAndQueueDialog(CollectionCampaignRef, m_unlockedLiveryName);
        }

        public void RefreshCollectableTokens()
        {
            if (m_collectableCampaign == null)
            {
                // An existing campaign under this reference is reused, and a new one is created
                // only when none exists.
                if (PTCollectablesManager.Instance.CampaignExists(CollectionCampaignRef))
                {
                    m_collectableCampaign = PTCollectablesManager.Instance.GetCollectionCampaign(CollectionCampaignRef);
                }
                else
                {
                    m_collectableCampaign = PTCollectablesManager.Instance.CreateCampaign(CollectionCampaignRef, m_tokenName, m_totalCollectablesNeeded);
                }
            }

            // The local count overwrites the campaign's value on every refresh, so the local count
            // wins.
            m_collectableCampaign.CurrentCollected = m_collectablesCollected;
        }

        public void DEV_ResetEntireCollectionEvent()
        {
            // Deletes the campaign, creates a new one and zeroes the count. Because the campaign
            // is already set, the refresh skips lookup and just pushes 0 into it.
            PTCollectablesManager.Instance.DeleteCampaign(CollectionCampaignRef);

	        m_collectableCampaign = PTCollectablesManager.Instance.CreateCampaign(CollectionCampaignRef, m_tokenName, m_totalCollectablesNeeded);
            	
	        m_collectablesCollected = 0;
	        RefreshCollectableTokens();
        }

        public void OnCollectableTokenCollected(string tokenReference, int count)
        {
            if (tokenReference == m_tokenName)
            {
                // Counting stops once the target is met, but the whole batch is added. For
                // example, with 11 collected and a batch of 3, the count becomes 14.
                if (TokensStillToCollect >= 1)
                    m_collectablesCollected += count;
            }
        }
    }
}
