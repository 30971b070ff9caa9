/*
 * Inspector data for a fixed camera point: field of view and action-tracking settings.
 */
using UnityEngine;

public class FixedPointCameraData : MonoBehaviour
{
	public float FOV = 60f;

	public float ActionTrackingWeight = 0.5f;

	public float ActionTrackingRate = 1f;

	public float ActionTrackingDelay = 3f;

	public bool ActionTrackingHorizOnly = true;
}
