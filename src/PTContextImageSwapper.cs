/*
 * Shows a context-specific sprite and position on the attached Image. Init stores the starting
 * sprite and anchored position. Refresh then picks one ImageSwapParams from the first context flag
 * that is set and applies it. When no flag is set, it restores the stored defaults. The position
 * is rebuilt from the stored default every time, so repeated refreshes never add up.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Context dependent that swaps images
/// </summary>

[RequireComponent(typeof(Image))]
public class PTContextImageSwapper : PTContextDependentObject
{
    /// <summary>
    /// Settings for one context. When hide is set, the sprite is ignored. A null sprite keeps
    /// whatever sprite is currently shown. The offset is added to the stored default position.
    /// </summary>
    [System.Serializable]
    public class ImageSwapParams
    {
        public Sprite sprite;
        public bool hide;
        public Vector2 offset = Vector2.zero;
    }

    [SerializeField]
    private ImageSwapParams m_iPadProPencilInUse = new ImageSwapParams();
    [SerializeField]
    private ImageSwapParams m_mouse = new ImageSwapParams();
    [SerializeField]
    private ImageSwapParams m_finger = new ImageSwapParams();
    [SerializeField]
    private ImageSwapParams m_tvosRemote = new ImageSwapParams();

    Image m_myImage;
    RectTransform m_myRectT;
    Sprite m_defaultSprite;
    Vector2 m_defaultPosition;

    public Sprite sprite
    {
        get
        {
            return m_myImage != null ? m_myImage.sprite : null;
        }
    }

    /// <summary>
    /// m_initialised is set only when both the Image and the RectTransform are found. If either is
    /// missing, the method returns early and the defaults stay unset.
    /// </summary>
    protected override void Init()
    {
        m_myImage = GetComponent<Image>();
        m_myRectT = GetComponent<RectTransform>();
        if (m_myImage == null || m_myRectT == null)
        {
            return;
        }

        m_defaultPosition = m_myRectT.anchoredPosition;
        m_defaultSprite = m_myImage.sprite;
        m_initialised = true;
    }


    /// <summary>
    /// The checks run in priority order. If several flags are true at once (for example TVOSRemote
    /// and Mouse), only the first match, the remote settings, is applied.
    /// </summary>
    protected override void Refresh(ContextFlags contextFlags)
    {
        if (contextFlags.TVOSRemote)
        {
            SwapOrHideImage(m_tvosRemote);
        }
        else if (contextFlags.iPadProPencilInUse)
        {
            SwapOrHideImage(m_iPadProPencilInUse);
        }
        else if (contextFlags.Mouse)
        {
            SwapOrHideImage(m_mouse);
        }
        else if (contextFlags.FingerTouch)
        {
            SwapOrHideImage(m_finger);
        }
        else
        {
            ResetImage();
        }
    }

    private void SwapOrHideImage(ImageSwapParams swapParams)
    {
        if (swapParams.hide)
        {
            m_myImage.enabled = false;
        }
        else
        {
            // A null sprite leaves the current sprite in place, which can be one set by an earlier
            // context.
            if (swapParams.sprite != null && m_myImage.sprite != swapParams.sprite)
            {
                m_myImage.sprite = swapParams.sprite;
            }
            m_myImage.enabled = true;
        }

        // Example: a default position of (10,0) and an offset of (0,5) give (10,5) on every
        // refresh, not (10,10) after two refreshes.
        m_myRectT.anchoredPosition = m_defaultPosition + swapParams.offset;
    }

    private void ResetImage()
    {
        // hide defaults to false, so resetting also re-enables an image that an earlier context
        // had hidden.
        SwapOrHideImage(new ImageSwapParams() { offset = Vector2.zero, sprite = m_defaultSprite });
    }
}
