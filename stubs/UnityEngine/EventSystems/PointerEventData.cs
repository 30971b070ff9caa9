// Stands in for the Unity engine: UnityEngine.EventSystems.PointerEventData, one pointer's state for UI events.
namespace UnityEngine.EventSystems
{
	public class PointerEventData : BaseEventData
	{
		public enum InputButton
		{
			Left = 0
		}

		public PointerEventData(EventSystem eventSystem)
			: base(eventSystem)
		{
		}

		public Vector2 position { get; set; }
		public Vector2 delta { get; set; }
		public InputButton button { get; set; }
		public bool dragging { get; set; }
		public GameObject pointerDrag { get; set; }
		public RaycastResult pointerCurrentRaycast { get; set; }
		public RaycastResult pointerPressRaycast { get; set; }

		/// <summary>The camera of the raycaster that found the entered object: none here, as there are no raycasters.</summary>
		public Camera enterEventCamera { get { return null; } }
	}
}
