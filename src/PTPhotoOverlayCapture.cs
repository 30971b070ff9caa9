/*
 * Draws overlay objects with a second camera onto an already-rendered photo texture and reads the
 * result back. RenderOverlay points the camera at the texture and activates it. OnPostRender
 * copies the pixels and switches everything off. CheckForOutput then returns the result once.
 */
using UnityEngine;

public class PTPhotoOverlayCapture : MonoBehaviour
{
	public GameObject m_overlayRoot;

	Camera m_camera;
	bool m_isDone;
	Texture2D m_capturedTexture;
	int m_width;
	int m_height;


	void Awake()
	{
		m_camera = GetComponent<Camera>();
		gameObject.SetActive(false);
		m_overlayRoot.SetActive(false);
	}

	public void RenderOverlay(RenderTexture rt, float aspect)
	{
		m_width = rt.width;
		m_height = rt.height;
		m_camera.targetTexture = rt;
		m_camera.aspect = aspect;
		gameObject.SetActive(true);
		m_overlayRoot.SetActive(true);

		SceneUtil.ForciblyRefreshTextMeshProRecursive(m_overlayRoot.transform);
	}

	public void OnPostRender()
	{
		// ReadPixels copies from the texture the camera just drew into; RGB24 drops alpha.
		m_capturedTexture = new Texture2D(m_width, m_height, TextureFormat.RGB24, false);
		m_capturedTexture.ReadPixels(new Rect(0, 0, m_width, m_height), 0, 0, false);
		m_capturedTexture.Apply();
		m_isDone = true;
		gameObject.SetActive(false);
        m_overlayRoot.SetActive(false);
        m_camera.targetTexture = null;
	}

	public Texture2D CheckForOutput()
	{
		if (m_isDone)
		{
			var tex = m_capturedTexture;
			m_capturedTexture.wrapMode = TextureWrapMode.Clamp;
			m_capturedTexture = null;
			m_isDone = false;
			return tex;
		}
		return null;
	}
}
