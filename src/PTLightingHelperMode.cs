/*
 * Enum that chooses the lighting helper's mode: normal play or baking lightmaps.
 */
using UnityEngine;
using UnityEngine.Rendering;

public enum PTLightingHelperMode
{
	Game,
	BakeLightmaps
};
