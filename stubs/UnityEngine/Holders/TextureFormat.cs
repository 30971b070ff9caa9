// Stands in for the Unity engine: TextureFormat (Unity's values for the formats named here).
namespace UnityEngine
{
	public enum TextureFormat
	{
		RGB24 = 3,
		RGBA32 = 4,
		ARGB32 = 5
	}
}
