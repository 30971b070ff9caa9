/// <summary>
/// All of the different interactions that a news item can have with the UI.
/// </summary>
public enum NewsAction {
	// Clicking on the news item will do nothing
	None,

	// Clicking on the News Item will take you to the specified screen
	GoToScreen,

	// Clicking on the News Item will take you to the store
	Purchase,

	// Clicking on the News Item will take you to a website 
	OpenWebsite
}
