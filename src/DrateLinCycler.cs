using UnityEngine;
using System.Collections.Generic;
using TMPro;

/// <summary>
/// Shows each string for m_displayTimer seconds on the sibling DrateLinMeshPro. When there is more
/// than one string, each fades in and out over m_fadeTime.
/// </summary>
public class DrateLinCycler : MonoBehaviour
{
	private int m_stringIdx;
	private List<string> m_strings = new List<string>();
	private DrateLinMeshPro m_ptTMP;
	private float m_timer;

	public float m_displayTimer = 2.5f;
	public float m_fadeTime = 0.25f;

	private void Awake()
	{
		InitSequence();
	} // Awake

	public void AddString(string displayString)
	{
		m_strings.Add(displayString);
		InitSequence();
	} // AddString

	public void ClearStrings()
	{
		m_strings.Clear();
		InitSequence();
	} // ClearStrings

	private void InitSequence()
	{
		m_stringIdx = 0;
		m_timer = m_displayTimer;

		if (m_ptTMP == null)
		{
			m_ptTMP = GetComponent<DrateLinMeshPro>();
		}

		if (m_ptTMP)
		{
			if (m_strings.Count > 1)
			{
				SetText(m_strings[0]);
				// With several strings, the label starts transparent and Update fades the first
				// one in.
				SetAlpha(0f);
			}
			else if (m_strings.Count == 1)
			{
				SetText(m_strings[0]);
				SetAlpha(1f);
			}
			else
			{
				SetText(string.Empty);
			}
		}
	} // InitSequence
	
	private void Update()
	{
		// only process cycles if we have at least one string
		if (m_strings.Count > 0)
		{
			m_timer -= RealTime.deltaTime;

			if (m_timer <= 0f)
			{
				// Adding the interval keeps the overshoot, so a long frame does not stretch the
				// cycle. For example, a timer of -0.1 becomes 2.4.
				m_timer += m_displayTimer;
				m_stringIdx++;

				if (m_stringIdx >= m_strings.Count)
					m_stringIdx = 0;

				SetText(m_strings[m_stringIdx]);
			}

			// set the alpha value
			float alpha = 1f;

			if (m_strings.Count > 1)
			{
				if (m_timer < m_fadeTime)
				{
					alpha = m_timer/m_fadeTime;
				}
				
				// With 2.5s display and 0.25s fade, alpha ramps from 0 to 1 over the first 0.25s,
				// holds, then falls to 0 over the last 0.25s. The fade-in check runs second, so it
				// wins if the fades overlap.
				float timeDisplayed = m_displayTimer - m_timer;
				
				if (timeDisplayed < m_fadeTime)
				{
					alpha = timeDisplayed/m_fadeTime;
				}
			}

			SetAlpha(alpha);
		}
	} // Update

	private void SetText(string text)
	{
		if (m_ptTMP != null)
			m_ptTMP.text = text;
	} // SetText

	private void SetAlpha(float alpha)
	{
		if (m_ptTMP != null)
		{
			Color tempColor = m_ptTMP.color;
			tempColor.a = alpha;
			m_ptTMP.color = tempColor;
		}
	}
} // DrateLinCycler
