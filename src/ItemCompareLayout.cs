using System;
using UnityEngine;

/// <summary>
/// Lays out the wargear screen's item panels. Alone, the equipped item's panel stands at its solo
/// position; comparing, it moves aside and the compared item's panel slides out of the item's
/// list entry next to it, with the stat comparison. Equipping the compared item slides its panel
/// onto the equipped one.
/// </summary>
public class ItemCompareLayout : MonoBehaviour
{
	[SerializeField]
	private WargearItemInfoPanel m_equippedPanel;

	[SerializeField]
	private WargearItemInfoPanel m_comparedPanel;

	[SerializeField]
	private ItemComparison m_comparison;

	/// <summary>
	/// Where the equipped item's panel stands when nothing is compared (local position).
	/// </summary>
	[SerializeField]
	private Vector3 m_equippedPanelSoloPosition;

	[SerializeField]
	private float m_slideTime = 0.2f;

	private Vector3 m_equippedPanelComparePosition;
	private Vector3 m_comparedPanelPosition;

	private Vector3 m_slideFrom;
	private Vector3 m_slideTo;
	/// <summary>
	/// From 0 to 1 while the compared panel slides; below 0 when it does not.
	/// </summary>
	private float m_slideProgress = -1.0f;
	private bool m_hideAfterSlide = false;
	private Action m_onSlideFinished = null;

	private void Awake()
	{
		m_equippedPanelComparePosition = m_equippedPanel.transform.localPosition;
		m_comparedPanelPosition = m_comparedPanel.transform.position;
	}

	private void Update()
	{
		if (m_slideProgress < 0.0f)
		{
			return;
		}

		m_slideProgress = Mathf.Min(1.0f, m_slideProgress + RealTime.deltaTime / Mathf.Max(m_slideTime, 0.001f));
		m_comparedPanel.transform.position = Vector3.Lerp(m_slideFrom, m_slideTo, Mathf.SmoothStep(0.0f, 1.0f, m_slideProgress));
		if (m_slideProgress >= 1.0f)
		{
			m_slideProgress = -1.0f;
			if (m_hideAfterSlide)
			{
				m_comparedPanel.gameObject.SetActive(false);
				m_comparedPanel.transform.position = m_comparedPanelPosition;
			}

			Action onFinished = m_onSlideFinished;
			m_onSlideFinished = null;
			if (onFinished != null)
			{
				onFinished();
			}
		}
	}

	public void RepositionEquippedStatPanel()
	{
		m_equippedPanel.transform.localPosition = m_equippedPanelSoloPosition;
	}

	/// <summary>
	/// Shows the compared item's panel (already filled) coming out of the given list entry, and
	/// compares it with the equipped one.
	/// </summary>
	public void RevealComparison(Vector3 fromWorldPos)
	{
		m_equippedPanel.transform.localPosition = m_equippedPanelComparePosition;
		m_comparison.gameObject.SetActive(true);
		m_comparison.Compare(m_comparedPanel.GetShownItem(), m_equippedPanel.GetShownItem());

		m_comparedPanel.gameObject.SetActive(true);
		Slide(fromWorldPos, m_comparedPanelPosition, false, null);
	}

	/// <summary>
	/// Takes the compared item's panel back into the given list entry.
	/// </summary>
	public void HideComparison(Vector3 toWorldPos)
	{
		m_comparison.gameObject.SetActive(false);
		if (m_comparedPanel.gameObject.activeSelf)
		{
			Slide(m_comparedPanel.transform.position, toWorldPos, true, null);
		}
	}

	/// <summary>
	/// The compared item takes the equipped item's place; onFinished runs once its panel is there.
	/// </summary>
	public void EquipComparedItem(Action onFinished)
	{
		m_comparison.gameObject.SetActive(false);
		Slide(m_comparedPanel.transform.position, m_equippedPanel.transform.position, true, onFinished);
	}

	private void Slide(Vector3 from, Vector3 to, bool hideAfter, Action onFinished)
	{
		// A slide cut short still finishes what it was for.
		if (m_slideProgress >= 0.0f && m_onSlideFinished != null)
		{
			Action interrupted = m_onSlideFinished;
			m_onSlideFinished = null;
			interrupted();
		}

		m_slideFrom = from;
		m_slideTo = to;
		m_hideAfterSlide = hideAfter;
		m_onSlideFinished = onFinished;
		m_slideProgress = 0.0f;
		m_comparedPanel.transform.position = from;
	}
}
