/*
 * Holds settings for an animated camera: on start it finds its Animation and Camera, reads the
 * named clip's length into Duration when a name is set, and disables the camera.
 */
using UnityEngine;

[RequireComponent(typeof(Camera))]
public class AnimatedCameraData : MonoBehaviour
{
	private void Start()
	{
		if (this.CameraAnim == null)
		{
			this.CameraAnim = base.GetComponent<Animation>();
		}
		this.CamComponent = base.GetComponent<Camera>();
		if (this.AnimName != string.Empty)
		{
			this.Duration = this.CameraAnim.GetComponent<Animation>()[this.AnimName].length;
		}
		this.CamComponent.enabled = false;
	}

	public Animation CameraAnim;

	[HideInInspector]
	public Camera CamComponent;

	public bool ReturnToPreviousCam;

	[HideInInspector]
	public float Duration = 1f;

	public string AnimName = string.Empty;
}
