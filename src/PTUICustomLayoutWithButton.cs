/*
 * A custom layout with an optional button that can be shown or hidden. When shown, the button and
 * its first child are given the requested width while their heights are kept.
 */
using UnityEngine;

public class PTUICustomLayoutWithButton : PTUICustomLayout
{
	[SerializeField]
	private GameObject m_button;
		
	public void SetButtonActive(bool active, float width)
	{
		if(null != m_button)
		{
			m_button.SetActive(active);
			if(active)
			{
				RectTransform rt = m_button.GetComponent<RectTransform>();
				Vector2 size = rt.sizeDelta;
				size.x = width;
				rt.sizeDelta = size;
					
				// Needs a first child with a RectTransform.
				rt = m_button.transform.GetChild(0).GetComponent<RectTransform>();
				size = rt.sizeDelta;
				size.x = width;
				rt.sizeDelta = size;
			}
		}
	}
}
