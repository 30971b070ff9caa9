// Stands in for the Unity engine: RenderMode, how a Canvas is placed.
namespace UnityEngine
{
	public enum RenderMode
	{
		ScreenSpaceOverlay = 0
	}
}
