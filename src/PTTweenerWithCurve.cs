/*
 * Maps linear progress through an AnimationCurve, linear 0 to 1 by default. When synced, it curves
 * the other tweener's raw value, so that tweener's curve is not applied as well.
 */
using UnityEngine;

public abstract class PTTweenerWithCurve : PTTweenerExtended
{
    [SerializeField]
    AnimationCurve m_animCurve = AnimationCurve.Linear(0f, 0f, 1f, 1f);

    public override float GetTweenValue()
    {
        float timelineValue = m_synchedWithOther ? syncWith.GetRawValue() : m_fValue;
        return m_animCurve.Evaluate(timelineValue);
    }
}
