/*
 * Slides a notification in and out. For the first and last 0.35 s the eased factor drops below 1,
 * which pushes the rect up to 300 units above its rest position.
 */
using UnityEngine;

public class UINotification : PTUINotification
{
	private const float k_animDuration = 0.35f;

	private const float k_scrollYOffset = 300f;

	private RectTransform m_rectTransform;

	private Vector3 m_anchoredPos;

	private void Awake()
	{
	}

	public void LateUpdate()
	{
		if (m_rectTransform == null)
		{
			m_rectTransform = GetComponent<RectTransform>();
			m_anchoredPos = m_rectTransform.anchoredPosition;
		}
		if (m_rectTransform != null)
		{
			float a = 1f;
			if (m_timer < k_animDuration)
			{
				a = m_timer / k_animDuration;
			}
			// For example, with m_duration 3 and m_timer 2.9, a = 0.1 / 0.35 ≈ 0.29, so the rect
			// sits near the top of its slide.
			if (m_timer > m_duration - k_animDuration)
			{
				a = (m_duration - m_timer) / k_animDuration;
			}
			Vector3 anchoredPos = m_anchoredPos;
			anchoredPos.y += (1f - PTMath.EaseIn(a)) * k_scrollYOffset;
			m_rectTransform.anchoredPosition = anchoredPos;
		}
	}
}
