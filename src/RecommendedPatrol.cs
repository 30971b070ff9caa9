/*
 * Recommends patrols once the Patrols feature is unlocked. Refresh stores the suggested patrol
 * mission and treats a valid suggestion as free patrols. CalculatePriority starts from the free or
 * standard priority, then subtracts m_PriorityBoostOverCampaign when the next locked chapter needs
 * at least as many more patrol medals as campaign stars. Selecting the card opens the campaign
 * map, switching to patrols mode first unless a patrols-map or chapter-gate intervention is
 * pending.
 */
using UnityEngine;

//------------------------------------------------------------------------
public class RecommendedPatrol : PTRecommendedActivityBase
{
    private bool m_freePatrolsAvailable;

    [Header("Patrols Priorty Overrides")]
    [Tooltip("Priority to use if the patrol is free.")]
    [SerializeField] private int m_PriorityIfPatrolIsFree           = 20;

    [Tooltip("Priority BOOST, applied if a locked chapter needs more Patrol medals than Campaign medals.")]
    [SerializeField] private int m_PriorityBoostOverCampaign        = 10;

    //----------------------------------------------------------------------------

    private int m_suggestedPatrolMission = -1;

    //----------------------------------------------------------------------------

    public override void Refresh()
    {
        GameData gameData = GameData.GetInstance();

        if ( !gameData.IsFeatureUnlocked(GameData.FeatureAccess.Patrols) )
        {
            // Before the unlock, the suggestion and free flag keep their earlier values, which
            // start as -1 and false.
            return;
        }

        // Suggest...
        m_suggestedPatrolMission = gameData.SuggestPatrolMission();

        // A suggestion of -1 means no free patrol is available.
        m_freePatrolsAvailable =    m_suggestedPatrolMission != -1;
    }

    //----------------------------------------------------------------------------

    public override void CalculatePriority()
    {
        GameData gameData = GameData.GetInstance();

        int priority = m_freePatrolsAvailable ? m_PriorityIfPatrolIsFree : m_StandardPriority;

        // If a chapter is locked and gated by patrol medals, then raise up the priority.
        int chapterNumber = GameDataUnlocking.GetNextLockedChapter();
        // A chapter number at or beyond the chapter count means no locked chapter remains, so no
        // adjustment applies.
        if (chapterNumber < gameData.GetNumChapters())
        {
            GameDataChapter chapter = gameData.GetChapter(chapterNumber);

            int numPatrolMedalsRequired = chapter.GetPatrolMedalsRequired() - gameData.GetPlayerData().GetNumPatrolMedals();
            int numCampaignStarsRequired = chapter.GetStarsRequired() - GameDataUnlocking.GetCurrentTotalStars();
            // Compares the remaining shortfalls. For example, needing 5 more medals against 3 more
            // stars gives 5 >= 3, so the boost is subtracted: the free priority of 20 minus a
            // boost of 10 gives 10.
            if (numPatrolMedalsRequired >= numCampaignStarsRequired)
            {
                priority -= m_PriorityBoostOverCampaign;
            }
        }

        m_CurrentPriority = priority;
    }

    //----------------------------------------------------------------------------

    protected override bool CheckWantsToBeShown()
    {
        // Uses the available-patrol count directly, not the suggestion stored by Refresh.
        int numFreePatrolChapters = GameData.GetInstance().GetNumAvailablePatrols();

        return GameData.GetInstance().IsFeatureUnlocked(GameData.FeatureAccess.Patrols) && numFreePatrolChapters > 0;
    }

    //----------------------------------------------------------------------------

    public override void ActivitySelected()
    {
        bool goToPatrolsMap = true;

        bool showingMapIntervention = HackyInterventionHelper.IsPatrolsMapInterventionPending();
        bool showingChapterGateIntervention = HackyInterventionHelper.IsChapterGateInterventionPending();
        if (showingMapIntervention || showingChapterGateIntervention)
        {
            goToPatrolsMap = false;
        }

        // Switch to Patrols mode...
        if (goToPatrolsMap)
        {
            // This only chooses patrols mode; the map opens below in both cases.
            UIScreen_CampaignMap.SelectPatrolsChapterBeforeEnter();
        }

        // get to campaign map
        PTUIScreenManager.ActivateScreen("CampaignMap", PTUIScreenActivate.Normal, false);
    }

    //----------------------------------------------------------------------------

    public override string GetAnalyticsName()
    {
        return    "Patrol"
                + (m_freePatrolsAvailable ? "(Free)" : "(NotFree)");
    }
}
