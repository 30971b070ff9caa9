using UnityEngine;

/// <summary>
/// The set of actions that the Wargear Advisor can suggest to take
/// </summary>
public enum WargearAdvisorActionType
{
	GoToChapter,						// Button goes to a chapter screen
	GoToPatrols,						// Button goes to patrols selection
	ViewNextLockedChapter,	// Button goes to next locked chapter
	GoToSupplyDrop,					// Go to the supply drop screen
	HurryPipeline,					// Go to the hurry pipeline popup
	UpgradeItem,						// Go to the upgrade screen and focus on the item you can upgrade
	CraftNewItem,						// Go to the workbench and get the player to craft a new item
	CollectItem,						// Go to the workbench to have the player collect a new item
	/// <summary>
	/// EquipItem has no comment of its own. It suggests equipping an item.
	/// </summary>
	EquipItem,
	ScrapWorstItems,				// Scrap worst items...

	/// <summary>
	/// Count (10) is not an action. Add new actions before it, since it is used as the total.
	/// </summary>
	Count										// Not an actual action - do not use
}
