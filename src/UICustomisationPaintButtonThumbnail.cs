using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The thumbnail on a paint tab's button: the colours of one use (primary, secondary or trim)
/// that the knight's parts wear now, a swatch each.
/// </summary>
public class UICustomisationPaintButtonThumbnail : MonoBehaviour
{
	[SerializeField]
	private WargearColorUsage m_usage;

	[SerializeField]
	private Image[] m_swatches;

	private List<WargearColor> m_colors = new List<WargearColor>();

	public void Refresh(KnightState knightState)
	{
		m_colors.Clear();
		if (m_usage == WargearColorUsage.Trim)
		{
			m_colors.Add(knightState.GetCurrentTrimColor());
		}
		else
		{
			// The armour's parts, from the helm to the shield.
			for (ItemSlot slot = ItemSlot.Helm; slot <= ItemSlot.Shield; slot++)
			{
				WargearColor color = (m_usage == WargearColorUsage.Primary) ? knightState.GetCurrentPrimaryColor(slot) : knightState.GetCurrentSecondaryColor(slot);
				if (color != null && !m_colors.Exists(x => x.m_id == color.m_id))
				{
					m_colors.Add(color);
				}
			}
		}

		for (int i = 0; i < m_swatches.Length; i++)
		{
			m_swatches[i].gameObject.SetActive(i < m_colors.Count);
			if (i < m_colors.Count)
			{
				m_swatches[i].color = m_colors[i].m_uiColor;
			}
		}
	}

	/// <summary>
	/// How many different colours the parts wear; more than one means painting the whole knight
	/// replaces the parts' own colours.
	/// </summary>
	public int GetColorCount()
	{
		return m_colors.Count;
	}
}
