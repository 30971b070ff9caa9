/*
 * Recommends the supply run when that feature is unlocked and a free salvage is available;
 * selecting the card sets the supply-run screen mode before opening that screen through the
 * inventory-limit check.
 */
using UnityEngine;

//------------------------------------------------------------------------
public class RecommendedSalvageTeam : PTRecommendedActivityBase
{
    //----------------------------------------------------------------------------

    protected override bool CheckWantsToBeShown()
    {
        if (!GameData.GetInstance().IsFeatureUnlocked(GameData.FeatureAccess.SupplyRun))
        {
            return false;
        }

        if (!SupplyRun.IsFreeSalvageAvailable())
        {
            return false;
        }

        return true;
    }

    //----------------------------------------------------------------------------

    public override void ActivitySelected()
    {
        UIScreen_SupplyRun.SetMode(SingleCrateScreen.SupplyRun);
        UIActions.GetInstance().GoToScreenWithInventoryLimitCheck("SupplyRun");
    }
}
