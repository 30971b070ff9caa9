/// <summary>
/// Represents all the various input methods that we have to recognize.
/// </summary>
public enum InputMethod
{
	/// <summary>
	/// The fallback input method
	/// </summary>
	Default = 0,

	/// <summary>
	/// Touch input is active
	/// </summary>
	Touch = 1,

	/// <summary>
	/// Mouse and keyboard input is active
	/// </summary>
	Mouse = 2,

	/// <summary>
	/// Stylus input is active
	/// </summary>
	Stylus = 3
}
