/*
 * Fades a full-screen black quad. Direction.Out drives the amount from 0 to 1 (opaque black), and
 * Direction.In drives it from 1 to 0. StartScreenFade sets the starting end and rate, then calls
 * Process with zero time to apply the state at once. After that, Update advances it each frame. A
 * loading indicator can be shown on fade out; it follows the same alpha and is hidden when a fade
 * in reaches 0. The FE3D quad is separate and set directly.
 */
using UnityEngine;

public class ScreenFades : MonoBehaviour
{
    public enum Direction
    {
        In,
        Out
    }

    public enum Style
    {
        Default,
        FadeToBlack
    }

    public GameObject m_StandardFadeQuad;
    public GameObject m_FE3DFadeQuad;

    public GameObject m_LoadingIndicatorRoot;
    public CanvasGroup m_LoadingIndicatorCanvasGroup;

    float m_fFadeAmount;
    float m_fFadeRate;
    Direction m_eFadeDir;
    Style m_eFadeStyle;
    Renderer m_standardFadeQuadRenderer;
    Renderer m_FE3DFadeQuadRenderer;

    bool m_showLoadingIndicator;

    void Awake()
    {
        m_FE3DFadeQuad.SetActive(false);
        m_StandardFadeQuad.SetActive( false );

        m_fFadeAmount = 0.0f;
        m_fFadeRate = 0.0f;
        m_eFadeDir = Direction.Out;
        m_eFadeStyle = Style.Default;
        m_standardFadeQuadRenderer = m_StandardFadeQuad.GetComponent<Renderer>();
        // A sorting order of 255 draws the fade quad above renderers with lower orders in its
        // sorting layer.
        m_standardFadeQuadRenderer.sortingOrder = 255;
        m_FE3DFadeQuadRenderer = m_FE3DFadeQuad.GetComponent<Renderer>();
    }

    void Update()
    {
        Process( RealTime.deltaTime );
    }

    void Process(float fTimeStep)
    {
        // A long frame cannot jump the fade: 0.5 seconds at rate 2 advances 0.2, not 1.
        fTimeStep = Mathf.Clamp( fTimeStep, 0, 0.1f );
        if( m_fFadeRate > 0.0f )
        {
            if( m_eFadeDir == Direction.Out )
            {
                m_fFadeAmount += fTimeStep * m_fFadeRate;
                if( m_fFadeAmount >= 1.0f )
                {
                    m_fFadeAmount = 1.0f;
                    m_fFadeRate = 0.0f;
                }
            }
            else
            {
                m_fFadeAmount -= fTimeStep * m_fFadeRate;
                if( m_fFadeAmount <= 0.0f )
                {
                    m_fFadeAmount = 0.0f;
                    m_fFadeRate = 0.0f;

                    m_LoadingIndicatorRoot.SetActive( false );
                }
            }

            bool active = (m_fFadeAmount > 0.0f);
            if( m_StandardFadeQuad.activeSelf != active )
            {
                m_StandardFadeQuad.SetActive( active );
            }
            if( active )
            {
                Color c = new Color( 0.0f, 0.0f, 0.0f, m_fFadeAmount );
                m_standardFadeQuadRenderer.material.color = c;

                m_LoadingIndicatorCanvasGroup.alpha = m_fFadeAmount;
            }
        }
    }

    public void StartScreenFade(Direction eDir, Style eStyle, float fadeRate, bool showLoadingIndicator = false)
    {
        // Default is recorded as FadeToBlack; any other style is kept as given.
        if( eStyle == Style.Default )
        {
            m_eFadeStyle = Style.FadeToBlack;
            m_fFadeRate = fadeRate;
        }
        else
        {
            m_eFadeStyle = eStyle;
            m_fFadeRate = fadeRate;
        }

        m_eFadeDir = eDir;

        if( eDir == Direction.Out )
        {
            m_showLoadingIndicator = showLoadingIndicator;
            m_LoadingIndicatorRoot.SetActive( m_showLoadingIndicator );
        }

        // The fade always starts from its far end regardless of the current amount, so a fade in
        // first snaps to full black.
        if( eDir == Direction.In )
        {
            m_fFadeAmount = 1.0f;
        }
        else
        {
            m_fFadeAmount = 0.0f;
        }

        // With a fadeRate of 0, Process does nothing and the quad keeps its previous state.
        Process( 0.0f );
    }

    public void ForceToFadedOut(Style eStyle)
    {
        // Force screen fade
        StartScreenFade( Direction.Out, eStyle, 2, false );
        // Forcing the amount to 1 makes the following Process hit the completion branch. That
        // zeroes the rate and leaves the screen black with no fade active.
        m_fFadeAmount = 1.0f;
        Process( 0.0f );
    }

    public bool IsScreenFadeActive()
    {
        return m_fFadeRate != 0.0f;
    }

    public bool IsScreenFadedOut()
    {
        // True for any partial fade, not only full black.
        return m_fFadeAmount > 0.0f;
    }

    public void SetFE3DFadeState( float alpha )
    {
        // Any alpha at or below zero hides the FE3D quad; this is independent of the main fade.
        if( alpha > 0.0f )
        {
            Color c = new Color( 0.0f, 0.0f, 0.0f, alpha );
            m_FE3DFadeQuadRenderer.material.color = c;

            if( !m_FE3DFadeQuad.activeSelf )
            {
                m_FE3DFadeQuad.SetActive( true );
            }
        }
        else
        {
            if( m_FE3DFadeQuad.activeSelf )
            {
                m_FE3DFadeQuad.SetActive( false );
            }
        }
    }
}
