// Stands in for the Unity engine: LightProbes, the scene's baked probe values.
using UnityEngine.Rendering;

namespace UnityEngine
{
	public class LightProbes : Object
	{
		public SphericalHarmonicsL2[] bakedProbes { get; set; }
	}
}
