/*
 * Drives one scroll-hint arrow. It fades the arrow in or out through a CanvasGroup alpha over
 * c_fadeTime, deactivates the GameObject once it has fully faded out, and can push its ScrollRect
 * in the arrow's direction. The state moves through Hidden, FadingIn, Visible and FadingOut.
 * Update advances a fade only while one is in progress. Fade timing uses realtimeSinceStartup, so
 * time scale has no effect on it. Init must run first, because HideImmediate and UpdateArrowStatus
 * use the GameObject reference it stores.
 */
using UnityEngine;

[RequireComponent(typeof(RectTransform))]
public class PTScrollPanelHintLayout : MonoBehaviour {

    enum Direction
    {
        Up,
        Down,
        Left,
        Right
    }

    enum AnimState
    {
        Unset,
        FadingIn,
        Visible,
        FadingOut,
        Hidden
    }

    const float c_fadeTime = 0.3f;
    const float c_scrollSpeed = 0.4f;

    /// <summary>
    /// The owning PTScrollPanelHintArrows reads this as the inward offset from the panel edge.
    /// </summary>
    [SerializeField]
    public float InsetFromEdge;

    Direction m_scrollDirection;
    /// <summary>
    /// In Unset, both IsVisible and UpdateArrowStatus's non-immediate branches treat the arrow as
    /// neither shown nor hidden, so only an immediate update, ResetAndHide or HideImmediate moves
    /// it out of this state.
    /// </summary>
    AnimState m_animState = AnimState.Unset;
    float m_fadeStartTime;

    GameObject m_gameObject;
    CanvasGroup m_canvasGroup;
    UnityEngine.UI.ScrollRect m_scrollRect;
    bool m_hasCanvasGroup;

	public bool IsVisible
    {
        get
        {
            return m_animState == AnimState.FadingIn || m_animState == AnimState.Visible;
        }
    }

    /// <summary>
    /// Uses a CanvasGroup from this object or its children, or adds one here. The default direction
    /// '0' matches no case, which leaves the direction at the enum's first value, Up.
    /// </summary>
    public void Init(UnityEngine.UI.ScrollRect scrollRect = null,char direction = '0')
    {
        m_gameObject = gameObject;
        var canvasGroup = GetComponentInChildren<CanvasGroup>();
        if (canvasGroup == null)
        {
            canvasGroup = gameObject.AddComponent<CanvasGroup>();
        }
        if (canvasGroup != null)
        {
            m_canvasGroup = canvasGroup;
            m_hasCanvasGroup = true;
        }

        m_scrollRect = scrollRect;

        // Arrow sends char direction to correctly update the arrow panel
        // just converting the char to the scroll panel Direction enum here
        switch (direction)
        {
        case 'U':
            m_scrollDirection = Direction.Up;
            break;
        case 'D':
            m_scrollDirection = Direction.Down;
            break;
        case 'L':
            m_scrollDirection = Direction.Left;
            break;
        case 'R':
            m_scrollDirection = Direction.Right;
            break;
        default:
            break;
        }
    }

    /// <summary>
    /// Moves the normalized position by 0.4 per second of frame time. At 60 fps that is about
    /// 0.0067 per call. For vertical scrolling, Up raises the value, toward the top of a
    /// ScrollRect.
    /// </summary>
    public void Scroll()
    {
        if (m_scrollRect != null)
        {
            switch (m_scrollDirection)
            {
            case Direction.Up:
                m_scrollRect.verticalNormalizedPosition += c_scrollSpeed * Time.deltaTime;
                break;
            case Direction.Down:
                m_scrollRect.verticalNormalizedPosition -= c_scrollSpeed * Time.deltaTime;
                break;
            case Direction.Left:
                m_scrollRect.horizontalNormalizedPosition -= c_scrollSpeed * Time.deltaTime;
                break;
            case Direction.Right:
                m_scrollRect.horizontalNormalizedPosition += c_scrollSpeed * Time.deltaTime;
                break;
            default:
                break;
            }
        }
    }

    /// <summary>
    /// Restores alpha to 1 while the object is inactive, so a later immediate show is not left
    /// transparent.
    /// </summary>
    public void ResetAndHide()
    {
        SetAlpha(1.0f);
        gameObject.SetActive(false);
        m_animState = AnimState.Hidden;
        m_fadeStartTime = float.MinValue;
    }

    void Update()
    {
        // Only care about Update if a fade is in progress.
        if (m_animState == AnimState.FadingIn || m_animState == AnimState.FadingOut)
        {
            UpdateFade();
        }
    }

    public void HideImmediate()
    {
        if (m_gameObject.activeSelf)
        {
            m_gameObject.SetActive(false);
        }

        m_animState = AnimState.Hidden;
    }

    public void UpdateArrowStatus(bool active, bool immediate=false)
    {
        // The immediate path toggles the object and its state without touching alpha.
        if (immediate)
        {
            if (m_gameObject.activeSelf != active)
            {
                m_gameObject.SetActive(active);
            }
            m_animState = active ? AnimState.Visible : AnimState.Hidden;
            return;
        }

        // Non-immediate calls start a fade only when the state would change. From Unset, neither
        // branch matches and nothing happens.
        if (active)
        {
            if (m_animState == AnimState.Hidden || m_animState == AnimState.FadingOut)
            {
                StartFadeIn();
            }
        }
        else
        {
            if (m_animState == AnimState.Visible || m_animState == AnimState.FadingIn)
            {
                StartFadeOut();
            }
        }
    }

    public void SetAlpha(float alpha)
    {
        if(m_hasCanvasGroup)
        {
            m_canvasGroup.alpha = alpha;
        }
    }

    // Fade triggers
    public void StartFadeIn()
    {
        // Check that this fade operation actually matters.
        if (IsVisible)
        {
            return;
        }

        // Reversing mid-fade keeps the alpha continuous. Example: a fade-out started at t=10.0 and
        // reversed at 10.1 leaves 0.2 s. The start becomes 9.9, so fade-in progress is 0.2/0.3 ≈
        // 0.67, matching the current alpha of 1 − 0.33.
        if (m_animState == AnimState.FadingOut)
        {
            float fadeRemaining = m_fadeStartTime + c_fadeTime - Time.realtimeSinceStartup;
            m_fadeStartTime = Time.realtimeSinceStartup - fadeRemaining;
        }
        else
        {
            m_fadeStartTime = Time.realtimeSinceStartup;
        }

        m_animState = AnimState.FadingIn;
        if (!m_gameObject.activeSelf)
        {
            m_gameObject.SetActive(true);
        }
        // Runs once immediately so the new alpha applies this frame rather than on the next
        // Update.
        UpdateFade();
    }

    void OnFadeInEnd()
    {
        SetAlpha(1.0f);
        m_animState = AnimState.Visible;
    }

    public void StartFadeOut()
    {
        // Check that this fade operation actually matters.
        if (!IsVisible)
        {
            return;
        }

        if (m_animState == AnimState.FadingIn)
        {
            float fadeRemaining = m_fadeStartTime + c_fadeTime - Time.realtimeSinceStartup;
            m_fadeStartTime = Time.realtimeSinceStartup - fadeRemaining;
        }
        else
        {
            m_fadeStartTime = Time.realtimeSinceStartup;
        }

        m_animState = AnimState.FadingOut;
        // Reactivates the object if a FadingIn or Visible arrow was inactive, so the fade-out can
        // run to completion.
        if (!m_gameObject.activeSelf)
        {
            m_gameObject.SetActive(true);
        }
        UpdateFade();
    }

    void OnFadeOutEnd()
    {
        SetAlpha(0.0f);
        gameObject.SetActive(false);
        m_animState = AnimState.Hidden;
    }

    /// <summary>
    /// Progress grows linearly with real time. At or past 1, the fade is finalized. Otherwise, for
    /// example, 0.15 s into a fade-in gives an alpha of 0.5, and into a fade-out gives 0.5 as well.
    /// </summary>
    void UpdateFade()
    {
        float fadeProgress = (Time.realtimeSinceStartup - m_fadeStartTime) / c_fadeTime;
        if (fadeProgress >= 1.0f)
        {
            switch (m_animState)
            {
                case AnimState.FadingIn: OnFadeInEnd(); break;
                case AnimState.FadingOut: OnFadeOutEnd(); break;
            }
        }
        else
        {
            float alpha = 0.0f;
            switch (m_animState)
            {
                case AnimState.FadingIn: alpha = fadeProgress; break;
                case AnimState.FadingOut: alpha = 1.0f - fadeProgress; break;
            }

            SetAlpha(alpha);
        }
    }

}
