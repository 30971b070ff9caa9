/*
 * Abstract base for a tooltip trigger placed on a Button. At Start it instantiates a
 * PTUIToolTipLayout, either the assigned prefab or one loaded from Resources, and parents it under
 * this object at zero local position. It can optionally give the tooltip its own overriding
 * Canvas, then passes the inspector settings to the layout in SetupVisuals. Subclasses override
 * SetupVisuals to supply the text, and Enable and Disable pass through to the layout once it
 * exists.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent( typeof (Button) )]
public abstract class PTUIToolTipNew : MonoBehaviour
{
    [Tooltip("Leave as '-1' for a decent default.")]
    [SerializeField]
    private float m_textWidth = -1;
    
    [Tooltip("Choose a visual prefab. Or leave empty to use the default.")]
    [SerializeField]
    private PTUIToolTipLayout m_prefabOrNone;
    
    [SerializeField]
    private PTUIToolTipLayout.ExpansionTypes m_expansion;
    
    [SerializeField]
    private PTUIToolTipLayout.AnchorTypes m_anchor;
    
    [Range(0f, 1f)]
    [Tooltip("Slides the tooltip laterally, leaving the 'arrow' where it is.")]
    [SerializeField]
    private float m_slide = 0.5f;
    
    [SerializeField]
    private Vector2 m_positionOffset;

    [Tooltip("Use for sorting. Tooltip will be parented to this object after its position and size have been set up relative to the 'main' object.")]
    [SerializeField]
    private RectTransform m_placeOnObject;

    [Tooltip("Generally we'll want to put the tooltip on its own canvas, but for some reason in some scenes (and possibly if the tooltip is parented by a mask) tooltips on Canvases can disappear. Untick this to use regular GameObject sort ordering (in conjunction with 'PlaceOnObject' below.")]
    [SerializeField]
    private bool m_sortUsingCanvas = true;
    
    private Button m_triggerButton;
    
    protected PTUIToolTipLayout m_createdTooltip;

    private const string c_defaultPrefabPath = "Prefabs/UIComponents/StandardTooltip";
    
    protected virtual void Start()
    {
        // When no prefab is assigned, the one at c_defaultPrefabPath is loaded from Resources.
        if (m_prefabOrNone == null)
            m_prefabOrNone = Resources.Load<PTUIToolTipLayout>( c_defaultPrefabPath );
        
            
        
        m_triggerButton = GetComponent<Button>();
        
        m_createdTooltip = GameObject.Instantiate(m_prefabOrNone);
        
        var t = m_createdTooltip.transform;
        // Because the second argument is false, the instance keeps its prefab-local transform
        // values under this object instead of keeping its world position.
        t.transform.SetParent(transform, false);
        t.transform.localPosition = Vector3.zero;
        
        if (m_sortUsingCanvas)
        {
            var myCanv = m_createdTooltip.GetComponent<Canvas>();
            
            if (myCanv == null)
            {
                myCanv = m_createdTooltip.gameObject.AddComponent<Canvas>();
            }
            
            if (myCanv != null)
            {
                // overrideSorting with order 20 draws the tooltip by its own sorting order rather
                // than its place in the parent canvas.
                myCanv.overrideSorting = true;
                myCanv.sortingOrder = 20;
                myCanv.additionalShaderChannels = AdditionalCanvasShaderChannels.Normal | AdditionalCanvasShaderChannels.Tangent | AdditionalCanvasShaderChannels.TexCoord1 | AdditionalCanvasShaderChannels.TexCoord2;
            }
            
            // If we are not on the root canvas, we want to change our 'layer' to the parent's so we can be correctly affected by Camera options.
            if (myCanv.isRootCanvas == false)
            {
                Canvas parentCanv = null;
                var searchForCanv = transform;
                // Walks up from this object, at most 101 levels, and stops at the first Canvas
                // found. That canvas's layer is copied so the tooltip is drawn by the same camera
                // settings.
                for (int i = 0; i <= 100; i++)
                {
                    parentCanv = searchForCanv.GetComponent<Canvas>();
                    if (parentCanv != null)
                        break;
                    else
                        searchForCanv = searchForCanv.parent;
                }
                
                if (parentCanv != null)
                {
                    myCanv.gameObject.layer = parentCanv.gameObject.layer;
                }
            }
        }
        
        SetupVisuals();
    }

    public virtual void Enable()
    {
        // The tooltip exists only after Start, so calls made before that do nothing.
        if (m_createdTooltip != null)
            m_createdTooltip.Enable();
    }

    public virtual void Disable()
    {
        if (m_createdTooltip != null)
            m_createdTooltip.Disable();
    }
    
    protected virtual void SetupVisuals()
    {
        // This object's transform is passed as the trigger rect, which the tooltip returns to
        // after hiding. m_placeOnObject becomes the holder it is moved under after layout.
        m_createdTooltip.Initialise(m_expansion, m_anchor, m_slide, m_positionOffset, m_triggerButton, m_textWidth, transform, m_placeOnObject);
    }
}
