// Stands in for the Unity engine: ParticleSystemCurveMode.
namespace UnityEngine
{
	public enum ParticleSystemCurveMode
	{
		Constant = 0
	}
}
