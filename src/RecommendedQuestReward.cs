/*
 * Recommends the quests screen when the Quests feature is unlocked and at least one quest is
 * completed; selecting the card opens that screen through the inventory-limit check.
 */
using UnityEngine;

//------------------------------------------------------------------------
public class RecommendedQuestReward : PTRecommendedActivityBase
{
    //----------------------------------------------------------------------------

    protected override void OnAboutToShow()
    {
    }

    //----------------------------------------------------------------------------

    protected override bool CheckWantsToBeShown()
    {
        // Quests feature?
        if (!GameData.GetInstance().IsFeatureUnlocked(GameData.FeatureAccess.Quests))
        {
            return false;
        }

        // Any Quest Rewards?
        if (GameData.GetInstance().GetQuestSystem().GetNumCompletedQuests() <= 0)
        {
            return false;
        }

        return true;
    }

    //----------------------------------------------------------------------------

    public override void ActivitySelected()
    {
        UIActions.GetInstance().GoToScreenWithInventoryLimitCheck("Quests");
    }
}
