/// <summary>
/// Represents a point at which an intervention will run
/// </summary>
public enum PTUIInterventionTriggerPoint
{
	/// <summary>
	/// Listed in the order a screen goes through them on the way in, then exit.
	/// </summary>
	ScreenActivation,		// When the screen is getting set active
	ScreenEntry,			// When the screen begins to be displayed or activated
	ScreenEntered,      // Once the screen has finished coming in
	ScreenExit,				// When the screen begins to exit
	Refresh,				// Whenever a screen is refreshed
	Immediate,				// Another trigger caused this condition to trigger immediately
	/// <summary>
	/// Never is a placeholder and is not used as a trigger point.
	/// </summary>
	Never,					// 'Never' is a placeholder - do not use
}
