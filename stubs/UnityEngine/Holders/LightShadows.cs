// Stands in for the Unity engine: LightShadows.
namespace UnityEngine
{
	public enum LightShadows
	{
		None = 0,
		Soft = 2
	}
}
