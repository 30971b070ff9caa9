/*
 * Moves the RectTransform's anchoredPosition by an offset from the position captured in Awake,
 * using original + startOffset + (endOffset − startOffset) × curved value. The editor hooks save
 * the anchored position before a preview and restore it afterwards.
 */
using UnityEngine;

public class PTTweenPosition : PTTweenRect
{
    public Vector3 startOffset = Vector3.zero;
    public Vector3 endOffset = Vector3.zero;

    private Vector3 m_originalPosition = Vector3.zero;
    
    private Vector3 EDITOR_StartPos = Vector3.zero;

    protected override void Awake()
    {
        base.Awake();

        m_originalPosition = m_rectTransform.anchoredPosition;
    }

    protected override void ApplyValue()
    {
        if (m_rectTransform != null)
        {
            m_rectTransform.anchoredPosition = GetPositionValue();
        }
    }

    public Vector3 GetPositionValue()
    {
        // Example: original (100,0), startOffset 0, endOffset (50,0), value 0.5 gives (125,0). The
        // z component is dropped because anchoredPosition is a Vector2.
        return m_originalPosition + startOffset + (endOffset - startOffset) * GetTweenValue();
    }

    public override void EDITOR_InitForPreview()
    {
        EDITOR_StartPos = (transform as RectTransform).anchoredPosition;

        base.EDITOR_InitForPreview();
    }

    public override void EDITOR_ResetToEnd()
    {
        base.EDITOR_ResetToEnd();

        (transform as RectTransform).anchoredPosition = EDITOR_StartPos;
    }
}
