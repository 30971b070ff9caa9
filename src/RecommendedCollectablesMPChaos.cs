/*
 * Recommended-activity card for the current multiplayer collectable campaign. Refresh caches
 * whether a campaign is active and its reference name, and the card shows only while the home
 * screen's multiplayer button is also active.
 */
using UnityEngine;

public class RecommendedCollectablesMPChaos : PTRecommendedActivityBase
{
    [Header( "Activity-Specific UI")]
    private bool m_active = false;
    private PTCollectableCampaign m_campaign = null;

    private string m_campaignName = string.Empty;

    public override void Refresh()
    {
        m_campaignName = string.Empty;

        // A campaign flagged as active but returned as null is treated as inactive.
        m_active = GameData.GetInstance().GetMultiplayerData().HasActiveCollectableCampaign;
        if( m_active )
        {
            m_campaign = GameData.GetInstance().GetMultiplayerData().CurrentCollectableCampaign;
            if ( m_campaign == null )
            {
                m_active = false;
                return;
            }
            m_campaignName = m_campaign.Reference;
        }
    }

    protected override void OnAboutToShow()
    {
        if ( m_campaign == null )
        {
            m_ControlledObject.SetActive( false );
        }
    }

    protected override bool CheckWantsToBeShown()
    {
        return UIScreen_Home.MultiplayerButtonIsActive && m_active;
    }

    public override void ActivitySelected()
    {
        UIScreen_Home.GetInstance().OnMultiplayerBtnPressed();
    }

    public override string GetAnalyticsName()
    {
        // With no campaign the name is empty, which gives CollectableCampaign().
        return "CollectableCampaign(" + m_campaignName + ")";
    }
}
