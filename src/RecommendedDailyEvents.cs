/*
 * Recommended-activity card for the events overview. It is shown only when the inventory limit
 * check passes, the daily challenge feature is unlocked and at least one periodic challenge
 * exists.
 */
using UnityEngine;

public class RecommendedDailyEvents : PTRecommendedActivityBase 
{
    protected override void OnAboutToShow()
    {
       
    }

    protected override bool CheckWantsToBeShown()
    {
        //Inventory is full, bail out
        if (!GameData.GetInstance().GetInventory().UpdateAndCheckLimitStatus(Inventory.LimitStatus.SuperHard))
            return false;

        //Feature is not unlocked, bail out.
        if (!GameData.GetInstance().IsFeatureUnlocked(GameData.FeatureAccess.DailyChallenge))
            return false;

        //No events? Bail out.
        int nTotalEvents = GameData.GetInstance().GetPeriodicChallengeCollection().ChallengeCount();
        if (nTotalEvents <= 0)
            return false;

        return true;
    }

    public override void ActivitySelected()
    {
        // Navigation repeats the inventory limit check.
        UIActions.GetInstance().GoToScreenWithInventoryLimitCheck( "EventsOverview" );
    }
}
