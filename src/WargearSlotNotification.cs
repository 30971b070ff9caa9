/*
 * Adds setters over the inherited notifier parts: glow colour, uniform root scale with z fixed at
 * 1, and label text.
 */
using UnityEngine;
using UnityEngine.UI;

public class WargearSlotNotification : UINavButtonNotifier
{
	public void OverrideGlowColor(Color color)
	{
		this.m_glow.color = color;
	}

	public void SetScale(float scale)
	{
		this.m_root.transform.localScale = new Vector3(scale, scale, 1f);
	}

	public void SetText(string text)
	{
		this.m_label.text = text;
	}
}
