/*
 * Moves the RectTransform to its starting anchored position plus an offset chosen by context.
 * Pencil wins over mouse, and mouse wins over touch. If none of these apply, the rect returns to
 * the starting position. Offsets are measured from the position stored in Init, so repeated
 * refreshes never add up.
 */
using UnityEngine;

/// <summary>
/// Context dependent that nudges a rect transform by a given offset when a
/// given context (attached to this game object) is active
/// </summary>

[RequireComponent(typeof(RectTransform))]
public class PTContextRectNudger : PTContextDependentObject
{
    [SerializeField]
    private Vector2 m_offset_ipadProPencilInUse = Vector2.zero;
    [SerializeField]
    private Vector2 m_offset_mouse = Vector2.zero;
    [SerializeField]
    private Vector2 m_offset_touch = Vector2.zero;

    RectTransform m_myRectT;
    Vector2 m_defaultPosition;

    /// <summary>
    /// The default position is read once here. m_initialised stays unset when no RectTransform is
    /// found.
    /// </summary>
    protected override void Init()
    {
        m_myRectT = GetComponent<RectTransform>();
        if (m_myRectT == null)
        {
            return;
        }

        m_defaultPosition = m_myRectT.anchoredPosition;
        m_initialised = true;
    }


    protected override void Refresh(ContextFlags contextFlags)
    {
        if (contextFlags.iPadProPencilInUse)
        {
            OffsetRect(m_offset_ipadProPencilInUse);
        }
        else if (contextFlags.Mouse)
        {
            OffsetRect(m_offset_mouse);
        }
        else if (contextFlags.FingerTouch)
        {
            OffsetRect(m_offset_touch);
        }
        else
        {
            ResetPosition();
        }
    }

    /// <summary>
    /// The position is rebuilt from the default each time. For example, a default of (0,20) with an
    /// offset of (-8,0) gives (-8,20).
    /// </summary>
    private void OffsetRect(Vector2 offset)
    {
        m_myRectT.anchoredPosition = m_defaultPosition + offset;
    }

    private void ResetPosition()
    {
        OffsetRect(Vector2.zero);
    }
}
