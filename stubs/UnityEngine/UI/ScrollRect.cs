// Stands in for the Unity engine: UnityEngine.UI.ScrollRect, a scroll view's content, position and velocity; nothing moves.
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	public class ScrollRect : UIBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler
	{
		[Serializable]
		public class ScrollRectEvent : UnityEvent<Vector2>
		{
		}

		private Vector2 m_NormalizedPosition;
		private ScrollRectEvent m_OnValueChanged = new ScrollRectEvent();

		public RectTransform content { get; set; }
		public bool horizontal { get; set; } = true;
		public bool vertical { get; set; } = true;
		public Vector2 velocity { get; set; }

		public ScrollRectEvent onValueChanged
		{
			get { return m_OnValueChanged; }
			set { m_OnValueChanged = value; }
		}

		/// <summary>The scroll position, 0..1 on each axis; a change is reported through onValueChanged.</summary>
		public Vector2 normalizedPosition
		{
			get
			{
				return m_NormalizedPosition;
			}
			set
			{
				// Here the value is only stored and reported at once; Unity moves content instead
				// and reports the change from LateUpdate.
				if (value != m_NormalizedPosition)
				{
					m_NormalizedPosition = value;
					m_OnValueChanged.Invoke(value);
				}
			}
		}

		public float horizontalNormalizedPosition
		{
			get { return m_NormalizedPosition.x; }
			set { normalizedPosition = new Vector2(value, m_NormalizedPosition.y); }
		}

		public float verticalNormalizedPosition
		{
			get { return m_NormalizedPosition.y; }
			set { normalizedPosition = new Vector2(m_NormalizedPosition.x, value); }
		}

		public void StopMovement()
		{
			velocity = Vector2.zero;
		}

		/// <summary>
		/// Empty here; in Unity a drag moves content.
		/// </summary>
		public virtual void OnBeginDrag(PointerEventData eventData) { }
		public virtual void OnDrag(PointerEventData eventData) { }
		public virtual void OnEndDrag(PointerEventData eventData) { }
	}
}
