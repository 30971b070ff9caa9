/// <summary>
/// Mode in which the <see cref="WargearScreen"/> is meant to work
/// </summary>
public enum WargearScreenMode {
	/// <summary>
	/// Normal is 0, career mode.
	/// </summary>
	Normal,			// Career Mode
	Deploy,			// Special Operations
	Multiplayer		// Multiplayer PVP
};
