// Stands in for the Unity engine: UnityEngine.EventSystems.IPointerExitHandler.
namespace UnityEngine.EventSystems
{
	public interface IPointerExitHandler : IEventSystemHandler
	{
		void OnPointerExit(PointerEventData eventData);
	}
}
