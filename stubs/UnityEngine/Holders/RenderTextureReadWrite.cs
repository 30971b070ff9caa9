// Stands in for the Unity engine: RenderTextureReadWrite.
namespace UnityEngine
{
	public enum RenderTextureReadWrite
	{
		Default = 0
	}
}
