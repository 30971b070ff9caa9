// Stands in for the Unity engine: SphereCollider, a sphere shape holder.
namespace UnityEngine
{
	public class SphereCollider : Collider
	{
		public float radius { get; set; } = 0.5f;
	}
}
