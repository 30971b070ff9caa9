// Stands in for the Unity engine: MeshCollider, a mesh shape holder.
namespace UnityEngine
{
	public class MeshCollider : Collider
	{
		public Mesh sharedMesh { get; set; }
	}
}
