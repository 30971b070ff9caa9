using UnityEngine;

/// <summary>
/// Sits on a front end camera position: how far, in degrees, the player may orbit the camera
/// from there, sideways (X) and up and down (Y). Equal X limits mean no sideways orbit.
/// </summary>
public class FECameraRotationLimits : MonoBehaviour
{
	public float XMin;
	public float XMax;
	public float YMin;
	public float YMax;
}
