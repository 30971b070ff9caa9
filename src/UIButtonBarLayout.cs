/*
 * Places the active direct children of this object side by side across its width, inside a fixed
 * margin at each end, using only anchors with zero offsets. Refresh collects those children, gives
 * each an equal share of the inner width, caps each share at a third of it, and places the unused
 * space according to the alignment settings for one or two buttons. Positions are fractions of the
 * parent width, so they scale when the parent is resized.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

// Horizontal layout group that lays out its children in a pre-determined way depending on the number of buttons.
[ExecuteInEditMode]
public class UIButtonBarLayout : MonoBehaviour {

	/// <summary>
	/// Used only when exactly one child is active and the cap shrinks it; Center keeps the start
	/// coefficient at 0.5.
	/// </summary>
	public enum OneButtonAlignment {Left, Right, Center}
	
	// -------------------------------------------------------------------------------
	public enum TwoButtonAlignment {Left, Right, Center, Split, Stretch}

	// -------------------------------------------------------------------------------
	const float	k_margin = 16;
	const float	k_maxButtonSize = 0.333333f;

	// -------------------------------------------------------------------------------
	public OneButtonAlignment	m_oneButtonAlign = OneButtonAlignment.Center;

	// -------------------------------------------------------------------------------
	public TwoButtonAlignment	m_twoButtonAlign = TwoButtonAlignment.Center;

	// -------------------------------------------------------------------------------
	List<RectTransform>			m_rects = new List<RectTransform>();

	// -------------------------------------------------------------------------------
	public void LateUpdate()
	{
		// Recomputing every frame means added, removed or toggled children are laid out on the
		// next LateUpdate.
		Refresh();
	}

	// -------------------------------------------------------------------------------
	void Refresh()
	{
		var self = GetComponent<RectTransform>();
		if(self != null)
		{
			float width = self.rect.width;
			// A zero width would divide by zero in the fractions below.
			if(width <= 0)
			{
				// not loaded yet
				return;
			}

			m_rects.Clear();
			// Inactive children are skipped and keep their previous anchors.
			for(int i = 0; i < transform.childCount; i++)
			{
				var c = transform.GetChild(i).GetComponent<RectTransform>();
				if(c != null && c.gameObject.activeInHierarchy)
				{
					m_rects.Add(c);
				}
			}
			int originalButtonCt = m_rects.Count;
			
			if(m_rects.Count > 0)
			{
				// margins
				float totalWithMy = width - k_margin * 2;
				// With a width of 300, the inner width is 268/300 ≈ 0.893 and each margin is
				// 16/300 ≈ 0.053.
				float totalWithMyUV = totalWithMy / width;
				float myUV = k_margin / width;
			
				// Stretch buttons to fit the panel
				float originalWidthUV = totalWithMyUV / m_rects.Count;
				float originalStartPosUV = myUV;
				float leftOvers = 0;
				float startCoef = 0.5f;
				bool split = false;

				// Test if they are not bigger than 1/3 of the panel
				float maxButtonWidthUV = totalWithMyUV * k_maxButtonSize;

				if(originalButtonCt == 2 && m_twoButtonAlign == TwoButtonAlignment.Stretch)
				{
					// Stretch lifts the cap, so two buttons each take half the inner width and
					// nothing is left over.
					maxButtonWidthUV = totalWithMyUV;
				}
				
				// For one button at width 300, 0.893 is capped to ≈0.298, leaving ≈0.596; Center
				// then starts at 0.053 + 0.298 ≈ 0.351.
				if(originalWidthUV > maxButtonWidthUV)
				{
					originalWidthUV = maxButtonWidthUV;
					float fillWidthUV = originalWidthUV * m_rects.Count;
					leftOvers = totalWithMyUV - fillWidthUV;
					
					if(originalButtonCt == 1)
					{
						if(m_oneButtonAlign == OneButtonAlignment.Left)
						{
							startCoef = 0.0f;
						}
						if(m_oneButtonAlign == OneButtonAlignment.Right)
						{
							startCoef = 1.0f;
						}
					}
					else if(originalButtonCt == 2)
					{
						if(m_twoButtonAlign == TwoButtonAlignment.Split)
						{
							startCoef = 0;
							// Split puts the first button at the left margin and the second ends
							// at the right margin, with the leftover between them.
							split = true;
						}
						if(m_twoButtonAlign == TwoButtonAlignment.Left)
						{
							startCoef = 0.0f;
						}
						if(m_twoButtonAlign == TwoButtonAlignment.Right)
						{
							startCoef = 1.0f;
						}
					}
					
					// With three or more buttons the coefficient stays 0.5, so any surplus is
					// split evenly on both sides.
					originalStartPosUV += leftOvers * startCoef;
				}
				
				for(int i = 0; i < m_rects.Count; i++)
				{
					Vector2 min = Vector2.zero;
					Vector2 max = Vector2.one;

					min.x = originalStartPosUV;
					max.x = originalStartPosUV + originalWidthUV;
					originalStartPosUV += originalWidthUV;
					
					// Zeroing the offsets and position makes the anchors alone define each rect.
					m_rects[i].anchoredPosition = Vector2.zero;
					m_rects[i].pivot = 0.5f * Vector2.one;
					m_rects[i].anchorMin = min;
					m_rects[i].anchorMax = max;
					m_rects[i].offsetMin = Vector2.zero;
					m_rects[i].offsetMax = Vector2.zero;
					
					if(i == 0 && split)
					{
						originalStartPosUV += leftOvers;
					}
						
				}
			}
		}
	}
}
