/*
 * Takes a photo with a separate, normally disabled capture camera and keeps the result as a
 * Texture2D. DoCapture copies the pose of the front-end 3D camera, or of the AR camera when AR is
 * on, and enables the capture camera. OnPostRender then applies the alpha pass, gamma and, outside
 * AR, bloom, and hands the image to PTPhotoOverlayCapture. That step finishes on a later frame, so
 * Update polls for the texture and returns to Idle. SaveImage and GetCaptureAsJPG share one cached
 * JPEG encoding.
 */
using UnityEngine;
using UnityEngine.UI;

public class PTPhotoCapture : MonoBehaviour
{
	enum Phase
	{
		Idle,
		Render3D,
		RenderOverlay,
		Finalize,
	}

	private Texture2D m_capturedTexture;
	private RenderTexture m_renderTexture;
	private RenderTexture m_adjusted3d;
	private RenderTexture m_bloomRT0;
	private RenderTexture m_bloomRT1;

	public Material m_mtlSetAlpha;
	public PTPhotoOverlayCapture m_overlayCapture;
	public KnightPhotoOverlay m_knightPhotoOverlay;
	public PhotoModeAR m_photoModeAR;
	public UnityARCameraNearFar m_unityARCameraNearFar;

	[SerializeField]
	private Material m_clearMaterial;
	[SerializeField]
	private Material m_clearMaterialWideAspectRatio;
	private byte[] m_jpgBytes;
	private Camera m_captureCamera;
	private Material m_finalBlitMtl;
	private Material m_blurMtl;
	private Material m_thresholdMtl;
	private Material m_mtlAdjustGamma;

	private Phase m_phase = Phase.Idle;
	private int m_originalCullingMask;
	/// <summary>
	/// Inspector size saved in Awake, because AR captures overwrite m_width and m_height with the
	/// screen size; the defaults give 480x540.
	/// </summary>
	private int m_originalWidth = 4 * 120;
	private int m_originalHeight = 4 * 135;

	public int m_width = 4 * 120;
	public int m_height = 4 * 135;
	public float m_bloomThreshold = 0.35f;
	public float m_bloomBlurMultiplier = 1f;
	public float m_bloomDesaturate = 0.5f;
	public Color m_bloomTint = Color.white;
	public float m_gammaAdjust = 0.8f;

	public Texture2D GetCapturedTexture()
	{
		return m_capturedTexture;
	}

	public void Awake()
	{
		m_captureCamera = GetComponent<Camera>();
		m_captureCamera.enabled = false;
		m_thresholdMtl = new Material(Shader.Find("BravaDex/PostFX/BloomThreshold"));
		m_blurMtl = new Material(Shader.Find("BravaDex/PostFX/Blur"));
		m_finalBlitMtl = new Material(Shader.Find("BravaDex/PostFX/FinalPhotoBlit"));
		m_mtlAdjustGamma = new Material(Shader.Find("BravaDex/PostFX/AdjustGamma"));
		m_originalCullingMask = m_captureCamera.cullingMask;
		m_originalWidth = m_width;
		m_originalHeight = m_height;
	}

	public static string ScreenShotName()
	{
		return Application.persistentDataPath + "/PhotoCapture.jpg";
	}

	public void DoCapture(AspectRatioFitter aspectRationFitter = null)
	{
		Analytics.GetCastedInstance().RecordEvent_PhotoModePhotoTaken();

		var camera3d = FrontEnd.GetInstance().Get3DCamera();
		// Each branch sets every camera setting the other one changes, so nothing from an earlier
		// AR capture carries over.
		if (PhotoModeAR.GetArEnabled())
		{
			camera3d = m_photoModeAR.GetArCamera();
			m_captureCamera.cullingMask = camera3d.cullingMask;
			m_captureCamera.clearFlags = CameraClearFlags.Depth;
			m_width = Screen.width;
			m_height = Screen.height;
		}
		else
		{
			m_captureCamera.cullingMask = m_originalCullingMask;
			m_captureCamera.clearFlags = CameraClearFlags.SolidColor;
			m_width = m_originalWidth;
			m_height = m_originalHeight;
			m_captureCamera.ResetProjectionMatrix();
		}

		m_captureCamera.transform.position = camera3d.transform.position;
		m_captureCamera.transform.rotation = camera3d.transform.rotation;

		// OnPostRender clears the target, so each capture allocates a fresh HDR texture; the
		// branches differ only in MSAA, with 1 sample on High or above and 4 below.
		if (m_captureCamera.targetTexture == null)
		{
			if (PerformanceManager.GetPerformanceLevel() >= EPerformanceLevel.High)
			{
				m_renderTexture = new RenderTexture(m_width, m_height, 32, RenderTextureFormat.DefaultHDR);
				m_renderTexture.antiAliasing = 1;
			}
			else
			{
				m_renderTexture = new RenderTexture(m_width, m_height, 32, RenderTextureFormat.DefaultHDR);
				m_renderTexture.antiAliasing = 4;
			}
			m_captureCamera.targetTexture = m_renderTexture;
		}

		// Float division: 480/540 gives 0.889, where integer division would give 0.
		m_captureCamera.aspect = m_width / (float)m_height;
		if (aspectRationFitter != null)
		{
			aspectRationFitter.aspectRatio = m_captureCamera.aspect;
		}
		m_captureCamera.enabled = true;
		m_phase = Phase.Render3D;
	}

	public int GetCaptureWidth()
	{
		if (PhotoModeAR.GetArEnabled())
		{
			return Screen.width;
		}

		return m_originalWidth;
	}

	public int GetCaptureHeight()
	{
		if (PhotoModeAR.GetArEnabled())
		{
			return Screen.height;
		}

		return m_originalHeight;
	}

	public void OnPreRender()
	{
		PerformanceManager.SetQualityForPhotoMode(true);
	}

	public void OnPostRender()
	{
		// Disabling the camera first makes the capture a single-frame render; OnPreRender raised
		// quality only for this frame.
		m_captureCamera.enabled = false;

		PerformanceManager.SetQualityForPhotoMode(false);
		GL.PushMatrix();
		GL.LoadOrtho();
		// activate the first shader pass (in this case we know it is the only pass)
		m_mtlSetAlpha.SetPass(0);
		// draw a quad over whole screen
		GL.Begin(GL.QUADS);
		GL.Vertex3(0, 0, 0.1F);
		GL.Vertex3(1, 0, 0.1F);
		GL.Vertex3(1, 1, 0.1F);
		GL.Vertex3(0, 1, 0.1F);
		GL.End();
		GL.PopMatrix();

		// A copy left over from a capture whose overlay never completed is destroyed before it is
		// replaced.
		if (m_adjusted3d != null)
			Destroy(m_adjusted3d);
		var adjusted3d = new RenderTexture(m_width, m_height, 32, RenderTextureFormat.DefaultHDR);
		m_adjusted3d = adjusted3d;
		Graphics.SetRenderTarget(adjusted3d);
		// Sends the reciprocal: the default 0.8 gives 1.25.
		m_mtlAdjustGamma.SetFloat("_OneOverGamma", 1.0f / m_gammaAdjust);
		Graphics.Blit(m_renderTexture, adjusted3d, m_mtlAdjustGamma);

		if (!PhotoModeAR.GetArEnabled())
		{
			RenderBloom(m_renderTexture, adjusted3d);
		}

		// The overlay reads adjusted3d back on a later render, so it stays alive until Update
		// collects the texture.
		m_overlayCapture.RenderOverlay(adjusted3d, m_captureCamera.aspect);
		m_phase = Phase.RenderOverlay;

		m_jpgBytes = null;

		// release stuff
		m_captureCamera.targetTexture = null;
		Destroy(m_renderTexture);
		m_renderTexture = null;
	}

	/// <summary>
	/// CheckForOutput hands the texture over only once, so it is stored straight away.
	/// </summary>
	void Update()
	{
		if (m_phase == Phase.RenderOverlay)
		{
			var t = m_overlayCapture.CheckForOutput();
			if (t != null)
			{
				m_capturedTexture = t;
				Destroy(m_adjusted3d);
				m_adjusted3d = null;
				m_phase = Phase.Idle;
			}
		}
	}

	void RenderBloom(RenderTexture source, RenderTexture finalDest)
	{
		const float kBloomDefocus = 2.5f;
		const int kBloomPasses = 4;

		// Half of 480x540 is 240x270. The bloom targets are created only when null, so they keep
		// their first size until Discard clears them.
		int width = m_width / 2;
		int height = m_height / 2;

		if (m_bloomRT0 == null)
			m_bloomRT0 = new RenderTexture(width, height, 32, RenderTextureFormat.DefaultHDR);
		if (m_bloomRT1 == null)
			m_bloomRT1 = new RenderTexture(width, height, 32, RenderTextureFormat.DefaultHDR);

		// With a screen 1080 pixels wide and width 240, ofsX = 0.25 * 4.5 / 240 ≈ 0.0047.
		float ofsX = 0.25f * (Screen.width / (float)width) * (1f / width);
		float ofsY = 0.25f * (Screen.height / (float)height) * (1f / height);
		m_thresholdMtl.SetVector("_SampleOfs", new Vector4(ofsX, ofsY, 0, 0));
		m_thresholdMtl.SetFloat("_Threshold", m_bloomThreshold);
		m_bloomRT0.DiscardContents();
		Graphics.Blit(source, m_bloomRT0, m_thresholdMtl);

		// Blur it
		float ofsLocal = kBloomDefocus;
		var ofs1 = new Vector4(ofsLocal * 1f / width, 0, 0, 0);
		var ofs2 = new Vector4(0, ofsLocal * 1f / height, 0, 0);

		// Divided by 6 for four passes, so the default multiplier of 1 sends about 0.167.
		m_blurMtl.SetFloat("_Multiplier", m_bloomBlurMultiplier / (kBloomPasses * 1.5f));
		m_blurMtl.SetFloat("_Desaturate", m_bloomDesaturate);
		m_blurMtl.SetColor("_Tint", m_bloomTint);

		for (int i = 0; i < kBloomPasses; i++)
		{
			m_bloomRT1.DiscardContents();
			m_blurMtl.SetVector("_SampleOfs", ofs1);
			Graphics.Blit(m_bloomRT0, m_bloomRT1, m_blurMtl, 0);
			m_bloomRT0.DiscardContents();
			m_blurMtl.SetVector("_SampleOfs", ofs2);
			// Each pass blurs horizontally into RT1 and then vertically back into RT0, so the
			// result ends in RT0; only the last vertical pass uses shader pass 1.
			Graphics.Blit(m_bloomRT1, m_bloomRT0, m_blurMtl, i == kBloomPasses - 1 ? 1 : 0);
		}

		Graphics.Blit(m_bloomRT0, finalDest, m_finalBlitMtl);
	}

	/// <summary>
	/// Going to Idle stops Update polling; the released bloom targets are recreated at the next
	/// capture's size.
	/// </summary>
	public void Discard()
	{
		m_phase = Phase.Idle;
		m_captureCamera.targetTexture = null;
		if (m_renderTexture != null)
		{
			m_renderTexture.Release();
			m_renderTexture = null;
		}
		if (m_bloomRT0)
		{
			m_bloomRT0.Release();
			m_bloomRT0 = null;
		}
		if (m_bloomRT1)
		{
			m_bloomRT1.Release();
			m_bloomRT1 = null;
		}
		m_capturedTexture = null;
		m_jpgBytes = null;
	}

	/// <summary>
	/// Needs a finished capture, because m_capturedTexture is null until Update receives it and
	/// again after Discard. Encodes at quality 90 only once, and deletes any existing file at the
	/// fixed path before writing.
	/// </summary>
	public string SaveImage()
	{
		if (m_jpgBytes == null)
		{
			m_jpgBytes = m_capturedTexture.EncodeToJPG(90);
		}

		string fileName = PTPhotoCapture.ScreenShotName();
		if (System.IO.File.Exists(fileName))
		{
			System.IO.File.Delete(fileName);
		}
		System.IO.File.WriteAllBytes(fileName, m_jpgBytes);
		return fileName;
	}

	/// <summary>
	/// Shares the cache with SaveImage, so each capture is encoded at most once.
	/// </summary>
	public byte[] GetCaptureAsJPG()
	{
		if (m_jpgBytes == null)
		{
			m_jpgBytes = m_capturedTexture.EncodeToJPG(90);
		}
		return m_jpgBytes;
	}

	public string GetFilename()
	{
		return PTPhotoCapture.ScreenShotName();
	}

	public KnightPhotoOverlay GetOverlay()
	{
		return m_knightPhotoOverlay;
	}

	public PhotoModeAR GetPhotoModeAR()
	{
		return m_photoModeAR;
	}
}
