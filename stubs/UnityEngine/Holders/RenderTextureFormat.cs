// Stands in for the Unity engine: RenderTextureFormat (Unity's values for the formats named here).
namespace UnityEngine
{
	public enum RenderTextureFormat
	{
		ARGB32 = 0,
		RGB565 = 4,
		Default = 7,
		DefaultHDR = 9
	}
}
