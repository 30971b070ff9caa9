/*
 * Recommends the next incomplete mission objective once the first sub-mission slot feature is
 * unlocked. GetMission asks GameData for a best level and challenge index and validates both.
 * Navigation goes to that mission's details unless an objectives-map or chapter-gate intervention
 * is pending, in which case only the campaign map opens.
 */
using UnityEngine;

//------------------------------------------------------------------------
public class RecommendedMissionObjective : RecommendedMissionBase
{
    //----------------------------------------------------------------------------

    protected override bool GetMission(out GameDataLevel outLevel, out int outLevelIndex, out GameDataChallenge outChallenge)
    {
        GameData gameData = GameData.GetInstance();

        outLevel = null;
        outLevelIndex = -1;
        outChallenge = null;

        // Until this feature unlocks, no mission is returned and the base class keeps the card
        // hidden.
        if (!GameData.GetInstance().IsFeatureUnlocked(GameData.FeatureAccess.SubMissionsSlot1))
        {
            return false;
        }

        // Objective next incomplete...
        int challengeIndex;
        // The challenge index comes back through the out parameter alongside the level index, and
        // -1 for the level means there is no suggestion.
        int levelIndex = gameData.SuggestBestMissionAndChallenge(true, out challengeIndex);
        if ( levelIndex == -1 )
        {
            return false;
        }
        GameDataLevel nextLevel = gameData.GetLevel(levelIndex);
        if ( nextLevel == null )
        {
            return false;
        }
        GameDataChallenge challenge = nextLevel.GetChallenge(challengeIndex);
        if ( challenge == null )
        {
            return false;
        }

        outLevelIndex = levelIndex;
        outLevel = nextLevel;
        outChallenge = challenge;
        return true;
    }

    //----------------------------------------------------------------------------

    protected override void GoToCorrectMapScreen()
    {
        bool canGoToMission = true;

        // Either pending intervention sends the player to the plain campaign map instead of the
        // mission details.
        if (HackyInterventionHelper.IsObjectivesMapInterventionPending() ||
            HackyInterventionHelper.IsChapterGateInterventionPending())
        {
            canGoToMission = false;
        }

        if (canGoToMission)
        {
            UIScreen_CampaignMap.GoToMissionDetails(m_selectedMissionID);
        }
        else
        {
            // get to campaign map
            PTUIScreenManager.ActivateScreen("CampaignMap", PTUIScreenActivate.Normal, false);
        }

    }

    //----------------------------------------------------------------------------

    public override string GetAnalyticsName()
    {
        // Produces, for example, "Objective(<level ID>,<challenge ID>)".
        return "Objective(" + m_selectedMission.GetID() + "," + m_selectedChallenge.GetID() + ")";
    }
}
