using UnityEngine;

/// <summary>
/// The banner shown across the game when a mission ends: success or failure, each with its own
/// multiplayer version.
/// </summary>
public class InGameUIBanners : MonoBehaviour
{
	public enum BannerMode
	{
		Off,
		Success,
		Failure
	}

	[SerializeField]
	private GameObject m_successBanner;

	[SerializeField]
	private GameObject m_failureBanner;

	[SerializeField]
	private GameObject m_multiplayerSuccessBanner;

	[SerializeField]
	private GameObject m_multiplayerFailureBanner;

	private static InGameUIBanners s_instance = null;

	public static InGameUIBanners GetInstance()
	{
		return s_instance;
	}

	private void Awake()
	{
		s_instance = this;
		SetBannerMode(BannerMode.Off);
	}

	private void OnDestroy()
	{
		if (s_instance == this)
		{
			s_instance = null;
		}
	}

	/// <summary>
	/// Shows the one banner for the mode, or none for Off.
	/// </summary>
	public void SetBannerMode(BannerMode mode, bool multiplayer = false)
	{
		m_successBanner.SetActive(mode == BannerMode.Success && !multiplayer);
		m_failureBanner.SetActive(mode == BannerMode.Failure && !multiplayer);
		m_multiplayerSuccessBanner.SetActive(mode == BannerMode.Success && multiplayer);
		m_multiplayerFailureBanner.SetActive(mode == BannerMode.Failure && multiplayer);
	}
}
