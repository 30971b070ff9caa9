using UnityEngine;

/// <summary>
/// vDir is not normalized by this struct; any code that needs a unit direction must normalize it
/// itself.
/// </summary>
public struct GameSplineSample
{
	// Position/direction of this point on the spline
	public Vector3 vPos;
	public Vector3 vDir;
}

public enum GameSplineSmoothing
{
	CatmullRom2D,
	CatmullRom3D,
}
