/*
 * Struct holding one mesh's lightmap data: object name, position, lightmap index, scale and
 * offsets.
 */
using UnityEngine;

public struct MeshLightmapData
{
	public string goName;
	public Vector3 position;
	public int lmapIndex;
	public float lmapScale;
	public Vector4 lmapOffsets;
}
