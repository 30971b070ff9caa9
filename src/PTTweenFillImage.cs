/*
 * Lerps the Image fill amount from startFill to endFill by the curved tween value, so 0.5 with the
 * defaults gives 0.5.
 */
using UnityEngine;

public class PTTweenFillImage : PTTweenImage
{
    public float startFill = 0.0f;
    public float endFill = 1.0f;
    
    public float GetFillValue()
    {
        return Mathf.Lerp(startFill, endFill, GetTweenValue());
    }

    protected override void Awake()
    {
        base.Awake();
    }
    
    protected override void ApplyValue()
    {
        m_image.fillAmount = GetFillValue();
    }
}
