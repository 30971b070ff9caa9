// Stands in for the Unity engine: UnityEngine.EventSystems.IEndDragHandler.
namespace UnityEngine.EventSystems
{
	public interface IEndDragHandler : IEventSystemHandler
	{
		void OnEndDrag(PointerEventData eventData);
	}
}
