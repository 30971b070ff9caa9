// Stands in for the Unity engine: UnityEngine.Rendering.LightProbeUsage.
namespace UnityEngine.Rendering
{
	public enum LightProbeUsage
	{
		BlendProbes = 1
	}
}
