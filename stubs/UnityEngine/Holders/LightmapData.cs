// Stands in for the Unity engine: LightmapData, one lightmap's textures.
namespace UnityEngine
{
	public class LightmapData
	{
		public Texture2D lightmapColor { get; set; }
	}
}
