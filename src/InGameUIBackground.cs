using UnityEngine;

/// <summary>
/// The backdrop that darkens the game behind the in-game menus. It fades in real time, since the
/// game is paused while it shows, and hides its object once faded out.
/// </summary>
public class InGameUIBackground : MonoBehaviour
{
	[SerializeField]
	private CanvasGroup m_canvasGroup;

	[SerializeField]
	private float m_fadeTime = 0.25f;

	private static InGameUIBackground s_instance = null;

	/// <summary>
	/// 1 fades in, -1 fades out, 0 holds.
	/// </summary>
	private float m_fadeDirection = 0.0f;

	public static InGameUIBackground GetInstance()
	{
		return s_instance;
	}

	private void Awake()
	{
		s_instance = this;
		Reset();
	}

	private void OnDestroy()
	{
		if (s_instance == this)
		{
			s_instance = null;
		}
	}

	private void Update()
	{
		if (m_fadeDirection == 0.0f)
		{
			return;
		}

		float alpha = m_canvasGroup.alpha + m_fadeDirection * RealTime.deltaTime / Mathf.Max(m_fadeTime, 0.001f);
		m_canvasGroup.alpha = Mathf.Clamp01(alpha);
		if (m_canvasGroup.alpha >= 1.0f && m_fadeDirection > 0.0f)
		{
			m_fadeDirection = 0.0f;
		}
		else if (m_canvasGroup.alpha <= 0.0f && m_fadeDirection < 0.0f)
		{
			Reset();
		}
	}

	/// <summary>
	/// Hidden at once.
	/// </summary>
	public void Reset()
	{
		m_fadeDirection = 0.0f;
		m_canvasGroup.alpha = 0.0f;
		m_canvasGroup.gameObject.SetActive(false);
	}

	public void ShowImmediately()
	{
		m_fadeDirection = 0.0f;
		m_canvasGroup.gameObject.SetActive(true);
		m_canvasGroup.alpha = 1.0f;
	}

	public void FadeIn()
	{
		m_canvasGroup.gameObject.SetActive(true);
		m_fadeDirection = 1.0f;
	}

	public void FadeOut()
	{
		m_fadeDirection = -1.0f;
	}
}
