/*
 * Rotates the RectTransform about Z between m_startRotation and m_endRotation degrees by the
 * curved value, with the angle negated; 0 to 180 at 0.5 gives Euler z −90.
 */
using UnityEngine;

public class PTTweenRotation : PTTweenRect
{
    public float m_startRotation = 0.0f;
    public float m_endRotation = 180.0f;

    public Quaternion GetRotationValue()
    {
        return Quaternion.Euler(0, 0, -((m_startRotation) + (m_endRotation - m_startRotation) * GetTweenValue()));
    }

    protected override void Awake()
    {
        base.Awake();
    }

    protected override void ApplyValue()
    {
        if (m_rectTransform != null)
        {
            m_rectTransform.localRotation = GetRotationValue();
        }
    }
}
