using UnityEngine;

/// <summary>
/// The loading scene's controller. It sets its content up for the scene that Global names next,
/// loads that scene in its place and stays over it until the new scene dismisses it; once the
/// content's transition has played out it removes itself.
/// </summary>
public class LoadingScreen : MonoBehaviour
{
	[SerializeField]
	private LoadingScreenContent m_content;

	[SerializeField]
	private AudioListener m_audioListener;

	private static LoadingScreen s_instance = null;

	private AsyncOperation m_loadOperation = null;

	public static LoadingScreen GetInstance()
	{
		return s_instance;
	}

	private void Awake()
	{
		s_instance = this;
		// Kept through the load of the next scene, which replaces the loading scene.
		DontDestroyOnLoad(gameObject);
	}

	private void Start()
	{
		DDNACampaignManager.GetInstance().OnEnterLoadingScreen();

		string strNextScene = Global.GetNextScene();
		if (strNextScene == Global.SCENE_FRONT_END)
		{
			m_content.SetUpForFrontEnd();
		}
		else
		{
			m_content.SetUpForLevel();
		}

		m_loadOperation = Global.LoadSceneAsync(strNextScene);
	}

	private void Update()
	{
		// The screen goes only once the new scene is in and has dismissed it, and the content's
		// transition has ended.
		if (m_loadOperation != null && m_loadOperation.isDone && m_content.IsFinished())
		{
			m_loadOperation = null;
			m_content.UnloadImage();
			Destroy(gameObject);
		}
	}

	private void OnDestroy()
	{
		if (s_instance == this)
		{
			s_instance = null;
		}
	}

	public LoadingScreenContent GetContent()
	{
		return m_content;
	}

	/// <summary>
	/// The loaded scene brings its own listener.
	/// </summary>
	public void DisableAudioListener()
	{
		if (m_audioListener != null)
		{
			m_audioListener.enabled = false;
		}
	}

	/// <summary>
	/// Without a continue state the content plays its transition off and the screen then goes;
	/// with one it waits on its continue buttons (see LoadingScreenContent.Dismiss).
	/// </summary>
	public void Dismiss(bool toContinueState)
	{
		m_content.Dismiss(toContinueState);
	}

	/// <summary>
	/// Moves the screen onto the main UI layer, so that the screens drawn there (the pre-mission
	/// screen) can show over it.
	/// </summary>
	public void SwitchToMainUILayer()
	{
		SceneUtil.SetLayerRecursive(gameObject, LayerMask.NameToLayer("UI - Main"));
	}
}
