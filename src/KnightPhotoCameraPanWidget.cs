using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// The photo mode's pan pad: dragging on it sets where the camera pans to, from -1 to 1 on each
/// axis; the value stays where the drag left it.
/// </summary>
public class KnightPhotoCameraPanWidget : MonoBehaviour, IDragHandler
{
	/// <summary>
	/// The drag, in screen units, that pans from the centre to an edge.
	/// </summary>
	[SerializeField]
	private float m_range = 200.0f;

	private Vector2 m_value = Vector2.zero;

	public Vector2 GetValue()
	{
		return m_value;
	}

	public void OnDrag(PointerEventData eventData)
	{
		m_value += eventData.delta / Mathf.Max(m_range, 1.0f);
		m_value.x = Mathf.Clamp(m_value.x, -1.0f, 1.0f);
		m_value.y = Mathf.Clamp(m_value.y, -1.0f, 1.0f);
	}
}
