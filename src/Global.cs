/*
 * Persistent singleton MonoBehaviour that stays alive across scene loads and serves as the hub for
 * scene switching, screen fades, blur effects and app lifecycle events. Init loads the "Global"
 * scene additively when no instance exists yet, and Awake stores the instance in s_Instance.
 * Static helpers reach the instance through s_Instance and do nothing, or return false, while it
 * is null. Scene flow uses two static fields: s_strNextScene holds a destination name that is set
 * before the loading screen is loaded and read back through GetNextScene, and s_strCurrentScene
 * records what was last loaded. Each frame, Update pumps purchase callbacks, advances two looping
 * shader timers and spaces out analytics uploads while no game is active.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using UnityEngine;
using UnityEngine.SceneManagement;
using DeltaDNA;

public class Global : MonoBehaviour
{
	private static PTModuleLog s_Log = PTModuleLog.Create( "Global" );
	/// <summary>
	/// Starts at the front end, so reading GetNextScene before any Set call returns the front end.
	/// </summary>
	private static string s_strNextScene = SCENE_FRONT_END;
	/// <summary>
	/// Null means not yet set, and GetCurrentScene then falls back to the active scene's name.
	/// </summary>
	private static string s_strCurrentScene = null;
	private static Global s_Instance = null;
	/// <summary>
	/// Only changed through SetInGame. GetMainCamera picks the game or front-end camera from this
	/// flag, not from the loaded scene.
	/// </summary>
	private static bool s_bInGame = false;
	/// <summary>
	/// Nothing in this class ever adds to this dictionary, and CrashTest reads a missing key from
	/// it.
	/// </summary>
	private static Dictionary<string, GameObject> m_nullRef = new Dictionary<string, GameObject>();
	public ScreenFades m_ScreenFades;
	public PTRenderTextureEffect_Blur m_uiScreenBlur;
	public PTRenderTextureEffect_Blur m_gameScreenBlur;
	
	public const string SCENE_LOADING_SCREEN = "LoadingScreen";
	public const string SCENE_FRONT_END      = "FrontEnd"; // This one can be set to a string because the actual scene of the front end is always exactly the same

	// Shader scroll variables
	private int		m_unscaledTimeFlameShaderScrollXPropertyIndex;
	private int		m_unscaledTimeFlameShaderScrollYPropertyIndex;
	/// <summary>
	/// Wrap periods, in seconds, of the two flame scroll timers. Each timer counts up and starts
	/// again near zero once it passes its period.
	/// </summary>
	private float	m_flameShaderScrollYWrapTime = 2.5f;
	private float	m_flameShaderScrollXWrapTime = 5.0f;
	private float	m_flameShaderScrollYUnscaledTime;
	private float	m_flameShaderScrollXUnscaledTime;

	private int		m_unscaledTimeChaosMagmaScrollXPropertyIndex;
	private int		m_unscaledTimeChaosMagmaScrollYPropertyIndex;
	/// <summary>
	/// Wrap points for the magma timers. These timers advance at a tenth of real time, so they
	/// reach 1.0 after ten real seconds.
	/// </summary>
	private float	m_chaosMagmaShaderScrollYWrapTime = 1.0f;
	private float	m_chaosMagmaShaderScrollXWrapTime = 1.0f;
	private float	m_chaosMagmaShaderScrollYUnscaledTime;
	private float	m_chaosMagmaShaderScrollXUnscaledTime;

	/// <summary>
	/// Guarded by s_Instance, which only Awake sets. The additive load adds the Global scene beside
	/// whatever is already open. Feature flags are then initialised, and the saved combat damage
	/// text setting is pushed into GameFeatures.
	/// </summary>
	public static void Init()
	{
		if ( s_Instance == null )
		{
			SceneManager.LoadScene("Global", LoadSceneMode.Additive);
			GameFeatures.GetInstance().Init();

			GameDataSettings settings = GameData.GetInstance().GetSettings();
			bool setting = settings.CombatDamageTextEnabled;
			GameFeatures.GetInstance().SetCombatDamageText(setting);
		}
	}

	/// <summary>
	/// Returns null until Awake has run.
	/// </summary>
	public static Global GetInstance()
	{
		return s_Instance;
	}

	public void Awake()
	{
		// Publishing the instance here is what makes IsGlobalSceneReady true and the static fade
		// and blur helpers work. DontDestroyOnLoad keeps the object through the Single-mode loads
		// in LoadScene and LoadSelectedLevel.
		s_Instance = this;
		DontDestroyOnLoad( gameObject );

		// When Global is the active scene, the front end is loaded additively beside it and
		// recorded as the current scene.
		if ( SceneManager.GetActiveScene().name == "Global" )
		{
			LoadFrontEndAdditively();
		}
		// Property IDs are looked up once here, so the per-frame shader updates avoid string
		// lookups.
		m_unscaledTimeFlameShaderScrollXPropertyIndex   = Shader.PropertyToID( "_PVPFlameScrollXUnscaledTime" );
		m_unscaledTimeFlameShaderScrollYPropertyIndex   = Shader.PropertyToID( "_PVPFlameScrollYUnscaledTime" );

		m_unscaledTimeChaosMagmaScrollXPropertyIndex   = Shader.PropertyToID( "_ChaosKnightMagmaScrollXUnscaledTime" );
		m_unscaledTimeChaosMagmaScrollYPropertyIndex   = Shader.PropertyToID( "_ChaosKnightMagmaScrollYUnscaledTime" );

		// Force timeScale into 1 so that the user isn't stuck if the app closes itself when accepting an alert
		// An initialisation error appeared on development when app was set up with time Scale 0
		if (Time.timeScale == 0)
			Time.timeScale = 1;
	}

	/// <summary>
	/// Unity calls this with true when the app goes to the background and with false when it
	/// returns. Both paths end by recording the pause or resume event.
	/// </summary>
	void OnApplicationPause( bool bPaused )
	{
		Analytics instance = Analytics.GetCastedInstance();

		if ( bPaused == true )
		{
			// Software unload notifications.
			instance.OnApplicationPaused();
		}
		else
		{
			// Software load notifications.
			instance.OnApplicationResume();

			// Attempt to get fresh content as soon as
			// possible when user returns by uploading data.
			DDNACampaignManager.GetInstance().OnResumeApp();
			IAPSaleManager.GetInstance().RefreshLoadedSales();

			// This is a temporary fix for the issue where
			// certain devices take quite a while (up to 30 seconds) to restore external
			// audio after returning from a suspended state.
			if (ExternalAudioHandler.Active)
			{
				PTMusic.SetMasterVolume(0.0f);
			}
		}
		
		// Send the application paused/resumed event
		instance.RecordEvent_ApplicationPaused(bPaused);
	}

	/// <summary>
	/// The stats tracker is told first, then the quit event is recorded, then the analytics
	/// instance's own quit handler runs. The null check skips all three when no analytics instance
	/// is available.
	/// </summary>
	void OnApplicationQuit()
	{
		Analytics instance = Analytics.GetCastedInstance();
		if ( instance != null )
		{
			instance.GetStatsTracker().OnApplicationQuit();

			// Allow analytics to record the application quit event
			instance.RecordEvent_ApplicationQuit();

			instance.OnApplicationQuit();
		}
	}

	/// <summary>
	/// Starts at float.MinValue, so the first eligible frame uploads at once. After that, uploads
	/// are spaced at least 60 real seconds apart.
	/// </summary>
	private float m_lastTimeAnalyticsWereUploaded = float.MinValue;

	void Update()
	{
		// Process callbacks from purchase attempts as soon as
		// possible to present the post-purchase UI without delay.
		PTIAPs.GetInstance().Update();

		ValourFlameFX_Update();
		ChaosKnightMagmaFX_Update();

		// A game that exists but is not in its active state counts as no game, so uploads can
		// still run then.
		bool haveGame = (Game.GetInstance() != null) && Game.GetInstance().IsInActiveState();

		// If we are not in a game, have an unblocked analytics service
		// and sufficient time has passed since the last wave of analytics were
		// uploaded then attempt to upload again.
		if ( !haveGame
			 && Analytics.GetCastedInstance().GetAnalyticsServiceState(Analytics.AnalyticsSystems.ddna) == Analytics.BlockedState.Available
			 && Time.realtimeSinceStartup >= ( m_lastTimeAnalyticsWereUploaded + 60.0f ) )
		{
			// The timestamp is set before the manager is checked, so a null manager still delays
			// the next attempt by 60 seconds. For example, an attempt at 3.2 s blocks the next one
			// until 63.2 s.
			m_lastTimeAnalyticsWereUploaded = Time.realtimeSinceStartup;
			PTAnalyticsDeltaDNA analytics = Analytics.GetCastedInstance().DeltaDNAManager;
			if ( analytics !=  null )
			{
				analytics.UploadNow();
			}
		}
		
		// Both Shift keys must be held and one of them must have gone down this frame. Holding
		// both therefore uploads once per press, not every frame.
		if ( Input.GetKey( KeyCode.LeftShift ) && Input.GetKey( KeyCode.RightShift ) )
		{
			if ( Input.GetKeyDown( KeyCode.LeftShift ) || Input.GetKeyDown( KeyCode.RightShift ) )
			{
				DDNA.Instance.Upload();
				Debug.Log( "DeltaDNA.DDNA.Instance.Upload()" );
			}
		}
	}

	public static string GetCurrentScene()
	{
		if ( s_strCurrentScene == null )
		{
			return SceneManager.GetActiveScene().name;
		}

		return s_strCurrentScene;
	}

	public static string GetNextScene()
	{
		return s_strNextScene;
	}

	public static void SetNextScene( string strScene )
	{
		s_strNextScene = strScene;
	}

	public static void SetCurrentScene( string strScene )
	{
		s_strCurrentScene = strScene;
	}

	/// <summary>
	/// Additive mode keeps the Global scene loaded. A full garbage collection runs first.
	/// </summary>
	public static void LoadFrontEndAdditively()
	{
		System.GC.Collect();		
		
		SceneManager.LoadScene( SCENE_FRONT_END, LoadSceneMode.Additive );
		s_strCurrentScene = SCENE_FRONT_END;
	}

	/// <summary>
	/// Records the front end as the destination before LoadScene switches to the loading screen.
	/// LoadScene also sets the current scene to the loading screen and requests a server settings
	/// download.
	/// </summary>
	public static void ReturnToFrontEnd()
	{
		s_strNextScene = SCENE_FRONT_END;
		PTUIScreenManager.UnloadScreenGroups( 1 );
		LoadScene( Global.SCENE_LOADING_SCREEN );
		WargearManagers.OnExitGame();
		Analytics.GetCastedInstance().GetStatsTracker().OnLevelEnded();
	}

	/// <summary>
	/// The destination comes from the selected level's environment scene. Unlike LoadScene, this
	/// calls SceneManager directly, so s_strCurrentScene keeps its previous value and no server
	/// settings download is requested. The Single load replaces every open scene except objects
	/// kept by DontDestroyOnLoad.
	/// </summary>
	public static void LoadSelectedLevel()
	{
		GameDataLevel level = GameData.GetInstance().GetSelectedLevel();
		s_strNextScene = level.GetEnvScene();
		WargearManagers.OnExitFE();
		Analytics.GetCastedInstance().GetStatsTracker().OnMissionLoadingStart();

		Game.IsLevelLoading = true;
		PTUIScreenManager.UnloadScreenGroups( 2 );
		System.GC.Collect();
		SceneManager.LoadScene( Global.SCENE_LOADING_SCREEN, LoadSceneMode.Single);
		Time.timeScale = 1.0f;
	}

	/// <summary>
	/// Single mode unloads the open scenes. The new name is recorded, and timeScale is reset to 1
	/// because Unity keeps timeScale across scene loads, so a paused game would otherwise stay
	/// paused. Only the loading screen triggers DownloadIfDue.
	/// </summary>
	public static void LoadScene( string strScene )
	{
		System.GC.Collect();
		SceneManager.LoadScene( strScene, LoadSceneMode.Single);
		s_strCurrentScene = strScene;
		Time.timeScale = 1.0f;

		if ( strScene == Global.SCENE_LOADING_SCREEN )
		{
			ServerSettingsInterface.GetInstance().DownloadIfDue();
		}
	}

	/// <summary>
	/// Same bookkeeping as LoadScene, but the name is recorded as soon as the load starts, before
	/// it completes. Callers track completion through the returned AsyncOperation. No server
	/// settings download is requested here.
	/// </summary>
	public static AsyncOperation LoadSceneAsync( string strScene )
	{
		System.GC.Collect();
		s_strCurrentScene = strScene;
		Time.timeScale = 1.0f;
		AsyncOperation lAOp = SceneManager.LoadSceneAsync( strScene, LoadSceneMode.Single);
		return lAOp;
	}

	/// <summary>
	/// This and the fade helpers below forward to ScreenFades on the instance, and do nothing or
	/// return false while no instance exists.
	/// </summary>
	public static void StartScreenFade( ScreenFades.Direction eDir, ScreenFades.Style eStyle = ScreenFades.Style.Default, float fRate = 2.0f, bool showLoadingIndicator = false )
	{
		if ( s_Instance == null )
		{
			return;
		}
		s_Instance.m_ScreenFades.StartScreenFade( eDir, eStyle, fRate, showLoadingIndicator );
	}

	public static void ForceToFadedOut( ScreenFades.Style eStyle = ScreenFades.Style.Default )
	{
		if ( s_Instance == null )
		{
			return;
		}
		s_Instance.m_ScreenFades.ForceToFadedOut( eStyle );
	}

	public static bool IsScreenFadeActive()
	{
		if ( s_Instance == null )
		{
			return false;
		}

		return s_Instance.m_ScreenFades.IsScreenFadeActive();
	}

	public static bool IsScreenFadedOut()
	{
		if ( s_Instance == null )
		{
			return false;
		}

		return s_Instance.m_ScreenFades.IsScreenFadedOut();
	}

	/// <summary>
	/// Unlike the fade helpers above, this reads s_Instance without a null check, so it must only
	/// be called after Awake has run.
	/// </summary>
	public static void SetFE3DFadeQuadState( float alpha )
	{
		s_Instance.m_ScreenFades.SetFE3DFadeState( alpha );
	}

	/// <summary>
	/// Relies on the SetInGame flag. True asks Game's camera manager for its main camera, false
	/// asks FrontEnd for its 3D camera, so the matching singleton must exist.
	/// </summary>
	public static Camera GetMainCamera()
	{
		if ( IsInGame() == true )
		{
			return Game.GetInstance().GetCameraManager().GetMainCamera();
		}
		else
		{
			return FrontEnd.GetInstance().Get3DCamera();
		}
	}

	public static bool IsInGame()
	{
		return s_bInGame;
	}

	public static void SetInGame( bool inGame )
	{
		s_bInGame = inGame;
	}

	public static bool IsGlobalSceneReady()
	{
		return ( s_Instance != null );
	}
	
	/// <summary>
	/// Hard-wired to true.
	/// </summary>
	public static bool IsUnityPro()
	{
		return true;
	}

	/// <summary>
	/// True only on the frame Escape goes down, which is also how Unity reports the Android back
	/// button.
	/// </summary>
	public static bool BackButtonPressed()
	{
		return Input.GetKeyDown( KeyCode.Escape );
	}

	/// <summary>
	/// The Game layer gets the game blur, and every other layer falls back to the UI blur. Like
	/// SetFE3DFadeQuadState, this needs the instance to exist.
	/// </summary>
	public static PTRenderTextureEffect_Blur GetBlurEffect( ScreenBlur2.EBlurLayer layer )
	{
		if( layer == ScreenBlur2.EBlurLayer.Game)
			return s_Instance.m_gameScreenBlur;

		return s_Instance.m_uiScreenBlur;
	}

	/// <summary>
	/// Indexing the empty dictionary throws KeyNotFoundException before GetComponent is reached.
	/// </summary>
	public static void CrashTest()
	{
		m_nullRef[ "not_there" ].GetComponent<Animation>().Play();
	}
	
	/// <summary>
	/// Appends header lines that describe the current state: a GameState line every time, a UIState
	/// line only when the screen manager exists, and a GameSparks line only when BackEnd exists. An
	/// in-game example is "GameState: Game, ST=&lt;state&gt;, LVL=&lt;level id&gt;, TSS=42,
	/// LANG=&lt;language&gt;". TSS is real seconds since startup, rounded, so 41.6 gives 42.
	/// </summary>
	public static void hockeyAppGameStateHeaderDelegate(List<string> header)
	{
		// GameState:
		string strGameState = String.Empty;
		if (IsInGame())
		{
			strGameState = "Game";
			Game game = Game.GetInstance();
			if (game != null)
			{
				strGameState += ", ST=" + game.GetState().ToString();
			}
			GameDataLevel level = GameData.GetInstance().GetSelectedLevel();
			if (level != null)
			{
				strGameState += ", LVL=" + level.GetID();
			}
			GameDataChallenge challenge = GameData.GetInstance().GetSelectedChallenge();
			if (challenge != null)
			{
				strGameState += ", CHAL=" + challenge.GetID();
			}
		}
		else
		{
			strGameState = "FE";
		}
		strGameState += ", TSS=" + Mathf.RoundToInt(Time.realtimeSinceStartup);

		PTLanguage lang = PTLanguages.GetCurrentLanguage();
		strGameState += ", LANG=" + lang.ToString();

		header.Add("GameState: " + strGameState);

		// UIState:
		PTUIScreenManager SM = PTUIScreenManager.GetInstance();
		if (SM != null)
		{
			// The current screen and dialog are only added while the manager reports active.
			string strUIState = SM.IsActive() ? "Active" : "Inactive";
			if (SM.IsActive())
			{
				// Current Screen
				PTUIScreen screen = SM.GetCurrentScreen();
				if (screen != null)
				{
					strUIState += ", CS=" + screen.GetName() + " (" + screen.GetState().ToString() + ")";
				}
				// Current Dialog
				PTUIDialogBase dialog = PTUIDialogManager.GetActiveDialog();
				if (dialog != null)
				{
					strUIState += ", DLG=" + dialog.name;
				}
			}

			header.Add("UIState: " + strUIState);
		}

		// GSActivationStatus:
		BackEnd back = BackEnd.GetInstance();
		if (back != null)
		{
			string strActivationStatus;
			// When not logged in, the activation status enum name is used, except that the four
			// blocked statuses are replaced by short codes.
			if (!back.IsGameSparksLoggedIn)
			{
				strActivationStatus = GSManager.ActivationStatus.ToString();
				if (GSManager.ActivationStatus == GameSparksActivationStatus.Blocked_FromCurrencyCheating)
				{
					strActivationStatus = "NFCA-2";
				}
				else if (GSManager.ActivationStatus == GameSparksActivationStatus.Blocked_FromJailBreakCheating)
				{
					strActivationStatus = "NFCA-3";
				}
				else if (GSManager.ActivationStatus == GameSparksActivationStatus.Blocked_FromReceiptValidationCheating)
				{
					strActivationStatus = "NFCA-4";
				}
				else if (GSManager.ActivationStatus == GameSparksActivationStatus.Blocked_FromBeingBanned)
				{
					strActivationStatus = "NFCA-5";
				}
			}
			else
			{
				strActivationStatus = "Online (" + back.GetCurrentLoginType().ToString() + ")";
			} 

			header.Add("GameSparks: " + strActivationStatus);
		}
	}

	/// <summary>
	/// Advances both flame timers by real elapsed time and publishes them as global shader floats.
	/// Subtracting the period, instead of zeroing, keeps the overshoot: Y at 2.49 plus 0.02 becomes
	/// 2.51 and wraps to 0.01. X works the same way with a 5 second period.
	/// </summary>
	private void ValourFlameFX_Update()
	{
		const float timeScale = 1.0f;

		 // Unscaled because this should be always active in the FE and during game, including pause menu
		float unscaledDeltaTime = Time.unscaledDeltaTime;

		m_flameShaderScrollYUnscaledTime += ( unscaledDeltaTime * timeScale );
		if ( m_flameShaderScrollYUnscaledTime > m_flameShaderScrollYWrapTime )
		{
			m_flameShaderScrollYUnscaledTime -= m_flameShaderScrollYWrapTime;
		}
		Shader.SetGlobalFloat( m_unscaledTimeFlameShaderScrollYPropertyIndex, m_flameShaderScrollYUnscaledTime );

		m_flameShaderScrollXUnscaledTime += ( unscaledDeltaTime * timeScale );
		if ( m_flameShaderScrollXUnscaledTime > m_flameShaderScrollXWrapTime )
		{
			m_flameShaderScrollXUnscaledTime -= m_flameShaderScrollXWrapTime;
		}
		Shader.SetGlobalFloat( m_unscaledTimeFlameShaderScrollXPropertyIndex, m_flameShaderScrollXUnscaledTime );
	}

	/// <summary>
	/// Same scheme as the flame timers, but elapsed time is divided by 10. A 0.016 s frame
	/// therefore adds 0.0016, and each wrap at 1.0 takes ten real seconds.
	/// </summary>
	private void ChaosKnightMagmaFX_Update()
	{
		//Magic numbers for setting time scale, taken from the prefab referenced from the function preview
		const float timeScale = 10.0f;

		 // Unscaled because this should be always active in the FE and during game, including pause menu
		float unscaledDeltaTime = Time.unscaledDeltaTime;

		m_chaosMagmaShaderScrollYUnscaledTime += ( unscaledDeltaTime / timeScale );
		if ( m_chaosMagmaShaderScrollYUnscaledTime > m_chaosMagmaShaderScrollYWrapTime )
		{
			m_chaosMagmaShaderScrollYUnscaledTime -= m_chaosMagmaShaderScrollYWrapTime;
		}
		Shader.SetGlobalFloat( m_unscaledTimeChaosMagmaScrollYPropertyIndex, m_chaosMagmaShaderScrollYUnscaledTime );

		m_chaosMagmaShaderScrollXUnscaledTime += ( unscaledDeltaTime / timeScale );
		if ( m_chaosMagmaShaderScrollXUnscaledTime > m_chaosMagmaShaderScrollXWrapTime )
		{
			m_chaosMagmaShaderScrollXUnscaledTime -= m_chaosMagmaShaderScrollXWrapTime;
		}
		Shader.SetGlobalFloat( m_unscaledTimeChaosMagmaScrollXPropertyIndex, m_chaosMagmaShaderScrollXUnscaledTime );
	}
}
