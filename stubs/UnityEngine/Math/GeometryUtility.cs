// Stands in for the Unity engine: GeometryUtility, camera frustum planes and box tests.
namespace UnityEngine
{
	public static class GeometryUtility
	{
		/// <summary>
		/// The six planes round what the camera sees (left, right, bottom, top, near, far), each facing
		/// inwards, so GetSide is true for a point inside.
		/// </summary>
		public static Plane[] CalculateFrustumPlanes(Camera camera)
		{
			Matrix4x4 m = camera.projectionMatrix * camera.worldToCameraMatrix;
			Plane[] planes = new Plane[6];
			for (int i = 0; i < 3; i++)
			{
				planes[i * 2] = FromRow(m, 3, i, 1f);
				planes[i * 2 + 1] = FromRow(m, 3, i, -1f);
			}
			return planes;
		}

		/// <summary>The plane of clip-space row w + sign * row i (Gribb and Hartmann).</summary>
		private static Plane FromRow(Matrix4x4 m, int w, int i, float sign)
		{
			Vector3 normal = new Vector3(m[w, 0] + sign * m[i, 0], m[w, 1] + sign * m[i, 1], m[w, 2] + sign * m[i, 2]);
			float d = m[w, 3] + sign * m[i, 3];
			float length = normal.magnitude;
			Plane plane = new Plane();
			plane.normal = normal / length;
			plane.distance = d / length;
			return plane;
		}

		/// <summary>False when the box lies wholly behind one of the planes.</summary>
		public static bool TestPlanesAABB(Plane[] planes, Bounds bounds)
		{
			Vector3 min = bounds.min;
			Vector3 max = bounds.max;
			foreach (Plane plane in planes)
			{
				Vector3 n = plane.normal;
				// The corner furthest along the normal.
				Vector3 p = new Vector3(n.x >= 0f ? max.x : min.x, n.y >= 0f ? max.y : min.y, n.z >= 0f ? max.z : min.z);
				if (plane.GetDistanceToPoint(p) < 0f)
				{
					return false;
				}
			}
			return true;
		}
	}
}
