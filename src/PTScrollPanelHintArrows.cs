/*
 * Adds edge arrows to a ScrollRect that show where more content lies. On the first init,
 * SetupArrows creates a left/right pair for horizontal scrolling and an up/down pair for vertical
 * scrolling from a prefab, then subscribes to scroll changes. Later inits only refresh. Refresh
 * caches scroll limits from the viewport and content sizes, then RefreshArrowVis compares the
 * content's anchored position with those limits. Scroll events and a poll every 29 frames keep the
 * arrows current. Arrows can also be suppressed by Hide() or, with HideOnMove, by a drag;
 * InitOrReset clears only the drag suppression.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;

[RequireComponent(typeof(ScrollRect))]
[RequireComponent(typeof(RectTransform))]
public class PTScrollPanelHintArrows : MonoBehaviour {

    /// <summary>
    /// Chooses which Unity callback runs InitOrReset. The PlusOneFrame variants start a coroutine
    /// that waits one frame first. The OnEnable variants run again on every enable, while Awake and
    /// Start run once.
    /// </summary>
    public enum InitModes
    {
        Awake,
        Start,
        StartPlusOneFrame,
        OnEnable,
        OnEnablePlusOneFrame,
    }

    /// <summary>
    /// Added to DeadZone when the limits are built.
    /// </summary>
    const float c_pixelError = 0.1f;
    const string c_defaultPrefabPath = "Prefabs/UIComponents/StandardScrollHintArrow";

    [SerializeField]
    private PTScrollPanelHintLayout m_prefabOrNone;

    [SerializeField]
    private InitModes InitMode = InitModes.StartPlusOneFrame;

    [SerializeField]
    private bool HideOnMove;

    /// <summary>
    /// How far, in UI units, the content must move past an edge position before that side's arrow
    /// is asked to show.
    /// </summary>
    [SerializeField]
    private int DeadZone = 100;

    PTScrollPanelHintLayout LeftArrow;
    PTScrollPanelHintLayout RightArrow;
    PTScrollPanelHintLayout TopArrow;
    PTScrollPanelHintLayout BottomArrow;
    List<PTScrollPanelHintLayout> m_ArrowsInUse = new List<PTScrollPanelHintLayout>();

    bool m_arrowsAreSetup = false;
    ScrollRect m_scrollRect;
    RectTransform m_rectTrans;

    float m_lastKnownContentWidth;
    float m_lastKnownContentHeight;

    bool m_hiddenByRequest;
    bool m_hiddenByMovement;

    /// <summary>
    /// A sentinel far outside the usual 0–1 normalized range, so the first scroll event is treated
    /// as a change.
    /// </summary>
    Vector2 m_lastKnownScrollPos = new Vector2(-99.0f, -99.0f);

    float m_cachedScrollLimit_xMin;
    float m_cachedScrollLimit_xMax;
    float m_cachedScrollLimit_yMin;
    float m_cachedScrollLimit_yMax;

    /// <summary>
    /// True while InitOrReset runs. RefreshArrowVis passes it as the immediate flag, so arrows snap
    /// on or off during a reset instead of fading.
    /// </summary>
    bool m_beingReset = true;

    public void Hide()
    {
        m_hiddenByRequest = true;
        HideArrows();
    }

    void Awake()
    {
        if (InitMode == InitModes.Awake)
        {
            InitOrReset();
        }
    }

    void Start()
    {
        if (InitMode == InitModes.Start)
        {
            InitOrReset();
        }
        else if (InitMode == InitModes.StartPlusOneFrame)
        {
            StartCoroutine(WaitOneFrameThenInit());
        }
    }

    void OnEnable()
    {
        if (InitMode == InitModes.OnEnable)
        {
            InitOrReset();
        }
        else if (InitMode == InitModes.OnEnablePlusOneFrame)
        {
            StartCoroutine(WaitOneFrameThenInit());
        }
    }

    private IEnumerator WaitOneFrameThenInit()
    {
        yield return null;
        InitOrReset();
    }

    void Update()
    {
        if (m_arrowsAreSetup)
        {
            // Polling compares the content sizeDelta with the values cached by
            // CalculateScrollingLimits. Any difference triggers Refresh, which recomputes the
            // limits.
            if (Time.frameCount % 29 == 0)
            {
                // This is easily missed if done by events.  Poll it every so often.
                if (m_lastKnownContentWidth != m_scrollRect.content.sizeDelta.x || m_lastKnownContentHeight != m_scrollRect.content.sizeDelta.y)
                {
                    Refresh();
                }
            }
        }
    }

    void OnDestroy()
    {
        if (m_scrollRect != null)
        {
            // Removes the listener added in SetupArrows, so a destroyed component is not called
            // back by the ScrollRect.
            m_scrollRect.onValueChanged.RemoveListener(OnScroll);
        }
    }

    /// <summary>
    /// Every existing arrow is deactivated and marked Hidden first. The refresh that follows then
    /// shows only the arrows that currently apply. On the very first call the list is still empty.
    /// </summary>
    void InitOrReset()
    {
        foreach (var arrow in m_ArrowsInUse)
        {
            arrow.ResetAndHide();
        }

        m_beingReset = true;

        // A drag that hid the arrows via HideOnMove ends its suppression here. Nothing else clears
        // this flag.
        m_hiddenByMovement = false;

        if (!m_arrowsAreSetup)
        {
            // Just need to set up once - we can reuse it afterwards.
            SetupArrows();
        }
        else
        {
            // Once set up, all we need to do is to Refresh to see if the arrows need to fade in/out based
            // on content size.
            Refresh();
        }

        m_beingReset = false;
    }

    /// <summary>
    /// Only the axes enabled on the ScrollRect get arrows. RefreshArrowVis checks the same flags
    /// before touching them.
    /// </summary>
    void SetupArrows()
    {
        if (m_arrowsAreSetup)
        {
            return;
        }

        if (m_prefabOrNone == null)
        {
            // Falls back to the standard arrow prefab from Resources when none is assigned.
            m_prefabOrNone = Resources.Load<PTScrollPanelHintLayout>(c_defaultPrefabPath);
        }

        m_rectTrans = GetComponent<RectTransform>();
        m_scrollRect = GetComponent<ScrollRect>();
        m_scrollRect.onValueChanged.AddListener(OnScroll);

        if (m_scrollRect.horizontal)
        {
            LeftArrow = CreateArrow('L');
            m_ArrowsInUse.Add(LeftArrow);

            RightArrow = CreateArrow('R');
            m_ArrowsInUse.Add(RightArrow);
        }

        if (m_scrollRect.vertical)
        {
            TopArrow = CreateArrow('U');
            m_ArrowsInUse.Add(TopArrow);

            BottomArrow = CreateArrow('D');
            m_ArrowsInUse.Add(BottomArrow);
        }

        m_lastKnownScrollPos = new Vector2(-99.0f, -99.0f);

        m_arrowsAreSetup = true;

        // If Hide() was called before setup, the new arrows are hidden at once instead of being
        // refreshed.
        if (m_hiddenByRequest)
        {
            HideArrows();
        }
        else
        {
            Refresh();
        }
        
    }

    void Refresh()
    {
        // Stop any scrolling
        m_scrollRect.StopMovement();

        // Limits must be cached before RefreshArrowVis, which reads them.
        CalculateScrollingLimits();
        RefreshArrowVis();
    }

    // Rather than calculate scroll limits everytime a scroll happens rely on cached values
    void CalculateScrollingLimits()
    {
        float w = m_rectTrans.rect.width;
        float h = m_rectTrans.rect.height;

        m_lastKnownContentWidth = m_scrollRect.content.sizeDelta.x;
        m_lastKnownContentHeight = m_scrollRect.content.sizeDelta.y;

        // Example: with content width 1000, pivot.x 0.5, DeadZone 100 and viewport width 400, the
        // left term is 500 and the buffer is 100.1. That gives xMin = 399.9 and xMax = 500 + 100.1
        // + 400 − 1000 = 0.1. The left arrow gets true when x < 399.9 and the right arrow when x >
        // 0.1.
        float contentAnchoredPosition_xForContent_left = m_scrollRect.content.pivot.x * m_lastKnownContentWidth;
        float contentAnchoredPosition_yForContent_top = -(1.0f - m_scrollRect.content.pivot.y) * m_lastKnownContentHeight;

        float movementBuffer = c_pixelError + DeadZone;

        m_cachedScrollLimit_xMin = contentAnchoredPosition_xForContent_left - movementBuffer;
        m_cachedScrollLimit_xMax = contentAnchoredPosition_xForContent_left + movementBuffer + w - m_scrollRect.content.rect.width;

        // Example: with pivot.y 1 and content height 1000, the top term is 0. With viewport height
        // 400, yMax = 100.1 and yMin = 0 − 100.1 − (400 − 1000) = 499.9.
        m_cachedScrollLimit_yMin = contentAnchoredPosition_yForContent_top - movementBuffer - (h - m_scrollRect.content.rect.height);
        m_cachedScrollLimit_yMax = contentAnchoredPosition_yForContent_top + movementBuffer;

    }

    /// <summary>
    /// Builds a wrapper object under this panel, anchored at the midpoint of one edge and set to
    /// ignore layout groups. The prefab instance is centred inside it. The wrapper is then pushed
    /// inward by the prefab's InsetFromEdge and rotated, so a single prefab graphic serves all four
    /// sides.
    /// </summary>
    PTScrollPanelHintLayout CreateArrow(char dir)
    {
        var arrowGameObject = new GameObject() { name = "Scroll_arrow_" + dir };

        var arrowTransform = arrowGameObject.AddComponent<RectTransform>();
        arrowTransform.SetParent(transform, false);
        arrowTransform.localPosition = Vector3.zero;
        // As the last sibling, the arrow is drawn above the panel's other children.
        arrowTransform.SetAsLastSibling();
     
        var mLayoutElement = arrowGameObject.AddComponent<UnityEngine.UI.LayoutElement>();
         mLayoutElement.ignoreLayout = true;

        var arrow = Instantiate(m_prefabOrNone);
        // Init receives the same direction character, which lets the arrow scroll the ScrollRect
        // its own way.
        arrow.Init(m_scrollRect, dir);
        float buffer = arrow.InsetFromEdge;

        var arrowGraphic = arrow.GetComponent<RectTransform>();
        arrowGraphic.SetParent(arrowTransform, false);
        arrowGraphic.anchorMin = new Vector2(0.5f, 0.5f);
        arrowGraphic.anchorMax = new Vector2(0.5f, 0.5f);
        arrowGraphic.anchoredPosition3D = Vector3.zero;

        Vector2 anchor = new Vector2(0.5f, 0.5f);
        Vector2 direction = new Vector2(0, 0);
        float rotation = 0.0f;
        switch (dir)
        {   
            case 'L':
                anchor = new Vector2(0.0f, 0.5f);
                direction = Vector2.right;
                rotation = 0.0f;
                break;
            case 'R':
                anchor = new Vector2(1.0f, 0.5f);
                direction = -Vector2.right;
                rotation = 180.0f;
                break;
            case 'U':
                anchor = new Vector2(0.5f, 1.0f);
                direction = -Vector2.up;
                rotation = 270.0f;
                break;
            case 'D':
                anchor = new Vector2(0.5f, 0.0f);
                direction = Vector2.up;
                rotation = 90.0f;
                break;
        }

        arrowTransform.anchorMin = anchor;
        arrowTransform.anchorMax = anchor;
        // Example: for 'R' with an InsetFromEdge of 20, the anchor is (1,0.5), the position is
        // (-20,0) and the rotation is 180 degrees.
        arrowTransform.anchoredPosition3D = (Vector3)direction * buffer;
        arrowTransform.localRotation = Quaternion.AngleAxis(rotation, Vector3.forward);

        return arrow;
    }

    void OnScroll(Vector2 scrollPos)
    {
        // With HideOnMove, the arrows fade out on the first value change while the left mouse
        // button is held. They stay suppressed until the next InitOrReset.
        if (!m_hiddenByMovement && HideOnMove)
        {
            if (Input.GetMouseButton(0))
            {
                // Just started moving, hide the arrows.
                m_hiddenByMovement = true;

                foreach (var arrow in m_ArrowsInUse)
                {
                    arrow.StartFadeOut();
                }
            }
        }
        var normalPos = m_scrollRect.normalizedPosition;
        // Visibility is recomputed only when the normalized position actually changed. The new
        // position is recorded either way.
        if (normalPos != m_lastKnownScrollPos && !m_hiddenByRequest && !m_hiddenByMovement)
        {
            RefreshArrowVis();
        }

        m_lastKnownScrollPos = normalPos;
    }

    /// <summary>
    /// Does nothing while arrows are suppressed. Otherwise each side's arrow receives the
    /// comparison result as its active flag, and m_beingReset decides between snapping and fading.
    /// </summary>
    void RefreshArrowVis()
    {
        if (!m_hiddenByMovement && !m_hiddenByRequest)
        {
            if (m_scrollRect.horizontal)
            {
                bool hidingLeft = m_scrollRect.content.anchoredPosition.x < m_cachedScrollLimit_xMin;
                LeftArrow.UpdateArrowStatus(hidingLeft, m_beingReset);

                bool hidingRight = m_scrollRect.content.anchoredPosition.x > m_cachedScrollLimit_xMax;
                RightArrow.UpdateArrowStatus(hidingRight, m_beingReset);
            }

            if (m_scrollRect.vertical)
            {
                // scrolling from top down, y value is actually positive. Works in a flipped way to horizontals
                bool hidingTop = m_scrollRect.content.anchoredPosition.y > m_cachedScrollLimit_yMax;
                TopArrow.UpdateArrowStatus(hidingTop, m_beingReset);

                bool hidingBottom = m_scrollRect.content.anchoredPosition.y < m_cachedScrollLimit_yMin;
                BottomArrow.UpdateArrowStatus(hidingBottom, m_beingReset);
            }
        }
    }

    void HideArrows()
    {
        // Deactivates each arrow immediately, with no fade.
        foreach (var arrow in m_ArrowsInUse)
        {
            arrow.HideImmediate();
        }
    }
}
