// Stands in for the Unity engine: UnityEngine.EventSystems.IPointerEnterHandler.
namespace UnityEngine.EventSystems
{
	public interface IPointerEnterHandler : IEventSystemHandler
	{
		void OnPointerEnter(PointerEventData eventData);
	}
}
