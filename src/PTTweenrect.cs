/*
 * Base that caches this GameObject's RectTransform before the inherited Awake, for the position,
 * rotation and scale tweens.
 */
using UnityEngine;

public abstract class PTTweenRect : PTTweenerWithCurve
{
    protected RectTransform m_rectTransform;

    protected override void Awake()
    {
        m_rectTransform = GetComponent<RectTransform>();
        base.Awake();
    }
}
