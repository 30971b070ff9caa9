// Stands in for the Unity engine: MeshFilter, the component that holds a renderer's mesh.
namespace UnityEngine
{
	public class MeshFilter : Component
	{
		public Mesh sharedMesh { get; set; }

		/// <summary>Unity copies the shared mesh on reading this; here only setting it is needed.</summary>
		public Mesh mesh
		{
			get { return sharedMesh; }
			set { sharedMesh = value; }
		}
	}
}
