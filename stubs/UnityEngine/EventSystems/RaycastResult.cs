// Stands in for the Unity engine: UnityEngine.EventSystems.RaycastResult, one UI object under a pointer.
namespace UnityEngine.EventSystems
{
	public struct RaycastResult
	{
		public GameObject gameObject { get; set; }
	}
}
