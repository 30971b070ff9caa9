// Stands in for the Unity engine: UnityEngine.UI.Selectable, an interactive UI element's interactable and press state.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	public class Selectable : UIBehaviour, IPointerDownHandler, IPointerUpHandler, IPointerEnterHandler, IPointerExitHandler
	{
		protected enum SelectionState
		{
			Normal = 0
		}

		private bool m_Interactable = true;
		private bool m_IsPointerDown;

		public bool interactable
		{
			get { return m_Interactable; }
			set { m_Interactable = value; }
		}

		public Graphic targetGraphic { get; set; }

		public ColorBlock colors { get; set; } = new ColorBlock { normalColor = Color.white };

		public Image image
		{
			get { return targetGraphic as Image; }
			set { targetGraphic = value; }
		}

		/// <summary>Takes the Graphic on the same object as the target when none was set.</summary>
		protected override void Awake()
		{
			if (targetGraphic == null)
			{
				targetGraphic = GetComponent<Graphic>();
			}
		}

		protected override void OnDisable()
		{
			m_IsPointerDown = false;
			base.OnDisable();
		}

		/// <summary>Interactable, and no CanvasGroup above it turns interaction off.</summary>
		public virtual bool IsInteractable()
		{
			if (!m_Interactable)
			{
				return false;
			}
			for (Transform t = transform; t != null; t = t.parent)
			{
				CanvasGroup group = t.GetComponent<CanvasGroup>();
				if (group != null && group.enabled && !group.interactable)
				{
					return false;
				}
			}
			return true;
		}

		protected bool IsPressed()
		{
			return IsActive() && m_IsPointerDown;
		}

		/// <summary>Shows the state; nothing is drawn here, so there is nothing to change.</summary>
		protected virtual void DoStateTransition(SelectionState state, bool instant) { }

		public virtual void OnPointerDown(PointerEventData eventData)
		{
			if (IsInteractable() && EventSystem.current != null)
			{
				EventSystem.current.SetSelectedGameObject(gameObject);
			}
			m_IsPointerDown = true;
		}

		public virtual void OnPointerUp(PointerEventData eventData)
		{
			m_IsPointerDown = false;
		}

		/// <summary>Hovering changes only how the element is drawn: nothing is kept.</summary>
		public virtual void OnPointerEnter(PointerEventData eventData) { }
		public virtual void OnPointerExit(PointerEventData eventData) { }
	}
}
