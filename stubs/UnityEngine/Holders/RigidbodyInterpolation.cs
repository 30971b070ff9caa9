// Stands in for the Unity engine: RigidbodyInterpolation.
namespace UnityEngine
{
	public enum RigidbodyInterpolation
	{
		None = 0,
		Interpolate = 1
	}
}
