/*
 * Sets the sibling screen button's normal colour to one of two inspector colours; Swap does
 * nothing if Awake found no button.
 */
using UnityEngine;

public class UIButtonColorSwapper : MonoBehaviour
{
	private void Awake()
	{
		m_button = GetComponent<PTUIScreenButton>();
	}

	public void Swap(bool useSwappedCol)
	{
		Color normalColor = ((!useSwappedCol) ? m_normalCol : m_swappedCol);
		if ((bool)m_button)
		{
			m_button.SetNormalColor(normalColor);
		}
	}

	private PTUIScreenButton m_button;

	public Color m_normalCol = Color.white;

	public Color m_swappedCol = Color.red;
}
