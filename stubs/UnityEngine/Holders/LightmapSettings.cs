// Stands in for the Unity engine: LightmapSettings, the scene's lightmaps and probes (none are baked here).
namespace UnityEngine
{
	public static class LightmapSettings
	{
		public static LightmapData[] lightmaps { get; set; } = new LightmapData[0];
		public static LightProbes lightProbes { get; set; }
	}
}
