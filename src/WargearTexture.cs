using UnityEngine;

///<summary>
/// Brings together in one place the various textures applied to and used for the wargear display.
///</summary>
public enum WargearTexture {
	Livery,
	Cannon,
	CarapaceWeapon,
	MeleeWeapon,
	Helm,

	/// <summary>
	/// Count (5) sizes per-texture arrays. Add new textures before it.
	/// </summary>
	Count
};
