using UnityEngine;

/// <summary>
/// An identifier for whether a livery is user customizable or not
/// </summary>
public enum WargearLiveryType {
	Customizable,			// Player can adjust colours to their own specifications
	Premium,				// Bought - player cannot customize.
	/// <summary>
	/// Rules for ItemSet differ from Customizable, even though it looks the same.
	/// </summary>
	ItemSet,				// Looks like an ordinary customizable livery, but rules differ because
							// it's an item set thing.
	OOC						// Drawn as authored: no colouring, only the diffuse and specular maps (WargearTexturer).
};
