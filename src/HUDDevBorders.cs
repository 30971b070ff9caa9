/*
 * Debug overlay that outlines the visible gameplay area. It builds four edge lines and four shaded
 * blocks under the container, places them by anchors taken from percentage margins, and can follow
 * the camera zoom. Awake turns the object off when the safe-zone setting is off. On the first
 * enable, Initialise creates the objects, applies the alphas and lays them out. Update reapplies
 * both while RefreshVisuals is set and tracks the zoom each frame.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

/// <summary>
/// HUD element class for drawing borders around the HUD,
/// showing the visible gameplay area.
/// </summary>
public class HUDDevBorders : MonoBehaviour
{
#pragma warning disable 0414 // assigned but value is never used
    [Serializable]
    public class Borders
    {
        /// <summary>
        /// Not serialized, so it starts false and is neither saved nor shown in the inspector.
        /// </summary>
        [NonSerialized]
        public bool RefreshVisuals;

        public enum Types
        {
            Left,
            Right,
            Top,
            Bottom
        }

        /// <summary>
        /// Margins are percentages of the container. The defaults put the inner edge 10% in from
        /// the left and bottom, 5% from the right and 2% from the top.
        /// </summary>
        public float LeftPercent = 10f;
        public float RightPercent = 5f;
        public float TopPercent = 2f;
        public float BottomPercent = 10f;

        public float LineWidth = 5f;
        public float LineAlpha = 1f;
        public float FillAlpha = 0.5f;
    }
#pragma warning restore 0414 // assigned but value is never used

    private const string LINE_OBJ_NAME_FORMAT = "Line_";
    private const string BLOCK_OBJ_NAME_FORMAT = "Block_";

    [SerializeField]
    private GameObject m_container;

    [SerializeField]
    private Borders m_borders;

    // Generated UI objects.
    private bool m_initialised;
    private CanvasGroup m_lineGroup;
    private CanvasGroup m_fillGroup;
    private RectTransform m_containerTrans;

    private CameraManager m_camManager;

#pragma warning disable 0414 // assigned but value is never used
    [SerializeField]
    private bool m_zoomWithCamera = true;
#pragma warning restore 0414 // assigned but value is never used

    /// <summary>
    /// Each array has one slot per Types value and is indexed by the enum, so its size relies on
    /// Bottom being the last member.
    /// </summary>
    private Image[] m_lineImages = new Image[(int)Borders.Types.Bottom + 1];
    private RectTransform[] m_lineRects = new RectTransform[(int)Borders.Types.Bottom + 1];
    private Image[] m_fillImages = new Image[(int)Borders.Types.Bottom + 1];
    private RectTransform[] m_fillRects = new RectTransform[(int)Borders.Types.Bottom + 1];

    void Awake()
    {
        // Check whether overlay is active.
        if( !GameData.GetInstance().ShowGameplaySafezone )
        {
            gameObject.SetActive( false );
            return;
        }
    }

    void OnEnable()
    {
        // This guard stops a re-enable from creating a second set of lines and fills.
        if (!m_initialised)
        {
            Initialise();
        }
    }

#pragma warning disable 0414 // assigned but value is never used
    void Update()
    {
        if (!m_initialised)
        {
            return;
        }

        // While this is set, alpha and layout are recomputed every frame, so margin and alpha
        // edits take effect live.
        if(m_borders.RefreshVisuals)
        {
            SetupUIVisuals();
            PositionUIElements();
        }

        // Check whether we are zooming with the camera, and act accordingly.
        if( m_zoomWithCamera )
        {
            if ( m_camManager == null )
            {
                // If the manager was not available at start-up, it is fetched here and applied
                // from the next frame.
                m_camManager = CameraManager.GetInstance();
            }
            else
            {
                // The container pivots on the camera's zoom point and scales by the zoom amount,
                // so the borders zoom in the same way as the camera.
                m_containerTrans.pivot = m_camManager.GetCurrentZoomPosition();
                m_containerTrans.localScale = Vector3.one * m_camManager.GetCurrentZoom();
            }
        }
    }
#pragma warning restore 0414 // assigned but value is never used

    private void Initialise()
    {
        m_camManager = CameraManager.GetInstance();
        m_containerTrans = m_container.GetComponent<RectTransform>();

        // Order matters here: the visuals and layout steps write to the groups and rects that
        // GenerateUIElements creates.
        GenerateUIElements();
        SetupUIVisuals();
        PositionUIElements();

        m_initialised = true;
    }

    private void GenerateUIElements()
    {
        m_lineGroup = CreateCanvasGroupObject( "Lines" );
        m_fillGroup = CreateCanvasGroupObject( "Fills" );

        for( int i = 0; i <= (int)Borders.Types.Bottom; ++i )
        {
            RectTransform imageTrans;
            // Objects are named by a prefix plus the enum name, for example Line_Left or
            // Block_Top.
            m_lineImages[ i ] = CreateImageObject( LINE_OBJ_NAME_FORMAT + (Borders.Types)i, m_lineGroup.transform, out imageTrans );
            m_lineRects[ i ] = imageTrans;
        }
        
        for( int i = 0; i <= (int)Borders.Types.Bottom; ++i )
        {
            RectTransform imageTrans;
            m_fillImages[ i ] = CreateImageObject( BLOCK_OBJ_NAME_FORMAT + (Borders.Types)i, m_fillGroup.transform, out imageTrans );
            m_fillRects[ i ] = imageTrans;
        }
    }

    private Image CreateImageObject( string name, Transform parent, out RectTransform imageTransform )
    {
        GameObject tempObj = new GameObject( name, typeof(Image) );
        // Parented with worldPositionStays false, so the object takes the parent's local space.
        // The layer is copied from the container.
        tempObj.transform.SetParent( parent, false );
        tempObj.layer = m_container.layer;

        Image image = tempObj.GetComponent<Image>();

        imageTransform = image.rectTransform;
        imageTransform.localScale = Vector3.one;

        return image;
    }

    private CanvasGroup CreateCanvasGroupObject( string name )
    {
        CanvasGroup canvasGroup = new GameObject( name, typeof(RectTransform), typeof(CanvasGroup) ).GetComponent<CanvasGroup>();
        // Turning off raycast blocking stops the overlay from catching UI input.
        canvasGroup.blocksRaycasts = false;

        RectTransform trans = canvasGroup.GetComponent<RectTransform>();
        trans.SetParent( m_container.transform, false );
        trans.gameObject.layer = m_container.layer;
        // Anchors from 0 to 1 with a zero sizeDelta stretch the group over the whole container, so
        // child anchors act as fractions of the container.
        trans.anchorMin = Vector2.zero;
        trans.anchorMax = Vector2.one;
        trans.sizeDelta = Vector2.zero;
        trans.localScale = Vector3.one;

        return canvasGroup;
    }

    private void PositionUIElements()
    {
        // Line setup.
        Vector2 bottomLeft = new Vector2( m_borders.LeftPercent/100f,
                                          m_borders.BottomPercent/100f );

        Vector2 topLeft = new Vector2( m_borders.LeftPercent/100f,
                                       1f - m_borders.TopPercent/100f );

        Vector2 topRight = new Vector2( 1f - m_borders.RightPercent/100f,
                                        1f - m_borders.TopPercent/100f );

        Vector2 bottomRight = new Vector2( 1f - m_borders.RightPercent/100f,
                                           m_borders.BottomPercent/100f );

        // Left line.
        m_lineRects[ (int)Borders.Types.Left ].pivot = new Vector2( 0, 0.5f );
        m_lineRects[ (int)Borders.Types.Left ].anchorMin = bottomLeft;
        m_lineRects[ (int)Borders.Types.Left ].anchorMax = topLeft;
        m_lineRects[ (int)Borders.Types.Left ].sizeDelta = new Vector2( m_borders.LineWidth, 0f );

        // Right line.
        m_lineRects[ (int)Borders.Types.Right ].pivot = new Vector2( 1, 0.5f );
        m_lineRects[ (int)Borders.Types.Right ].anchorMin = bottomRight;
        m_lineRects[ (int)Borders.Types.Right ].anchorMax = topRight;
        m_lineRects[ (int)Borders.Types.Right ].sizeDelta = new Vector2( m_borders.LineWidth, 0f );

        // Top line.
        m_lineRects[ (int)Borders.Types.Top ].pivot = new Vector2( 0.5f, 1f );
        m_lineRects[ (int)Borders.Types.Top ].anchorMin = topLeft;
        m_lineRects[ (int)Borders.Types.Top ].anchorMax = topRight;
        m_lineRects[ (int)Borders.Types.Top ].sizeDelta = new Vector2( 0f, m_borders.LineWidth );

        // Bottom line.
        m_lineRects[ (int)Borders.Types.Bottom ].pivot = new Vector2( 0.5f, 0 );
        m_lineRects[ (int)Borders.Types.Bottom ].anchorMin = bottomLeft;
        m_lineRects[ (int)Borders.Types.Bottom ].anchorMax = bottomRight;
        m_lineRects[ (int)Borders.Types.Bottom ].sizeDelta = new Vector2( 0f, m_borders.LineWidth );

        // Filled setup.
        Vector2 fillBottomLeft = new Vector2( m_borders.LeftPercent/100f, 0 );

        Vector2 fillTopLeft = new Vector2( m_borders.LeftPercent/100f, 1 );

        Vector2 fillTopRight = new Vector2( 1f - m_borders.RightPercent/100f, 1 );

        Vector2 fillBottomRight = new Vector2( 1f - m_borders.RightPercent/100f, 0 );

        // Left fill.
        m_fillRects[ (int)Borders.Types.Left ].anchorMin = Vector2.zero;
        m_fillRects[ (int)Borders.Types.Left ].anchorMax = fillTopLeft;
        m_fillRects[ (int)Borders.Types.Left ].sizeDelta = Vector2.zero;

        // Right fill.
        m_fillRects[ (int)Borders.Types.Right ].anchorMin = fillBottomRight;
        m_fillRects[ (int)Borders.Types.Right ].anchorMax = Vector2.one;
        m_fillRects[ (int)Borders.Types.Right ].sizeDelta = Vector2.zero;

        // Top fill.
        m_fillRects[ (int)Borders.Types.Top ].anchorMin = topLeft;
        m_fillRects[ (int)Borders.Types.Top ].anchorMax = fillTopRight;
        m_fillRects[ (int)Borders.Types.Top ].sizeDelta = Vector2.zero;

        // Bottom fill.
        m_fillRects[ (int)Borders.Types.Bottom ].anchorMin = fillBottomLeft;
        // The bottom block runs from the container bottom up to the inner bottom edge, between the
        // two side blocks.
        m_fillRects[ (int)Borders.Types.Bottom ].anchorMax = bottomRight;
        m_fillRects[ (int)Borders.Types.Bottom ].sizeDelta = Vector2.zero;
    }

    private void SetupUIVisuals()
    {
        // Line setup.
        m_lineGroup.alpha = m_borders.LineAlpha;

        // Fill setup.
        m_fillGroup.alpha = m_borders.FillAlpha;
    }
}
