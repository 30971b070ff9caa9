/*
 * Shows a row of page dots cloned from a hidden template and pooled, with only the dot for the
 * current page toggled on.
 */
using UnityEngine;
using System.Collections.Generic;

public class PageNavigationDots : MonoBehaviour
{
	public PTSpriteToggle m_dotTemplate;

	protected List<PTSpriteToggle> m_dots = new List<PTSpriteToggle>();

	/// <summary>
	/// Hides every pooled dot, then reactivates the first numDots, cloning the template under its
	/// parent when the pool is short; the pool never shrinks.
	/// </summary>
	void SetNumDots (int numDots)
	{
		m_dotTemplate.gameObject.SetActive(false);

		for (int i = 0; i < m_dots.Count; i++)
		{
			m_dots[i].gameObject.SetActive(false);
		}

		for (int i = 0; i < numDots; i++)
		{
			if (i < m_dots.Count)
			{
				m_dots[i].gameObject.SetActive(true);
			}
			else
			{
				GameObject newObj = GameObject.Instantiate(m_dotTemplate.gameObject);
				PTSpriteToggle newDot = newObj.GetComponent<PTSpriteToggle>();
				newDot.transform.SetParent(m_dotTemplate.transform.parent, false);
				newDot.gameObject.SetActive(true);
				
				m_dots.Add(newDot);
			}
		}
	}

	public void Refresh (int selectedDot, int numDots)
	{
		SetNumDots(numDots);

		for (int i = 0; i < m_dots.Count; i++)
		{
			// A selectedDot outside 0..numDots-1 leaves every visible dot off.
			m_dots[i].Toggle(i == selectedDot);
		}
	}


}
