/*
 * Positions, shows and hides a tooltip that opens when its trigger button is clicked. Initialise,
 * or Start if setup hasn't run, connects the button's onClick to Show. Show plays the tween
 * forward and marks layout for the next Update. That Update sets the anchors, pivot, arrow and
 * parent and skips all other work for that frame. After that, any mouse click calls Hide, which
 * plays the tween backward. When the tween stops, Update deactivates the object and reparents it
 * under the trigger transform. A static field shared by all instances means that opening one
 * tooltip hides the one open before it.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(RectTransform))]
[RequireComponent (typeof (PTTweenScale))]
public class PTUIToolTipLayout : MonoBehaviour
{
    [SerializeField]
    private float  m_width = -1;

    [SerializeField]
    private RectTransform m_tooltipContent;
    [SerializeField]
    private ExpansionTypes m_expansion;
    [SerializeField]
    private AnchorTypes m_anchor;
    
    [SerializeField]
    private DrateLinMeshPro m_text;
    
    [SerializeField]
    private Button m_triggerButton;
    
    [SerializeField, Range(0f, 1f)]
    private float m_slide = 0.5f;
    
    [SerializeField]
    private float m_padding;

    [SerializeField]
    private GameObject m_arrow_left, m_arrow_right, m_arrow_top, m_arrow_bottom;
    
    [SerializeField]
    private Vector2 m_extraOffset;

    [SerializeField]
    private bool m_DEV_updateEveryFrame = false;

    // Cached data.
    private RectTransform m_myTransform;
    private Transform m_triggerRect, m_holderRect;

    private PTTweenerExtended m_tweener;

    private UnityEngine.Events.UnityAction m_showAction;

    private bool m_initialised = false;
    
    private bool m_currentlyShown;
    private bool m_hiding;
    private bool m_layoutNextFrame;

    private bool m_enabled = true;

    public enum ExpansionTypes
    {
        Left,
        Right,
        Up,
        Down            
    }

    public enum AnchorTypes
    {
        Left,
        Right,
        Top,
        Bottom,
        Center
    }
    
    private void Update()
    {
        // On the frame after Show, this Update does the layout only and returns early, so it
        // neither checks for clicks nor finishes a hide.
        if (m_layoutNextFrame)
        {
            m_layoutNextFrame = false;
            SetupAnchorsAndPositions();
            return;
        }

        // Any click hides us.
        if (PTMouse.GetButtonDown(0))
            Hide();
        
        // Deactivation waits for the reverse tween to end, so the hide animation stays visible,
        // and the object then goes back under the trigger transform it was moved away from during
        // layout.
        if (m_hiding && !m_tweener.IsTweening())
        {
            m_hiding = false;
            gameObject.SetActive(false);
            if (m_triggerRect != null)
                transform.SetParent(m_triggerRect);

            if (s_currentlyOpen == this)
                s_currentlyOpen = null;
        }
        
        if (m_tweener.IsTweening() && m_currentlyShown)
        {
            Vector3[] c = new Vector3[4];
            Vector3[] wc = new Vector3[4];
            m_tooltipContent.GetLocalCorners(c);
            m_tooltipContent.GetWorldCorners(wc);
        }
    }

    public const float DEFAULT_TOOLTIP_WIDTH = 500f;

    #region User Callable Functions
    
    public void Initialise(ExpansionTypes direction, AnchorTypes anchor, float slide, Vector2 positionalOffset, Button triggerButton, float textWidth, Transform triggerRect, Transform holderRect)
    {
        // These values override whatever was serialized, and Init_Internal then connects the
        // trigger button.
        m_expansion = direction;
        m_anchor = anchor;
        m_slide = slide;
        m_extraOffset = positionalOffset;
        m_triggerButton = triggerButton;
        m_width = textWidth;
        m_triggerRect = triggerRect;
        m_holderRect = holderRect;

        m_DEV_updateEveryFrame = false;
        
        Init_Internal();
    }

    public void SetText(string text)
    {
        m_text.text = text;
    }
    #endregion
    
    #region Unity Functions
    
    private void Start()
    {
        if (!m_initialised)
            Init_Internal();
    }

    private void OnDestroy()
    {
        if (m_initialised)
        {
            m_triggerButton.onClick.RemoveListener(m_showAction);
        }
    }
    #endregion

    #region Private Functions

    /// <summary>
    /// Caches components, resets the tween and hides the object. The onClick listener is added, and
    /// m_initialised set, only when a trigger button is assigned, so OnDestroy removes a listener
    /// only if one was added.
    /// </summary>
    private void Init_Internal()
    {
        bool initialised = true;
        
        m_myTransform = GetComponent<RectTransform>();
        m_tweener = GetComponent<PTTweenerExtended>();
        m_tweener.Reset();
        
        gameObject.SetActive(false);

        if (m_triggerButton == null)
            initialised = false;
        
        if (initialised)
        {
            m_initialised = true;
            // The delegate is stored so the same instance can be passed to RemoveListener in
            // OnDestroy.
            m_showAction = () => Show();
            m_triggerButton.onClick.AddListener(m_showAction);
        }
    }


    private void SetupAnchorsAndPositions()
    {
        LayoutElement le = m_text.GetComponent<LayoutElement>();
        if (le != null)
        {
            // Widths of 10 or less, including the serialized default of -1, fall back to
            // DEFAULT_TOOLTIP_WIDTH, so -1 gives 500.
            le.preferredWidth = m_width > 10 ? m_width : DEFAULT_TOOLTIP_WIDTH;
        }
        
        Vector2 myPivotPoint = new Vector2(0.5f, 0.5f);
        
        // Center has no case and keeps the middle point (0.5, 0.5) set above.
        switch(m_anchor)
        {
            case AnchorTypes.Bottom:
                myPivotPoint = new Vector2(0.5f, 0f);
                break;
            case AnchorTypes.Top:
                myPivotPoint = new Vector2(0.5f, 1f);
                break;
            case AnchorTypes.Left:
                myPivotPoint = new Vector2(0f, 0.5f);
                break;
            case AnchorTypes.Right:
                myPivotPoint = new Vector2(1f, 0.5f);
                break;
        }

        m_myTransform.anchorMin = myPivotPoint;
        m_myTransform.anchorMax = myPivotPoint;

        Vector2 parentPivotPoint = new Vector2(0.5f, 0.5f);
        Vector2 parentPosOffset = Vector2.zero;
        GameObject arrowToShow = null;
        // The content pivot is placed on the edge facing the trigger, so the box grows away from
        // it. Down puts the pivot at the top (y = 1), offsets by padding downward and shows the
        // top arrow. The other axis of the pivot comes from the slide value.
        switch(m_expansion)
        {
            case ExpansionTypes.Down:
                parentPivotPoint = new Vector2(GetClampedLateralPivotValue(false), 1f);
                parentPosOffset = new Vector2(0f, -m_padding);
                arrowToShow = m_arrow_top;
                PositionArrow(arrowToShow, parentPivotPoint);
                break;
            case ExpansionTypes.Up:
                parentPivotPoint = new Vector2(GetClampedLateralPivotValue(false), 0f);
                parentPosOffset = new Vector2(0f, m_padding);
                arrowToShow = m_arrow_bottom;
                PositionArrow(arrowToShow, parentPivotPoint);
                break;
            case ExpansionTypes.Left:
                parentPivotPoint = new Vector2(1f, GetClampedLateralPivotValue(true));
                parentPosOffset = new Vector2(-m_padding, 0f);
                arrowToShow = m_arrow_right;
                PositionArrow(arrowToShow, parentPivotPoint);
                break;
            case ExpansionTypes.Right:
                parentPivotPoint = new Vector2(0f, GetClampedLateralPivotValue(true));
                parentPosOffset = new Vector2(+m_padding, 0f);
                arrowToShow = m_arrow_left;
                PositionArrow(arrowToShow, parentPivotPoint);
                break;
        }
        
        m_tooltipContent.pivot = parentPivotPoint;
        m_myTransform.anchoredPosition = parentPosOffset + m_extraOffset;

        // The tooltip is moved under the holder only after its position has been set relative to
        // the trigger.
        if (m_holderRect != null)
            transform.SetParent(m_holderRect);

        // Only the arrow that matches the expansion direction stays active, and the other three
        // are hidden.
        foreach(var obj in new GameObject[] { m_arrow_left, m_arrow_right, m_arrow_bottom, m_arrow_top})
        {
            obj.SetActive(obj == arrowToShow);
        }
    }

    // Used when sliding the tooltip from side to side. We take what the 'slide' value is, then push it inwards depending on 
    // whether the box is a sprite or not.
    private float GetClampedLateralPivotValue(bool horizontalExpansion)
    {
        // For a sliced sprite, the pivot range is narrowed so the arrow stays clear of the sliced
        // border. The arrow's size is always read from m_arrow_left. With a border of 20, an arrow
        // 20 wide and a box 300 wide, propOfBorder is (20 + 10) / 300 = 0.1. A slide of 0.5 gives
        // 1 - (0.5 * 0.8 + 0.1) = 0.5, a slide of 0 gives 0.9 and a slide of 1 gives 0.1, so the
        // pivot stays in [0.1, 0.9].
        var img = m_tooltipContent.GetComponent<Image>();
        if (img != null && img.type == Image.Type.Sliced )
        {
            float  border = (horizontalExpansion ? img.sprite.border.y : img.sprite.border.x);
            RectTransform rt = m_arrow_left.GetComponent<RectTransform>();
                        
            if (rt != null)
            {
                var arrowDimension = horizontalExpansion ? rt.rect.height : rt.rect.width;
                var half_width = arrowDimension / 2;
                var tooltipDimension = horizontalExpansion ? m_tooltipContent.rect.height : m_tooltipContent.rect.width;
                // A box size of zero would divide by zero, so it falls through to the plain
                // inversion below.
                if (tooltipDimension != 0)
                {
                    var propOfBorder = (border + half_width) / (tooltipDimension);
                    return 1f - (Mathf.Clamp01(m_slide) * (1f - (2 * propOfBorder)) + propOfBorder);
                }
            }
        }

        // Without a sliced sprite, the slide is simply inverted and not clamped here.
        return 1f - m_slide;
    }

    private void PositionArrow(GameObject arrow, Vector2 parentPivot)
    {
        // The arrow's anchors are set to the same normalized point used for the content pivot,
        // with zero offset.
        RectTransform rt = arrow.GetComponent<RectTransform>();
        rt.anchorMin = parentPivot;
        rt.anchorMax = parentPivot;
        rt.anchoredPosition = Vector2.zero;
    }

    #endregion

    #region Static Methods

    /// <summary>
    /// This field is shared by every tooltip, and Show uses it to close the previous one, so at
    /// most one stays open through Show.
    /// </summary>
    static PTUIToolTipLayout s_currentlyOpen;

    /// <summary>
    /// Disabling only blocks future Show calls and does not hide a tooltip that is already open.
    /// </summary>
    public void Disable()
    {
        m_enabled = false;
    }

    public void Enable()
    {
        m_enabled = true;
    }
    
    void Show()
    {
        // Show refuses while disabled, already shown, mid-tween, hiding, or when the text is
        // empty, so a tooltip with no text never opens.
        if (!m_enabled || m_currentlyShown || m_tweener.IsTweening() || m_text.text == string.Empty || m_hiding)
            return;

        if (s_currentlyOpen != null)
            s_currentlyOpen.Hide();
            
        s_currentlyOpen = this;
        gameObject.SetActive(true);
        m_tweener.Play(true);
        m_currentlyShown = true;
        
        m_layoutNextFrame = true;
    }
    
    void Hide()
    {
        if (!m_currentlyShown)
            return;
        
        // m_hiding makes Update deactivate and reparent the object once this reverse tween has
        // finished.
        m_tweener.Play(false);
        m_currentlyShown = false;
        m_hiding = true;
    }
  
    #endregion
}
