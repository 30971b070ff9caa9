// Stands in for the Unity engine: SkinnedMeshRenderer, the renderer of a skinned mesh.
namespace UnityEngine
{
	public class SkinnedMeshRenderer : Renderer
	{
	}
}
