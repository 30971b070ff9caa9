/*
 * Drives the front-end scene. Awake picks the opening UI screen and camera, and Start shows them.
 * Update then runs three states: it waits for the global scene, sets up the player knight and
 * fades in, ticks per-frame game systems, and after ExitFE hands over to level loading. The 3D
 * camera moves only in LateUpdate, where it blends or cuts to a named camera position chosen by
 * ChangeCamera, orbits the knight by pointer drags and applies photo-mode zoom, pan and roll.
 * Knight variants are kept as paired normal and reflection roots, and the enable methods switch
 * one family's pair on and the others off. Other classes reach this object through the static
 * instance set in Awake.
 */
using System.Collections.Generic;
using GameSparks.Api.Requests;
using UnityEngine;
using UnityEngine.EventSystems;
using GameSparks.Api;

/// <summary>
/// There is a single scene object, exposed through s_Instance. Most public methods assume Awake has
/// run and that every serialized root and locator is assigned, because they use them without null
/// checks.
/// </summary>
public class FrontEnd : MonoBehaviour
{
    /// <summary>
    /// Parent of the player knight roots. SetupKnight copies a locator's local position and
    /// rotation onto it, so the knight roots move with it.
    /// </summary>
    [SerializeField] private GameObject m_KnightGroup;

    /// <summary>
    /// Each knight family has four roots: player and NPC, each with a reflection copy.
    /// GetKnightGameObject maps mesh type, reflection state and NPC type to one of them.
    /// </summary>
    [Header("Imperial Knight prefabs")]
    [SerializeField] private GameObject m_KnightRoot;
    [SerializeField] private GameObject m_KnightReflectionRoot;
    [SerializeField] private GameObject m_NPCKnightRoot;
    [SerializeField] private GameObject m_NPCKnightReflectionRoot;

    [Header("Chaos Knight prefabs")]
    [SerializeField] private GameObject m_ChaosKnightRoot;
    [SerializeField] private GameObject m_ChaosKnightReflectionRoot;
    [SerializeField] private GameObject m_ChaosNPCKnightRoot;
    [SerializeField] private GameObject m_ChaosNPCKnightReflectionRoot;

    [Header("Questoris Knight prefabs")]
    [SerializeField] private GameObject m_QuestorisKnightRoot;
    [SerializeField] private GameObject m_QuestorisKnightReflectionRoot;
    [SerializeField] private GameObject m_QuestorisNPCKnightRoot;
    [SerializeField] private GameObject m_QuestorisNPCKnightReflectionRoot;

    [Header("Other")]
    public Animator m_NPCKnightLiftAnimator = null;
    /// <summary>
    /// Only the local position and rotation of these locators are read. They are copied directly
    /// onto the knight group's local pose, so the group matches a locator's world pose only when
    /// both share a parent space.
    /// </summary>
    public GameObject m_KnightLocator_Main = null;
    public GameObject m_KnightLocator_OtherKnightProfile = null;
    public GameObject m_KnightLocator_EventKnight = null;
    public GameObject m_Environment = null;
    public MapElements m_Map = null;
    [SerializeField] private SupplyRun m_supplyRun = null;
    [SerializeField] private SupplyDrop m_supplyDrop = null;
    [SerializeField] private QuestsNPC m_questsNPC = null;
    [SerializeField] private GameObject m_ValourChestRoot = null;
    [SerializeField] private Animator m_valourCrateBringingAnim = null;

    [SerializeField] private PTUIDialogDefinition m_exitGameDialogDef = null;

    /// <summary>
    /// Chosen each frame in UpdateCamera: 45 when the screen aspect is at least 1.5 or photo mode
    /// is on, 52 otherwise. For example, 1920x1080 (1.78) gets 45 and 1024x768 (1.33) gets 52.
    /// </summary>
    private const float k_fWideScreenFoV = 45.0f;
    private const float k_fNarrowScreenFoV = 52.0f;

    /// <summary>
    /// Rate per second at which m_f3DCamLerp falls from 1 to 0, so at 2.0 a blended camera change
    /// takes half a second. Each ChangeCamera overload resets m_cameraTransitionSpeed to this.
    /// </summary>
    private const float DEFAULT_CAMERA_TRANSITION_SPEED = 2.0f;

    private const int k_isDraggingCameraFrames = 2;   // Make the system a little more forgiving during finger up etc
    /// <summary>
    /// Fraction of Screen.width a drag must cover before it counts as camera dragging. On a
    /// 1920-pixel-wide screen that is 48 pixels.
    /// </summary>
    private const float k_isDraggingCameraDistThreshold = 0.025f;

    /// <summary>
    /// Degrees of camera roll when the photo-mode roll parameter is 1. The same value is also the
    /// upper pitch clamp when the current camera position has no rotation limits.
    /// </summary>
    private const float k_fMaxPhotoModeCameraRoll = 20.0f;
    /// <summary>
    /// Vertical offset written to the camera's OffCenterProjection while photo mode is on; turning
    /// photo mode off resets it to 0.
    /// </summary>
    private const float k_fPhotoModeOffCenterProjectionY = -0.04f;

    public static FrontEnd s_Instance = null;
    /// <summary>
    /// Recomputed from the 3D camera aspect every frame. ChangeCamera reads it to decide whether to
    /// look for an "_43" variant of a camera position.
    /// </summary>
    private static float s_aspectModifier = 1.0f;
    /// <summary>
    /// One-shot start screen. The next Awake that reaches the default branch consumes and clears
    /// it.
    /// </summary>
    private static string s_returnToFEScreen = null;

    /// <summary>
    /// Update moves Init to Active once the global scene is ready, and ExitFE moves to Exiting.
    /// Nothing sets the state back to Init.
    /// </summary>
    private enum EState
    {
        Init,
        Active,
        Exiting
    }

    private EState m_eState = EState.Init;
    /// <summary>
    /// Frames to wait after entering Active before dismissing the loading screen or starting the
    /// fade-in. It is set to 2 when Init completes.
    /// </summary>
    private int m_iScreenFadeDelay = 0;
    /// <summary>
    /// Name of the first screen activated in Start. Awake may overwrite the serialized value, and
    /// ExitFE sets it to Home.
    /// </summary>
    public string m_StartScreen = null;
    /// <summary>
    /// Orbit offset in degrees added on top of the current camera position: x is yaw around world
    /// up, y is pitch about the camera's right axis.
    /// </summary>
    private Vector2 m_cameraRot = Vector2.zero;
    private Vector2 m_cameraRotVel = Vector2.zero;
    /// <summary>
    /// Blend weight towards the pose held when the last camera change began: 1 keeps the old pose,
    /// 0 shows the new position. ChangeCamera sets it to 1 for blends and 0 for instant changes,
    /// and UpdateCamera lowers it over time.
    /// </summary>
    private float m_f3DCamLerp = 0.0f;
    private Transform m_3DCamTarget = null;
    /// <summary>
    /// Pose to blend away from. Vector3.zero marks that no position has been taken yet, so the
    /// first change copies the new position itself rather than the camera's current pose.
    /// </summary>
    private Vector3 m_3DCamSourcePos = Vector3.zero;
    private Vector3 m_3DCamSourceOffset = Vector3.zero;
    private Vector3 m_3DCamTargetOffset = Vector3.zero;
    private Quaternion m_3DCamSourceRot = Quaternion.identity;
    public Camera m_FE3DCamera = null;
    public GameObject m_FE3DCameraPositions = null;
    public PTPhotoCapture m_photoCapture = null;
    private float m_cameraTransitionSpeed = DEFAULT_CAMERA_TRANSITION_SPEED;
    private string m_cameraName = string.Empty;
    /// <summary>
    /// Set when the old and new camera positions have different tags. The camera then holds the old
    /// pose until the UI screen changes, and cuts instead of blending.
    /// </summary>
    private bool m_cameraChangeWithFade = false;
    /// <summary>
    /// Rotation limits of the current camera position. When null, yaw runs freely and pitch is
    /// clamped to -45..20.
    /// </summary>
    private FECameraRotationLimits m_camRotLimits = null;

    private bool m_cameraDragActive = false;
    private Vector2 m_cameraDragStart;
    /// <summary>
    /// Screen that was current when the last camera change began. Fade-style changes compare
    /// against it to tell when the UI has moved on.
    /// </summary>
    private PTUIScreen m_screenAtStartOfCamChange = null;

    private bool m_photoModeCameraEnabled = false;
    private Transform m_photoModeZoomedTransform = null;
    private Transform m_photoModeZoomedPivot = null;
    private Vector2 m_photoModePan = Vector2.zero;
    /// <summary>
    /// Photo-mode blend from the normal camera position (0) to the zoomed one (1). It is used as
    /// the interpolation factor for pose, pivot and rotation limits, and Unity's clamping Lerp and
    /// Slerp treat values outside 0..1 as the nearest end.
    /// </summary>
    private float m_photoModeZoom = 0f;
    private float m_photoModeRoll = 0f;
    private FECameraRotationLimits m_photoModeZoomedRotLimits = null;

    /// <summary>
    /// Near and far clip planes (x, y) at the start and end of a blended camera change. They are
    /// only used while m_blendClipPlanes is set.
    /// </summary>
    private Vector2 m_sourceClipPlanes;
    private Vector2 m_targetClipPlanes;
    private bool m_blendClipPlanes = false;

    public bool IsInPhotoCompetitionFlow { get; set; }
    public bool LiveryUnlockedFlow { get; set; }
    public string LiveryUnlockedName { get; set; }

	/// <summary>
	/// Chooses the start screen and initial camera in priority order: name entry if it was never
	/// done, then a pending new-features notice, then an enterable periodic challenge, and
	/// otherwise the stored return screen or the serialized value.
	/// </summary>
	private void Awake()
    {
        Global.SetInGame( false );

        // Set before anything that calls GetInstance, since UpdateAspectRatioModifier and the
        // default branch below both go through it.
        s_Instance = this;

        PerformanceManager.Init();
        Global.Init();
        PTPoolManager.Init();
        LightmapTransferApply.AssignLightmaps();

        if( LoadingScreen.GetInstance() != null )
        {
            LoadingScreen.GetInstance().DisableAudioListener();
        }

        // Must come before any ChangeCamera so the "_43" choice uses the current aspect. Worked
        // values: 16:9 gives 0, 16:10 gives 1, 4:3 (1.33) gives 2.5, and 21:9 (2.33) gives about
        // -3.1.
        UpdateAspectRatioModifier();

        // A periodic challenge only counts when it is the selected challenge and the active one is
        // enterable now. Multiplayer events change the back-navigation target below.
        bool isPCEvent = false;
        bool isMultiplayerEvent = false;
        GameDataChallenge challenge = GameData.GetInstance().GetSelectedChallenge();
        if( challenge != null && challenge.IsPeriodicChallenge() )
        {
            GameDataPeriodicChallengeBase pc = GameData.GetInstance().GetActivePeriodicChallenge();
            if ( pc != null && pc.IsChallengeEnterable() )
            {
                isPCEvent = true;
                isMultiplayerEvent = pc .GetSpecialType() == PeriodicChallengeSpecialType.Multiplayer;
            }
        }

        AudioBankSetup sound_setup = GetComponent<AudioBankSetup>();
        if( sound_setup != null )
        {
            sound_setup.Initialize();
        }

        if( !GameData.GetInstance().GetPlayerData().GetDoneNameEntry() )
        {
            // Name entry takes precedence. Its Back leads to Home, and the customise screen is
            // locked into no-exit mode.
            m_StartScreen = "EnterName";
            ChangeCamera( "FEScreen_NameKnight", true );
            PTUIScreenManager.GetInstance().SetBackScreen( m_StartScreen, "Home" );
            UIActions.GetInstance().SetCustomiseScreenMode( CustomiseScreenMode.NoExit );
        }
        else if( GameData.GetInstance().GetDisplayNewFeatures() )
        {
	        // The notice is cleared as soon as it is chosen, so it appears on one front-end entry
	        // only.
	        GameData.GetInstance().ClearDisplayNewFeatures();
            m_StartScreen = "UpdateInfo";
            ChangeCamera( "FEScreen_EventsOverview", false );
            PTUIScreenManager.GetInstance().SetBackScreen( m_StartScreen, "Home" );
        }
		else if( isPCEvent )
        {
            // Back from EventDetails goes to Home for multiplayer events and to EventsOverview
            // otherwise. EventsOverview itself backs out to Home.
            string fallbackBackScreen = "EventsOverview";
            if( isMultiplayerEvent )
            {
                fallbackBackScreen = "Home";
            }
            else
            {
                fallbackBackScreen = "EventsOverview";
            }
            PTUIScreenManager.GetInstance().SetBackScreen( "EventDetails", fallbackBackScreen );
            PTUIScreenManager.GetInstance().SetBackScreen( "EventsOverview", "Home" );
            m_StartScreen = "EventDetails";
            ChangeCamera( "FEScreen_EventDetails", true );
        }
        else
        {
            // If no return screen was set, m_StartScreen keeps its serialized value.
            if( s_returnToFEScreen != null )
            {
                m_StartScreen = s_returnToFEScreen;
                s_returnToFEScreen = null;
            }
            GetInstance().ChangeCamera("FEScreen_Home", false);
        }

        // Screen group 1 is loaded here; Update unloads group 2 when the exit completes.
        PTUIScreenManager.LoadScreenGroups( 1, false );
        m_Map.gameObject.SetActive( true );
        UIScreenBase_Map.ClearMapShowing();
        m_wargearAdvisor = new WargearAdvisor();

        GameData.GetInstance().IAPCollection.RefreshCurrentIAPList( false );
    }
    //--------------------------------------------------------------------------------
    private void OnDestroy()
    {
        // Clears the static instance so GetInstance returns null once this object is gone.
        PTPoolManager.Flush();
        s_Instance = null;
    }
    //--------------------------------------------------------------------------------
    private void Start()
    {
        // Activates the start screen without a fade-out. If that screen is a UIFrontEndScreen, the
        // camera then snaps to its scene camera, overriding the camera picked in Awake.
        PTUIScreenManager.ActivateScreen(m_StartScreen, PTUIScreenActivate.SkipFadeOut, false, false);

        UIFrontEndScreen screen = PTUIScreenManager.GetInstance().FindScreenByName(m_StartScreen) as UIFrontEndScreen;
        if (screen != null)
        {
            ChangeCamera(screen.GetSceneCamera(), true);
        }
        
        GameData.GetInstance().SetBeenInFrontEnd();
        GameData.GetInstance().RequestSaveGame();

	    // Server settings are initialised once per run, with the backend's preview-build flag
	    // passed in.
	    if(ServerSettingsInterface.IsInitialised() == false)
	    {
		    bool isGSPreview = GameSparksSettings.PreviewBuild;
		    ServerSettingsInterface.Init( isGSPreview );
	    }
	    
        Analytics.GetCastedInstance().GetStatsTracker().OnFrontEndEntered();
        Analytics.GetCastedInstance().RecordEvent_FrontEnd();

        // Voice-over sources tagged VO are muted whenever the saved VO volume is exactly 0.
        PTAudio.GetInstance().ToggleMuteTaggedAudioSources("VO", GameData.GetInstance().GetSettings().VOVolume == 0);

        PTVirtualCursor.IsAvailable = true;
    }
    //--------------------------------------------------------------------------------
    private void UpdateAspectRatioModifier()
    {
        // If the aspect ration is 16:9, set s_aspectModifier to 0, as 16:9 is when we reach narrow
        // If the aspect ration is 16:10, set s_aspectModifier to 1.0f as that's when we start to see the most extra screen space, and is expected to
        // look the worst on UI.
		s_aspectModifier = ( ( 16.0f / 9.0f ) - GetInstance().m_FE3DCamera.aspect ) / ( ( 16.0f / 9.0f ) - ( 16.0f / 10.0f ) );
    }

    //--------------------------------------------------------------------------------
    private void Update()
    {
        // Recomputed every frame so a window resize affects the next ChangeCamera.
        UpdateAspectRatioModifier();

        switch ( m_eState )
        {
            case EState.Init:
                if ( Global.IsGlobalSceneReady() )
                {
                    // Once the global scene is ready, the player knight is placed at the default
                    // locator without a wargear refresh. Its mesh roots are then enabled and the
                    // wargear manager is initialised with the matching normal and reflection
                    // roots.
                    m_cameraDragActive = false;
                    m_eState = EState.Active;
                    // Trace: Init finishes on frame N, frame N+1 counts down to 1, and frame N+2
                    // reaches 0. On that frame the loading screen is dismissed, or a 2-second
                    // fade-in starts if there is none, and front-end music begins.
                    m_iScreenFadeDelay = 2;
                    KnightState playerKnight = SetupKnight(FEKnightLocation.Default, null, false);
                    EnableCorrectPlayerKnightGameObjects(playerKnight.KnightMesh);
                    GameObject rootKnightRoot = GetKnightGameObject(playerKnight.KnightMesh, ReflectionState.Unreflected, NPCType.PlayerKnight);
                    GameObject reflectionKnightRoot = GetKnightGameObject(playerKnight.KnightMesh, ReflectionState.Reflected, NPCType.PlayerKnight);
                    WargearManagers.Get(KnightInstance.Player).Init(playerKnight, rootKnightRoot, reflectionKnightRoot, true);
                    PTUIScreenManager.EnableCameras(false, true, true, true);
                }
                break;
            case EState.Active:
                if ( m_iScreenFadeDelay > 0 )
                {
                    m_iScreenFadeDelay--;
                    if ( m_iScreenFadeDelay == 0 )
                    {
                        if( LoadingScreen.GetInstance() != null )
                        {
                            LoadingScreen.GetInstance().Dismiss( false );
                        }
                        else
                        {
                            Global.StartScreenFade( ScreenFades.Direction.In, ScreenFades.Style.Default, 2.0f );
                        }
                        PTMusic.GetInstance().PlayMusic( "FE_Main", true, 0.5f, 1.0f, 0.0f );
                    }
                }
                else
                {
                    // Per-frame ticks of crafting, quests, structural integrity, salvage team,
                    // deal expiry and periodic challenge refresh. None of them run during Init,
                    // during the fade-in delay or while exiting.
                    GameData.GetInstance().GetCraftingData().UpdatePipelines();
                    GameData.GetInstance().GetQuestSystem().Process();
                    GameData.GetInstance().GetPlayerData().UpdateStructuralIntegrity();
                    m_supplyRun.CheckSalvageTeamAvailable();
                    IAPPackManager.CheckForExpiredDeals();
                    GameData.GetInstance().GetPeriodicChallengeCollection().RefreshPeriodicChallengesIfNeeded();
                }
                break;
            case EState.Exiting:
                // Waits for ExitFE's fade-out to end, unfreezes the exiting screen, and loads the
                // selected level only once the screen manager reports it is inactive. This can
                // take several frames.
                if ( !Global.IsScreenFadeActive() )
                {
                    //pass back control to PTUIScreenManager
                    PTUIScreenManager.GetInstance().FreezeExitingScreen( false );

                    if ( !PTUIScreenManager.GetInstance().IsActive() )
                    {
                        PTUIScreenManager.UnloadScreenGroups( 2 );
                        Global.LoadSelectedLevel();
                    }
                }

                break;
        }
    }

    public void ExitGame()
    {
    }

    /// <summary>
    /// Runs after every Update, so the camera uses screen changes and ChangeCamera calls made
    /// earlier in the same frame.
    /// </summary>
    private void LateUpdate()
    {
        UpdateCamera();
    }
    //--------------------------------------------------------------------------------
    public KnightState SetupKnight(FEKnightLocation loc = FEKnightLocation.Default, KnightState knightState = null, bool updateWargear = true)
    {
        if(knightState == null)
        {
            knightState = GameData.GetInstance().GetActiveKnightState();
        }

        GetInstance().ActivateKnight( knightState );
        WargearManagers.Get(KnightInstance.Player).SetKnightState(knightState);

        if ( updateWargear )
        {
            WargearManagers.Get(KnightInstance.Player).RefreshKnight();
        }

        // Default, and any location not listed here, uses the main locator. EventKnight and
        // Multiplayer share the event locator.
        Transform lTransform = m_KnightLocator_Main.transform;
        if( loc == FEKnightLocation.OtherKnightProfile)
        {
            lTransform = m_KnightLocator_OtherKnightProfile.transform;
        }
        if( loc == FEKnightLocation.EventKnight)
        {
            lTransform = m_KnightLocator_EventKnight.transform;
        }
        if (loc == FEKnightLocation.Multiplayer)
        {
            lTransform = m_KnightLocator_EventKnight.transform;
        }

        m_KnightGroup.transform.localPosition = lTransform.localPosition;

        m_KnightGroup.transform.localRotation = lTransform.localRotation;

        // Sets the world yaw of the player roots only: 10 degrees at the multiplayer location and
        // 47.3 degrees elsewhere. NPC roots are not turned.
        if (loc == FEKnightLocation.Multiplayer)
        {
            m_KnightRoot.transform.rotation = Quaternion.Euler(0, 10.0f, 0);
            m_KnightReflectionRoot.transform.rotation = Quaternion.Euler(0, 10.0f, 0);

            m_ChaosKnightRoot.transform.rotation = Quaternion.Euler(0, 10.0f, 0);
            m_ChaosKnightReflectionRoot.transform.rotation = Quaternion.Euler(0, 10.0f, 0);

            m_QuestorisKnightRoot.transform.rotation = Quaternion.Euler(0, 10.0f, 0);
            m_QuestorisKnightReflectionRoot.transform.rotation = Quaternion.Euler(0, 10.0f, 0);

        }
        else
        {
            m_KnightRoot.transform.rotation = Quaternion.Euler(0, 47.3f, 0);
            m_KnightReflectionRoot.transform.rotation = Quaternion.Euler(0, 47.3f, 0);

            m_ChaosKnightRoot.transform.rotation = Quaternion.Euler(0, 47.3f, 0);
            m_ChaosKnightReflectionRoot.transform.rotation = Quaternion.Euler(0, 47.3f, 0);

            m_QuestorisKnightRoot.transform.rotation = Quaternion.Euler(0, 47.3f, 0);
            m_QuestorisKnightReflectionRoot.transform.rotation = Quaternion.Euler(0, 47.3f, 0);
        }

        return knightState;
    }

    //--------------------------------------------------------------------------------
    private void UpdateCamera()
    {
        // Builds the camera pose each frame. It takes the current position's transform plus
        // offset, orbits it by m_cameraRot around a pivot 5 units above m_KnightRoot, pulls it
        // towards the photo-mode zoom transform if enabled, then blends it with the pose held at
        // the last change.
        UIScreen screen = PTUIScreenManager.GetInstance().GetCurrentScreen() as UIScreen;
        // Screens that are not a UIScreen, or that disallow rotation, reset the orbit below.
        bool screenAllowsCameraRotation = screen != null && screen.IsCameraRotationAllowed();

        // The count-down runs before this frame's input can refill it, so IsDraggingCamera stays
        // true for about k_isDraggingCameraFrames frames after a qualifying drag ends.
        if (m_isDraggingCamera > 0)
        {
            m_isDraggingCamera--;
        }

        if( screenAllowsCameraRotation )
        {
            bool lStarted = PTMouse.GetButtonDown( (int)BUTTON.LEFT );
            bool lHeld = PTMouse.GetButton( (int)BUTTON.LEFT );
            Vector2 mousePos = (Vector2)PTMouse.Position;

            // On touch devices the first touch replaces the mouse position.
            if (Input.touchSupported == true 
                && Input.touchCount > 0)
            {
                mousePos = Input.GetTouch( 0 ).position;
            }


            if ( lStarted )
            {
                // A drag starts only if every UI element under the pointer is tagged
                // CanDragCameraThrough. With no UI hits at all the count stays 0, so the drag also
                // starts.
                EventSystem eventSystem = EventSystem.current;
                PointerEventData pointerData = new PointerEventData( eventSystem );
                List<RaycastResult> results = new List<RaycastResult>();
                pointerData.position = mousePos;
                EventSystem.current.RaycastAll( pointerData, results );

                int wrongTouches = 0;
                for ( int i = 0; i < results.Count; i++ )
                {
                    if ( results[i].gameObject.tag != "CanDragCameraThrough" )
                    {
                        wrongTouches++;
                    }
                }

                if ( wrongTouches == 0 )
                {
                    m_cameraDragActive = true;
                    m_cameraDragStart = pointerData.position;
                }
            }

            if ( m_cameraDragActive )
            {
                // The offset is measured from m_cameraDragStart, which the lerp below pulls
                // towards the pointer every frame, so after the first frame it is not the distance
                // from the press point. Once past the threshold, the counter keeps refilling for
                // as long as the drag stays active.
                var dragOffsetTotal = mousePos - m_cameraDragStart;
                if (dragOffsetTotal.magnitude > k_isDraggingCameraDistThreshold * Screen.width || m_isDraggingCamera > 0)
                {
                    m_isDraggingCamera = k_isDraggingCameraFrames;
                }
            }

            Vector2 lVec = Vector2.zero;

            if ( m_cameraDragActive )
            {
                // The start point chases the pointer at 2 x deltaTime, so rotation speed follows
                // how far the pointer is ahead of it. Example: 108 pixels ahead on a
                // 1080-pixel-high screen gives 0.1 x 400 = 40 degrees per second.
                m_cameraDragStart = Vector2.Lerp( m_cameraDragStart, mousePos, 2.0f * Time.deltaTime );
                lVec = mousePos - m_cameraDragStart;
                lVec /= (float)Screen.height;
                m_cameraRotVel = lVec * 400.0f;
            }

            // Damping applies every frame, dragging or not. At 60 fps the velocity keeps about
            // 0.967 of itself per frame, so a released spin coasts to a stop.
            m_cameraRotVel *= 1.0f - Time.deltaTime * 2.0f;

            // Without limits only pitch is clamped, to -45..20, with the photo-mode roll constant
            // as the upper bound. Yaw is unbounded.
            if( m_camRotLimits == null )
            {
                m_cameraRot += m_cameraRotVel * Time.deltaTime;
                m_cameraRot.y = Mathf.Clamp( m_cameraRot.y, -45.0f, k_fMaxPhotoModeCameraRoll );
            }
            else
            {
                float xMin = m_camRotLimits.XMin;
                float xMax = m_camRotLimits.XMax;
                float yMin = m_camRotLimits.YMin;
                float yMax = m_camRotLimits.YMax;

                // In photo mode the limits are interpolated towards the zoomed position's limits
                // by the zoom factor. The zoomed position must therefore carry
                // FECameraRotationLimits while photo mode is on.
                if( m_photoModeCameraEnabled )
                {
                    xMin = Mathf.Lerp( xMin, m_photoModeZoomedRotLimits.XMin, m_photoModeZoom );
                    xMax = Mathf.Lerp( xMax, m_photoModeZoomedRotLimits.XMax, m_photoModeZoom );
                    yMin = Mathf.Lerp( yMin, m_photoModeZoomedRotLimits.YMin, m_photoModeZoom );
                    yMax = Mathf.Lerp( yMax, m_photoModeZoomedRotLimits.YMax, m_photoModeZoom );
                }

                // Soft zone in degrees inside each limit, where motion heading outward is scaled
                // down. Example: with yMax 30 and pitch 27 moving up, (27 - 22.5) / 7.5 = 0.6, so
                // only 40% of this frame's motion applies; the hard clamp then holds the edge.
                const float limitRange = 7.5f;

                float yDecelScale = 0.0f;
                float xDecelScale = 0.0f;

                if( m_cameraRotVel.y > 0.0f && m_cameraRot.y > yMax - limitRange )
                {
                    yDecelScale = Mathf.Clamp01( ( m_cameraRot.y - ( yMax - limitRange ) ) / limitRange );
                }
                if( m_cameraRotVel.y < 0.0f && m_cameraRot.y < yMin + limitRange )
                {
                    yDecelScale = Mathf.Clamp01( -( ( m_cameraRot.y - ( yMin + limitRange ) ) / limitRange ) );
                }

                m_cameraRot.y += m_cameraRotVel.y * Time.deltaTime * ( 1.0f - yDecelScale );
                m_cameraRot.y = Mathf.Clamp( m_cameraRot.y, yMin, yMax );

                // Equal XMin and XMax in the base limits (not the photo-mode blended ones) leave
                // yaw unrestricted rather than locked.
                if( m_camRotLimits.XMin != m_camRotLimits.XMax )
                {
                    if( m_cameraRotVel.x > 0.0f && m_cameraRot.x > xMax - limitRange )
                    {
                        xDecelScale = Mathf.Clamp01( ( m_cameraRot.x - ( xMax - limitRange ) ) / limitRange );
                    }
                    if( m_cameraRotVel.x < 0.0f && m_cameraRot.x < xMin + limitRange )
                    {
                        xDecelScale = Mathf.Clamp01( -( ( m_cameraRot.x - ( xMin + limitRange ) ) / limitRange ) );
                    }

                    m_cameraRot.x += m_cameraRotVel.x * Time.deltaTime * ( 1.0f - xDecelScale );
                    m_cameraRot.x = Mathf.Clamp( m_cameraRot.x, xMin, xMax );
                }
                else
                {
                    m_cameraRot.x += m_cameraRotVel.x * Time.deltaTime;
                }
            }


            // The drag ends on button release, after this frame's motion has been applied. The
            // remaining velocity then decays through the damping above.
            if ( !lHeld )
            {
                m_cameraDragActive = false;
            }
        }
        else
        {
            // On screens without rotation the orbit snaps back to zero and the drag ends. The
            // velocity is not cleared here.
            m_cameraRot = Vector2.zero;
            m_cameraDragActive = false;
        }

        // lSourcePivot and lSourceRot come from the current camera position m_3DCamTarget plus its
        // offset. lTargetPivot is the orbit centre, 5 units above m_KnightRoot.
        Vector3 lSourcePivot = m_3DCamTarget.position + m_3DCamTargetOffset;
        Quaternion lSourceRot = m_3DCamTarget.rotation;

        Vector3 lTargetPivot = m_KnightRoot.transform.position + Vector3.up * 5.0f;
        if( m_photoModeCameraEnabled )
        {
            lSourcePivot = Vector3.Lerp( lSourcePivot, m_photoModeZoomedTransform.position, m_photoModeZoom );
            lSourceRot = Quaternion.Slerp( lSourceRot, m_photoModeZoomedTransform.rotation, m_photoModeZoom );
            lTargetPivot = Vector3.Lerp( lTargetPivot, m_photoModeZoomedPivot.position, m_photoModeZoom );

            // Pan is applied as pitch (y, negated) and yaw (x) in degrees, and roll as a fraction
            // of 20 degrees. All three act in the camera's local frame after the zoom blend.
            lSourceRot *= Quaternion.Euler( -m_photoModePan.y, m_photoModePan.x, m_photoModeRoll * k_fMaxPhotoModeCameraRoll );
        }

        // Pitch turns about the camera's right axis from the previous frame, then yaw turns about
        // world up. Rotating both the pivot-to-camera vector and the rotation by the same
        // quaternion orbits the camera around the knight while keeping its relative aim.
        Quaternion lRotOffset = Quaternion.AngleAxis(-m_cameraRot.y, m_FE3DCamera.transform.right) * Quaternion.Euler(0.0f, m_cameraRot.x, 0.0f);
        Vector3 lTargetDir = lSourcePivot - lTargetPivot;
        lTargetDir = lRotOffset * lTargetDir;
        lSourcePivot = lTargetPivot + lTargetDir;

        lSourceRot = lRotOffset * lSourceRot;

        float lLerp = 0.0f;

        if( !m_cameraChangeWithFade )
        {
            // Counts down from 1 to 0, and SmoothStep eases both ends. With the default speed of 2
            // at 60 fps, each frame removes about 0.033, so the blend takes about 30 frames.
            m_f3DCamLerp = Mathf.Max(0.0f, m_f3DCamLerp -= Time.deltaTime * m_cameraTransitionSpeed);
            lLerp = Mathf.SmoothStep(0.0f, 1.0f, m_f3DCamLerp);
        }
        
        float fe3DFade = 0f;

        // Fade-style change: hold the old pose (weight 1) while the screen that started the change
        // is current, then cut to the new pose (0). Once the screen has changed and the fade value
        // is down to 0, this mode ends and normal blending resumes at weight 0.
        if( m_cameraChangeWithFade )
        {

            PTUIScreen current = PTUIScreenManager.GetInstance().GetCurrentScreen();
            if( current == m_screenAtStartOfCamChange )
            {
                lLerp = 1.0f;
            }
            else
            {
                lLerp = 0.0f;
            }

            if( current != null )
            {
                // The fade quad gets 1 minus the current screen's fade value, or 0 when there is
                // no current screen.
                fe3DFade = 1.0f - current.GetFadeValue();
            }

            if( ( current != m_screenAtStartOfCamChange ) && fe3DFade <= 0f )
            {
                m_f3DCamLerp = 0f;
                m_cameraChangeWithFade = false;
            }
        }

        Global.SetFE3DFadeQuadState( fe3DFade );
        
        // Weight 1 gives the pose stored by ChangeCamera plus its source offset; weight 0 gives
        // the orbited new position.
        Vector3 lPos = Vector3.Lerp(lSourcePivot, m_3DCamSourcePos + m_3DCamSourceOffset, lLerp);
        Quaternion lRot = Quaternion.Slerp(lSourceRot, m_3DCamSourceRot, lLerp);

        float screenAspect = (float)Screen.width / (float)Screen.height;
        bool wideScreen = screenAspect >= 1.5f;
        float fovTarget = wideScreen ? k_fWideScreenFoV : k_fNarrowScreenFoV;
        if( m_photoModeCameraEnabled )
        {
            fovTarget = k_fWideScreenFoV;
        }
        m_FE3DCamera.fieldOfView = fovTarget;
        m_FE3DCamera.transform.position = lPos;
        m_FE3DCamera.transform.rotation = lRot;

        // Clip planes follow the same weight, from the old camera's values at 1 to the new
        // position's Camera values at 0.
        if( m_blendClipPlanes )
        {
            Vector2 lClipPlanes = Vector2.Lerp( m_targetClipPlanes, m_sourceClipPlanes, lLerp );
            m_FE3DCamera.nearClipPlane = lClipPlanes.x;
            m_FE3DCamera.farClipPlane = lClipPlanes.y;
        }
    }

    /// <summary>
    /// Grace-frame counter behind IsDraggingCamera. It is refilled to k_isDraggingCameraFrames
    /// while a drag is past the threshold and decremented once per LateUpdate.
    /// </summary>
    private int m_isDraggingCamera = 0;

    /// <summary>
    /// Lets other code tell a camera drag from a tap. It stays true until the grace frames run out.
    /// </summary>
    public bool IsDraggingCamera()
    {
        return m_isDraggingCamera > 0;
    }

    /// <summary>
    /// Looks up both names among the camera position children, where the last match wins, and
    /// allows a blend when their tags are equal. If either name is missing, for example the empty
    /// name before the first change, it returns true.
    /// </summary>
    public bool CanCamerasBlend(string srcCam, string dstCam)
    {
        Transform srcTransform = null;
        Transform dstTransform = null;

        for (int i = 0; i < m_FE3DCameraPositions.transform.childCount; i++)
        {
            Transform lChild = m_FE3DCameraPositions.transform.GetChild(i);
            if (lChild.name == srcCam)
            {
                srcTransform = lChild;
            }
            if (lChild.name == dstCam)
            {
                dstTransform = lChild;
            }
        }

        if (srcTransform == null || dstTransform == null)
        {
            return true;
        }
        return srcTransform.tag == dstTransform.tag;
    }

    //-----------------------------------------------------------------------------------
    public void ChangeCamera(string strCam, bool bInstant = false)
    {
        // Instant changes set the weight to 0 and snap below; otherwise weight 1 keeps the current
        // pose and UpdateCamera eases away from it. The fade check reads the previous
        // m_cameraName, so it must run before the name is replaced.
        m_f3DCamLerp = bInstant ? 0.0f : 1.0f;
        m_cameraChangeWithFade = !CanCamerasBlend(m_cameraName, strCam);
        m_cameraName = strCam;
        // Limits are cleared, so a name that matches nothing leaves the camera unlimited.
        // m_3DCamTarget is not cleared, so an unmatched name keeps the previous position; on the
        // first call the name must match, because m_3DCamTarget starts null and is used below.
        m_camRotLimits = null;

        m_screenAtStartOfCamChange = PTUIScreenManager.GetInstance().GetCurrentScreen();

        // A second pass looks for "<name>_43" when s_aspectModifier is above 0.5, meaning an
        // aspect below about 1.69, and a match there overrides the first pass. Example: 4:3 (2.5)
        // and 16:10 (1.0) both prefer FEScreen_Home_43, while 16:9 (0) uses FEScreen_Home.
        int widthIter = 1;

        if (s_aspectModifier > 0.5f)
        {
            ++widthIter;
        }

        for (int z = 0; z < widthIter; z++)
        {
            if (z > 0)
            {
                // Only the search name gets the suffix. m_cameraName keeps the base name that
                // CanCamerasBlend uses.
                strCam += "_43";
            }

            for (int i = 0; i < m_FE3DCameraPositions.transform.childCount; i++)
            {
                Transform lChild = m_FE3DCameraPositions.transform.GetChild(i);

                if (lChild.name == strCam)
                {
                    m_camRotLimits = lChild.GetComponent<FECameraRotationLimits>();

                    // Every match after the very first sets the blend start to the camera's actual
                    // pose, so a change that interrupts a blend continues from where the camera
                    // is.
                    if (m_3DCamSourcePos == Vector3.zero)
                    {
                        m_3DCamSourcePos = lChild.position;
                        m_3DCamSourceRot = lChild.rotation;
                    }
                    else    //--we're blending from another position so keep our current position
                    {
                        m_3DCamSourcePos = m_FE3DCamera.transform.position;
                        m_3DCamSourceRot = m_FE3DCamera.transform.rotation;
                    }

                    m_3DCamTarget = lChild;
                    m_3DCamTargetOffset = Vector3.zero;
                }
            }
        }

        // The orbit and its velocity restart at zero for each new position.
        m_cameraRot = Vector2.zero;
        m_cameraRotVel = Vector2.zero;
        //mouse may be down in a drag when camera position changes, but we don't want it to start enabled again
        m_cameraDragActive = false;

        Camera lBlendCamera = m_3DCamTarget.gameObject.GetComponent<Camera>();

        // Instant changes copy the position's pose without orbit or offset and take its Camera
        // clip planes when it has one. Blended changes record both sets of planes so UpdateCamera
        // can interpolate them.
        if (bInstant)
        {
            m_FE3DCamera.transform.rotation = m_3DCamTarget.rotation;
            m_FE3DCamera.transform.position = m_3DCamTarget.position;
            m_blendClipPlanes = false;

            if (lBlendCamera != null)
            {
                m_FE3DCamera.nearClipPlane = m_3DCamTarget.GetComponent<Camera>().nearClipPlane;
                m_FE3DCamera.farClipPlane = m_3DCamTarget.GetComponent<Camera>().farClipPlane;
            }
        }
        else if (lBlendCamera != null)
        {
            m_sourceClipPlanes.x = m_FE3DCamera.nearClipPlane;
            m_sourceClipPlanes.y = m_FE3DCamera.farClipPlane;
            m_targetClipPlanes.x = m_3DCamTarget.GetComponent<Camera>().nearClipPlane;
            m_targetClipPlanes.y = m_3DCamTarget.GetComponent<Camera>().farClipPlane;
            m_blendClipPlanes = true;
        }
        else
        {
            m_blendClipPlanes = false;
        }

        // This reset is why the overloads below set their own speed only after this call returns.
        m_cameraTransitionSpeed = DEFAULT_CAMERA_TRANSITION_SPEED;

    }

    /// <summary>
    /// Same as a blended ChangeCamera but with a custom speed; 1.0, for example, makes the blend
    /// last one second.
    /// </summary>
    public void ChangeCamera(string strCam, float transitionSpeed)
    {
        ChangeCamera(strCam);
        m_cameraTransitionSpeed = transitionSpeed;
    }

    /// <summary>
    /// The offset is in the camera position's local axes. Multiplying by localToWorldMatrix after
    /// the implicit Vector3 to Vector4 conversion (w = 0) applies rotation and scale but no
    /// translation. Instant changes also move the camera by it now; blended ones add it to the new
    /// position's pivot in UpdateCamera.
    /// </summary>
    public void ChangeCameraWithOffset(string strCam, Vector3 offset, bool bInstant = false)
    {
        ChangeCamera(strCam, bInstant);
        if (bInstant)
        {
            m_3DCamTargetOffset = m_3DCamTarget.transform.localToWorldMatrix * offset;
            m_FE3DCamera.transform.position += m_3DCamTargetOffset;
        }
        else
        {
            m_3DCamSourceOffset = Vector3.zero;
            m_3DCamTargetOffset = m_3DCamTarget.transform.localToWorldMatrix * offset;
        }
        m_cameraTransitionSpeed = DEFAULT_CAMERA_TRANSITION_SPEED;
    }

    //-------------------------------------------------------------------------------
    // Useful for capturing an image of the knight without UI
    public void EnablePhotoModeCamera( bool enable, string zoomedObject, string pivotObject )
    {
        // Looks up the zoomed pose and pivot by name among the camera positions; the last match
        // wins, and each is null if absent. When enabling, both names must match, because
        // UpdateCamera uses them every frame while photo mode is on.
        m_photoModeCameraEnabled = enable;
        m_photoModeZoomedTransform = null;
        m_photoModeZoomedPivot = null;
        for( int i = 0; i < m_FE3DCameraPositions.transform.childCount; i++ )
        {
            Transform lChild = m_FE3DCameraPositions.transform.GetChild( i );
            if( lChild.name == zoomedObject )
            {
                m_photoModeZoomedTransform = lChild;
            }

            if( lChild.name == pivotObject )
            {
                m_photoModeZoomedPivot = lChild;
            }
        }

        // Only takes effect when the camera has an OffCenterProjection: enabling shifts the
        // projection vertically by -0.04 and disabling restores 0.
        OffCenterProjection Projection = m_FE3DCamera.GetComponent<OffCenterProjection>();
        if( Projection != null )
        {
            Projection.YOfs = enable ? k_fPhotoModeOffCenterProjectionY : 0f;
        }

        m_photoModeZoomedRotLimits = m_photoModeZoomedTransform == null ? null : m_photoModeZoomedTransform.GetComponent<FECameraRotationLimits>();
    }

    /// <summary>
    /// Stores values read by the next UpdateCamera. Zoom blends over 0..1, roll scales
    /// k_fMaxPhotoModeCameraRoll, and pan is degrees of yaw (x) and pitch (y).
    /// </summary>
    public void SetPhotoModeCameraParams( float zoom, float roll, Vector2 pan )
    {
        m_photoModeZoom = zoom;
        m_photoModeRoll = roll;
        m_photoModePan = pan;
    }

    //------------------------------------------------------------------------------
    public static FrontEnd GetInstance()
    {
        // Returns null before Awake runs and after OnDestroy.
        return s_Instance;
    }

    //--------------------------------------------------------------------------------
    public void ExitFE()
    {
        // Starts the 2-second fade-out and freezes the exiting screen. Update's Exiting state then
        // unfreezes it and loads the level once the fade ends.
        m_eState = EState.Exiting;
        Global.StartScreenFade( ScreenFades.Direction.Out, ScreenFades.Style.Default, 2.0f );
        PTUIScreenManager.GetInstance().FreezeExitingScreen( true );
        PTUIScreenManager.ActivateScreen( string.Empty, PTUIScreenActivate.ExitUIWithoutFadeOut, false, false );
        PTMusic.GetInstance().StopCurrentMusic(1.0f);

        m_StartScreen = "Home";
    }

    //--------------------------------------------------------------------------------

    public static void SetReturnToFEScreen(string screen)
    {
        // Stored statically so it survives until the next front-end Awake. That Awake uses it only
        // when no higher-priority start screen applies.
        s_returnToFEScreen = screen;
    }

    public void EnableMap(bool enable)
    {
        if (enable)
        {
            m_Map.Enter();
        }
        else
        {
            m_Map.Exit();
        }
    }

    /// <summary>
    /// Turning the environment on re-enables the knight pair matching the player wargear manager's
    /// current state. Turning it off hides every player knight root and leaves NPC roots untouched.
    /// </summary>
    public void EnableEnvironment(bool enable)
    {
        m_Environment.SetActive(enable);

        if (enable)
        {
            KnightState lSelectedKS = WargearManagers.Get(KnightInstance.Player).GetKnightState();
            EnableCorrectPlayerKnightGameObjects(lSelectedKS.KnightMesh);
        }
        else
        {
            DisableAllPlayerKnightGameObjects();
        }
    }

    public MapElements GetMapElements()
    {
        return m_Map;
    }

    /// <summary>
    /// Returns the first child with the name, unlike ChangeCamera and CanCamerasBlend, where a
    /// later duplicate wins. Returns null if there is no match.
    /// </summary>
    public GameObject GetCameraPositionObject(string name)
    {
        for (int i = 0; i < m_FE3DCameraPositions.transform.childCount; i++)
        {
            Transform lChild = m_FE3DCameraPositions.transform.GetChild(i);
            if (lChild.name == name)
            {
                return lChild.gameObject;
            }
        }

        return null;
    }

    public SupplyRun GetSupplyRun()
    {
        return m_supplyRun;
    }

    public SupplyDrop GetSupplyDrops()
    {
        return m_supplyDrop;
    }

    public QuestsNPC GetQuestsNPC()
    {
        return m_questsNPC;
    }

    public static float GetAspectModifier()
    {
        return s_aspectModifier;
    }

    public Camera Get3DCamera()
    {
        return m_FE3DCamera;
    }

    public PTPhotoCapture GetPhotoCapture()
    {
        return m_photoCapture;
    }

    /// <summary>
    /// Created in Awake, so it is null before then.
    /// </summary>
    private WargearAdvisor m_wargearAdvisor = null;
    public WargearAdvisor GetWargearAdvisor()
    {
        return m_wargearAdvisor;
    }

    public Animator GetNPCKnightLiftAnimator()
    {
        return m_NPCKnightLiftAnimator;
    }

    public Animator GetValourCrateBringingAnim()
    {
        return m_valourCrateBringingAnim;
    }

    public void ToggleValourChestRoot(bool enabled)
    {
        m_ValourChestRoot.SetActive(enabled);
    }

    #region Player & NPC Knights
    /// <summary>
    /// Enables the player roots for the state's mesh and initialises the player wargear manager
    /// with that mesh's normal and reflection roots.
    /// </summary>
    public void ActivateKnight(KnightState ks)
    {
        EnableCorrectPlayerKnightGameObjects(ks.KnightMesh);

        WargearManager lWargearManager = WargearManagers.Get(KnightInstance.Player);
        GameObject rootKnightRoot = GetKnightGameObject(ks.KnightMesh, ReflectionState.Unreflected, NPCType.PlayerKnight);
        GameObject reflectionKnightRoot = GetKnightGameObject(ks.KnightMesh, ReflectionState.Reflected, NPCType.PlayerKnight);
        lWargearManager.Init(ks, rootKnightRoot, reflectionKnightRoot, true);
    }

    /// <summary>
    /// Leaves exactly one player family's pair active for the three listed mesh types. Any other
    /// mesh type changes nothing.
    /// </summary>
    public void EnableCorrectPlayerKnightGameObjects(KnightModel.MeshType knightMesh)
    {
        switch(knightMesh)
        {
            case KnightModel.MeshType.ImperialKnight:
                m_KnightRoot.SetActive(true);
                m_KnightReflectionRoot.SetActive(true);
                m_ChaosKnightRoot.SetActive(false);
                m_ChaosKnightReflectionRoot.SetActive(false);
                m_QuestorisKnightRoot.SetActive(false);
                m_QuestorisKnightReflectionRoot.SetActive(false);
                break;

            case KnightModel.MeshType.ChaosKnight:
                m_KnightRoot.SetActive(false);
                m_KnightReflectionRoot.SetActive(false);
                m_ChaosKnightRoot.SetActive(true);
                m_ChaosKnightReflectionRoot.SetActive(true);
                m_QuestorisKnightRoot.SetActive(false);
                m_QuestorisKnightReflectionRoot.SetActive(false);
                break;

            case KnightModel.MeshType.QuestorisKnight:
                m_KnightRoot.SetActive(false);
                m_KnightReflectionRoot.SetActive(false);
                m_ChaosKnightRoot.SetActive(false);
                m_ChaosKnightReflectionRoot.SetActive(false);
                m_QuestorisKnightRoot.SetActive(true);
                m_QuestorisKnightReflectionRoot.SetActive(true);
                break;

            default:
                break;
        }
    }

    /// <summary>
    /// Same switching as the player version but for NPC roots; player roots are not touched.
    /// </summary>
    public void EnableCorrectNPCKnightGameObjects(KnightModel.MeshType knightMesh)
    {
        switch(knightMesh)
        {
            case KnightModel.MeshType.ImperialKnight:
                m_NPCKnightRoot.SetActive(true);
                m_NPCKnightReflectionRoot.SetActive(true);
                m_ChaosNPCKnightRoot.SetActive(false);
                m_ChaosNPCKnightReflectionRoot.SetActive(false);
                m_QuestorisNPCKnightRoot.SetActive(false);
                m_QuestorisNPCKnightReflectionRoot.SetActive(false);
                break;

            case KnightModel.MeshType.ChaosKnight:
                m_NPCKnightRoot.SetActive(false);
                m_NPCKnightReflectionRoot.SetActive(false);
                m_ChaosNPCKnightRoot.SetActive(true);
                m_ChaosNPCKnightReflectionRoot.SetActive(true);
                m_QuestorisNPCKnightRoot.SetActive(false);
                m_QuestorisNPCKnightReflectionRoot.SetActive(false);
                break;

            case KnightModel.MeshType.QuestorisKnight:
                m_NPCKnightRoot.SetActive(false);
                m_NPCKnightReflectionRoot.SetActive(false);
                m_ChaosNPCKnightRoot.SetActive(false);
                m_ChaosNPCKnightReflectionRoot.SetActive(false);
                m_QuestorisNPCKnightRoot.SetActive(true);
                m_QuestorisNPCKnightReflectionRoot.SetActive(true);
                break;

            default:
                break;
        }
    }

    /// <summary>
    /// Used by EnableEnvironment when hiding the environment; NPC roots stay as they are.
    /// </summary>
    public void DisableAllPlayerKnightGameObjects()
    {
        m_KnightRoot.SetActive(false);
        m_KnightReflectionRoot.SetActive(false);
        m_ChaosKnightRoot.SetActive(false);
        m_ChaosKnightReflectionRoot.SetActive(false);
        m_QuestorisKnightRoot.SetActive(false);
        m_QuestorisKnightReflectionRoot.SetActive(false);
    }

    public void DisableAllNPCKnightGameObjects()
    {
        m_NPCKnightRoot.SetActive(false);
        m_NPCKnightReflectionRoot.SetActive(false);
        m_ChaosNPCKnightRoot.SetActive(false);
        m_ChaosNPCKnightReflectionRoot.SetActive(false);
        m_QuestorisNPCKnightRoot.SetActive(false);
        m_QuestorisNPCKnightReflectionRoot.SetActive(false);
    }

    /// <summary>
    /// Returns null for mesh types not listed, and for reflection or NPC values outside the four
    /// handled combinations.
    /// </summary>
    public GameObject GetKnightGameObject(KnightModel.MeshType knightType, ReflectionState reflectionState, NPCType npcType)
    {
        switch(knightType)
        {
            case KnightModel.MeshType.ImperialKnight:
                if(reflectionState == ReflectionState.Unreflected && npcType == NPCType.PlayerKnight)
                {
                    return m_KnightRoot;
                }
                else if(reflectionState == ReflectionState.Reflected && npcType == NPCType.PlayerKnight)
                {
                    return m_KnightReflectionRoot;
                }
                else if(reflectionState == ReflectionState.Unreflected && npcType == NPCType.NPCKnight)
                {
                    return m_NPCKnightRoot;
                }
                else if(reflectionState == ReflectionState.Reflected && npcType == NPCType.NPCKnight)
                {
                    return m_NPCKnightReflectionRoot;
                }
                break;

            case KnightModel.MeshType.ChaosKnight:
                if(reflectionState == ReflectionState.Unreflected && npcType == NPCType.PlayerKnight)
                {
                    return m_ChaosKnightRoot;
                }
                else if(reflectionState == ReflectionState.Reflected && npcType == NPCType.PlayerKnight)
                {
                    return m_ChaosKnightReflectionRoot;
                }
                else if(reflectionState == ReflectionState.Unreflected && npcType == NPCType.NPCKnight)
                {
                    return m_ChaosNPCKnightRoot;
                }
                else if(reflectionState == ReflectionState.Reflected && npcType == NPCType.NPCKnight)
                {
                    return m_ChaosNPCKnightReflectionRoot;
                }
                break;

            case KnightModel.MeshType.QuestorisKnight:
                if(reflectionState == ReflectionState.Unreflected && npcType == NPCType.PlayerKnight)
                {
                    return m_QuestorisKnightRoot;
                }
                else if(reflectionState == ReflectionState.Reflected && npcType == NPCType.PlayerKnight)
                {
                    return m_QuestorisKnightReflectionRoot;
                }
                else if(reflectionState == ReflectionState.Unreflected && npcType == NPCType.NPCKnight)
                {
                    return m_QuestorisNPCKnightRoot;
                }
                else if(reflectionState == ReflectionState.Reflected && npcType == NPCType.NPCKnight)
                {
                    return m_QuestorisNPCKnightReflectionRoot;
                }
                break;

            default:
                break;
        }

        return null;
    }

    /// <summary>
    /// Checked in Imperial, Chaos, Questoris order. It uses activeInHierarchy, so it returns null
    /// while the knight group or any parent is inactive, even if a root itself is enabled.
    /// </summary>
    public GameObject GetActivePlayerKnight()
    {
        if(m_KnightRoot.activeInHierarchy)
        {
            return m_KnightRoot;
        }
        else if(m_ChaosKnightRoot.activeInHierarchy)
        {
            return m_ChaosKnightRoot;
        }
        else if(m_QuestorisKnightRoot.activeInHierarchy)
        {
            return m_QuestorisKnightRoot;
        }
        else
        {
            return null;
        }
    }

    /// <summary>
    /// Same order and activeInHierarchy rule as GetActivePlayerKnight, applied to the reflection
    /// roots.
    /// </summary>
    public GameObject GetActiveReflectedPlayerKnight()
    {
        if(m_KnightReflectionRoot.activeInHierarchy)
        {
            return m_KnightReflectionRoot;
        }
        else if(m_ChaosKnightReflectionRoot.activeInHierarchy)
        {
            return m_ChaosKnightReflectionRoot;
        }
        else if(m_QuestorisKnightReflectionRoot.activeInHierarchy)
        {
            return m_QuestorisKnightReflectionRoot;
        }
        else
        {
            return null;
        }
    }
    #endregion
}
