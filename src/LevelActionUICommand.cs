/// <summary>
/// Valid commands that can be executed by the shared UI/system
/// </summary>
public enum LevelActionUICommand
{
	/// <summary>
	/// Clears the current popup so that a new one can be shown afterwards.
	/// </summary>
	ClearDialogPopups,		// Hides any visible dialog popup, and allows for new ones to be raised
	ShowTutorialScreen,				// Raises a tutorial screen
};
