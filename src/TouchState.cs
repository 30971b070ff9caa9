/// <summary>
/// State machine used to track single/double tap/hold on touch devices
/// </summary>
public enum TouchState
{
	/// <summary>
	/// The values match the comment's numbering. Keep them explicit.
	/// </summary>
	Idle = 0,
	SingleTouchHeld = 1,
	DualTouchHeld = 2,
	SingleTapActive = 3,
	DoubleTapActive = 4
}
