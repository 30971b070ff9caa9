using UnityEngine;

/// <summary>
/// All the states that a screen can be in
/// </summary>
public enum PTUIScreenState
{
	/// <summary>
	/// Inactive is 0. Order does not match the life cycle: FadingIn comes after Active and
	/// ExitPending, so don't compare these states by ordinal.
	/// </summary>
	Inactive,						// The screen is not in use
	Active,							// The screen is active and in use
	ExitPending,					// The screen has started its exit transition
	FadingIn,						// The screen has activated and is coming into view
	FadingOut,						// The screen has been asked to exit and is therefore fading out
}
