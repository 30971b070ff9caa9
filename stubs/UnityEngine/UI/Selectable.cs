// Stands in for the Unity engine: UnityEngine.UI.Selectable, an interactive UI element's interactable, press and hover state.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	public class Selectable : UIBehaviour, IPointerDownHandler, IPointerUpHandler, IPointerEnterHandler, IPointerExitHandler
	{
		protected enum SelectionState
		{
			Normal = 0,
			Highlighted = 1,
			Pressed = 2,
			Disabled = 3
		}

		private bool m_Interactable = true;
		private bool m_IsPointerInside;
		private bool m_IsPointerDown;

		public bool interactable
		{
			get { return m_Interactable; }
			set
			{
				if (m_Interactable != value)
				{
					m_Interactable = value;
					DoStateTransition(currentSelectionState, false);
				}
			}
		}

		public Graphic targetGraphic { get; set; }

		public ColorBlock colors { get; set; } = new ColorBlock { normalColor = Color.white };

		public Image image
		{
			get { return targetGraphic as Image; }
			set { targetGraphic = value; }
		}

		protected SelectionState currentSelectionState
		{
			get
			{
				if (!IsInteractable())
				{
					return SelectionState.Disabled;
				}
				if (m_IsPointerDown)
				{
					return SelectionState.Pressed;
				}
				return m_IsPointerInside ? SelectionState.Highlighted : SelectionState.Normal;
			}
		}

		/// <summary>Takes the Graphic on the same object as the target when none was set.</summary>
		protected override void Awake()
		{
			if (targetGraphic == null)
			{
				targetGraphic = GetComponent<Graphic>();
			}
		}

		protected override void OnEnable()
		{
			base.OnEnable();
			DoStateTransition(currentSelectionState, true);
		}

		protected override void OnDisable()
		{
			m_IsPointerDown = false;
			m_IsPointerInside = false;
			DoStateTransition(currentSelectionState, true);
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
			if (eventData.button != PointerEventData.InputButton.Left)
			{
				return;
			}
			if (IsInteractable() && EventSystem.current != null)
			{
				EventSystem.current.SetSelectedGameObject(gameObject);
			}
			m_IsPointerDown = true;
			DoStateTransition(currentSelectionState, false);
		}

		public virtual void OnPointerUp(PointerEventData eventData)
		{
			if (eventData.button != PointerEventData.InputButton.Left)
			{
				return;
			}
			m_IsPointerDown = false;
			DoStateTransition(currentSelectionState, false);
		}

		public virtual void OnPointerEnter(PointerEventData eventData)
		{
			m_IsPointerInside = true;
			DoStateTransition(currentSelectionState, false);
		}

		public virtual void OnPointerExit(PointerEventData eventData)
		{
			m_IsPointerInside = false;
			DoStateTransition(currentSelectionState, false);
		}
	}
}
