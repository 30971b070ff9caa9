// Stands in for the Unity engine: UnityEngine.Rendering.LightShadowResolution.
namespace UnityEngine.Rendering
{
	public enum LightShadowResolution
	{
		FromQualitySettings = -1,
		VeryHigh = 3
	}
}
