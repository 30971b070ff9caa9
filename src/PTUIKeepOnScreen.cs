using UnityEngine;

/// <summary>
/// Places its rect as near a desired position as it can while keeping the whole rect inside its
/// parent's rect.
/// </summary>
public class PTUIKeepOnScreen : MonoBehaviour
{
	/// <summary>
	/// vDesired is an anchored position (the rect's anchors meet at one point).
	/// </summary>
	public void SetDesiredPosition(Vector2 vDesired)
	{
		RectTransform rectTransform = GetComponent<RectTransform>();
		RectTransform parent = rectTransform.parent as RectTransform;
		Rect area = parent.rect;
		Rect rect = rectTransform.rect;

		// The parent's edges, measured from the anchor point that anchored positions start from.
		Vector2 vAnchor = new Vector2(area.xMin + rectTransform.anchorMin.x * area.width, area.yMin + rectTransform.anchorMin.y * area.height);
		float minX = area.xMin - vAnchor.x + rect.width * rectTransform.pivot.x;
		float maxX = area.xMax - vAnchor.x - rect.width * (1.0f - rectTransform.pivot.x);
		float minY = area.yMin - vAnchor.y + rect.height * rectTransform.pivot.y;
		float maxY = area.yMax - vAnchor.y - rect.height * (1.0f - rectTransform.pivot.y);

		rectTransform.anchoredPosition = new Vector2(
			Mathf.Clamp(vDesired.x, minX, Mathf.Max(minX, maxX)),
			Mathf.Clamp(vDesired.y, minY, Mathf.Max(minY, maxY)));
	}
}
