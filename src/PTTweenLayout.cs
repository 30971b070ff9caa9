/*
 * Drives up to four LayoutElement sizes, each by lerping its own StartEndFloatPair with the curved
 * tween value. Init caches the LayoutElement and decides once which pairs take part. A pair whose
 * start and end are both zero is skipped, and the LayoutElement's value for it is left untouched.
 */
using UnityEngine;
using UnityEngine.UI;

public class PTTweenLayout : PTTweenerWithCurve
{
    public StartEndFloatPair MinWidth;
    public StartEndFloatPair MinHeight;
    public StartEndFloatPair PreferredWidth;
    public StartEndFloatPair PreferredHeight;

    [System.Serializable]
    public class StartEndFloatPair
    {
        public float StartValue = 0f;
        public float EndValue = 0f;

        /// <summary>
        /// True when either end is non-zero. A 0-to-0 pair therefore cannot be used to hold a size
        /// at zero.
        /// </summary>
        public bool HasValue  // Should we actually tween this value?
        {
            get { return StartValue != 0 || EndValue != 0; }
        }

        public float GetTweenedValue(float tweenValue)
        {
            return Mathf.Lerp(StartValue, EndValue, tweenValue);
        }
    }

    /// <summary>
    /// Set only in Init; editing the pairs later does not change which sizes are written.
    /// </summary>
    private bool m_tweenMinWidth;
    private bool m_tweenMinHeight;
    private bool m_tweenPreferredWidth;
    private bool m_tweenPreferredHeight;

    protected LayoutElement m_layoutElement;

    protected override void Init()
    {
        m_layoutElement = GetComponent<LayoutElement>();
        m_tweenMinWidth =  MinWidth.HasValue;
        m_tweenMinHeight =  MinHeight.HasValue;
        m_tweenPreferredWidth =  PreferredWidth.HasValue;
        m_tweenPreferredHeight =  PreferredHeight.HasValue;
        base.Init();
    }

    protected override void ApplyValue()
    {
        float tweenValue = GetTweenValue();
        if (m_tweenMinWidth)
            m_layoutElement.minWidth = MinWidth.GetTweenedValue(tweenValue);
        if (m_tweenMinHeight)
            m_layoutElement.minHeight = MinHeight.GetTweenedValue(tweenValue);
        if (m_tweenPreferredWidth)
            m_layoutElement.preferredWidth = PreferredWidth.GetTweenedValue(tweenValue);
        if (m_tweenPreferredHeight)
            m_layoutElement.preferredHeight = PreferredHeight.GetTweenedValue(tweenValue);
    }
}
