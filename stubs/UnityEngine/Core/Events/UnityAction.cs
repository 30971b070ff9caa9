// Stands in for the Unity engine: UnityEngine.Events.UnityAction, a listener with no argument.
namespace UnityEngine.Events
{
	public delegate void UnityAction();
}
