/*
 * Countdown badge beside a nav button. SetState stores whether the badge is enabled, the time for
 * the label and which of two glows is on. LateUpdate then shows or hides the root each frame from
 * that state, copies the button's scale and pulses the first glow.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class UINavButtonTimer : MonoBehaviour
{
	public UINavButton m_button;

	public GameObject m_root;

	public DrateLinMeshPro m_label;

	public Image m_glow;

	public Image m_glow2;

	protected bool m_enabled;

	protected bool m_glowing;

	protected float m_spikeSpin;

	protected TimeSpan m_time = TimeSpan.Zero;

	public void SetState(bool enabled)
	{
		SetState(enabled, TimeSpan.Zero);
	}

	public void SetState(bool enabled, TimeSpan time, bool glowType1Active = false, bool glowType2Active = false)
	{
		// A zero time forces the badge off, whatever the caller passed.
		if (time == TimeSpan.Zero)
		{
			enabled = false;
		}
		m_enabled = enabled;
		// The label is rebuilt only when the time changes.
		if (m_time != time)
		{
			m_time = time;
			m_label.text = ScoreData.FormatTimeSpan(m_time, true);
		}
		// With both glow flags set, the glows and m_glowing keep their earlier state.
		if (glowType1Active && glowType2Active)
		{
			return;
		}
		if (glowType1Active)
		{
			if (null != m_glow)
			{
				m_glow.gameObject.SetActive(true);
			}
			if (null != m_glow2)
			{
				m_glow2.gameObject.SetActive(false);
			}
			m_glowing = true;
		}
		else if (glowType2Active)
		{
			if (null != m_glow)
			{
				m_glow.gameObject.SetActive(false);
			}
			if (null != m_glow2)
			{
				m_glow2.gameObject.SetActive(true);
			}
			m_glowing = true;
		}
		else
		{
			if (null != m_glow)
			{
				m_glow.gameObject.SetActive(false);
			}
			if (null != m_glow2)
			{
				m_glow2.gameObject.SetActive(false);
			}
			m_glowing = false;
		}
	}

	private void LateUpdate()
	{
		m_spikeSpin += RealTime.deltaTime;
		if (m_root.activeSelf)
		{
			if (m_button != null)
			{
				base.transform.localScale = m_button.transform.localScale;
			}
			if (m_enabled && m_button != null && !m_button.IsInteractable())
			{
				m_root.SetActive(false);
			}
			if (!m_enabled)
			{
				m_root.SetActive(false);
			}
			if (m_glow != null)
			{
				// The scale is 1 + (-0.05 + 0.05·sin(6t)), so it swings between 0.9 and 1.0 about
				// once a second.
				m_glow.transform.localScale = Vector3.one * (1f + (-0.05f + Mathf.Sin(m_spikeSpin * 6f) * 0.05f));
			}
		}
		else
		{
			// The root is shown again only when the badge is enabled, the time is positive and any
			// button present is interactable.
			if (!m_enabled || !(m_time.TotalSeconds > 0.0))
			{
				return;
			}
			if ((bool)m_button)
			{
				if (m_button.IsInteractable())
				{
					m_root.SetActive(true);
				}
			}
			else
			{
				m_root.SetActive(true);
			}
		}
	}
}
