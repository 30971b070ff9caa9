using UnityEngine;

/// <summary>
/// Types of tween, interpolation, etc.
/// </summary>
public enum PTUITweenType 
{
	/// <summary>
	/// None is 0 and means no tween.
	/// </summary>
	None,
	Linear,
	SmoothStep,
	EaseIn,
	BounceIn,
};
