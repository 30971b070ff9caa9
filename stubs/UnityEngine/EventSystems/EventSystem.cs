// Stands in for the Unity engine: UnityEngine.EventSystems.EventSystem, the UI selection; with no raycasters a pointer is over nothing.
using System.Collections.Generic;

namespace UnityEngine.EventSystems
{
	public class EventSystem : UIBehaviour
	{
		private static readonly List<EventSystem> s_Active = new List<EventSystem>();

		/// <summary>The most recently enabled event system that is still enabled, or null.</summary>
		public static EventSystem current
		{
			get { return s_Active.Count > 0 ? s_Active[s_Active.Count - 1] : null; }
		}

		public GameObject currentSelectedGameObject { get; private set; }

		public void SetSelectedGameObject(GameObject selected)
		{
			currentSelectedGameObject = selected;
		}

		/// <summary>Nothing is hit: the list comes back empty.</summary>
		public void RaycastAll(PointerEventData eventData, List<RaycastResult> raycastResults)
		{
			raycastResults.Clear();
		}

		protected override void OnEnable()
		{
			base.OnEnable();
			s_Active.Remove(this);
			s_Active.Add(this);
		}

		protected override void OnDisable()
		{
			s_Active.Remove(this);
			base.OnDisable();
		}
	}
}
