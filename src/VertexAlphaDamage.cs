/*
 * Declares a static Apply method that takes a mesh filter, a world position and an optional radius
 * and strength, each defaulting to 1.
 */
using UnityEngine;

public class VertexAlphaDamage {

	public static void Apply(MeshFilter m, Vector3 vWorldPos, float fRadius = 1f, float fStrength = 1f)
	{
	}
}
