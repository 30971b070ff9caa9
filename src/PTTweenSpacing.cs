/*
 * Lerps the spacing of this GameObject's HorizontalOrVerticalLayoutGroup, cached in Init, from
 * StartSpacing to FinishSpacing by the curved value; 0.5 gives 5 with the defaults.
 */
using UnityEngine;
using UnityEngine.UI;

public class PTTweenSpacing : PTTweenerWithCurve
{
    public float StartSpacing = 0.0f;
    public float FinishSpacing = 10.0f;

    protected HorizontalOrVerticalLayoutGroup m_layoutGroup;

    protected override void Init()
    {
        m_layoutGroup = GetComponent<HorizontalOrVerticalLayoutGroup>();
        base.Init();
    }

    protected override void ApplyValue()
    {
        float tweenValue = GetTweenValue();
        m_layoutGroup.spacing = Mathf.Lerp(StartSpacing, FinishSpacing, tweenValue);
    }
}
