// Stands in for the Unity engine: UnityEngine.RectTransform, the 2D layout box of a UI element.
namespace UnityEngine
{
	/// <summary>
	/// The 2D layout box of a UI element. Its size is worked out from the parent's rect, the anchors and sizeDelta;
	/// a root box has no parent rect and its size is sizeDelta.
	/// </summary>
	public sealed class RectTransform : Transform
	{
		Vector2 m_anchorMin = new Vector2(0.5f, 0.5f);
		Vector2 m_anchorMax = new Vector2(0.5f, 0.5f);
		Vector2 m_sizeDelta = new Vector2(100f, 100f);
		Vector2 m_pivot = new Vector2(0.5f, 0.5f);

		internal RectTransform() { }

		public Vector2 anchorMin
		{
			get { return m_anchorMin; }
			set { m_anchorMin = value; }
		}

		public Vector2 anchorMax
		{
			get { return m_anchorMax; }
			set { m_anchorMax = value; }
		}

		public Vector2 sizeDelta
		{
			get { return m_sizeDelta; }
			set { m_sizeDelta = value; }
		}

		public Vector2 pivot
		{
			get { return m_pivot; }
			set { m_pivot = value; }
		}

		/// <summary>Position of the pivot relative to the anchor reference point.</summary>
		public Vector2 anchoredPosition
		{
			get
			{
				Vector2 reference = AnchorReference();
				return new Vector2(localPosition.x - reference.x, localPosition.y - reference.y);
			}
			set
			{
				Vector2 reference = AnchorReference();
				localPosition = new Vector3(value.x + reference.x, value.y + reference.y, localPosition.z);
			}
		}

		public Vector3 anchoredPosition3D
		{
			get
			{
				Vector2 ap = anchoredPosition;
				return new Vector3(ap.x, ap.y, localPosition.z);
			}
			set
			{
				anchoredPosition = new Vector2(value.x, value.y);
				localPosition = new Vector3(localPosition.x, localPosition.y, value.z);
			}
		}

		public Vector2 offsetMin
		{
			get
			{
				Vector2 ap = anchoredPosition;
				return new Vector2(ap.x - m_sizeDelta.x * m_pivot.x, ap.y - m_sizeDelta.y * m_pivot.y);
			}
			set
			{
				Vector2 offset = value - offsetMin;
				m_sizeDelta -= offset;
				anchoredPosition += new Vector2(offset.x * (1f - m_pivot.x), offset.y * (1f - m_pivot.y));
			}
		}

		public Vector2 offsetMax
		{
			get
			{
				Vector2 ap = anchoredPosition;
				return new Vector2(ap.x + m_sizeDelta.x * (1f - m_pivot.x), ap.y + m_sizeDelta.y * (1f - m_pivot.y));
			}
			set
			{
				Vector2 offset = value - offsetMax;
				m_sizeDelta += offset;
				anchoredPosition += new Vector2(offset.x * m_pivot.x, offset.y * m_pivot.y);
			}
		}

		/// <summary>The box in local space, with the pivot at the origin.</summary>
		public Rect rect
		{
			get
			{
				Vector2 size = ParentSize();
				float width = size.x * (m_anchorMax.x - m_anchorMin.x) + m_sizeDelta.x;
				float height = size.y * (m_anchorMax.y - m_anchorMin.y) + m_sizeDelta.y;
				return new Rect(-m_pivot.x * width, -m_pivot.y * height, width, height);
			}
		}

		public void GetLocalCorners(Vector3[] fourCornersArray)
		{
			Rect r = rect;
			fourCornersArray[0] = new Vector3(r.xMin, r.yMin, 0f);
			fourCornersArray[1] = new Vector3(r.xMin, r.yMax, 0f);
			fourCornersArray[2] = new Vector3(r.xMax, r.yMax, 0f);
			fourCornersArray[3] = new Vector3(r.xMax, r.yMin, 0f);
		}

		public void GetWorldCorners(Vector3[] fourCornersArray)
		{
			GetLocalCorners(fourCornersArray);
			for (int i = 0; i < 4; i++)
			{
				fourCornersArray[i] = TransformPoint(fourCornersArray[i]);
			}
		}

		Vector2 ParentSize()
		{
			RectTransform p = m_parent as RectTransform;
			if (p == null)
			{
				return Vector2.zero;
			}
			Rect r = p.rect;
			return new Vector2(r.width, r.height);
		}

		/// <summary>The anchor reference point (between the anchors, by the pivot) in the parent's local space.</summary>
		Vector2 AnchorReference()
		{
			RectTransform p = m_parent as RectTransform;
			if (p == null)
			{
				return Vector2.zero;
			}
			Rect r = p.rect;
			float x = r.xMin + r.width * (m_anchorMin.x + (m_anchorMax.x - m_anchorMin.x) * m_pivot.x);
			float y = r.yMin + r.height * (m_anchorMin.y + (m_anchorMax.y - m_anchorMin.y) * m_pivot.y);
			return new Vector2(x, y);
		}
	}
}
