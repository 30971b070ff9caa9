/*
 * Draws four knight PvP stats as side-by-side horizontal bar segments, each with a number label.
 * The widths come from the knight state's spread values, and the labels come from its percentage
 * values.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

public class MultiplayerPVPStatsDataView : MonoBehaviour
{
	[SerializeField]
	private RectTransform						m_stat1Image;
	[SerializeField]
	private RectTransform						m_stat2Image;
	[SerializeField]
	private RectTransform						m_stat3Image;
	[SerializeField]
	private RectTransform						m_stat4Image;
	[SerializeField]
	private DrateLinMeshPro						m_stat1Percent;
	[SerializeField]
	private DrateLinMeshPro						m_stat2Percent;
	[SerializeField]
	private DrateLinMeshPro						m_stat3Percent;
	[SerializeField]
	private DrateLinMeshPro						m_stat4Percent;



	/// <summary>
	/// Each segment's anchors start where the previous one ended, so the segments tile left to
	/// right. With spreads 0.4, 0.3, 0.2 and 0.1 the spans are 0–0.4, 0.4–0.7, 0.7–0.9 and 0.9–1.0.
	/// Zero sizeDelta makes each rect fill its anchors exactly. Both arrays need at least four
	/// entries.
	/// </summary>
	public void UpdateStatsBars(KnightState ks)
	{
		float[] fStats = ks.GetPVPStatsPercentages();
		float[] fStatsSpread = ks.GetPVPStatsSpread(fStats);
		float fStat1Spread = fStatsSpread[0];
		float fStat2Spread = fStatsSpread[1];
		float fStat3Spread = fStatsSpread[2];
		float fStat4Spread = fStatsSpread[3];

		float fStat1 = fStats[0];
		float fStat2 = fStats[1];
		float fStat3 = fStats[2];
		float fStat4 = fStats[3];

		m_stat1Image.anchorMin = new Vector2(0, 0);
		m_stat1Image.anchorMax = new Vector2(fStat1Spread, 1);
		m_stat1Image.sizeDelta = Vector2.zero;
		// Math.Round rounds to even, so a stat of 0.25 gives 2.5 and is shown as 2.
		m_stat1Percent.text = Math.Round(fStat1 * 10).ToString();

		m_stat2Image.anchorMin = new Vector2(fStat1Spread, 0);
		m_stat2Image.anchorMax = new Vector2(fStat1Spread + fStat2Spread, 1);
		m_stat2Image.sizeDelta = Vector2.zero;
        m_stat2Percent.text = Math.Round(fStat2 * 10).ToString();

		m_stat3Image.anchorMin = new Vector2(fStat1Spread + fStat2Spread, 0);
		m_stat3Image.anchorMax = new Vector2(fStat1Spread + fStat2Spread + fStat3Spread, 1);
		m_stat3Image.sizeDelta = Vector2.zero;
        m_stat3Percent.text = Math.Round(fStat3 * 10).ToString();

		m_stat4Image.anchorMin = new Vector2(fStat1Spread + fStat2Spread + fStat3Spread, 0);
		m_stat4Image.anchorMax = new Vector2(fStat1Spread + fStat2Spread + fStat3Spread + fStat4Spread, 1);
		m_stat4Image.sizeDelta = Vector2.zero;
        m_stat4Percent.text = Math.Round(fStat4 * 10).ToString();
	}

}
