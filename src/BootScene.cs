/*
 * Drives start-up as a state machine that advances at most one step per frame in Update. Awake
 * prepares text, the loading spinner, server settings and analytics. The frames then wait a
 * little, fade in the splash and start core systems and global data. Next they wait for cloud
 * sign-in to set up the player's wargear and load the UI screen groups. After the splash time has
 * elapsed, they fade to black and either begin the prologue or load the front-end scene, holding
 * its activation until the fade ends. OnCloudFileLoaded lets outside code release the WaitForInit
 * state.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using System.Collections.Generic;
using System.IO;


public class BootScene : MonoBehaviour 
{
	/// <summary>
	/// Set in Awake and cleared just before the prologue level loads, so GetInstance returns null
	/// after that point.
	/// </summary>
	private static BootScene s_Instance = null;

	enum EState
	{
		PreSplash,
		ShowSplash,
		StartUp,
		StartServerCheck,
		WaitForServerCheck,
		FetchingUpdatedFiles,
		LoadGlobalScene,
		WaitForInit,
		InitCustomization,
		LoadUIScenes,
		WaitSplash,
		FadeOut,
		LoadFE,
		FinishedLoadingFE,
		GotoPrePrologue
	}
	
	public GameObject m_BootSceneRoot;

	public CanvasGroup SplashScreenGroup1;
	public Text BuildInfo;
	public Transform LoadingSpinnerPosition;
	public GameObject LoadingSpinnerPrefab;

	public GameObject m_KnightRoot;

	/// <summary>
	/// Measured in seconds of level time from the moment the splash finishes fading in.
	/// </summary>
	public float Splash1Duration = 1.5f;

	public PTUIDialogDefinition m_NoInternetDialog;

	EState m_eState = EState.PreSplash;
	float m_fSplashFade = 0;
	float m_fSplash1Time = 0;
	int m_iPreSplashFrames = 0;
	bool m_goingToPrePrologue;
	AtBootServerUpdateChecker m_cServerUpdateChecker = null;
	AsyncOperation m_AsyncOp = null;

	/// <summary>
	/// Unity holds AsyncOperation.progress at 0.9 while allowSceneActivation is false, so reaching
	/// this value means loading has finished.
	/// </summary>
	const float s_fMagicProgressValue = 0.9f;

	void Awake()
	{  
        s_Instance = this;
		SplashScreenGroup1.alpha = 0;

		GameText.Initialise();

		GameObject loadingSpinner = Instantiate(LoadingSpinnerPrefab, LoadingSpinnerPosition.position, Quaternion.identity);
		loadingSpinner.transform.SetParent(LoadingSpinnerPosition, true);
		loadingSpinner.transform.localScale = Vector3.one;

		// start up server settings early, before the server check and watermark systems
		InitialiseServerSettings();

        Analytics.CreateInstance();
        Analytics.GetCastedInstance().Init();

		// The splash fade is driven by Time.deltaTime, which is 0 at a time scale of 0, so without
		// this the boot sequence would stall in ShowSplash.
		if(Time.timeScale == 0)
		{
			Time.timeScale = 1;
		}
	}

	void InitialiseServerSettings()
	{
		bool currentPreviewValue = GameSparksSettings.PreviewBuild;

		ServerSettingsInterface.Init( currentPreviewValue );
	}

	void StartUp()
	{
		PTCrashLogger.Init();
		PTAdvertising.Init(string.Empty);

		PhotoModeAR.RemoveItemIfRequired();
	}

	void Update()
	{
		float fElapsedTime = Time.deltaTime;

		switch (m_eState)
		{
		case EState.PreSplash:
			// OK, need to wait a few frames for the screen to resolve

			m_iPreSplashFrames++;
			// PerformanceManager starts on the second frame, and the splash begins only after the
			// fifth.
			if (m_iPreSplashFrames == 2)
			{
				PerformanceManager.Init();
			}

			if (m_iPreSplashFrames > 4)
			{
				// The build info label appears only when watermark text is set, and the build date
				// is then appended.
				bool ShowBuildInfo = !string.IsNullOrEmpty(PTSettings.GetInstance().WatermarkText); 
				if( ShowBuildInfo )
				{
					BuildInfo.text = PTSettings.GetInstance().WatermarkText;
					BuildInfo.text += "\nBuilt: "+PTSettings.GetInstance().BuildDate;
				}

				BuildInfo.gameObject.SetActive( ShowBuildInfo );

				m_eState = EState.ShowSplash;
			}
			break;

		case EState.ShowSplash:
			//FADE IN SPLASH 1
			if (m_fSplashFade < 1.0f)
			{
				// At twice the elapsed time per frame, the alpha goes from 0 to 1 in about 0.5
				// seconds.
				m_fSplashFade = Mathf.Min(1.0f, m_fSplashFade + fElapsedTime * 2f);
				SplashScreenGroup1.alpha = m_fSplashFade;
			} 
			else 
			{
				// Marks the start of the splash timer that WaitSplash checks.
				m_fSplash1Time = Time.timeSinceLevelLoad;
				m_eState = EState.StartUp;
			}
			break;
		case EState.StartServerCheck:
			{
				ServerFileLocalCacheManager.Create();

				m_cServerUpdateChecker = AtBootServerUpdateChecker.Create( m_BootSceneRoot );
				
				// If the settings fetch cannot start, start-up continues without checking the
				// server.
				if( m_cServerUpdateChecker.AsyncFetchServerSettings() )
				{
					m_eState = EState.WaitForServerCheck;
				}
				else
				{
					m_eState = EState.StartUp;
				}
			}
			break;
		case EState.WaitForServerCheck:
			{
				// Polled every frame until the settings arrive. Only outdated local files trigger
				// a download.
				if( m_cServerUpdateChecker.HasFetchedServerSettings() )
				{
					if( m_cServerUpdateChecker.LocalFilesRequireUpdating() )
					{
						m_cServerUpdateChecker.AsyncBeginUpdatingRequiredLocalFilesFromServer();// spawn routine to check required updates

						m_eState = EState.FetchingUpdatedFiles;
					}
					else
					{
						m_eState = EState.StartUp;
					}
				}
			}
			break;	
		case EState.FetchingUpdatedFiles:
			{
				if( m_cServerUpdateChecker.IsStillUpdatingRequiredLocalFilesFromServer() == false )
				{
					m_eState = EState.StartUp;
				}
			}
			break;	
		// Runs exactly once and then moves straight on to loading global data.
		case EState.StartUp:
			StartUp(); 
			m_eState = EState.LoadGlobalScene;

			break;

		case EState.LoadGlobalScene:
			// global data loading
			GameData.GetInstance();
			if (PTStoreManager.GetInstance() != null)
			{
				PTStoreManager.GetInstance().RefreshStoreReceipt();
			}
			Global.Init();
			
			m_eState = EState.InitCustomization;
			
			break;

		case EState.WaitForInit:
			break;

		case EState.InitCustomization:
			// Polled every frame, so boot waits here for as long as cloud sign-in has not
			// happened.
			if (PTCloudFile.IsSignedIn)
			{
				// load customisation
				WargearManagers.Get(KnightInstance.Player).Init(GameData.GetInstance().GetMainKnightState(), m_KnightRoot, null, false);
				
				m_eState = EState.LoadUIScenes;
			}
			break;

		case EState.LoadUIScenes:

			bool uiLoaded = false;

			// A player whose prologue is not done also needs the mission UI, so 2 screen groups
			// are loaded instead of 1.
			m_goingToPrePrologue = !GameData.GetInstance().IsPrologueDone();

			if (m_goingToPrePrologue)
			{
				// load front end and mission UI
				uiLoaded = PTUIScreenManager.LoadScreenGroups(2, true);
			}
			else
			{
				// just front end UI
				uiLoaded = PTUIScreenManager.LoadScreenGroups(1, true);
			}

			// If loading the groups returns false, the same state retries on the next frame.
			if (uiLoaded)
			{
				Shader.WarmupAllShaders();

				m_eState = EState.WaitSplash;
			}
			break;

		case EState.WaitSplash:
			// don't do anything until SPLASH TIMER has elapsed

			if (Time.timeSinceLevelLoad - m_fSplash1Time > Splash1Duration)
			{
				// Reached once the splash has been fully visible for longer than Splash1Duration.
				m_eState = EState.FadeOut;
			}

			
			break;

		case EState.FadeOut:
			if (m_goingToPrePrologue)
			{
				m_eState = EState.GotoPrePrologue;
				Global.StartScreenFade(ScreenFades.Direction.Out, ScreenFades.Style.FadeToBlack, 2f, false);
			}
			else
			{	
				m_eState = EState.LoadFE;
				// The coroutine is started by name. It fills m_AsyncOp only on the asynchronous
				// path.
				StartCoroutine("LoadFrontendScene");

			}
			break;

		case EState.LoadFE:
			{
				// While m_AsyncOp is null, this state simply waits.
				if (m_AsyncOp != null)
				{
					// this is off by a little
					// it was derived from seeing what value it was when (m_AsyncOp.isDone == false)
					bool complete = m_AsyncOp.progress >= s_fMagicProgressValue;

					if (complete)
					{
					    Global.StartScreenFade(ScreenFades.Direction.Out, ScreenFades.Style.FadeToBlack, 2f, false);
						m_eState = EState.FinishedLoadingFE;
					}
				}
			}
			break;

		case EState.FinishedLoadingFE:
			{
				if (m_AsyncOp != null)
				{
					// Activation is released only once the fade to black has finished, so the new
					// scene appears behind a black screen.
					if (!Global.IsScreenFadeActive() && !m_AsyncOp.allowSceneActivation)
					{
						m_AsyncOp.allowSceneActivation = true;
					}
				}
			}
			break;

		case EState.GotoPrePrologue:
			if (!Global.IsScreenFadeActive())
			{
				// The instance is cleared before the level change, so later calls to
				// OnCloudFileLoaded do nothing.
				s_Instance = null;

				GameData.GetInstance().BeginPrologue();
				Global.LoadSelectedLevel();
			}
			break;
		}
	}

	/// <summary>
	/// This has an effect only when an instance exists and it is in WaitForInit. Otherwise the call
	/// is ignored.
	/// </summary>
	public static void OnCloudFileLoaded()
	{
		if (GetInstance() != null && GetInstance().m_eState == EState.WaitForInit)
		{
			GetInstance().m_eState = EState.InitCustomization;
		}
	}
	
	IEnumerator LoadFrontendScene()
	{ 
		if (Global.IsUnityPro())
		{
			m_AsyncOp = Global.LoadSceneAsync("FrontEnd");
			// Holding activation keeps the loaded scene inactive until FinishedLoadingFE allows
			// it.
			m_AsyncOp.allowSceneActivation = false;
			
			yield return m_AsyncOp;
		}
		else
		{
			// shouldn't need to wait very long
			Global.LoadScene("FrontEnd");
		}
	}

    public static BootScene GetInstance()
    {
        return s_Instance;
    }

	public void OnRetryNetworkConnection()
    {
    }
}
