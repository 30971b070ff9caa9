/*
 * Links to the "SupplyDrops" screen, offered only once the player has bought their first premium
 * crate.
 */
using UnityEngine;

public class RecommendedSupplyDrop : PTRecommendedActivityBase
{
	protected override bool CheckWantsToBeShown()
	{
		if (!GameData.GetInstance().GetPlayerData().IsPurchasedFirstPremiumCrate())
		{
			return false;
		}

		return true;
	}

	public override void ActivitySelected()
	{
		UIActions.GetInstance().GoToScreen("SupplyDrops");
	}
}
