/*
 * Struct for one sampled point on a spawner path: position, direction and half-width at that
 * point.
 */
using UnityEngine;

public struct SpawnerPathSample {
	public Vector3 vPos;
	public Vector3 vDir;
	public float fHalfWidth;
}
