/*
 * Recommended-activity card for AR photo mode. Whether a server-timed AR photo competition is
 * active decides three things: which of two UI roots is shown, whether the card still wants
 * showing after AR was used this session, and whether selecting it opens the competition screen or
 * fires OnClick.
 */
using UnityEngine;
using UnityEngine.Events;

public class RecommendedArPhotoMode : PTRecommendedActivityBase
{
    /// <summary>
    /// Shown only when no competition is active.
    /// </summary>
    [SerializeField]
    private GameObject m_normalARRoot = null;

    [SerializeField]
    private GameObject m_competitionARRoot = null;


    /// <summary>
    /// Handlers assigned in the Inspector run when the card is selected outside a competition.
    /// </summary>
    [SerializeField]
    private UnityEvent OnClick = new UnityEvent();

    protected override void OnAboutToShow()
    {
        bool isComp = DDNACampaignManager.GetInstance().IsServerTimedEventActive( DDNACampaignManager.TimedEventTypes.GWPhotoCompAR );
        m_normalARRoot.SetActive( !isComp );
        m_competitionARRoot.SetActive( isComp );
    }

    public override void CalculatePriority()
    {
    }
    
    protected override bool CheckWantsToBeShown()
    {
        bool isComp = DDNACampaignManager.GetInstance().IsServerTimedEventActive( DDNACampaignManager.TimedEventTypes.GWPhotoCompAR );

        // AR must be available. Then the card shows during a competition, or otherwise only until
        // AR has been used this session.
        if ( PhotoModeAR.GetArAvailable() )
        {
            return isComp || !PhotoModeAR.m_arUsedThisSession;
        }

        return false;
    }

    public override void ActivitySelected()
    {
        // if competition then go to GW Comp screen!
        bool isComp = DDNACampaignManager.GetInstance().IsServerTimedEventActive( DDNACampaignManager.TimedEventTypes.GWPhotoCompAR );
        if ( isComp )
        {
            Analytics.GetCastedInstance().RecordEvent_UIInteraction("RecommendedArPhotoMode", true);
            // Activities are re-evaluated before the screen changes, on both paths.
            m_ActivityHolder.ReEvaluateActivitiesAndTransitionNow();
            UIActions.GetInstance().GoToScreen( "GWPhotoCompAR" );
        }
        else
        {
            Analytics.GetCastedInstance().RecordEvent_PhotoModeEntered( "RecommendedActivity" );
            m_ActivityHolder.ReEvaluateActivitiesAndTransitionNow();
            OnClick.Invoke();
        }
    }

    public override string GetAnalyticsName()
    {
        return "ARPhotoMode" + ( PhotoModeAR.GetArAvailable() ? "(Available)" : "(NotAvailable)" );
    }
}
