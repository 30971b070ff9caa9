// Stands in for the Unity engine: ForceMode.
namespace UnityEngine
{
	public enum ForceMode
	{
		Impulse = 1
	}
}
