/*
 * Keeps this glow rect positioned on a target rect, using the target's point at m_offsetPos. Each
 * LateUpdate it also resizes the glow's height to the target's height plus a margin captured in
 * Awake. Work is skipped when the target has neither moved nor changed height.
 */
using UnityEngine;

public class WargearStatPanelGlow : MonoBehaviour 
{
	[SerializeField] private RectTransform m_targetRect;
	private RectTransform m_myRectTrans;
	private float m_verticalSizeDelta;
	[SerializeField] private Vector2 m_offsetPos = Vector2.zero;

	// Super dirty optimization
	private Vector3 m_previousTargetPos = Vector3.one * -999;
	/// <summary>
	/// The -999 starting values make both checks in LateUpdate pass on the first frame.
	/// </summary>
	private float m_previousTargetHeight = -999;

	private void Awake()
	{
		m_myRectTrans = GetComponent<RectTransform>();

		float targetHeight = m_targetRect.rect.height;
		float myHeight = m_myRectTrans.sizeDelta.y;
		// For example, a glow sizeDelta.y of 120 over a target height of 100 gives 20, so a target
		// that grows to 150 yields 170.
		m_verticalSizeDelta = myHeight - targetHeight;
	}

	private void LateUpdate()
	{
		if(m_targetRect.position != m_previousTargetPos)
		{
			// TransformPoint applies the offset in the target's local space, so the offset follows
			// the target's scale and rotation.
			m_myRectTrans.position = m_targetRect.TransformPoint(m_offsetPos);
			m_previousTargetPos = m_targetRect.position;
		}

		if (m_targetRect.rect.height != m_previousTargetHeight)
		{
			m_myRectTrans.sizeDelta = new Vector2(m_myRectTrans.sizeDelta.x, m_targetRect.rect.height + m_verticalSizeDelta);
			m_previousTargetHeight = m_targetRect.rect.height;
		}

	}
}
