/*
 * Drives the leaderboard tier bar for a periodic challenge: one row per reward tier, an optional
 * reward grid, and an arrow marking the player's place inside their tier. Init measures the first
 * row, clones it when there are more tiers than rows, and initialises or hides each row. After a
 * one-frame wait Update calls RefreshRankHighlights every frame, which recomputes the arrow
 * through CalcRankArrowPos and scrolls the parent ScrollRect when the tier or arrow position
 * changes.
 */
using UnityEngine;
using UnityEngine.UI;

using System.Collections.Generic;

public class PeriodicChallengeRewardTierBar : MonoBehaviour
{
    /// <summary>
    /// Tier elements in display order; in grid mode Init rebuilds this from the grid rows.
    /// </summary>
    [SerializeField]
    protected PeriodicChallengeRewardTierBarTier[] m_tiers;
    [SerializeField]
    protected PeriodicChallengeRewardGridRow[] m_rewardRows;
    [SerializeField]
    protected bool m_hasRewardGrid = false;

    [SerializeField]
    protected Image m_rankArrowSprite;
    /// <summary>
    /// When set, the arrow is kept half its height away from the bar's top and bottom edges.
    /// </summary>
    [SerializeField]
    protected bool m_arrowAvoidEdge;
    [SerializeField]
    private GameObject m_SpecialRewardsHeader;
    [SerializeField]
    private GameObject m_SpecialTierHeader;
    /// <summary>
    /// Any value other than -1 replaces the computed arrow position whenever the arrow is visible.
    /// </summary>
    [SerializeField]
    protected float DEV_fakeArrowPos = -1;

    GameDataPeriodicChallengeBase m_periodicChallenge = null;
    /// <summary>
    /// Arrow position in rows from the top, the fractional part placing it within a tier; -1 hides
    /// the arrow.
    /// </summary>
    float m_rankArrowPos = -1;
    /// <summary>
    /// Init sets this to -1 or to the 0-based row it highlighted; RefreshRankHighlights overwrites
    /// it with m_rankTier and scrolls whenever the two differ.
    /// </summary>
    int m_highlightedTier = -1;
    int m_numTiers = 1;
    RectTransform m_arrowRect;
    /// <summary>
    /// Height of one row and offset of the first row from the top, measured from the first row in
    /// Init and used to turn arrow positions into y offsets.
    /// </summary>
    float m_uiRowHeight = 10;
    float m_arrowInsetFromTop;
    ScrollRect m_scrollRect;

    const int c_framesToWaitBeforeUpdatingHighlights = 1;
    int m_framesBeforeRefreshHighlights = 0;

    /// <summary>
    /// Can be called again: cloned rows are stored back into the arrays and reused, and rows beyond
    /// the tier count are hidden. highlightImmediately false leaves every row unhighlighted.
    /// </summary>
    public void Init(GameDataPeriodicChallengeBase periodicChallenge, bool highlightImmediately = true)
    {
        m_scrollRect = gameObject.GetComponentInParent<ScrollRect>();

        m_rankArrowPos = -1;
        m_highlightedTier = -1;

        RectTransform tierRect = null;
        if (m_hasRewardGrid)
        {
            if(null == m_rewardRows || null == m_rewardRows[0])
            {
                m_hasRewardGrid = false;
            }
           tierRect = m_rewardRows[0].GetComponent<RectTransform>();
        }
        else
        {
            if (null == m_tiers || m_tiers.Length == 0)
            {
                return;
            }

            tierRect = m_tiers[0].GetComponent<RectTransform>();
        }
        m_uiRowHeight = tierRect.rect.height;
        // Example: a first row with anchoredPosition.y -20 and rect.yMax 15 gives an inset of 20 -
        // 15 = 5.
        m_arrowInsetFromTop = -tierRect.anchoredPosition.y - tierRect.rect.yMax;

        if (m_hasRewardGrid)
        {
            m_tiers = new PeriodicChallengeRewardTierBarTier[m_rewardRows.Length];

            for (int i = 0; i < m_rewardRows.Length; ++i)
            {
                m_tiers[i] = m_rewardRows[i].GetTierElement();
            }
        }

        m_periodicChallenge = periodicChallenge;

        PeriodicChallengeRewards rewards = periodicChallenge.GetChallengeData().m_ChallengeRewards;

        List<List<RewardInstance>> rewardInstanceList = new List<List<RewardInstance>>();

        if(m_hasRewardGrid)
        {
            // Outer index is the tier, inner list that tier's resolved rewards; the loop below
            // indexes it by tier, so Rewards needs an entry for every shown tier.
            rewardInstanceList = GetListOfListOfRewardInstances(rewards.Rewards, periodicChallenge.Seed);
        }

        List<List<RewardInstance>> rewardInstanceListDailyParticipation = new List<List<RewardInstance>>();

        if (rewards.DailyParticipationRewards != null && m_hasRewardGrid)
        {
            if(m_SpecialTierHeader!= null)
            {
                m_SpecialTierHeader.SetActive(true);
            }

            if(m_SpecialRewardsHeader != null)
            {
                m_SpecialRewardsHeader.SetActive(true);
            }
            rewardInstanceListDailyParticipation = GetListOfListOfRewardInstances(rewards.DailyParticipationRewards, periodicChallenge.Seed);
        }
        else
        {
            if (m_SpecialTierHeader != null)
            {
                m_SpecialTierHeader.SetActive(false);
            }

            if (m_SpecialRewardsHeader != null)
            {
                m_SpecialRewardsHeader.SetActive(false);
            }
        }

        m_numTiers = rewards.Tiers.Count;
        // Growing leaves null slots past the old length; the loop below fills each with a clone,
        // and storing it back lets a later Init reuse it instead of cloning again.
        if (m_numTiers > m_tiers.Length)    //Create new arrays to make updating childrens work
        {
            PeriodicChallengeRewardTierBarTier[] newTiers = new PeriodicChallengeRewardTierBarTier[m_numTiers];

            //copy current values
            for(int i = 0; i < m_tiers.Length; ++i)
            {
                newTiers[i] = m_tiers[i];
            }

            m_tiers = newTiers;
        }

        if (m_hasRewardGrid && m_numTiers > m_rewardRows.Length)
        {
            PeriodicChallengeRewardGridRow[] newRewardRows = new PeriodicChallengeRewardGridRow[m_numTiers];

            //copy current values
            for (int i = 0; i < m_rewardRows.Length; ++i)
            {
                newRewardRows[i] = m_rewardRows[i];
            }

            m_rewardRows = newRewardRows;
        }

        // Sibling index for the next clone, kept one past the highest existing row; example:
        // existing rows at sibling indexes 2, 3 and 4 put the first clone at 5 and the next at 6.
        int highestSiblingIdx = 0;
        for(int i = 0; i < m_tiers.Length; i++)
        {
            PeriodicChallengeRewardTierBarTier tier = m_tiers[i];       //if tier gets instantiated we need to update m_tiers, else instantiating again and again would be done. See "tier == null" case below
            PeriodicChallengeRewardGridRow rewardRow = null;

            if (m_hasRewardGrid)
            {
                rewardRow = m_rewardRows[i];
            }

            //if there are not enough rows, instantiate a few more
            if (tier == null)
            {
                if(m_hasRewardGrid)
                {
                    //can't instantiate pure prefabs in scene, copy existing object. Get reference and prefab stuff
                    Transform anyRow = m_rewardRows[0].transform;
                    Transform newRowTransform = GameObject.Instantiate(anyRow, anyRow.position, Quaternion.identity);

                    // SetParent keeps the clone's world position and may alter its local scale, so
                    // the scale is set back to one.
                    newRowTransform.SetParent(anyRow.parent);
                    newRowTransform.localScale = Vector3.one;
                    newRowTransform.SetSiblingIndex(highestSiblingIdx++);

                    rewardRow = newRowTransform.GetComponent<PeriodicChallengeRewardGridRow>();
                    m_rewardRows[i] = rewardRow;

                    m_tiers[i] = rewardRow.GetTierElement();
                    tier = m_tiers[i];
                }
                else
                {

                    //can't instantiate pure prefabs in scene, copy existing object. Get reference and prefab stuff
                    Transform anyTier = m_tiers[0].transform;
                    Transform newTierTransform = GameObject.Instantiate(anyTier, anyTier.position, Quaternion.identity);

                    newTierTransform.SetParent(anyTier.parent);
                    newTierTransform.localScale = Vector3.one;
                    newTierTransform.SetSiblingIndex(highestSiblingIdx++);

                    m_tiers[i] = newTierTransform.GetComponent<PeriodicChallengeRewardTierBarTier>();
                    tier = m_tiers[i];
                }
            }
            else
            {
                //update highest child number, so new children are at bottom of hierarchy
                int currentSiblingIdx = m_hasRewardGrid ? rewardRow.transform.GetSiblingIndex() : tier.transform.GetSiblingIndex();
                highestSiblingIdx = Mathf.Max(highestSiblingIdx, currentSiblingIdx + 1);
            }

            if (i < m_numTiers)
            {
                // GetLBRankTier is 1-based, so a rank tier of 2 highlights row index 1.
                bool highlighted = highlightImmediately && (i + 1 == periodicChallenge.GetLBRankTier());

                if (highlighted)
                {
                    m_highlightedTier = i;
                }

                tier.Init(i, rewards, highlighted);
                tier.gameObject.SetActive(true);

                if(null != rewardRow)
                {
                    // Participation rewards are passed per tier only when any exist; that list
                    // then needs an entry for every shown tier.
                    List<RewardInstance> rewardInstanceListDailyParticipationTier = rewardInstanceListDailyParticipation.Count > 0 ? rewardInstanceListDailyParticipation[i] : null;

                    rewardRow.Init(i, rewards, rewardInstanceList[i], rewardInstanceListDailyParticipationTier, highlighted, (uint)m_periodicChallenge.Seed);
                    rewardRow.gameObject.SetActive(true);
                }
            }
            else
            {
                tier.gameObject.SetActive(false);

                if (null != rewardRow)
                {
                    rewardRow.gameObject.SetActive(false);
                }
            }
        }

        m_framesBeforeRefreshHighlights = c_framesToWaitBeforeUpdatingHighlights;

        m_arrowRect = m_rankArrowSprite.GetComponent<RectTransform>();
    }
        
    void Update()
    {
        if (m_framesBeforeRefreshHighlights <= 0)
        {
            RefreshRankHighlights();
        }
        else
        {
            --m_framesBeforeRefreshHighlights;
        }
    }

    void RefreshRankHighlights()
    {
        if (null != m_periodicChallenge)
        {
            bool scrollIt = false;
            // A change of rank tier or of arrow position triggers a scroll; right after Init the
            // arrow position is -1, so any valid computed position scrolls.
            if (m_highlightedTier != m_periodicChallenge.m_rankTier)
            {
                m_highlightedTier = m_periodicChallenge.m_rankTier;
                scrollIt = true;
            }

            float oldArrowPos = m_rankArrowPos;
            CalcRankArrowPos();
            if (m_rankArrowPos != oldArrowPos)
            {
                scrollIt = true;
            }

            if (m_rankArrowPos < 0)
            {
                m_rankArrowSprite.gameObject.SetActive(false);
            }
            else
            {
                m_rankArrowSprite.gameObject.SetActive(true);

                if (DEV_fakeArrowPos != -1)
                {
                    m_rankArrowPos = DEV_fakeArrowPos;
                }

                Vector2 rankarrowPos = m_arrowRect.anchoredPosition;
                float avoidEdge = m_arrowAvoidEdge ? m_arrowRect.sizeDelta.y / 2 : 0;
                // Example: inset 5, row height 40 and arrow position 1.5 give y = -5 - 60 = -65;
                // the clamp keeps y between the bottom of the last tier and the top, each moved
                // inward by the edge margin.
                rankarrowPos.y = -m_arrowInsetFromTop - (m_rankArrowPos * m_uiRowHeight);
                rankarrowPos.y = Mathf.Clamp(rankarrowPos.y, -(m_numTiers * m_uiRowHeight) + avoidEdge, -avoidEdge);
                m_arrowRect.anchoredPosition = rankarrowPos;
            }

            if (scrollIt)
            {
                // Here m_highlightedTier holds the 1-based rank tier, so tier 1 maps to 0 and the
                // last tier to 1, and the ScrollRect runs from 1 at the top, hence 1 - scrollTo;
                // example: tier 3 of 5 gives 2 / 4 = 0.5, and a single tier centres at 0.5.
                float scrollTo = m_numTiers <= 1 ? 0.5f : (float)(m_highlightedTier - 1) / (float)(m_numTiers - 1);

                if(m_scrollRect != null)
                {
                    m_scrollRect.verticalNormalizedPosition = Mathf.Clamp01(1.0f - scrollTo);
                }
            }
        }
    }

    /// <summary>
    /// Turns the player's rank into a percentile and places the arrow inside their tier in
    /// proportion to where that percentile falls between the tier's bounds: tier t starts at
    /// Tiers[t-2], or 0 for the first tier, and ends at Tiers[t-1].
    /// </summary>
    void CalcRankArrowPos()
    {
        PeriodicChallengeRewards rewards = m_periodicChallenge.GetChallengeData().m_ChallengeRewards;

        // account tiers are 1-based, but make arrow positions 0-based.
        int tier = m_periodicChallenge.m_rankTier;
        int playerRank = m_periodicChallenge.m_playerRank;
        int totalRanked = m_periodicChallenge.m_totalRanked;

        // A rank tier outside 1..Tiers.Count hides the arrow.
        if (tier < 1 || tier > rewards.Tiers.Count)
        {
            m_rankArrowPos = -1;
        }
        else
        {			
			if ( totalRanked == 1 ) {
				m_rankArrowPos = 0.0f;
            }
			else {
                // Percentile from the top: 0 for rank 1 and 100 for the last rank; example: rank
                // 31 of 101 gives 30 / 100 * 100 = 30.
                float playerPct = ((float)(playerRank-1) / (totalRanked - 1) ) * 100;

                float tierStart = tier > 1 ? rewards.Tiers[tier - 2] : 0;
                float tierEnd = rewards.Tiers[tier - 1];

                // if tiers are negative, it indicates account tier % not accounts 
                // in the tier.
                if (tierStart < 0) { tierStart = ((-tierStart - 1) / (totalRanked - 1)) * 100; }
                // A negative bound -n is read as a rank and converted to that rank's percentile
                // the same way; example: -21 with 101 ranked gives 20 / 100 * 100 = 20.
                if (tierEnd < 0) { tierEnd = ((-tierEnd - 1) / (totalRanked - 1)) * 100; }

                // place arrow in tier
                float arrowExtraPos = 0;
                float posPerc = tierEnd - tierStart;
                // Example: tier 2 with bounds 10 and 50 and a percentile of 30 gives (30 - 10) /
                // 40 = 0.5, so the arrow sits at 1.5; an empty or inverted range puts it at the
                // top of its tier.
                if (posPerc > 0)
                {
                    arrowExtraPos = Mathf.Clamp01((playerPct - tierStart) / posPerc);
                }
                m_rankArrowPos = arrowExtraPos + (tier - 1);
            }
        }
    }

    /// <summary>
    /// Resolves every reward ID with the same seed and concatenates the results per rank, keeping
    /// one inner list per rank even when it resolves to nothing so indexes stay aligned with tiers.
    /// </summary>
    List<List<RewardInstance>> GetListOfListOfRewardInstances(List<List<string>> rewardIDsPerRank, int seed)
    {
        List<List<RewardInstance>> rewardListPerRank = new List<List<RewardInstance>>();

        List<List<string>> rewards = rewardIDsPerRank;
        for (int i = 0; i < rewards.Count; ++i)
        {
            List<string> rewardsPerRank = rewards[i];
            List<RewardInstance> rewardInstancesPerRank = new List<RewardInstance>();

            foreach (string rewardIDPerRank in rewardsPerRank)
            {
                List<RewardInstance> instances = ServerRewardManager.GetInstance().GetRewardInstanceForRewardID(rewardIDPerRank, seed);

                rewardInstancesPerRank.AddRange(instances);
            }

            rewardListPerRank.Add(rewardInstancesPerRank);
        }

        return rewardListPerRank;
    }
}
