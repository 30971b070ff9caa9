// Stands in for the Unity engine: BoxCollider, a box shape holder.
namespace UnityEngine
{
	public class BoxCollider : Collider
	{
		public Vector3 size { get; set; } = Vector3.one;
	}
}
