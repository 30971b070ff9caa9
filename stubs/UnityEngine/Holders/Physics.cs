// Stands in for the Unity engine: Physics; there is no physics world here, so every ray hits nothing.
namespace UnityEngine
{
	public static class Physics
	{
		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance, int layerMask)
		{
			hitInfo = new RaycastHit();
			return false;
		}

		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance, int layerMask)
		{
			hitInfo = new RaycastHit();
			return false;
		}

		public static bool Raycast(Vector3 origin, Vector3 direction, float maxDistance, int layerMask)
		{
			return false;
		}

		public static RaycastHit[] RaycastAll(Ray ray, float maxDistance, int layerMask)
		{
			return new RaycastHit[0];
		}
	}
}
