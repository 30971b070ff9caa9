// Stands in for the Unity engine: RectTransformUtility, screen-to-rectangle maths.
namespace UnityEngine
{
	public static class RectTransformUtility
	{
		/// <summary>
		/// The screen point in the rectangle's own space, found where the ray through it meets the
		/// rectangle's plane; with no camera (an overlay canvas) the screen point is taken as a world
		/// point. False when the ray misses the plane.
		/// </summary>
		public static bool ScreenPointToLocalPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector2 localPoint)
		{
			localPoint = Vector2.zero;
			Vector3 worldPoint;
			if (cam == null)
			{
				worldPoint = new Vector3(screenPoint.x, screenPoint.y, rect.position.z);
			}
			else
			{
				Ray ray = cam.ScreenPointToRay(screenPoint);
				Plane plane = new Plane(rect.rotation * new Vector3(0f, 0f, -1f), rect.position);
				float enter;
				if (!plane.Raycast(ray, out enter))
				{
					return false;
				}
				worldPoint = ray.GetPoint(enter);
			}
			localPoint = rect.InverseTransformPoint(worldPoint);
			return true;
		}
	}
}
