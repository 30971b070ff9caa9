/*
 * One row of the rank list showing a tier's top-X text; while highlighted, Update pulses its title
 * and, if assigned, its percentage text between two colours.
 */
using UnityEngine;

public class PeriodicChallengeRankListItem : MonoBehaviour
{
    [SerializeField] private DrateLinMeshPro m_topXTitle = null;
    public DrateLinMeshPro m_topXPercentText = null;
    [SerializeField] private AnimationCurve m_highlightinFadeCurve = null;
    [SerializeField] private Color[] m_highlightingColors = null;

    private bool m_highlighted = false;
    private float m_highlightTimer = 0.0f;

    public void SetTopXPercentText(PeriodicChallengeRewards rewards, int tier)
    {
        m_topXPercentText.text = rewards.GetTopPlayersString(PeriodicChallengeRewards.StringType.TopXPlayers, tier);
    }

    public void SetHighlighted(bool highlightingActive)
    {
        m_highlighted = highlightingActive;
    }

    void Update()
    {
        if (m_highlighted)
        {
            // The timer wraps once per second so the curve is sampled over 0..1; for example 1.2
            // becomes 0.2.
            m_highlightTimer += Time.deltaTime;

            if (m_highlightTimer > 1.0f)
            {
                m_highlightTimer -= 1.0f;
            }

            float interp = m_highlightinFadeCurve.Evaluate(m_highlightTimer);

            // The curve output is the blend weight from m_highlightingColors[0] to [1], so the
            // array needs at least two entries.
            m_topXTitle.color = Color.Lerp(m_highlightingColors[0], m_highlightingColors[1], interp);

            if (null != m_topXPercentText)
            {
                m_topXPercentText.color = Color.Lerp(m_highlightingColors[0], m_highlightingColors[1], interp);
            }
        }
    }
}
