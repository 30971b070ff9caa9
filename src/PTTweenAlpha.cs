/*
 * Sets alpha on this GameObject to a lerp from startAlpha to endAlpha by the curved tween value.
 * Awake prefers a CanvasGroup and collects the Graphic components only when no CanvasGroup exists,
 * so ApplyValue drives at most one of the two. Example: 0 to 1 at value 0.25 gives alpha 0.25.
 */
using UnityEngine;
using UnityEngine.UI;

public class PTTweenAlpha : PTTweenerWithCurve
{
    private bool m_affectGraphicComponents = false;
    private bool m_affectCanvasGroup = false;

    public float startAlpha = 0.0f;
    public float endAlpha = 1.0f;

    protected Graphic[] m_graphicComponents;
    protected CanvasGroup m_canvasGroup;
    
    public float GetAlphaValue()
    {
        return Mathf.Lerp(startAlpha, endAlpha, GetTweenValue());
    }

    protected override void Awake()
    {
        base.Awake();

        m_canvasGroup = GetComponent<CanvasGroup>();

        if (m_canvasGroup != null)
        {
            m_affectCanvasGroup = true;
        }
        else
        {
            m_graphicComponents = GetComponents<Graphic>();

            if (m_graphicComponents.Length > 0)
            {
                m_affectGraphicComponents = true;
            }
        }
    }

    protected override void ApplyValue()
    {
        if (m_affectGraphicComponents)
        {
            for (int i = 0; i < m_graphicComponents.Length; ++i)
            {
                Color col = m_graphicComponents[i].color;
                // Only alpha is replaced; each graphic keeps its RGB values.
                col.a = GetAlphaValue();
                m_graphicComponents[i].color = col;
            }
        }

        if (m_affectCanvasGroup)
        {
            m_canvasGroup.alpha = GetAlphaValue();
        }
    }
}
