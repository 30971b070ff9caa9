// Stands in for the Unity engine: LightProbeGroup, a placed set of light probes.
namespace UnityEngine
{
	public class LightProbeGroup : Behaviour
	{
	}
}
