/// <summary>
/// Show/hide semantics for designers
/// </summary>
public enum PTUIScreenActivate
{
	/// <summary>
	/// Normal is 0 and fades both ways. The Skip values turn off one side only.
	/// </summary>
	Normal,				    // Fade in and out
	SkipFadeIn,			    // Skip fade in
	SkipFadeOut,			// Skip fade out
	/// <summary>
	/// ExitUI leaves the whole UI, not just one screen.
	/// </summary>
	ExitUI,                 // Exiting from the whole UI - back to the game itself
	ExitUIWithoutFadeOut,   // Exit without fading out the screen first

	///<summary>
	/// Activates a modal dialog.
	/// </summary>
	ActivateModalDialog,

	///<summary>
	/// Closes a modal dialog.
	/// </summary>
	CloseModalDialog
};
