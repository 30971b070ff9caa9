/*
 * Drives a blur effect for one layer, fetched from Global by m_layer, through this component's
 * OnRenderImage. EnableProcessing switches the component and the effect together. GetTexture
 * returns the effect's output only while processing is on.
 */
using UnityEngine;

public class ScreenBlur2 : MonoBehaviour
{
    #region Enums

    public enum EBlurLayer
    {
        UI,
        Game
    }

    #endregion Enums

    #region Variables

    public EBlurLayer m_layer;

    bool m_doProcess;
    bool m_oneShot;

    #endregion Variables

    #region Methods

    void Awake()
    {
        enabled = false;
        m_doProcess = false;
    }

    public void EnableProcessing(bool process, bool oneshot = false)
    {
        enabled = process;
        m_doProcess = process;
        m_oneShot = oneshot;
        Global.GetBlurEffect(m_layer).Enable( process );
    }
    
    void OnRenderImage(RenderTexture src, RenderTexture dest) 
    {
        if( m_doProcess )
        {
            Global.GetBlurEffect(m_layer).Process(src, dest);
			
            // One-shot mode processes a single frame and then turns itself off, after which
            // GetTexture returns null.
            if( m_oneShot )
            {
                m_doProcess = false;
                enabled = false;
            }
        }
    }

    public Texture GetTexture()
    {
        if(m_doProcess)
        {
            return Global.GetBlurEffect(m_layer).GetOutputTexture();
        }

        return null;
    }

    #endregion Methods
}
