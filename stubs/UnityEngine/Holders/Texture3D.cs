// Stands in for the Unity engine: Texture3D, a volume texture holder.
namespace UnityEngine
{
	public class Texture3D : Texture
	{
	}
}
