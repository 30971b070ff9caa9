using UnityEngine;

/// <summary>
/// Where a game camera wants the view this frame: position, orientation, vertical field of view and
/// roll about its forward axis.
/// </summary>
public struct CameraState
{
	public Vector3 vPos;
	public Quaternion qOrient;
	public float fFoV;
	public float fRoll;
}
