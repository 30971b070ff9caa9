/*
 * Captures the source cameras into an offscreen texture, blurs it, and fades a quad showing the
 * result in or out. This only happens when Global.IsUnityPro is true. FadeIn renders a fresh
 * capture and starts raising the quad's alpha. Update moves the fade amount, shows or hides the
 * quad, and turns the source cameras off once the amount reaches 1, so the still blurred image
 * stands in for live rendering. FadeOut lowers it again, and Reset restores the cameras at once.
 */
using UnityEngine;

public class ScreenBlur : MonoBehaviour
{
    /// <summary>
    /// Size of both render textures, read only in Awake, so later changes have no effect.
    /// </summary>
    public int Width = 256;
    public int Height = 256;

    public enum Direction
    {
        In, Out
    };

    public Camera[] SourceCameras;
    public Camera BlurCamera;
    public Material BlurMtl;
    public Material OutputMtl;

    protected RenderTexture m_CaptureRT;
    protected RenderTexture m_TempRT;

    protected Rect m_CaptureRect = new Rect(0, 0, 1, 1);

    /// <summary>
    /// Fade amount runs from 0 to 1 and is used as the quad's alpha. A rate of zero means no fade
    /// is in progress.
    /// </summary>
    protected float m_fFadeAmount;
    protected float m_fFadeRate;
    protected Direction m_eFadeDir = Direction.Out;

    public void Awake()
    {
        if (Global.IsUnityPro())
        {
            m_CaptureRT = new RenderTexture(Width, Height, 0, RenderTextureFormat.Default, RenderTextureReadWrite.Default);
            m_TempRT = new RenderTexture(Width, Height, 0, RenderTextureFormat.Default, RenderTextureReadWrite.Default);
            OutputMtl.SetTexture("_MainTex", m_CaptureRT);
        }
        // The blur camera stays disabled and renders only when Render calls it explicitly.
        BlurCamera.enabled = false;
        GetComponent<Renderer>().enabled = false;
    }

    public void Update()
    {
        float fTimeStep = RealTime.deltaTime;
        if (gameObject.activeInHierarchy)
        {
            // Set up the scale to ensure the quad fills the screen
            float aspectRatio = (float)Screen.width / (float)Screen.height;
            Vector3 quadScale = transform.localScale;
            // Width follows the screen aspect; at 1920x1080 with a y scale of 2, x becomes about
            // 3.56.
            quadScale.x = quadScale.y * aspectRatio;
            transform.localScale = quadScale;
        }
        // At a rate of 2, a full fade takes half a second of RealTime.deltaTime.
        if (m_fFadeRate > 0.0f)
        {
            if (m_eFadeDir == Direction.In)
            {
                m_fFadeAmount += fTimeStep * m_fFadeRate;
                if (m_fFadeAmount >= 1.0f)
                {
                    m_fFadeAmount = 1.0f;
                    m_fFadeRate = 0;
                }
            }
            else
            {
                m_fFadeAmount -= fTimeStep * m_fFadeRate;
                if (m_fFadeAmount <= 0.0f)
                {
                    m_fFadeAmount = 0.0f;
                    m_fFadeRate = 0;
                }
            }

            bool active = m_fFadeAmount > 0.0f;
            if (GetComponent<Renderer>().enabled != active)
            {
                GetComponent<Renderer>().enabled = (m_fFadeAmount > 0.0f);
            }

            // Source cameras turn off only when the amount reaches 1 exactly; any partial fade
            // keeps them rendering behind the quad.
            bool enableCameras = (m_fFadeAmount < 1.0f);
            for (int i = 0; i < SourceCameras.Length; ++i)
            {
                if (SourceCameras[i] != null)
                {
                    SourceCameras[i].enabled = enableCameras;
                }
            }

            if (active)
            {
                Color c = GetComponent<Renderer>().material.color;
                c.a = m_fFadeAmount;
                GetComponent<Renderer>().material.color = c;
            }
        }
    }

    public void Render()
    {
        if (Global.IsUnityPro())
        {
            for (int i = 0; i < SourceCameras.Length; ++i)
            {
                Camera cachedCamera = SourceCameras[i];
                if (cachedCamera != null)
                {
                    // Copy camera parameters
                    BlurCamera.transform.position = cachedCamera.transform.position;
                    BlurCamera.transform.rotation = cachedCamera.transform.rotation;
                    BlurCamera.rect = m_CaptureRect;
                    BlurCamera.CopyFrom(cachedCamera);

                    // Only the first camera is forced to clear, so the old capture is wiped and
                    // later cameras draw over it.
                    if (i == 0)
                    {
                        // Clear target colour and depth
                        if (BlurCamera.clearFlags == CameraClearFlags.Depth || BlurCamera.clearFlags == CameraClearFlags.Nothing)
                        {
                            BlurCamera.clearFlags = CameraClearFlags.SolidColor;
                        }
                    }
                    
                    // The aspect is read before the square target texture is assigned and written
                    // back afterwards.
                    float fSaveAspect = BlurCamera.aspect;
                    
                    BlurCamera.targetTexture = m_CaptureRT;
                    RenderTexture.active = m_CaptureRT;
                    BlurCamera.aspect = fSaveAspect;
                    BlurCamera.Render();    // This is an inplicit blit operation
                }
            }

            // Blur with vertical pass
            for (int j = 0; j < 3; ++j)
            {
                m_TempRT.DiscardContents();
                Graphics.Blit(m_CaptureRT, m_TempRT, BlurMtl, 0);
                // Blur with Horizontal pass
                m_CaptureRT.DiscardContents();
                Graphics.Blit(m_TempRT, m_CaptureRT, BlurMtl, 1);
            }
        }
    }

    public void FadeIn()
    {
        // Renders first, so the quad shows a current capture before the cameras are switched off.
        Render();

        m_eFadeDir = Direction.In;
        m_fFadeRate = 2.0f;
    }

    public void FadeOut()
    {
        // No new capture is taken; the cameras come back as soon as the amount drops below 1.
        m_eFadeDir = Direction.Out;
        m_fFadeRate = 2.0f;
    }

    public bool IsVisible()
    {
        return m_fFadeAmount > 0.0f;
    }

    public void Reset()
    {
        // Cameras are re-enabled only if a fade had started, then the quad is hidden immediately.
        if (m_fFadeAmount > 0.0f)
        {
            foreach (var camera in SourceCameras)
            {
                if (camera != null)
                {
                    camera.enabled = true;
                }
            }
        }
        m_fFadeRate = 0.0f;
        m_fFadeAmount = 0.0f;
        GetComponent<Renderer>().enabled = false;
    }
}
