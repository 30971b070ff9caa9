/*
 * Loads, tracks and switches the game's UI screens, which live in additive Unity scenes called
 * screen groups. Each group is registered with usage flags and a list of screen names. When a
 * group scene arrives, OnScreenGroupLoaded collects its screens into a shared static registry.
 * Callers request screens by name through ActivateScreen, which only records the target. Update
 * then runs the per-frame sequence: wait for an on-demand group load, exit the current screen,
 * enter the upcoming one, and unload on-demand groups afterwards. A name-keyed back-screen map,
 * filled on forward navigation, drives GoBackToPreviousScreen.
 */
using UnityEngine;
using System.Collections.Generic;
using System.IO;
using UnityEngine.SceneManagement;
using System;

public class PTUIScreenManager : MonoBehaviour
{
	/// <summary>
	/// Screen names in the form that FindScreenByName and the group screen lists compare against.
	/// </summary>
	public const string CRAFTING_SCREEN_ID = "Crafting";
	public const string SUPPLY_DROPS_SCREEN_ID = "SupplyDrops";
	public const string WARGEAR_SCREEN_ID = "Wargear";
	public const string HOME_SCREEN_ID = "Home";
	public const string OPEN_SALVAGE_SCREEN_ID = "OpenSalvage";
	public const string SOCIAL_LOGIN_SCREEN_ID = "SocialLogin";
	public const string VIP_SCREEN_ID = "VIP";
	public const string SALVAGE_RUN_SCREEN_ID = "SupplyRun";
	public const string SHOP_SCREEN_ID = "Shop";
	public const string SHOP_DETAILS_SCREEN_ID = "ShopPackDetails";

	/// <summary>
	/// Usage flags of the screen groups: the front end loads Content, a mission loads Menus, and
	/// Overlay groups carry both bits so they stay loaded in either.
	/// </summary>
	public static class UIScreenLayers
	{
		public const int Content = 1;
		public const int Menus = 2;
		public const int Overlay = Content | Menus;
	}

	/// <summary>
	/// m_CurrentScreen is the screen being processed each frame, and m_UpcomingScreen is the
	/// requested target. While the two differ, or re-entry is requested, Update keeps running its
	/// transition.
	/// </summary>
	private PTUIScreen m_CurrentScreen = null;
	private PTUIScreen m_UpcomingScreen = null;
	private PTUIScreen m_OutgoingScreen = null;
	private PTUIScreenActivate m_ActivateType;
	/// <summary>
	/// Holds the name of a screen that has fully exited, so that its on-demand group can be
	/// unloaded once the next screen is active.
	/// </summary>
	private string m_ScreenToUnload = null;
	private bool m_bFreezeExitingScreen = false;
	/// <summary>
	/// Set from allowReEntry, so the same screen can exit and enter again. It is cleared when the
	/// upcoming screen enters.
	/// </summary>
	private bool m_bReEntry = false;
	private bool m_goingBack = false;

	static private PTModuleLog s_Log = PTModuleLog.Create("UIScreenManager");
	static PTUIScreenManager s_Instance = null;
	static PTUICommon s_UICommon = null;
	[SerializeField]
	static List<PTUIScreenGroupEntry> s_ScreenGroups = new List<PTUIScreenGroupEntry>();
	[SerializeField]
	static List<PTUIScreen> s_Screens = new List<PTUIScreen>();
	/// <summary>
	/// Comma-joined names of the screens in the most recent group to load, e.g. "Home,Shop".
	/// </summary>
	static string s_strScreensLoaded = string.Empty;
	static bool s_bDontLoadParentScene = false;

	string m_strScreenGroupLoadingScreen;
	PTUIScreenActivate m_eScreenGroupLoadingActivate;
	string m_prevScreenName = string.Empty;
	float m_fScreenGroupLoadingTimer = 0f;
	AsyncOperation m_AsyncLoadingOp = null;
	string m_asyncLoadingSceneName = string.Empty;
	int m_delayToStabiliseTimestep = 0;
	/// <summary>
	/// After an on-demand load finishes, Update waits this many extra frames before activating.
	/// With 2, the first frame runs GC.Collect and counts 2→1, the second counts 1→0, and the third
	/// activates.
	/// </summary>
	const int k_iFramesToStabiliseTimestep = 2;

	/// <summary>
	/// Maps a screen name to the screen it was reached from, with the last forward navigation
	/// winning.
	/// </summary>
	Dictionary<string, string> m_backScreenNames = new Dictionary<string, string>();

	public static void CreateInstanceIfRequired()
	{
		if(s_Instance == null)
		{
			//new static instance of UI manager
			GameObject oNewGameObject = new GameObject("[UIScreenManager]");
			// The manager object survives scene changes, and shared UI and group roots are
			// parented under it.
			DontDestroyOnLoad(oNewGameObject);
			s_Instance = oNewGameObject.AddComponent<PTUIScreenManager>();
			ScreenGroups.Register();
		}
	}

	public static void RegisterScreenGroup(string strScene, int iUsageFlags, string[] astrScreenNames, bool withinAnotherScene = false)
	{
		CreateInstanceIfRequired();
		// Creates the entry if this scene has not been seen yet, so a group can be registered
		// before or after its scene loads.
		PTUIScreenGroupEntry e = GetScreenGroupEntry(strScene);
		e.iUsageFlags = iUsageFlags;
		e.astrScreens = astrScreenNames;
		e.withinAnotherScene = withinAnotherScene;
	}

	public static bool LoadScreenGroups(int iUsageFlags, bool oneAtATime = false)
	{
		CreateInstanceIfRequired();
		// Passing the wanted flags as the flags to keep unloads every loaded group that lacks
		// them. For example, loading Menus (2) drops a Content (1) group but keeps an Overlay (3)
		// group.
		UnloadScreenGroups(iUsageFlags);
		int iCount = s_ScreenGroups.Count;
		for(int i = 0; i < iCount; i++)
		{
			if(s_ScreenGroups[i].groupRoot == null)
			{
				// A group with usage flags 0 never matches here, so it is only loaded on demand by
				// screen name.
				if((s_ScreenGroups[i].iUsageFlags & iUsageFlags) > 0)
				{
					if(!s_ScreenGroups[i].withinAnotherScene)
					{
						System.GC.Collect();
						SceneManager.LoadScene(s_ScreenGroups[i].strSceneName, LoadSceneMode.Additive);
						if(oneAtATime)
						{
							s_bDontLoadParentScene = true;
							// With oneAtATime, it returns false right after starting one
							// synchronous load, so the caller can call again. Groups whose
							// groupRoot is already set are skipped on the next pass.
							return false;
						}
					}
					// for non-standalone scene groups that
					// get loaded additively (i.e. IN ADDITION to
					// the current "main" scene), do not attempt
					// to load the parent scene
					s_bDontLoadParentScene = true;
				}
			}
		}
		// True means no further group needed a scene load in this pass.
		return true;
	}

	/// <summary>
	/// Coroutine form of LoadScreenGroups. It yields on each scene load, so matching groups load
	/// one after another.
	/// </summary>
	public static System.Collections.IEnumerator LoadScreenGroupsAsync(int iUsageFlags)
	{
		CreateInstanceIfRequired();
		UnloadScreenGroups(iUsageFlags);
		int iCount = s_ScreenGroups.Count;
		for (int i = 0; i < iCount; i++)
		{
			if (s_ScreenGroups[i].groupRoot == null)
			{
				if ((s_ScreenGroups[i].iUsageFlags & iUsageFlags) > 0)
				{
					if (!s_ScreenGroups[i].withinAnotherScene)
					{
						AsyncOperation operation = SceneManager.LoadSceneAsync(s_ScreenGroups[i].strSceneName, LoadSceneMode.Additive);
						yield return operation;
					}

					// for non-standalone scene groups that
					// get loaded additively (i.e. IN ADDITION to
					// the current "main" scene), do not attempt
					// to load the parent scene
					s_bDontLoadParentScene = true;
				}
			}
		}
	}

	/// <summary>
	/// Each group's screens are Deinit-ed and removed from the registry before its root object is
	/// destroyed. Groups with flags 0 always fail the keep test and are unloaded here too.
	/// </summary>
	public static void UnloadScreenGroups(int iUsageFlagsToKeep)
	{
		int iCount = s_ScreenGroups.Count;
		for(int i = 0; i < iCount; i++)
		{
			if(s_ScreenGroups[i].groupRoot != null)
			{
				if((s_ScreenGroups[i].iUsageFlags & iUsageFlagsToKeep) == 0)
				{
					int iLoaded = s_ScreenGroups[i].loadedScreens.Count;
					for(int n = 0; n < iLoaded; n++)
					{
						s_ScreenGroups[i].loadedScreens[n].Deinit();
						s_Screens.Remove(s_ScreenGroups[i].loadedScreens[n]);
					}
					GameObject.Destroy(s_ScreenGroups[i].groupRoot.gameObject);
					s_ScreenGroups[i].groupRoot = null;
					s_ScreenGroups[i].loadedScreens.Clear();
					System.GC.Collect();
				}
			}
		}
	}

	/// <summary>
	/// Single-group unload used by the on-demand path, with the same steps as UnloadScreenGroups
	/// but no GC.Collect.
	/// </summary>
	static void UnloadScreenGroup(PTUIScreenGroupEntry group)
	{
		if(group != null)
		{
			int iLoaded = group.loadedScreens.Count;
			for(int n = 0; n < iLoaded; n++)
			{
				group.loadedScreens[n].Deinit();
				s_Screens.Remove(group.loadedScreens[n]);
			}
			GameObject.Destroy(group.groupRoot.gameObject);
			group.groupRoot = null;
			group.loadedScreens.Clear();
		}
	}

    public static void EnableCameras(bool bInGame, bool bBack, bool bMain, bool bDialog)
    {
        if (s_UICommon != null)
        {
			s_UICommon.m_UIBackgroundCamera.enabled = bBack;
			s_UICommon.m_UIMainCamera.enabled = bMain;
			s_UICommon.m_UIDialogCamera.enabled = bDialog;
		}

	}
	
	/// <summary>
	/// Called when a group scene's root appears. It binds that root to its entry and registers the
	/// contained screens. It also keeps a single shared PTUICommon for cameras and the event
	/// system.
	/// </summary>
	public static void OnScreenGroupLoaded(PTUIScreenGroup group)
	{
		bool bInit = false;
		CreateInstanceIfRequired();
		PTUIScreenGroupEntry e = GetScreenGroupEntry(group.GetSceneName());
		e.groupRoot = group;
		s_strScreensLoaded = string.Empty;
		AddAndInitChildScreens(group.transform, e);
		PTUICommon uiCommon = group.UICommon;
		// The first group to load donates its PTUICommon. Every later group has its canvases
		// pointed at the shared cameras, and its own copy is destroyed at once.
		if(s_UICommon == null)
		{
			s_UICommon = uiCommon;
			s_UICommon.transform.SetParent(s_Instance.transform, false);
			s_UICommon.m_EventSystem.SetActive(true);
			bInit = true;
		}
		else
		{
			group.FixCanvasCameras(s_UICommon);
			DestroyImmediate(uiCommon.gameObject);
		}

		group.gameObject.transform.SetParent(s_Instance.transform, true);

		// The parent scene is loaded only for the first group, and only when no LoadScreenGroups
		// call has set s_bDontLoadParentScene. It is also skipped when that scene is already
		// current.
		if(bInit)
		{
			if(!s_bDontLoadParentScene)
			{				
				string strParentScene = group.ParentScene;
				if(strParentScene != string.Empty)
				{
					if(strParentScene != Global.GetCurrentScene())
					{
						Global.SetCurrentScene(strParentScene);
						SceneManager.LoadScene(strParentScene, LoadSceneMode.Additive);
					}
				}
			}
		}
	}
	
	/// <summary>
	/// Starts an additive load of the first group listing the name. The operation is stored so that
	/// Update and InternalActivateScreen wait on it, and the post-load frame delay is armed.
	/// </summary>
	bool LoadScreenGroupByScreenNameAsync(string strName)
	{
		for(int i = 0; i < s_ScreenGroups.Count; i++)
		{
			if(s_ScreenGroups[i].astrScreens != null)
			{
				int iScreenCount = s_ScreenGroups[i].astrScreens.Length;
				for(int n = 0; n < iScreenCount; n++)
				{
					if(s_ScreenGroups[i].astrScreens[n] == strName)
					{
						m_asyncLoadingSceneName = s_ScreenGroups[i].strSceneName;
						m_AsyncLoadingOp = SceneManager.LoadSceneAsync(s_ScreenGroups[i].strSceneName, LoadSceneMode.Additive);
						m_delayToStabiliseTimestep = k_iFramesToStabiliseTimestep;
						return true;
					}
				}
			}
		}
		return false;
	}
 
	/// <summary>
	/// Returns true once any group lists the name, even if nothing was unloaded. It unloads only an
	/// on-demand group (flags 0) that holds exactly one loaded screen.
	/// </summary>
	static bool UnloadScreenOnExitIfRequired(string strName)
	{
		for(int i = 0; i < s_ScreenGroups.Count; i++)
		{
			if(s_ScreenGroups[i].astrScreens != null)
			{
				int iScreenCount = s_ScreenGroups[i].astrScreens.Length;
				for(int n = 0; n < iScreenCount; n++)
				{
					if(s_ScreenGroups[i].astrScreens[n] == strName)
					{
						PTUIScreenGroupEntry e = s_ScreenGroups[i];
						if(e.iUsageFlags == 0 && e.loadedScreens.Count == 1)
						{
							UnloadScreenGroup(e);
						}
						return true;
					}
				}
			}
		}
		return false;
	}
	
	static PTUIScreenGroupEntry GetScreenGroupEntry(string strSceneName)
	{
		int iCount = s_ScreenGroups.Count;
		for(int i = 0; i < iCount; i++)
		{
			if(s_ScreenGroups[i].strSceneName == strSceneName)
			{
				return s_ScreenGroups[i];
			}
		}
		PTUIScreenGroupEntry e = new PTUIScreenGroupEntry();
		e.strSceneName = strSceneName;
		s_ScreenGroups.Add(e);
		return e;
	}

	/// <summary>
	/// Depth-first search for PTUIScreen components. Once a screen is found, its children are not
	/// scanned, so nested screens are not registered separately.
	/// </summary>
	static void AddAndInitChildScreens(Transform t, PTUIScreenGroupEntry sge)
	{
		PTUIScreen pScreen = t.GetComponent<PTUIScreen>();
		if(pScreen != null)
		{
			s_Screens.Add(pScreen);
			sge.loadedScreens.Add(pScreen);

			if(s_strScreensLoaded == string.Empty)
			{
				s_strScreensLoaded = pScreen.ScreenName;
			}
			else
			{
				s_strScreensLoaded = s_strScreensLoaded+","+pScreen.ScreenName;
			}

			pScreen.InternalInit();
		}
		else
		{
			int iChildren = t.childCount;
			for(int i = 0; i < iChildren; i++)
			{
				AddAndInitChildScreens(t.GetChild(i), sge);
			}
		}
	}

	/// <summary>
	/// The order matters: an on-demand load blocks everything else, then the stabilising frames,
	/// then pending unloads, then the current screen's processing and the transition.
	/// </summary>
	void Update()
	{
		float fRealDeltaTime = RealTime.deltaTime;
	
		//wait for async loading
		if(null != m_AsyncLoadingOp)
		{
			m_fScreenGroupLoadingTimer += Time.deltaTime;
			if (m_AsyncLoadingOp.isDone)
			{
				if(m_delayToStabiliseTimestep > 0)
				{
					if(m_delayToStabiliseTimestep == k_iFramesToStabiliseTimestep)
					{
						System.GC.Collect();
					}
					m_delayToStabiliseTimestep--;
					return;
				}
				else
				{
					PTUIScreen screen = FindScreenByName(m_strScreenGroupLoadingScreen);
					// If the loaded group lacks the awaited screen, the operation stays set. Each
					// later frame returns here, and all activations are ignored.
					if(screen)
					{
						//unload initial screen group bootstrap scene
						if(!string.IsNullOrEmpty(m_asyncLoadingSceneName))
						{
							// The on-demand group scene is unloaded once its screens are
							// registered.
							SceneManager.UnloadSceneAsync(m_asyncLoadingSceneName);
						}
						m_asyncLoadingSceneName = string.Empty;
						m_AsyncLoadingOp = null;
						m_fScreenGroupLoadingTimer = 0f;
						InternalActivateScreen(screen, m_eScreenGroupLoadingActivate);
					}
				}
			}

			return;
		}

		//wait for screens to finish unloading any previous assets
		if(m_delayToStabiliseTimestep > 0)
		{
			m_delayToStabiliseTimestep--;
			return;
		}

		// unload screens if required
		if(m_ScreenToUnload != null)
		{
			// Unloading waits until the new screen is active, or until no screen is current, so
			// the outgoing group is not destroyed mid-transition.
			if(m_CurrentScreen == null || m_CurrentScreen.GetState() == PTUIScreenState.Active)
			{
				if (UnloadScreenOnExitIfRequired(m_ScreenToUnload))
				{
					System.GC.Collect();
					m_ScreenToUnload = null;
				}
			}
		}

		// process current screen animation
		if(m_CurrentScreen != null)
		{
			m_CurrentScreen.InternalProcess(fRealDeltaTime);
			if(m_CurrentScreen.GetState() == PTUIScreenState.Active)
			{
				//screen finished exiting
				m_OutgoingScreen = null;
			}
		}

		// These two assignments run on every frame while the transition is pending, so they track
		// the current screen until it is replaced.
		if(m_UpcomingScreen != m_CurrentScreen || m_bReEntry)
		{
			m_prevScreenName = (m_CurrentScreen != null)? m_CurrentScreen.GetName() : string.Empty;
			m_OutgoingScreen = m_CurrentScreen;
			if(m_CurrentScreen != null)
			{
				// && binds tighter than ||, so an Active screen always starts its exit. An
				// ExitPending screen starts its exit only while not frozen.
				if(m_CurrentScreen.GetState() == PTUIScreenState.Active ||
				   m_CurrentScreen.GetState() == PTUIScreenState.ExitPending && !m_bFreezeExitingScreen)
				{
					if(m_UpcomingScreen != null)
					{
						// allow upcoming to begin transitioning in while we process exit
						m_UpcomingScreen.BeginEnter();
					}
					m_CurrentScreen.InternalBeginExit(m_ActivateType, m_UpcomingScreen);
				}
				else if(! m_CurrentScreen.IsFading() && ! m_bFreezeExitingScreen)
				{
					m_ScreenToUnload = m_CurrentScreen.GetName();
					m_CurrentScreen.InternalExit(m_ActivateType);
					m_CurrentScreen = null;
				}
			}

			// activate upcoming, if any
			if(m_CurrentScreen == null && m_UpcomingScreen != null)
			{
				m_bReEntry = false;
				m_CurrentScreen = m_UpcomingScreen;
				m_CurrentScreen.InternalEnter(m_ActivateType);

				// to take care some UI Screen case, which is not covered by "OnScreenActivation"
				if (m_CurrentScreen != null)
				{
					// Important: not sure what the order of this really should be, but
					// CheckTriggers will kick off the next intervention, so call EndIntervention() first
					// to be sure
					PTInterventionSystem.EndIntervention();
					PTInterventionSystem.CheckTriggers(m_CurrentScreen.ScreenName, PTUIInterventionTriggerPoint.ScreenEntry);
					PTInterventionSystem.CheckCompletion(m_CurrentScreen.ScreenName, PTUIInterventionTriggerPoint.ScreenEntry, string.Empty);
				}
			}
		}
	}

	/// <summary>
	/// A screen-activation intervention may take over, in which case the request is dropped. The
	/// completion check still runs, with the previous screen's name.
	/// </summary>
	public static void ActivateScreen(string strScreen, PTUIScreenActivate eActivateType = PTUIScreenActivate.Normal, bool allowReEntry = false, bool goingBack = false)
	{
		CreateInstanceIfRequired();
		string oldScreen = string.Empty;
        if (s_Instance.GetCurrentScreen() != null)
        {
            oldScreen = s_Instance.GetCurrentScreen().GetName();
        }
		bool didActivateTutorialIntervention;
		PTInterventionSystem.CheckTriggers(strScreen, PTUIInterventionTriggerPoint.ScreenActivation, out didActivateTutorialIntervention);
        if (!didActivateTutorialIntervention)
        {
            // Note the argument order: the internal method takes goingBack before allowReEntry.
            s_Instance.InternalActivateScreen(strScreen, eActivateType, goingBack, allowReEntry);
        }
        PTInterventionSystem.CheckCompletion(strScreen, PTUIInterventionTriggerPoint.ScreenActivation, oldScreen);
    }

	// Wrapper utility function for re-using the exisiting screen navigation system
	// while also helping to insulate the logic of getting the previous screen 
	// in the case the caller isn't sure which screen the back button should navigate to
	// just to be able to use the screen history system.
	public static void GoBackToPreviousScreen(PTUIScreenActivate eActivateType = PTUIScreenActivate.Normal, bool allowReEntry = false)
	{
        if (s_Instance.m_CurrentScreen != null)
        {
            // Without recorded history, GetBackScreen returns an empty name, and that name is
            // passed on as the target.
            string screen = GetInstance().GetBackScreen(s_Instance.m_CurrentScreen);
            GoBackToScreen(screen, eActivateType, allowReEntry);
        }
	}

	// Helper function for navigating back to a screen while storing that info in the screen history manager.
	public static void GoBackToScreen(string strScreen, PTUIScreenActivate eActivateType, bool allowReEntry = false)
	{
		ActivateScreen(strScreen, eActivateType, allowReEntry, /*goingBack=*/true);
	}

	void InternalActivateScreen(string strScreen, PTUIScreenActivate eActivateType, bool goingBack = false, bool allowReEntry = false)
	{
		PTUIScreen target = null;
		m_bReEntry = allowReEntry;
		m_goingBack = goingBack;
		//ignore all activations until async load has finished
		if(null != m_AsyncLoadingOp)
		{
			return;
		}

		if(eActivateType != PTUIScreenActivate.ExitUI &&
		   eActivateType != PTUIScreenActivate.ExitUIWithoutFadeOut)
		{
			target = FindScreenByName(strScreen);
			if(target == null)
			{
				// if not loaded, try to load screens on demand
				if(LoadScreenGroupByScreenNameAsync(strScreen))
				{
					// delay activation until screen group has been loaded
					if(null == m_AsyncLoadingOp)
					{
						//sometimes async load happens too quickly
						//if async finishes at same time than call to InternalActivateScreen, this will be executed bc flag in not updated to true yet.
						return;
					}
					m_strScreenGroupLoadingScreen = strScreen;
					m_eScreenGroupLoadingActivate = eActivateType;
					m_fScreenGroupLoadingTimer = 0f;
					return;
				}
			}
		}

		// The exit types clear the target and become ordinary activation types. Update then exits
		// the current screen without entering another.
		if(eActivateType == PTUIScreenActivate.ExitUI)
		{
			m_UpcomingScreen = null;
			eActivateType = PTUIScreenActivate.Normal;
		}
		else
		if(eActivateType == PTUIScreenActivate.ExitUIWithoutFadeOut)
		{
			m_UpcomingScreen = null;
			eActivateType = PTUIScreenActivate.SkipFadeOut;
		}

		if(target != null)
		{
			InternalActivateScreen(target, eActivateType);
		}
	}

	void InternalActivateScreen(PTUIScreen targetScreen, PTUIScreenActivate eActivateType)
	{
		if(targetScreen != m_CurrentScreen || m_bReEntry)
		{
			m_ActivateType = eActivateType;
			m_UpcomingScreen = targetScreen;
			if(m_CurrentScreen != null)
			{
				// History is recorded only on forward moves, keyed by the target's name.
				if(m_UpcomingScreen != null && !m_goingBack && !m_bReEntry)
				{
					// only store previous screen name when going forwards. Going back (back comands, coming in from other scene) will rebuild the history under better circumstances,
					// i.e. were the normal forward flow is prioritized
					GetInstance().SetBackScreen(m_UpcomingScreen, m_CurrentScreen.GetName());
				}
				if (m_CurrentScreen.GetState() == PTUIScreenState.Active)
				{
					//kick off exit
					m_CurrentScreen.SetState(PTUIScreenState.ExitPending);
				}
			}
		}
	}

	public bool IsLoadingNextScreen()
	{
		return null != m_AsyncLoadingOp;
	}

	public void SetBackScreen(PTUIScreen screen, string backScreen)
	{
		SetBackScreen(screen.GetName(), backScreen);
	}

	public void SetBackScreen(string screen, string backScreen)
	{
		m_backScreenNames[screen] = backScreen;
	}

	/// <summary>
	/// Returns an empty string when the screen has no recorded back screen.
	/// </summary>
	public string GetBackScreen(PTUIScreen screen, bool assert = true)
	{
		return GetBackScreen(screen.GetName(), assert);
	}

	public string GetBackScreen(string screen, bool assert = true)
	{
		string backScreen;
		if (m_backScreenNames.TryGetValue(screen, out backScreen))
		{
			return backScreen;
		}
		return string.Empty;
	}

	public PTUIScreen GetCurrentScreen()
	{
		return m_CurrentScreen;
	}

	public PTUIScreen GetNextScreen()
	{
		return m_UpcomingScreen;
	}

	public PTUIScreen GetOutgoingScreen()
	{
		return m_OutgoingScreen;
	}

	public string GetPreviousScreenName()
	{
		return m_prevScreenName;
	}

	public static PTUIScreenManager GetInstance()
	{
		CreateInstanceIfRequired();
		return s_Instance;
	}

	public bool IsActive()
	{
		// True while a screen is shown or one is queued, including during a transition.
		return m_CurrentScreen != null || m_UpcomingScreen != null;
	}

	/// <summary>
	/// Releasing a freeze that was set restarts the current screen's exit toward the upcoming
	/// screen immediately. Setting or clearing the flag otherwise only stores it.
	/// </summary>
	public void FreezeExitingScreen(bool bFreeze)
	{
		if(m_bFreezeExitingScreen)
		{
			if(!bFreeze)
			{
				m_CurrentScreen.InternalBeginExit(m_ActivateType, m_UpcomingScreen);
			}
		}
		m_bFreezeExitingScreen = bFreeze;
	}

	/// <summary>
	/// Linear search of the shared registry by GetName. It returns the first match, or null if the
	/// screen's group is not loaded.
	/// </summary>
	public PTUIScreen FindScreenByName(string strName)
	{
		int iCount = s_Screens.Count;
		for(int i = 0; i < iCount; i++)
		{
			PTUIScreen s = s_Screens[i];
			if(s.GetName() == strName)
			{
				return s;
			}
		}
		return null;
	}

	/// <summary>
	/// The camera getters return null until the first group has supplied the shared PTUICommon.
	/// </summary>
	public static Camera GetBackgroundCamera()
	{
		return s_UICommon == null ? null : s_UICommon.m_UIBackgroundCamera;
	}

	public static Camera GetMainCamera()
	{
		return s_UICommon == null ? null : s_UICommon.m_UIMainCamera;
	}

	public static Camera GetDialogCamera()
	{
		return s_UICommon == null ? null : s_UICommon.m_UIDialogCamera;
	}
}
