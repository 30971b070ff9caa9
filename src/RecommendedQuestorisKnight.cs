/*
 * Shows a collectable-campaign card with a counter and a progress slider for the configured
 * campaign type. Refresh caches the collections manager, refreshes tokens and stores whether a
 * campaign is active and which one. OnAboutToShow and CheckWantsToBeShown read that stored state.
 * The card stays hidden during the supply-drop first-time flow and once the "premiumlivery_47"
 * unlock def is unlocked.
 */
using UnityEngine;
using UnityEngine.UI;

//------------------------------------------------------------------------
public class RecommendedQuestorisKnight : PTRecommendedActivityBase
{
    [SerializeField] private Slider m_slider;
    [SerializeField] private GameDataSimpleCollectionsManager.SimpleCampaignType m_campaignType;
    [SerializeField] private PTCollectableCounter m_counter;

    private GameDataSimpleCollectionsManager m_collectionsManager;
    private PTCollectableCampaign m_campaign;
    private bool m_active;

    //----------------------------------------------------------------------------

    public override void Refresh()
    {
        if (m_collectionsManager == null)
        {
            m_collectionsManager = GameData.GetInstance().GetSimpleCollectionsData();
        }

        m_collectionsManager.RefreshCollectableTokens();

        // If a campaign is reported active but none is returned, the card is marked inactive.
        m_active = m_collectionsManager.HasActiveCollectableCampaign(m_campaignType);
        if (m_active)
        {
            m_campaign = m_collectionsManager.CurrentCollectableCampaign(m_campaignType);

            if (m_campaign == null)
            {
                m_active = false;
                return;
            }
        }
    }

    //------------------------------------------------------------------------

    protected override void OnAboutToShow()
    {
        if (m_campaign == null)
        {
            m_ControlledObject.SetActive(false);
            return;
        }
        // The counter key is the campaign type name with an "SC_" prefix.
        m_counter.Setup("SC_" + m_campaignType.ToString(), null);

        // hide slider at a 3:2 aspect ratio or narrower (like 16:10 aspect ratio, iPads, Kindle, etc.)
        float aspectWtoH = (float)Screen.width / (float)Screen.height;
        float aspectThreeTwo = 1.5f;

        // For example, 2048x1536 gives about 1.33, at or below 1.5, so the slider hides, while
        // 1920x1080 gives about 1.78 and shows it.
        if (aspectWtoH <= aspectThreeTwo)
        {
            m_slider.gameObject.SetActive( false );
        }
        else
        {
            m_slider.gameObject.SetActive( true );
            // Shows the fraction collected, so 3 of 12 gives 0.25; the float casts prevent integer
            // division.
            m_slider.value = (float)m_campaign.CurrentCollected / (float)m_campaign.TotalCollectables;
        }
    }

    //----------------------------------------------------------------------------

    protected override bool CheckWantsToBeShown()
    {
        if (!m_active)
        {
            return false;
        }

        if (SupplyDrop.IsItFTUE)
        {
            return false;
        }

        UnlockDefs unlockDefs = GameData.GetInstance().GetUnlockDefs();

        if ( unlockDefs.IsDefUnlocked( "premiumlivery_47" ) )
        {
            return false;
        }

        return true;
    }

    //----------------------------------------------------------------------------

    public override void ActivitySelected()
    {
        // Re-evaluation is requested before the campaign dialog opens.
        m_ActivityHolder.ReEvaluateActivitiesAndTransitionNow();
        GameDataSimpleCollectionsManager.ShowCollectionCampaignDialog(m_campaignType);
    }

    //----------------------------------------------------------------------------

    public override string GetAnalyticsName()
    {
        return "RecommendedQuestorisKnight";
    }
}
