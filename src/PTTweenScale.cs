/*
 * Sets localScale to startScale + (endScale − startScale) × curved value; with the defaults, 0.5
 * gives 1.25 on each axis.
 */
using UnityEngine;

public class PTTweenScale : PTTweenRect
{
    public Vector3 startScale = Vector3.one;
    public Vector3 endScale = Vector3.one * 1.5f;

    public Vector3 GetScaleValue()
    {
        return startScale + (endScale - startScale) * GetTweenValue();
    }

    protected override void Awake()
    {
        base.Awake();
    }

    protected override void ApplyValue()
    {
        if (m_rectTransform != null)
        {
            m_rectTransform.localScale = GetScaleValue();
        }
    }
}
