// Stands in for the Unity engine: Light, a holder of light settings; nothing is lit.
using UnityEngine.Rendering;

namespace UnityEngine
{
	public class Light : Behaviour
	{
		public LightShadows shadows { get; set; }
		public float shadowStrength { get; set; } = 1f;
		public float shadowBias { get; set; } = 0.05f;
		public LightShadowResolution shadowResolution { get; set; } = LightShadowResolution.FromQualitySettings;
	}
}
