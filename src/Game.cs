using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public class Game : MonoBehaviour
{
	private const float c_mpTutorialEasyModeDmgScale = 0.5f;
	
	public enum EState
	{
		Init,
		PreMission,
		PreMissionTutorial,
		Active,
		Paused,
		Results,
		Exiting
	}

	/// <summary>
	/// Indexed by (int)m_eState in Update, so this table must keep one entry per EState value, in
	/// declaration order; adding a state without an entry here throws IndexOutOfRange.
	/// </summary>
	private static bool[] s_needsMouse = {
		false,	// Init
		true,	// PreMission
		false,	// PreMissionTutorial
		false,	// Active
		true,	// Paused
		true,	// Results
		false	// Exiting
	};
	
	public CameraManager m_CamMgr;

	
	private EState m_eState;
	private EExitUIType m_eExitUIType;

	private Player m_Player;
	private NPCKnight m_NPCKnight;
	private LevelManager m_LevelMgr;
	private HUD m_HUD;
	private TutorialHUD m_TutorialHUD;

	private int m_iScreenFadeDelay;
	private bool m_bRestartedFromCheckpoint;

	private bool m_bRunningWithoutFE;
	private PatrolManager m_PatrolManager;

	private static PTModuleLog s_Log = PTModuleLog.Create("Gameplay");

	private static Game s_Instance = null;

	private static bool s_bRestartedMission = false;
	private static bool s_bRestartingFromCheckpoint = false;

	private bool m_triggerPreMissionScreen;
	private bool m_bSkipPreMissionFadeIn;

	public string m_LevelIdForTesting = string.Empty;
	public string m_ChallengeIdForTesting = string.Empty;
	public int m_StartSplinePoint = 1;

	private int m_iInitDelay = 1;

	private UnityEngine.AsyncOperation m_asyncGameplayLoad;

	private float m_timeScaleBeforePause =1f;

	private bool m_preMissionPencilReminderVisible;
	private bool m_preMissionTouchReminderVisible;
	private float m_preMissionTutDisplayTime = float.MaxValue; //timestamp of when PreMissionTut got shown
	private float m_preMissionTutMinDisplay = 2f; //minimum time in seconds that the UI gets shown

	private PTAudioBank m_audioBankVO;

	private PTTutorial m_activeTutorial;

	private bool m_isInMultiplayerEasyMode;

	private int m_globalOutOfAmmoCounter;

	// performance reporting
	private float m_averageFPSStartTime; //The time we started the current block of frames
	private int m_averageFPSFrames; //The number of rendered frames in the current block.
	private const int k_averageFPSNumFramesToTime = 100;

	//정적 함수와 변수 영역
	public static Game GetInstance()
	{
		return s_Instance;
	}

	private static bool s_isLevelLoading = false;
	
	
	public static bool IsLevelLoading
	{
		get { return s_isLevelLoading;}
		set { s_isLevelLoading = value; }
	}
	
	//기본 함수 영역
	void Awake()
	{
		Global.SetInGame(true);

		// mute sound effects until we're out of the prologue (if required)
		PTAudio.MuteSoundEffects(true);

		PerformanceManager.Init();
		
		if (LoadingScreen.GetInstance() != null)
		{
			LoadingScreen.GetInstance().DisableAudioListener();					
		}

		//1. gamedata 확보
		GameData gameData = GameData.GetInstance();
		// With no level selected the scene was opened directly rather than from the front end, so
		// the inspector test IDs pick the level and challenge.
		if( gameData.GetSelectedLevel() == null )
		{
			//강제로 Level 및 Challenge 등록
			gameData.SetSelectedLevelByID(m_LevelIdForTesting);
			gameData.SetSelectedChallenge(gameData.GetSelectedLevel().GetChallenge(m_ChallengeIdForTesting));
			m_bRunningWithoutFE = true;

			BackEnd.Init_NoFE();
		}


		// A checkpoint restart keeps the consumables chosen for the attempt; any other start
		// clears them.
		if (!s_bRestartingFromCheckpoint)
		{
			GameData.GetInstance().GetConsumables().DisableAllConsumables();
		}

		var challenge = gameData.GetSelectedChallenge();
		
			
		Global.Init();
	 	PTUIScreenManager.LoadScreenGroups(2,false);

		if (IsInMultiplayer()) 
		{
			// instantiate our NPC knight object!
			GameDataMultiplayer multiplayerData = GameData.GetInstance().GetMultiplayerData();

			string knightPrefabPath = KnightModel.GetNPCPrefabPath(multiplayerData.GetCurrentOpponent().GetOpponentKnightState().KnightMesh);
			var knightObject = Resources.Load<GameObject>(knightPrefabPath);
			var instantiatedKnight = Instantiate(knightObject);
			instantiatedKnight.name = "[NPCKnight]";

			m_NPCKnight = instantiatedKnight.GetComponent<NPCKnight>();
			m_NPCKnight.gameObject.SetActive(false);
			WargearManagers.Get(KnightInstance.Opponent).RefreshKnight();
		}

		m_isInMultiplayerEasyMode = IsInMultiplayer() && !gameData.GetTutorials().PlayerHasCompletedMultiplayerTutorial;

		m_PatrolManager = FindObjectOfType<PatrolManager>();
		if (m_PatrolManager != null)
		{
			m_PatrolManager.Init();
		}

		m_asyncGameplayLoad = null;

		// The gameplay scene is loaded additively only when it is not already present; Update
		// waits for this load before LateInit.
		if (FindObjectOfType<GameplayRoot>() == null)
		{
			var gameplaySceneName = challenge.GetFullGameplaySceneName();
			if (!string.IsNullOrEmpty(gameplaySceneName))
			{
				m_asyncGameplayLoad = SceneManager.LoadSceneAsync(gameplaySceneName, LoadSceneMode.Additive);
			}
		}

		// Set after the opponent and scene setup above, so GetInstance returns null to anything
		// that calls it earlier in Awake.
		s_Instance = this;
		PTPoolManager.Init();

		ScoreData.GetInstance().OnLevelStarted(s_bRestartingFromCheckpoint);

		// Copied before the reset below, since LateInit runs frames later and still needs to know
		// this was a checkpoint restart.
		m_bRestartedFromCheckpoint = s_bRestartingFromCheckpoint;
		// The static flag is consumed here so it only applies to the one scene load that set it;
		// the instance copy keeps it for LateInit.
		s_bRestartingFromCheckpoint = false;

		//analytics
		Analytics analytics = Analytics.GetCastedInstance();
		analytics.GetStatsTracker().OnLevelStarted();
		analytics.RecordEvent_MissionStarted();

		m_globalOutOfAmmoCounter = 0;

	}

	void DisableShadowCasting()
	{
		// Only the first MeshRenderer found under each object is changed, but every object is
		// visited, so children with their own renderer are usually covered too.
		GameObject[] objects = FindObjectsOfType<GameObject>();
		for (int i = 0; i < objects.Length; i++)
		{
			MeshRenderer renderer =  objects[i].GetComponentInChildren<MeshRenderer>();
			if(renderer != null)
			{
				renderer.shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.Off;
			}
		}
	}

	private void LateInit()
	{
		//1. postFX 처리
		m_CamMgr.InitPostFX();
		
		GlobalPrefabs.InitPools();

		bool isPatrol = false;
		if (PatrolManager.GetInstance() != null)
		{
			var gameData = GameData.GetInstance();
			var level = gameData.GetSelectedLevel();
			var pc = gameData.GetActivePeriodicChallenge();

			// Lightmaps are assigned below only when this is not a patrol, either by the level's
			// first challenge or an enterable periodic challenge.
			if (level.GetChallenge(0).IsPatrol() || pc.IsChallengeEnterable())
			{
				isPatrol = true;
			}
		}

		if (isPatrol == false)
		{
			LightmapTransferApply.AssignLightmaps();
		}


		DisableShadowCasting();
		DisableCutsceneObjectSelfShadowing();

		if (m_bRunningWithoutFE)
		{
			if (GameData.GetInstance().AutoLoadoutEnabled)
			{
				GameData.GetInstance().ForceEquipRecommendedItemsForCurrentChallenge(false);
			}
		}
		
		//5.4 - 3D모델의 갯수에 따라서, instance화 해야할 게임 오브젝트의 종류도 다르다.
		KnightState playerState = WargearManagers.Get(KnightInstance.Player).GetKnightState();
		// Used when the player's wargear has no knight state.
		var knightPrefabPath = "Player/Player";
		if (playerState != null)
		{
			knightPrefabPath = KnightModel.GetPlayerPrefabPath(playerState.KnightMesh);
		}

		var knightObject = Resources.Load<GameObject>(knightPrefabPath);
		var instantiatedKnight = Instantiate(knightObject);
		m_Player = instantiatedKnight.GetComponent<Player>();		
		instantiatedKnight.name = "[Player]";
		m_Player.gameObject.SetActive(true);
		WargearManagers.Get(KnightInstance.Player).RefreshKnight();

		// load any VO audio bank (these are unloaded on entering AUdioBrowser scene to avoid "Plugin handle is Null" if we load them ad hoc in gameplay.

		if (GameData.GetInstance().GetSelectedChallenge().GetSpecialMissionType() == SpecialMissionType.Prologue)
		{
			m_audioBankVO = Resources.Load("Audio/AudioBanks/VO/VO_FD01_en_GB", typeof(PTAudioBank)) as PTAudioBank;
			if (m_audioBankVO != null)
			{
				PTAudio.GetInstance().LoadAudioBank(m_audioBankVO);
			}
		}
		else if (GameData.GetInstance().GetSelectedLevel().GetID() == "RS03")
		{
			m_audioBankVO = Resources.Load("Audio/AudioBanks/VO/VO_RS03_en_GB", typeof(PTAudioBank)) as PTAudioBank;
			if (m_audioBankVO != null)
			{
				PTAudio.GetInstance().LoadAudioBank(m_audioBankVO);
			}
		}
		else if (GameData.GetInstance().GetSelectedLevel().GetID() == "FD04")
		{
			m_audioBankVO = Resources.Load("Audio/AudioBanks/VO/VO_FD04_en_GB", typeof(PTAudioBank)) as PTAudioBank;
			if (m_audioBankVO != null)
			{
				PTAudio.GetInstance().LoadAudioBank(m_audioBankVO);
				// The FD04 bank is loaded but not kept, so GetAudioBankVO returns null for that
				// level.
				m_audioBankVO = null; // We no longer keep a reference to this lucky audio bank!
			}
		}
		
		// VO sources are muted when the VO volume setting is exactly zero.
		PTAudio.GetInstance().ToggleMuteTaggedAudioSources("VO", GameData.GetInstance().GetSettings().VOVolume == 0f);
		PTAudio.GetInstance().ToggleIgnoreListenerTaggedAudioSources("VO", true);
		
		m_HUD = PTUIScreenManager.GetInstance().FindScreenByName("HUD") as HUD;
		m_HUD.LateInit();
		
		// Pausing is disabled in multiplayer.
		m_HUD.GetPauseButton().ToggleButton(!IsInMultiplayer());
		
		PTAudio.GetInstance().Play("HUD_Game_Begin", Vector3.zero, true);
		
		m_TutorialHUD = PTUIScreenManager.GetInstance().FindScreenByName("TutorialHUD") as TutorialHUD;
		m_TutorialHUD.LateInit();

		// A tutorial left over from before this load is aborted before gameplay starts.
		if (null != m_activeTutorial)
		{
			m_activeTutorial.OnAbort();
		} // stop ongoing tutorial

		
		//5.4 - 1st스플라인 작업을 진행함
		GameSpline startSpline = null;
		int splinePoint = 0;

		GameplayRoot gameplayRoot = (GameplayRoot)FindObjectOfType(typeof(GameplayRoot));

		List<GameSpline> splines = null;
		if (GameData.GetInstance().GetSelectedChallenge().IsPatrol())
		{
			splines = FindPatrolGameSplines();
		}
		else
		{
			splines = FindGameSplines(gameplayRoot.gameObject);	
		}
		
		if (ScoreData.GetInstance().HasValidCheckpoint())
		{
			startSpline = null;
			string checkpointSplineName = ScoreData.GetInstance().GetCheckpointSplineName();
			// If no spline matches the checkpoint name, startSpline stays null; with duplicate
			// names the last match wins.
			for (int i = 0; i < splines.Count; i++)
			{
				if (splines[i].name == checkpointSplineName)
				{
					startSpline = splines[i];
				}
			}
			splinePoint = ScoreData.GetInstance().GetCheckpointSplinePoint();
		}
		else
		{
			startSpline = gameplayRoot.StartGameSpline;
			splinePoint = 0;
		}

		//스플라인 정보를 이용해서
		m_Player.SetGameSpline(startSpline, true, splinePoint);
		
		//초기부터 level mgr을 이용한다. player 위치 정보가 필요하기 때문에, player를 이용하여 진행
		m_LevelMgr = new LevelManager(m_Player);
		
		if (m_PatrolManager != null)
		{
			// Called on every start, with the first spline or the checkpoint spline.
			m_PatrolManager.OnRestartedFromCheckpoint(startSpline);
		}

		if (m_bRestartedFromCheckpoint)
		{
			ObjectiveManager.GetInstance().OnRestartFromCheckpoint();
		}

		AttackableObjectManager.Init();
		
		PTUIScreenManager.EnableCameras(true, true, true, true);
        
		//셰이더들을 준비시킨다.
		Shader.WarmupAllShaders();

		// show pre-mission screen unless it's disabled
		m_triggerPreMissionScreen = true; // We default to enabling the pre-misison screen, but certain game states override this
		if (GameData.GetInstance().IsMultiplayerActive())
		{
			m_triggerPreMissionScreen = false; // no pre-mission screen in multiplayer
		}
		
		if (GameData.GetInstance().IsFeatureUnlocked(GameData.FeatureAccess.Consumables))
		{
			// Now that we have consumables, we no longer want to automatically reshow the pre-mission screen when coming back from
			// visiting the blacksmith
			if(m_bRestartedFromCheckpoint)
			{
				m_triggerPreMissionScreen = false;// dont show pre-mission; PT#68019 - game shouldn't call the revive pre-mission screen more than once.
			}
		}
		else
		{
			// It used to be that we wanted to restart from the selected checkpoint
			// when coming back from the blacksmith screen. This is no longer the case.
			if(m_bRestartedFromCheckpoint)
			{
				m_triggerPreMissionScreen = false; // dont show pre-mission; PT#68019 - game shouldn't call the revive pre-mission screen more than once.
			}
			if(s_bRestartedMission)
			{
				m_triggerPreMissionScreen = false; // dont show pre-mission immediately.  Always need first spline (fly in) completed before engaging
			}
		}

		if (GameData.GetInstance().GetSelectedChallenge().GetSpecialMissionType() == SpecialMissionType.Prologue)
		{
			m_triggerPreMissionScreen = false;
		}

		// Evaluated before s_bRestartedMission is cleared below; the fade is skipped only when a
		// restarted mission still shows the pre-mission screen.
		m_bSkipPreMissionFadeIn = (s_bRestartedMission && m_triggerPreMissionScreen);

		// Cleared after use so a later fresh load of any mission shows the pre-mission screen
		// normally.
		s_bRestartedMission = false;
			
		// Without a pre-mission screen KickOffGameplay never runs, so loot drops and the save
		// request have to happen here instead.
		if (m_triggerPreMissionScreen == false)
		{
			InitLootDrops();
			
			GameData.GetInstance().RequestSaveGame();
			GameData.GetInstance().SaveGameIfRequired();
		}

		if (GameData.GetInstance().IsPeriodicChallengeActive())
		{
			OnPeriodicChallengeLevelLoaded();
		}
	}
	
	public void ExitGame()
	{
	}

	private void DisableCutsceneObjectSelfShadowing()
	{
		// In the unlikely event we prevent Cutscene objects from self shadowing
		GameObject gameObj = GameObject.Find("[Cutscenes]");
		if (gameObj != null)
		{
			DisableSelfShadowingRecursively(gameObj.transform);
		}

		gameObj = GameObject.Find("[Waves]");
		if (gameObj != null)
		{
			DisableSelfShadowingRecursively(gameObj.transform);
		}
	}

	/// <summary>
	/// Turns off shadow receiving on this transform and its whole subtree.
	/// </summary>
	private void DisableSelfShadowingRecursively(Transform t)
	{
		var renderer = t.GetComponent<Renderer>();
		if (renderer != null)
		{
			renderer.receiveShadows = false;
		}

		for (int i = 0; i < t.childCount; i++)
		{
			DisableSelfShadowingRecursively(t.GetChild(i));
		}
	}

	private void InitLootDrops()
	{
		LootDrops.GetInstance().OnLevelStart(GameData.GetInstance().GetSelectedChallenge());
	}

	void BeforeExit()
	{
		m_HUD.Reset();
		m_TutorialHUD.Reset();

		//CurrecnySpew reset, whereever we go (reset will hide sprites)
		UICurrencySpew.GetInstance().Reset();
		
		// Remove any left-over touch event recognizers
		TouchKit.removeAllGestureRecognizers();

		//hide "Exiting" screen
		PTUIScreenManager.GetInstance().FreezeExitingScreen(false);
		
		//Get rid of any in-game screen fades.
		InGameUIBackground.GetInstance().Reset();					

		PTMusic.GetInstance().Reset();

		// Let's force the fade out
		GetTutorialHUD().ToggleFullScreenVignette(false, string.Empty);

	}
	
	void BeforeExitToFE()
	{
		// Only multiplayer has an opponent to clear.
		if (GameData.GetInstance().IsMultiplayerActive()) // no NPC knight to clean up if we were in PvE/Solistaire mode
		{
			GameData.GetInstance().GetMultiplayerData().SetCurrentOpponent(null); // clean up MP NPC Knight
		}
	}
	
	void OnApplicationPause(bool paused)
	{
		// When coming back from being paused, force paused state
		if (m_eState == EState.Active && paused && m_HUD != null && Time.timeScale > 0f && m_HUD.GetPauseButton().IsEnabled() && !IsLevelLoading)
		{
			EnterPaused(true); //set instant to true (will show a pause UI Without FadeIn)
		}
	}
	
	void OnDestroy()
	{
		AttackableObjectManager.Reset();
		SmallHumanoidManager.Reset();
		LootCrateManager.Reset();
		PTPoolManager.Flush();
		GameSpline.ClearSplines();
        // Reads the static flag that UpdateResults set just before reloading the scene, so a
        // revive keeps objective state across the reload while Awake of the next Game clears it.
        ObjectiveManager.GetInstance().Reset(s_bRestartingFromCheckpoint);
		
		s_Instance = null;
	}
	
	void Update()
	{
		float fDeltaTime = Time.deltaTime;
		
		PTVirtualCursor.IsAvailable = s_needsMouse[(int)m_eState];
		
		switch( m_eState )
		{
			case EState.Init:
			{
				// Clearing the handle once done lets the readiness check below pass; it stays null
				// afterwards.
				if(m_asyncGameplayLoad!=null && m_asyncGameplayLoad.isDone)
				{
					m_asyncGameplayLoad=null; // Only do this 'late init' once!
				}

				if(m_asyncGameplayLoad==null && Global.IsGlobalSceneReady() && PTUIScreenManager.GetInstance().FindScreenByName("HUD") != null && PatrolManager.HasFinishedLoading())
				{
					// m_iInitDelay starts at 1, so LateInit runs one frame after every condition
					// is first met, not on that same frame.
					if(m_iInitDelay==0)
					{
						LateInit();
						m_eState = EState.Active;
						// The screen fade and pre-mission screen are held off for 6 Active frames
						// after LateInit.
						m_iScreenFadeDelay = 6;
					}
					else
					{
						--m_iInitDelay;
					}
				}
				break;
			}

			case EState.Active:
			{
				if( m_iScreenFadeDelay > 0 )
				{
					// Runs once, on the frame the counter reaches zero.
					if( --m_iScreenFadeDelay == 0 )
					{
						float screenFadeTime = 2.0f;

						//prologue에서는 빨리 마친다.
						if (GameData.GetInstance().IsPrologueActive())
						{
							screenFadeTime = .2f;
						}

						// analytics for time to enter gameplay after leaving the menu
					    Analytics.GetCastedInstance().GetStatsTracker().OnMissionLoadingComplete();
						IsLevelLoading = false;	

						//ScreenFade Reset
						if (LoadingScreen.GetInstance() != null)
						{
							// The loading screen is told whether the pre-mission screen will
							// follow, in place of the plain fade-in used when there is no loading
							// screen.
							LoadingScreen.GetInstance().Dismiss(m_triggerPreMissionScreen);
						}
						else
						{
							Global.StartScreenFade(ScreenFades.Direction.In, ScreenFades.Style.Default, screenFadeTime);
						}


						// Lets show our pre-mission dialog - was going to be shown on mission start, but we need it later if it would get in the way of the sequence
						if (m_triggerPreMissionScreen)
						{
							m_triggerPreMissionScreen = false;
							EnterPreMission();
						}
						else
						{
							// Sound effects were muted in Awake; without the pre-mission screen
							// they are unmuted here, unless the SFX volume setting is zero.
							if (GameData.GetInstance().GetSettings().SfxVolume != 0.0f)
							{
								PTAudio.MuteSoundEffects(false);
							}
						}
					}
				}

				if (m_PatrolManager != null)
				{
					m_PatrolManager.Process();
				}

				m_LevelMgr.Process(fDeltaTime);
				
				m_CamMgr.Process(fDeltaTime);

				AttackableObjectManager.Process();

				ScoreData.GetInstance().Process(fDeltaTime);
				GameData.GetInstance().GetPlayerData().Process(fDeltaTime);
			
				// EnterResults sets the state to Results, so it runs once; the checks below still
				// finish this frame.
				if( m_LevelMgr.HasLevelEnded() )
				{
					EnterResults();
				}
				
				if( Global.BackButtonPressed() )
				{
					if(m_HUD.PauseButtonEnabled())
					{ 
						PauseButtonPressed();
					}
				}

				TutorialScreenManager.GetInstance().Update();
				break;
			}

			case EState.Results:
			{
				UpdateResults();
				break;
			}

			case EState.Paused:
			{
				UpdatePaused();
				break;
			}
			
			case EState.PreMission:
			{
				UpdatePreMission();
				break;
			}
			
			case EState.PreMissionTutorial:
			{
				UpdatePreMissionTutorial();
				break;
			}

			case EState.Exiting:
			{
				if (PTUIScreenManager.GetInstance().IsActive() == false && Global.IsScreenFadeActive() == false)
				{
					PatrolManager.OnLevelExit();
					Global.ReturnToFrontEnd();
				}
				break;
			}
		}

		GameData.GetInstance().GetQuestSystem().Process();
		GameData.GetInstance().GetPlayerData().UpdateStructuralIntegrity(true);

		//- performance reporting
		UpdateAverageFPSCount();
	}

	public void PauseButtonPressed()
	{
		if(m_eState == EState.Active)
		{
			PTAudio.GetInstance().PlayUIButtonSound(PTAudio.EUIButtonAudio.Nav);
			EnterPaused();
		}
	}

	void EnterPreMission()
	{
		Time.timeScale = 0.0f;

		InGameUIBackground.GetInstance().ShowImmediately();
		InGameUIBanners.GetInstance().SetBannerMode(InGameUIBanners.BannerMode.Off);
		PTUIScreenManager.ActivateScreen("PreMission", m_bSkipPreMissionFadeIn? PTUIScreenActivate.SkipFadeIn :  PTUIScreenActivate.Normal );

		m_eState = EState.PreMission;
		m_eExitUIType = EExitUIType.None;
		
		IncreasePatrolAttemptCountIfNeeded();
	}

	void UpdatePreMission()
	{
		// Any exit request from the pre-mission screen leads to the tutorial step once its UI has
		// closed; the exit type itself is not checked.
		if( m_eExitUIType != EExitUIType.None && PTUIScreenManager.GetInstance().IsActive() == false )
		{
			// Lets enter a faux state for the pre-mission tutorial mid-way -- the TutorialHUD has extra stuff going on that we need to manage, so best not to put it all in Pre-mission
			EnterPreMissionTutorial();
		}
	}

	void EnterPreMissionTutorial()
	{
		m_eState = EState.PreMissionTutorial;
		m_eExitUIType = EExitUIType.None;

		UpdatePreMissionTutorial();
	}

	void UpdatePreMissionTutorial()
	{
		// If we represent the pre-mission tutorial, here is where we do very little -- just wait for the user to get us out of here

		bool userTouched = Input.GetMouseButton(0) || Input.GetMouseButton(1);
		// m_preMissionTutDisplayTime starts at float.MaxValue, so this is false until a reminder
		// has been shown. Real time is used because time scale is 0 here.
		bool tutCanBeClosed = Time.realtimeSinceStartup - m_preMissionTutDisplayTime >= m_preMissionTutMinDisplay;
		
		if (m_preMissionPencilReminderVisible)
		{
			if (userTouched && tutCanBeClosed)
			{
				m_preMissionPencilReminderVisible = false;
				Game.GetInstance().GetTutorialHUD().TogglePencilControlsReminder(false);
				
				// suppress this tutorial going forward
				GameData.GetInstance().GetSettings().SeenTutorial_Cannon_Pencil = true;
				GameData.GetInstance().GetSettings().SeenTutorial_Zoom_Pencil = true;
				
				//set game state to active
				KickOffGameplay();
			}
		}
		else if (m_preMissionTouchReminderVisible)
		{
			if (userTouched && tutCanBeClosed)
			{
				m_preMissionTouchReminderVisible = false;
				Game.GetInstance().GetTutorialHUD().ToggleBasicTouchControlsReminder(false);
				
				// suppress this tutorial going forward
				GameData.GetInstance().GetSettings().SeenTutorial_Cannon_TwoFingers = true;
				
				KickOffGameplay();
			}
		}
		else
		{
			bool usingForcePencil = ForceTouchProcessor.IsPencilInUse;

			GameDataSettings settings = GameData.GetInstance().GetSettings();
			bool havePencilTutBeenSeen = settings.SeenTutorial_Cannon_Pencil && settings.SeenTutorial_Zoom_Pencil;
			bool haveTwoFingersControlsTutBeenSeen = settings.SeenTutorial_Cannon_TwoFingers;
			bool have3DTouchControlsTutBeenSeen = settings.SeenTutorial_Cannon_3DTouch && settings.SeenTutorial_Zoom_3DTouch;
			// True only when the pencil tutorials were seen but no other control tutorial was.
			bool onlyPencilTutHasBeenSeen = havePencilTutBeenSeen && have3DTouchControlsTutBeenSeen == false && haveTwoFingersControlsTutBeenSeen == false;
			
			// If we havent seen the combat Control Tutorial yet, it will be scheduled to show and we'll not need to worry about the pre-mission Tut at all, unless...
			// Unless we have used the two finger controls anyway, then we want to remind them of how to use the pencil, since that's how we got invited here in the first place...
			bool anyPlayerControlling = settings.SeenTutorial_Cannon_3DTouch || settings.SeenTutorial_Cannon_Pencil || settings.SeenTutorial_Cannon_TwoFingers;

			bool forcePencilAvailable = ForceTouchProcessor.IsPencilAvailable;
			// Each branch shows at most one reminder; the state waits in the reminder checks above
			// until a touch after the 2 second minimum.
			if (anyPlayerControlling && forcePencilAvailable && usingForcePencil && havePencilTutBeenSeen == false)
			{
				// we're using the pencil, but have been warned about emulatino, lets bring up the Pencil controls tut
				Game.GetInstance().GetTutorialHUD().TogglePencilControlsReminder(true);
				m_preMissionPencilReminderVisible = true;
				m_preMissionTutDisplayTime = Time.realtimeSinceStartup;
			}
			else if (anyPlayerControlling && forcePencilAvailable && usingForcePencil == false && haveTwoFingersControlsTutBeenSeen == false)
			{
				// Emulating, but no pencil on device, so remind them of those
				Game.GetInstance().GetTutorialHUD().ToggleBasicTouchControlsReminder(true);
				m_preMissionTouchReminderVisible = true;
				m_preMissionTutDisplayTime = Time.realtimeSinceStartup;
			}
			else if (anyPlayerControlling && forcePencilAvailable == false && onlyPencilTutHasBeenSeen)
			{
				// No force pencil, but they did discover that from th epencil tutorial, which makes no sense since they cannot get that tut if no Force
				Game.GetInstance().GetTutorialHUD().ToggleBasicTouchControlsReminder(true);
				m_preMissionTouchReminderVisible = true;
				m_preMissionTutDisplayTime = Time.realtimeSinceStartup;
			}
			else
			{
				KickOffGameplay();
			}
		}
	}

	
	void KickOffGameplay ()
	{
		m_eState = EState.Active;
		
		// Time was frozen at 0 in EnterPreMission.
		Time.timeScale = 1.0f;

		InitLootDrops();

		GameData.GetInstance().GetPlayerData().RecalcStats();
		m_Player.SetLevel(GameData.GetInstance().GetPlayerData().GetCurrentLevel());
     
		GameData.GetInstance().RequestSaveGame();
	}

	void IncreasePatrolAttemptCountIfNeeded()
	{
	    GameDataChallenge challenge = GameData.GetInstance().GetSelectedChallenge();
		GameDataPatrol patrolChallenge = challenge as GameDataPatrol;

		if (patrolChallenge != null)
		{
			patrolChallenge.IncreaseAttemptCount();
		}
	}



	void EnterPaused(bool instant = false)
	{
		// Restored on resume, so a pause during slow motion resumes at the slowed rate rather than
		// 1.
		m_timeScaleBeforePause = Time.timeScale;
		Time.timeScale = 0.0f;
		
		if( instant )
		{
			InGameUIBackground.GetInstance().ShowImmediately();
		}
		else
		{
			InGameUIBackground.GetInstance().FadeIn();	
		}
		InGameUIBanners.GetInstance().SetBannerMode(InGameUIBanners.BannerMode.Off);

		if (GameData.GetInstance().IsPeriodicChallengeActive())
		{
			PTUIScreenManager.ActivateScreen("PeriodicChallengePauseMenu", instant ? PTUIScreenActivate.SkipFadeIn : PTUIScreenActivate.Normal);
		}
		else
		{
			PTUIScreenManager.ActivateScreen("PauseMenu", instant ? PTUIScreenActivate.SkipFadeIn : PTUIScreenActivate.Normal);
		}

		PTAudio.GetInstance().OnEnterPause();
		if( m_Player.m_PrimaryCannon != null )
		{
			m_Player.m_PrimaryCannon.OnEnterPause();
		}
		m_Player.m_SmallGun.OnEnterPause();
		
		m_eState = EState.Paused;
		m_eExitUIType = EExitUIType.None;
	}
	
	void UpdatePaused()
	{
		// Resume waits for the pause UI to finish closing before time restarts.
		if( m_eExitUIType == EExitUIType.Resume && PTUIScreenManager.GetInstance().IsActive() == false )
		{
			m_eState = EState.Active;
			Time.timeScale = m_timeScaleBeforePause;
		}
		
		// Exit and restart wait for the fade started in ExitUI to finish before leaving the scene.
		if( m_eExitUIType == EExitUIType.ExitToFE && Global.IsScreenFadeActive() == false )
		{
			BeforeExit();
			BeforeExitToFE();
			PTMusic.GetInstance().StopCurrentMusic(1.0f);
			Global.ReturnToFrontEnd();
		}
		
		if( m_eExitUIType == EExitUIType.Restart && Global.IsScreenFadeActive() == false )
		{
			BeforeExit();
			// Same as a results-screen restart: the next LateInit sees this and adjusts the
			// pre-mission screen.
			s_bRestartedMission = true;
			Global.LoadScene(Global.GetCurrentScene());
		}
	}
	
	void EnterResults()
	{
		// Frozen time also makes UpdateAverageFPSCount reset rather than sample.
		Time.timeScale = 0.0f;
		InGameUIBackground.GetInstance().FadeIn();
		
		bool isSuccess = m_LevelMgr.GetLevelOutcome() == LevelOutcome.Success;
		PTAudio.GetInstance().OnEnterPause();
		PlayerGatlingCannon cannon = m_Player.m_PrimaryCannon != null ? m_Player.m_PrimaryCannon.GetComponent<PlayerGatlingCannon>() : null;
		if (cannon != null)
		{
			cannon.OnEnterPause();
		}
		m_Player.m_SmallGun.OnEnterPause();
		
		// The prologue is a weird state, so lets just return to FE, and not take stuff away!!!!!!
		if (GameData.GetInstance().IsPrologueActive())
		{
		    // Prologue skips integrity loss and results screens and exits straight to the front
		    // end once the fade ends.
		    GameData.GetInstance().EndLoadoutSwapState(isSuccess);		    
            m_eExitUIType = EExitUIType.ExitToFE;
            Global.StartScreenFade(ScreenFades.Direction.Out, ScreenFades.Style.Default, 2f, false);
            Analytics.GetCastedInstance().RecordEvent_MissionCompleted();
            Analytics.GetCastedInstance().RecordEvent_MissionBenchmark();
		}
		else
		{		
			if (!GameData.GetInstance().IsPeriodicChallengeActive())
			{
				//hp에 의한 비율적인 structure integrity가 차감된다.
				float structuralIntegrity = Mathf.Clamp(m_Player.GetHP() / m_Player.GetInitialHP(), 0, 1);
				GameData.GetInstance().GetPlayerData().ReduceStructuralIntegrity(structuralIntegrity);
			}
			else
			{
				GameData.GetInstance().GetActivePeriodicChallenge().OnChallengeEnded(isSuccess);
			}
			
			bool levelledUp = ScoreData.GetInstance().GetResults().m_levelledUp;
			
			string resultsScreenName = string.Empty;
			if( isSuccess )
			{
				bool isPeriodic = GameData.GetInstance().GetSelectedChallenge().GetChallengeType() == EChallengeType.Periodic;
				bool isMulti = isPeriodic && GameData.GetInstance().IsMultiplayerActive();
				
				UICurrencyBar.GetInstance().LockDisplay(true, true);
				
				if (isPeriodic)
				{
					resultsScreenName = isMulti ? "MultiplayerResultsScreen" : "PeriodicChallengeResultsScreen";
				}
				else
				{
					resultsScreenName = "ResultsScreen";
				}
				
				InGameUIBanners.GetInstance().SetBannerMode(InGameUIBanners.BannerMode.Success, isMulti ? true : false);
				
				Analytics.GetCastedInstance().RecordEvent_MissionCompleted();
				Analytics.GetCastedInstance().RecordEvent_MissionBenchmark();
			}
			else
			{
				bool isPeriodic = GameData.GetInstance().GetSelectedChallenge().GetChallengeType() == EChallengeType.Periodic;
				bool isMulti = isPeriodic && GameData.GetInstance().IsMultiplayerActive();

				if (isPeriodic)
				{
					resultsScreenName = isMulti ? "MultiplayerResultsScreen" : "PeriodicChallengeFailureScreen";
				}
				else
				{
					resultsScreenName = "FailureScreen";
				}

				InGameUIBanners.GetInstance().SetBannerMode(InGameUIBanners.BannerMode.Failure, isMulti ? true : false);
				Analytics.GetCastedInstance().RecordEvent_MissionFailed();
			}
			
			if( levelledUp )
			{
				// The level-up screen runs first and leads on to the results or failure screen.
				UIScreen_LevelUp.GetInstance().SetNextScreen(resultsScreenName);
                
                if (UIScreen_OpenSalvage.GetInstance().EnterSalvageScreen("LevelUp", null))
				{

				}
				else
				{
					PTUIScreenManager.ActivateScreen("LevelUp", PTUIScreenActivate.Normal );
				}
			}
			else
			{
                if (UIScreen_OpenSalvage.GetInstance().EnterSalvageScreen(resultsScreenName, null))
				{

				}
				else
				{
					PTUIScreenManager.ActivateScreen(resultsScreenName, PTUIScreenActivate.Normal );
				}
			}
			
			m_eExitUIType = EExitUIType.None;
		}

		GameData.GetInstance().GetPlayerData().UpdateFailureChecker(isSuccess);
		m_eState = EState.Results;
	}
	
	void UpdateResults()
	{
		if( m_eExitUIType == EExitUIType.ExitToFE && Global.IsScreenFadeActive() == false )
		{
            if (GameData.GetInstance().IsLoadoutSwapActive())
            {
                bool isSuccess = m_LevelMgr.GetLevelOutcome() == LevelOutcome.Success;
                GameData.GetInstance().EndLoadoutSwapState(isSuccess);
            }

			BeforeExit();
			Global.ReturnToFrontEnd();
		}
		
		if( m_eExitUIType == EExitUIType.Restart || m_eExitUIType == EExitUIType.Revive)
		{
			if( Global.IsScreenFadeActive() == false )
			{
				if (m_eExitUIType == EExitUIType.Revive)
				{
					// Only a revive with a valid checkpoint restarts from it; otherwise the reload
					// starts the mission from the beginning.
					s_bRestartingFromCheckpoint = ScoreData.GetInstance().HasValidCheckpoint();
				}

				BeforeExit();
				// Read in the next scene's LateInit to skip or fade-skip the pre-mission screen,
				// then cleared there.
				s_bRestartedMission = true;
				Global.LoadScene(Global.GetCurrentScene());
			}
		}
	}
	
	public void ExitUI(EExitUIType eExitType)
	{
		m_eExitUIType = eExitType;
		if( eExitType == EExitUIType.Resume )
		{
			InGameUIBackground.GetInstance().FadeOut();
			// Resume only closes the pause UI; UpdatePaused restores time once it is gone.
			PTUIScreenManager.ActivateScreen(string.Empty, PTUIScreenActivate.ExitUI);
		}
		if( eExitType == EExitUIType.Restart || eExitType == EExitUIType.Revive || eExitType == EExitUIType.ExitToFE)
		{

            // A periodic challenge ends its loadout swap at exit time; UpdateResults handles the
            // non-periodic case when the fade ends.
            if(GameData.GetInstance().IsPeriodicChallengeActive() && eExitType == EExitUIType.ExitToFE)
            {
                bool isSuccess = m_LevelMgr.GetLevelOutcome() == LevelOutcome.Success;
                GameData.GetInstance().EndLoadoutSwapState(isSuccess);
            }

			PTTutorial aTutorial = Game.GetInstance().GetActivetutorial();

			if (null != aTutorial)
			{
				aTutorial.OnAbort();
			}

			if (eExitType == EExitUIType.ExitToFE && GameData.GetInstance().IsMultiplayerActive())
			{
				GameData.GetInstance().GetMultiplayerData().SetCurrentOpponent(null); // clean up MP NPC Knight
			}

			bool isTryAgainOrRevive = eExitType == EExitUIType.Restart || eExitType == EExitUIType.Revive;
			PTUIScreenManager.GetInstance().FreezeExitingScreen(true);
			PTUIScreenManager.ActivateScreen(string.Empty, PTUIScreenActivate.ExitUIWithoutFadeOut);
			// The last argument is true only for restart and revive, which reload this scene
			// rather than go to the front end.
			Global.StartScreenFade(ScreenFades.Direction.Out, ScreenFades.Style.Default, 2f, isTryAgainOrRevive);
		}
	}


	
	//--- Spline 작업 ---------
	List<GameSpline> FindGameSplines(GameObject gameplayRoot)
	{
		List<GameSpline> gameSplines = new List<GameSpline>();
		FindGameSplinesRecursive(gameSplines, gameplayRoot.transform);

		return gameSplines;
	}

	/// <summary>
	/// Collects splines depth-first in hierarchy order, parent before children.
	/// </summary>
	void FindGameSplinesRecursive(List<GameSpline> splines, Transform obj)
	{
		GameSpline spline = obj.GetComponent<GameSpline>();
		if (spline != null)
		{
			for (int i = 0; i < splines.Count; i++)
			{
			}

			splines.Add(spline);
		}
		for (int i = 0; i < obj.childCount; i++)
		{
			FindGameSplinesRecursive(splines, obj.GetChild(i));
		}
	}

	List<GameSpline> FindPatrolGameSplines()
	{
		return PatrolManager.GetInstance().GetGameSplines();
	}

	public Player GetPlayer()
	{
		return m_Player;
	}

	public NPCKnight GetNPCKnight()
	{
		return m_NPCKnight;
	}

	public LevelManager GetLevelManager()
	{
		return m_LevelMgr;
	}

	public CameraManager GetCameraManager()
	{
		return m_CamMgr;
	}

	public HUD GetHUD()
	{
		return m_HUD;
	}
	
	public TutorialHUD GetTutorialHUD()
	{
		return m_TutorialHUD;
	}

	public PTAudioBank GetAudioBankVO()
	{
		return m_audioBankVO;
	}

	public bool IsInMeleeMode()
	{
		return m_Player != null && m_Player.IsInMeleeMode();
	}
	public EState GetState()
	{
	    return m_eState;
	}
	
	/// <summary>
	/// Results also counts as paused, since time is frozen there too.
	/// </summary>
	public bool IsPaused()
	{
		bool isPaused = false;

		if( m_eState == EState.Paused || m_eState == EState.Results )
		{
			isPaused = true;
		}

		return isPaused;
	}

	public bool IsInActiveState()
	{
		return m_eState == EState.Active;
	}

	public void SetActiveTutorial(PTTutorial tutorial)
	{
		m_activeTutorial = tutorial;
	}

	public PTTutorial GetActivetutorial()
	{
		return m_activeTutorial;
	}

	void OnPeriodicChallengeLevelLoaded()
	{
		GameData.GetInstance().GetActivePeriodicChallenge().OnPeriodicChallengeLevelLoaded();
	}
	
    /// <summary>
    /// Counts out-of-ammo events for the whole mission; reset only in Awake.
    /// </summary>
    public void OnWeaponOutOfAmmo( SelectedWeaponType weaponType )
	{
		m_globalOutOfAmmoCounter++;

		TutorialScreenManager.GetInstance().OnWeaponOutOfAmmo(weaponType);
	}

	public int GetOutOfAmmoCount()
	{
		return m_globalOutOfAmmoCounter;
	}

	public bool IsInMultiplayer()
	{
		return GameData.GetInstance().IsMultiplayerActive();
	}
	
	public bool IsInMultiplayerEasyMode()
	{
		return m_isInMultiplayerEasyMode;
	}

	public float GetMultiplayerEasyModeDamageScale()
	{
		// Below 40% health the scale is halved: 0.5 becomes 0.25.
		bool dynamicDifficultyIsHelping = m_Player.GetHealthBarFillValue() < 0.4f;
		return dynamicDifficultyIsHelping ? c_mpTutorialEasyModeDmgScale/2 : c_mpTutorialEasyModeDmgScale;
	}

	#region Performance Reporting
	public void ResetAverageFPSCount()
	{
		m_averageFPSStartTime = RealTime.time;
		m_averageFPSFrames = 0;
	}

	public void UpdateAverageFPSCount()
	{
		// Any non-Active state or time scale below 1 restarts the block, so a sample never spans a
		// pause, results screen or slow motion.
		if ((m_eState != EState.Active) || (Time.timeScale < 1.0f)) //Don't track paused or slow-mo states
		{
			ResetAverageFPSCount();
		}
		else
		{
			++m_averageFPSFrames;

			//Have we rendered enough frames to be significant?
			if (m_averageFPSFrames >= k_averageFPSNumFramesToTime)
			{
				//Calculate the FPS in this block of frames
				float startFrameTime = m_averageFPSStartTime;
				float endFrameTime = RealTime.time;

				float blockLengthSeconds = endFrameTime - startFrameTime;
				// Example: 100 frames over 2.5 real seconds gives 100 / 2.5 = 40 FPS. Frames are
				// counted from the first Active full-speed frame after a reset, so the block
				// length is always positive once 100 frames have passed.
				float averageFPS = k_averageFPSNumFramesToTime / blockLengthSeconds;

				Analytics.GetCastedInstance().GetStatsTracker().AddFramerateSample(averageFPS);

				//Reset for the next block
				ResetAverageFPSCount();
			}
		}
	}
	#endregion

}
