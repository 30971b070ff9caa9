// Stands in for the Unity engine: UnityEngine.EventSystems.IEventSystemHandler, the mark of a UI event receiver.
namespace UnityEngine.EventSystems
{
	public interface IEventSystemHandler
	{
	}
}
