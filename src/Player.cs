/*
 * Drives the player knight from setup to death. Awake prepares wargear, materials, touch gestures
 * and weapon control. Each frame, Update polls HP for death, advances the spline tracker, movement
 * and weapon control, steers the upper body and facing direction, and scrubs the multiplayer
 * cutscene camera. One state field (Normal, Melee, Dead and two cutscene states) gates shooting,
 * tap handling and the camera. BeginMelee/EndMelee and the cutscene start/end methods switch that
 * state and restore the camera name saved on entry. OnAttacked scales incoming damage by item
 * effects, multiplayer wargear stats and easy mode before the base class applies it, and
 * LateUpdate layers the code-driven upper-body turn over the animated pose.
 */
using UnityEngine;
using System.Collections;
using System;

public class Player : AttackableObject
{
	//-------------------------------------------------------------------|
	public enum EPlayerState
	{
		Normal = 0,                 //< Playing as usual.
		Melee,                      //< Currently performing the Melee Special.
		Dead,                       //< Player HP = 0
        /// <summary>
        /// Both cutscene states refuse shooting, and while either is set
        /// UpdateIntroOutroCutsceneCamAnim scrubs the matching camera clip.
        /// </summary>
        MPCutscene_Intro,
        MPCutscene_Outro
    };
	//-------------------------------------------------------------------|
	const float c_fSteeringTargetDistFowards = 5.0f;
	/// <summary>
	/// Clamp for upper-body yaw in degrees, and also the divisor that turns yaw into the -1..1
	/// LookDirection animator parameter.
	/// </summary>
	const float c_fUpperBodyYRotLimit = 120f;
	/// <summary>
	/// Yaw covered by the animations (90 degrees); the remaining 30 degrees of the 120 limit is
	/// added by code in UpdateUpperBody, scaled by the same -1..1 parameter.
	/// </summary>
	const float c_fUpperBodyYRotFromAnims = c_fUpperBodyYRotLimit - 30f;
	/// <summary>
	/// Clamp for upper-body pitch in degrees, applied before smoothing.
	/// </summary>
	const float c_fUpperBodyXRotLimit = 45f;
	public const float c_fHeadHeight = 8f;
	/// <summary>
	/// Field of view given to the camera animator when a multiplayer intro or outro cutscene
	/// starts.
	/// </summary>
	const int c_mp_introOutroCamFOV = 56;

	//-------------------------------------------------------------------|
	GameSplineTracker m_SplineTracker = new GameSplineTracker();
	public float m_fSplineDistance;
	public GameObject m_GunCameraAttachPoint;
	public GameObject m_UpperBody;
	public PlayerGun m_SmallGun;
	public PlayerCannon m_PrimaryCannon;
	public PlayerCarapaceWeapon m_CarapaceWeapon;
	public PlayerMeleeWeapon m_MeleeWeapon;
	public PlayerShield m_Shield;
	public PlayerCameraAnimator m_CameraAnimator;

	/// <summary>
	/// Extra local rotation built in UpdateUpperBody and multiplied onto the animated upper-body
	/// pose in LateUpdate.
	/// </summary>
	Quaternion m_CodeDrivenUpperBodyRotation = Quaternion.identity;


    //-------------------------------------------------------------------|
    Animator m_Animator;
	PlayerMovement m_Movement;
	MeleePlayer m_MeleePlayer;
	GameSpline m_CurrentSpline;
	int m_iSplineStartPoint;
	/// <summary>
	/// Smoothed upper-body yaw in degrees, kept within ±120 by the clamp on its target.
	/// </summary>
	float m_fUpperBodyLocalYRot;
	/// <summary>
	/// Smoothed upper-body pitch in degrees, kept within ±45 by the clamp on its target.
	/// </summary>
	float m_fUpperBodyLocalXRot;
	GameObject m_Hips;
	GameObject m_FacingTarget;
	FootstepAudio m_FootstepAudio;
	TouchKit m_TouchKit;
	EPlayerState m_eState;
	PlayerWeaponControl m_playerWeaponControl;
	bool m_bEnableShooting = true;
	/// <summary>
	/// Name of the game camera active when melee or a cutscene began; EndMelee and
	/// OnEndCutsceneIntroOutro switch back to it.
	/// </summary>
	string m_strCamBeforeMelee = string.Empty;
	/// <summary>
	/// Recentring rate, reset to -0.5 while aiming at a target and then raised by the frame time up
	/// to 1. Because it is clamped to 0..1 when used, the body waits 0.5 s after aiming stops
	/// before it starts recentring and reaches full rate at 1.5 s.
	/// </summary>
	float m_fAutoCenterBodyRate;
	/// <summary>
	/// Set when HP reaches zero during melee, so the death block in Update runs once and health
	/// regeneration stops until melee ends.
	/// </summary>
	bool m_bDeathPendingMeleeEnd = false;

	/// <summary>
	/// Gates both melee taps and shield-block threat indicator checks; BeginMelee turns it back on.
	/// </summary>
	bool m_ThreatIndicatorTapAllowed = true;
	bool m_ShieldThreatIndicatorTapAllowed = false;

	/// <summary>
	/// Valid only after Awake has assigned the weapon control instance.
	/// </summary>
	public PlayerInputControl InputController { get { return m_playerWeaponControl.InputController; } }
	public PlayerWeaponControl WeaponController { get { return m_playerWeaponControl; } }

    public delegate void OnThreatIndicatorTapped();
    public delegate void OnPressWeapon(bool insideLargeFocusCircle);
    public delegate void OnTappedScreen();

    /// <summary>
    /// Optional listeners; every call site checks for null before invoking.
    /// </summary>
    public OnThreatIndicatorTapped OnTapMeleeThreatIndicator;
    public OnThreatIndicatorTapped OnTapShieldThreatIndicator;
    public OnPressWeapon OnWeaponPress;
    public OnTappedScreen m_onTapDel;

    //-------------------------------------------------------------------|
    #region Multiplayer Cutscenes
    [SerializeField]
    private GameObject m_dynamicCarapaceTutorialPrefab;

    // Cutscene intro/outro camera anims
    public AnimationClip m_multiplayerIntroCutsceneCamAnim;
    public AnimationClip m_multiplayerOutroCutsceneCamAnim;
    /// <summary>
    /// Slot 0 holds the intro clip state and slot 1 the outro; both stay null until
    /// InitMPIntroOutroCutsceneCamAnims runs.
    /// </summary>
    private AnimationState[] m_CameraAnims = new AnimationState[2];
    private Animation m_CameraAnimation;
    /// <summary>
    /// Seconds since the current cutscene started, used directly as the clip sampling time.
    /// </summary>
    private float m_fMPIntroOutroCamAnimTimer = 0.0f;

    /// <summary>
    /// Counts blockable hits taken without blocking in single player; reset each time the shield
    /// hint is shown.
    /// </summary>
    private int m_iBlockableAttacksMissed = 0;
    public int c_iMaxTimesBlockableHitNotBlocked = 5;

    #endregion

    // Flags to workaround iOS animation update issue
    Quaternion m_prevUpperBodyRotation = Quaternion.identity;
	/// <summary>
	/// Look-at point and facing rotation produced by UpdateFacingDir and returned by
	/// GetFacingTarget and GetFacingDir.
	/// </summary>
	Vector3 m_vLookAtPos = Vector3.zero;
	Quaternion m_qFacingDir = Quaternion.identity;
	/// <summary>
	/// True only on frames where Update ran past the inactive-game check; LateUpdate uses it to
	/// choose between applying and restoring the upper-body rotation.
	/// </summary>
	bool m_updatedThisFrame;
    bool m_inMultiplayer;

    /// <summary>
    /// Cached in SetGameSpline when multiplayer is active and multiplied into damage from the
    /// opposing knight in OnAttacked.
    /// </summary>
    private float m_playerWargearStatDmgResistance;
    private float m_npcKnightWargearStatDmgMultiplier;
    /// <summary>
    /// Length and remaining time of a facing-target blend; the timer counts down in
    /// UpdateFacingDir.
    /// </summary>
    float m_fFacingTargetBlendDuration;
	float m_fFacingTargetBlendTimer;
	/// <summary>
	/// Look-at point and facing rotation captured when a blended facing target is set, used as the
	/// blend's starting pose.
	/// </summary>
	Vector3 m_vPrevLookAtPos = Vector3.zero;
	Quaternion m_qPrevFacingDir = Quaternion.identity;
	/// <summary>
	/// How far ahead along the spline the default look-at point is sampled when no facing target is
	/// set.
	/// </summary>
	public float m_FocusDistAlongSpline = 15f;
    public float m_UnPauseDelay = 0.25f;

    public bool EnableShooting
    {
        get { return m_bEnableShooting; }
        set { m_bEnableShooting = value; }
    }

	//-------------------------------------------------------------------|
	void Awake()
	{
		// Interpolation mode is taken from the performance settings rather than fixed on the
		// prefab.
		GetComponent< Rigidbody >().interpolation = PerformanceManager.GetPhysicsInterpolationMode();

        // Stats are recalculated before the wargear manager is initialised from the active knight
        // state and before renderers and materials are gathered.
        GameData.GetInstance().GetPlayerData().RecalcStats();
		WargearManagers.Get( KnightInstance.Player ).Init( GameData.GetInstance().GetActiveKnightState(), gameObject, null, false );
		FindRenderers();
		m_Materials.Init( Renderers, true );

		KnightState knightData = GameData.GetInstance().GetMainKnightState();
		bool isChaosKnight = knightData.KnightMesh == KnightModel.MeshType.ChaosKnight;
		// The two keywords are always set to opposite values, so exactly one magma variant is
		// enabled.
		m_Materials.SetShaderKeyword( "MAGMA_FX_ON", isChaosKnight );
		m_Materials.SetShaderKeyword( "MAGMA_FX_OFF", !isChaosKnight );

		GameFeatures.GetInstance().ResetAllWeaponsAndShield( true );
		
		// Base initialisation runs before Friendly is set and before gestures, animator, movement
		// and weapon control are created.
		Init( false );
		Friendly = true;

        // Also assigns m_TouchKit, which Update reads on every frame.
        EnableTouchGestures();

        m_Animator = GetComponent<Animator>();
		m_Movement = new PlayerMovement(this);

		m_MeleePlayer = GetComponent< MeleePlayer >();

        m_bEnableShooting = true;

        m_playerWeaponControl = PlayerWeaponControl.GetInstance();
        // The weapon control is a shared instance; Init hands it this player before any Update
        // calls Process on it.
        m_playerWeaponControl.Init( this );

        m_FootstepAudio = GetComponent<FootstepAudio>(); // Encapsulated class to hold footstep audio data

        // May be null if no child is named Hips; each later user of m_Hips checks for that.
        m_Hips = SceneUtil.FindChildGameObjectRecursive( gameObject, "Hips" );
    }

    /// <summary>
    /// Records the spline and start point and optionally moves the player onto it. In multiplayer
    /// it also caches damage factors and sets fury gain on both meters. Example: a player buildup
    /// multiplier of 1.2 against an opponent resistance of 0.25 gives the player's meter 1.2 × (1 −
    /// 0.25) = 0.9.
    /// </summary>
    public void SetGameSpline( GameSpline gs, bool bPlaceOnSpline, int iStartPoint = 0)
	{
		m_CurrentSpline = gs;
		m_iSplineStartPoint = iStartPoint;
		if( bPlaceOnSpline )
		{
			PlaceOnSpline( iStartPoint );
		}

        // Recomputed on every call, so OnAttacked and the fury code follow the mode at the most
        // recent spline assignment.
        m_inMultiplayer = GameData.GetInstance().IsMultiplayerActive();
        if (m_inMultiplayer)
        {
            m_playerFuryMeter = Game.GetInstance().GetHUD().GetPlayerFuryMeter();
            m_npcKnightFuryMeter = Game.GetInstance().GetHUD().GetOpponentFuryMeter();
            NPCKnight npcKnight = Game.GetInstance().GetNPCKnight();

            m_playerWargearStatDmgResistance = GetMultiplayerWargearStatOpponentDmgResistance();
            m_npcKnightWargearStatDmgMultiplier = npcKnight.GetMultiplayerWargearStatOpponentDmgMultiplier();

            // The fury setup is skipped when the HUD lacks either meter, but the damage factors
            // above are still cached.
            if (m_playerFuryMeter != null && m_npcKnightFuryMeter != null)
            {
                m_playerFuryMeter.SetKnightName(GameData.GetInstance().GetPlayerData().GetKnightName());
                m_npcKnightFuryMeter.SetKnightName(GameData.GetInstance().GetMultiplayerData().GetCurrentOpponent().KnightName);

                // Player gains fury faster when they deal damage    (use player's buildup vs. opponent's resistance)
                float playerFuryBuildupMult = GetMultiplayerWargearStatFuryBuildupMultiplier();
                float npcKnightFuryBuildupResist = 1f - npcKnight.GetMultiplayerWargearStatFuryBuildupResistance();
                float playerFuryBuildupScalar = playerFuryBuildupMult * npcKnightFuryBuildupResist;
                m_playerFuryMeter.SetFuryMeterGainMultiplier(playerFuryBuildupScalar);

                // NPC gains fury faster when they take damage
                float npcKnightFuryBuildupMult = npcKnight.GetMultiplayerWargearStatFuryBuildupMultiplier();
                float playerFuryBuildupResist = 1f - GetMultiplayerWargearStatFuryBuildupResistance();
                float npcKnightFuryBuildupScalar = npcKnightFuryBuildupMult * playerFuryBuildupResist;
                m_npcKnightFuryMeter.SetFuryMeterGainMultiplier(npcKnightFuryBuildupScalar);
            }
        }
    }

	//-------------------------------------------------------------------|
	void Update()
	{
        // Death is found by polling HP each frame rather than inside the damage path, so HP
        // reaching zero from any source ends the game once. The Dead state guard, or the pending
        // flag during melee, stops this block from running again on later frames.
        if( m_eState != EPlayerState.Dead && m_fCurrentHP <= 0.0f && !m_bDeathPendingMeleeEnd )
        {
            Game.GetInstance().GetHUD().OnGameOver();
            m_Movement.OnDeath();
            // During a melee duel the melee sequence keeps camera control, so the Dead state,
            // death count and death camera switch are left to EndMelee.
            if (!IsInMeleeMode())
            {
                m_eState = EPlayerState.Dead;
                GameData.GetInstance().GetStatTracker().Increment( "PlayerDeaths", 1 );
                Game.GetInstance().GetCameraManager().SwitchGameCamera("DeathCamera", 3f);
            }
            else
            {
                m_bDeathPendingMeleeEnd = true;
            }
            PTAudio.GetInstance().Play("Player_Death", transform.position, false);

            PTMusic.GetInstance().StopCurrentMusic(4.0f);
            PTMusic.GetInstance().EnableLowPassFilter();
            PTAudio.GetInstance().EnableLowPassFilter();
        }

		// do some further checking for the game to be in a playable state
		bool bGameIsOk = Game.GetInstance().IsInActiveState();
		// Stored for LateUpdate, which runs after this early return and must know whether this
		// frame's pose was computed.
		m_updatedThisFrame = bGameIsOk;
		// Touch input is switched off while the game is not in its active state and written only
		// when the value changes.
		if( m_TouchKit.enabled != bGameIsOk )
		{
			m_TouchKit.enabled = bGameIsOk;
		}

		if( !bGameIsOk )
		{
			return;
		}

		float fTimeStep = Time.deltaTime;
		Vector3 vCurrentPos = transform.position;
		// The tracker is advanced first so movement, weapon control and GetSplinePosition all see
		// this frame's spline distance.
		m_SplineTracker.Update( vCurrentPos );
		m_fSplineDistance = m_SplineTracker.GetDistance();

		m_Movement.Process( fTimeStep );

		m_playerWeaponControl.Process( fTimeStep, IsShootingAllowed() );

		// Upper body runs after weapon control so it uses this frame's aim target.
		UpdateUpperBody( fTimeStep );
		UpdateFacingDir( fTimeStep );
        
        UpdateIntroOutroCutsceneCamAnim();

        //  Restore health.
        var healthPercent = ItemEffects.GetInstance().GetItemEffectPercentage( EItemEffectType.HealthGainOnKill );
        if( healthPercent > 0.0f &&
            m_eState != EPlayerState.Dead && !m_bDeathPendingMeleeEnd )
        {
            var effect = ItemEffects.GetInstance().GetEffect( EItemEffectType.HealthGainOnKill );
            float duration = effect.GetDuration();
            float timeFactor = fTimeStep / duration;
            float restoredHealth = (GetInitialHP() * healthPercent) * timeFactor;
            AddHP( restoredHealth );
        }
	}

	//-------------------------------------------------------------------|
	public override void LateUpdate()
	{
		// Base late update runs first so the rotation below is applied to a pose already updated
		// this frame.
		base.LateUpdate();

		// The code-driven rotation is multiplied onto whatever the animator produced and then
		// saved as the last good pose.
		if( m_updatedThisFrame )
		{
			m_UpperBody.transform.localRotation *= m_CodeDrivenUpperBodyRotation;
			m_prevUpperBodyRotation = m_UpperBody.transform.localRotation;
		}
		else
		{
			// On frames Update skipped, the saved rotation is reapplied instead of stacking or
			// losing the code-driven turn.
			m_UpperBody.transform.localRotation = m_prevUpperBodyRotation;
		}
	}

	//-------------------------------------------------------------------|
	void UpdateUpperBody( float fTimeStep )
	{
		// While the weapon control is not idle, the body keeps tracking even outside the Normal
		// state.
		var endLag = m_playerWeaponControl.State != WeaponControlState.Idle;
		if( m_eState == EPlayerState.Normal || endLag )
		{
			Vector3 vHalfHead = new Vector3( 0, c_fHeadHeight, 0 );
			Vector3 vLookAtVec = transform.forward;
			// Priority of look targets: aim target, then facing target, then straight ahead. The
			// target vectors start from head height above the root.
			if( m_FacingTarget != null )
			{
				vLookAtVec = m_FacingTarget.transform.position - (transform.position + vHalfHead);
			}

			if( m_playerWeaponControl.AimingHasTarget )
			{
				vLookAtVec = m_playerWeaponControl.AimingTarget - (transform.position + vHalfHead);
				m_fAutoCenterBodyRate = -0.5f;
			}
			else
			{
				// The recentring rate climbs only while there is no aim target; see
				// m_fAutoCenterBodyRate.
				m_fAutoCenterBodyRate = Mathf.Min( 1.0f, m_fAutoCenterBodyRate + fTimeStep );
			}

			// Lerp fraction per frame: 4.5 × dt when aiming, else 2.25 × dt scaled by the
			// recentring rate. Example: a 0.02 s frame while aiming moves 9% of the way toward the
			// target angle.
			float f = fTimeStep * (m_playerWeaponControl.AimingHasTarget ? 4.5f : 2.25f * Mathf.Clamp01(m_fAutoCenterBodyRate));

			// Yaw between the look vector and the body's forward on the XZ plane, clamped to ±120
			// before smoothing.
			float fYRot = PTMath.XZAngleBetweenVectors( vLookAtVec, transform.forward );
			fYRot = Mathf.Clamp(fYRot, -c_fUpperBodyYRotLimit, c_fUpperBodyYRotLimit);
			m_fUpperBodyLocalYRot = Mathf.Lerp( m_fUpperBodyLocalYRot, fYRot, f );

			Vector3 vLookFlat = vLookAtVec;
			// Pitch from the look vector's height over its length, negated. Example: (0, 5, 10)
			// has length about 11.18, atan(0.447) is about 24.1°, giving −24.1 before the ±45
			// clamp.
			float fXRot = -Mathf.Atan( vLookAtVec.y / vLookFlat.magnitude ) * Mathf.Rad2Deg;
			fXRot = Mathf.Clamp(fXRot, -c_fUpperBodyXRotLimit, c_fUpperBodyXRotLimit);
			m_fUpperBodyLocalXRot = Mathf.Lerp( m_fUpperBodyLocalXRot, fXRot, f );			
		}
		else
		{
			// Outside Normal with the weapon idle, both angles relax toward zero at 2.25 × dt per
			// frame.
			float f = fTimeStep * 2.25f;
			m_fUpperBodyLocalYRot = Mathf.Lerp( m_fUpperBodyLocalYRot, 0, f );
			m_fUpperBodyLocalXRot = Mathf.Lerp( m_fUpperBodyLocalXRot, 0, f );			
		}

		// Yaw as a fraction of the limit, −1..1. Example: 60° gives 0.5, which drives the
		// LookDirection blend, while code adds 30 × 0.5 = 15° of yaw and the full smoothed pitch.
		float fYParam = m_fUpperBodyLocalYRot / c_fUpperBodyYRotLimit;
		m_Animator.SetFloat( "LookDirection", fYParam );
        m_CodeDrivenUpperBodyRotation = Quaternion.Euler( m_fUpperBodyLocalXRot, ((c_fUpperBodyYRotLimit - c_fUpperBodyYRotFromAnims) * fYParam), 0 );
	}

	//-------------------------------------------------------------------|
	void PlaceOnSpline( int iStartPoint )
	{
		// Movement moves the player first; the tracker is then reinitialised and synced so spline
		// distance is correct at once. Upper-body angles are zeroed so the new position starts
		// unturned.
		m_Movement.PlaceOnSpline( iStartPoint );

		m_SplineTracker.Init( m_CurrentSpline );
		m_SplineTracker.Update( transform.position );
		m_fSplineDistance = m_SplineTracker.GetDistance();

		m_fUpperBodyLocalXRot = 0;
		m_fUpperBodyLocalYRot = 0;
	}

	//-------------------------------------------------------------------|
	bool IsTouchOverPlayer( Vector2 vTouchScreenPos )
	{
		// True when a ray from the touch point within 1000 units hits anything on the
		// weapon-select layer.
		Camera cam = CameraManager.GetInstance().GetMainCamera();
		Ray ray = cam.ScreenPointToRay( new Vector3( vTouchScreenPos.x, vTouchScreenPos.y, 0 ) );
		RaycastHit hit;
		if( Physics.Raycast( ray, out hit, 1000.0f, LayerHelper.GetWeaponSelectLayer() ) )
		{
			return true;
		}
		return false;
	}

	//-------------------------------------------------------------------|
	void EnableTouchGestures()
	{
		m_TouchKit = TouchKit.instance;
		// Gesture distances are scaled to a 1080-pixel-high design resolution at the screen's
		// aspect. Example: 2560×1440 gives a modifier of 1.333 and a design resolution of
		// 1920×1080.
		m_TouchKit.runtimeDistanceModifier = Screen.height / 1080.0f;
		m_TouchKit.designTimeResolution = new Vector2( 1080.0f * ((float)(Screen.width) / (float)Screen.height), 1080.0f );
		m_TouchKit.initScalers();

		TKArbitrarySwipeRecognizer swipe = new TKArbitrarySwipeRecognizer( 100 );
		swipe.gestureRecognizedEvent += BeginSwipeAction;
		// The swipe and press recognizers are added to the shared TouchKit; DisableTouchGestures
		// removes every recognizer, not only these two.
		TouchKit.addGestureRecognizer( swipe );

		TKPressRecognizer pressRecognizer = new TKPressRecognizer();
		pressRecognizer.gestureRecognizedEvent += OnPress;
		TouchKit.addGestureRecognizer( pressRecognizer );
	}

	void DisableTouchGestures()
	{
		TouchKit.removeAllGestureRecognizers();
	}

	//-------------------------------------------------------------------|
	void OnShortClick()
	{
        // The tap listener fires first, then a melee tap if in melee with taps allowed, and only
        // outside melee are shield indicators and secondary fire considered.
        if (m_onTapDel != null)
        {
            m_onTapDel();
        }

		if( m_eState == EPlayerState.Melee && m_ThreatIndicatorTapAllowed )
		{
			m_MeleePlayer.OnTap();
		}

		if( IsInMeleeMode() )
		{
			return;
		}

		// check for shield block taps
		HUDThreatIndicator tappedIndicator = null;
		if( m_ThreatIndicatorTapAllowed )
		{
			// Shield indicators are tested with a zero screen position here, unlike OnPress which
			// uses the touch position.
			tappedIndicator = Game.GetInstance().GetHUD().CheckForShieldBlockTaps( Vector2.zero );
		}

		if( tappedIndicator != null && tappedIndicator.m_IsMelee && OnTapMeleeThreatIndicator != null )
		{
			OnTapMeleeThreatIndicator();
		}

		if( tappedIndicator != null && !tappedIndicator.m_IsMelee )
		{
			GameData.GetInstance().GetStatTracker().Increment( "ShieldThreatsBlockedTotalCount", 1 );

            if( OnTapShieldThreatIndicator != null )
            {
                OnTapShieldThreatIndicator();
            }
		}

		// Secondary fire engages only when shooting is allowed and no threat indicator took the
		// tap.
		if( IsShootingAllowed() && tappedIndicator == null )
		{
			InputController.EngageSecondary_DualTouch();
		}
	}

	void OnPress( TKPressRecognizer rec )
	{
		// check for ui input first
		bool hudTouch = Game.GetInstance().GetHUD().IsTouchOverHUDButton( rec.touch().position );
        bool lootCrateTouch = LootCrateManager.CheckForTaps(rec.touch().position);

        if (m_onTapDel != null && !hudTouch)
        {
            m_onTapDel();
        }

		// The melee tap is forwarded even when the touch landed on a HUD button or loot crate.
		if( m_eState == EPlayerState.Melee && m_ThreatIndicatorTapAllowed )
		{
			m_MeleePlayer.OnTap();
		}

		if (!lootCrateTouch && !hudTouch)
		{
			if( IsInMeleeMode() )
			{
				return;
			}

			// check for shield block taps
			HUDThreatIndicator tappedIndicator = null;
			if( m_ThreatIndicatorTapAllowed )
			{
				tappedIndicator = Game.GetInstance().GetHUD().CheckForShieldBlockTaps( rec.touch().position );
			}

			// A press becomes a shot only when no threat indicator consumed it and shooting is
			// allowed.
			if( tappedIndicator == null )
			{
				// press shoot action
				if( IsShootingAllowed() )
				{
					if( OnWeaponPress != null )
					{
						// The tutorial focus check runs only when a weapon-press listener exists.
						// Both branches still forward the press to weapon control.
						bool inFocus = TutorialScreenManager.GetInstance().CheckInputIsInsideFocusCircle( PlayerWeaponControl.GetInstance().GetAimPosition( rec.touch().position, 1.0f ), ETutorialBackgroundHoleScale.Big );
						OnWeaponPress(inFocus);

						m_playerWeaponControl.OnPress( rec );
					}

					else
					{
						m_playerWeaponControl.OnPress( rec );
					}
				}
			}

			if( tappedIndicator != null &&  tappedIndicator.m_IsMelee && OnTapMeleeThreatIndicator != null )
			{
				OnTapMeleeThreatIndicator();
			}

			// Each non-melee indicator tap counts as a blocked shield threat before the listener
			// runs.
			if( tappedIndicator != null && !tappedIndicator.m_IsMelee )
			{
				GameData.GetInstance().GetStatTracker().Increment( "ShieldThreatsBlockedTotalCount", 1 );
                if( OnTapShieldThreatIndicator != null )
                {
                    OnTapShieldThreatIndicator();
                }
			}
		}
	}

	public bool IsShootingAllowed()
	{
        // Shooting is permitted only in the Normal state and while EnableShooting is true.
        return (m_eState != EPlayerState.Dead &&
                m_eState != EPlayerState.MPCutscene_Intro &&
                m_eState != EPlayerState.MPCutscene_Outro &&
                m_eState != EPlayerState.Melee &&
                m_bEnableShooting);
	}

	//-------------------------------------------------------------------|
	void BeginSwipeAction( TKArbitrarySwipeRecognizer rec )
	{}

    //-------------------------------------------------------------------|
	public bool BeginMelee( AttackableObject meleeAttackable, MeleeEnemy meleeEnemy, bool bEnemyForcesMelee = false, bool isJoustingMelee = false)
	{
		// Refused and returns false once dead. Otherwise damage is disabled for the duel, the
		// current camera name is saved and the animation-driven camera takes over.
		if( m_eState != EPlayerState.Dead )
		{
			m_MeleeWeapon.SetActive(true, 0.0f);
			m_MeleeWeapon.SwitchToLegacyAnimMode();
			m_bEnableDamage = false;
			m_eState = EPlayerState.Melee;
			
			m_MeleePlayer.BeginMelee( meleeAttackable, meleeEnemy, bEnemyForcesMelee, isJoustingMelee );
			
			m_strCamBeforeMelee = Game.GetInstance().GetCameraManager().GetCurrentGameCamera().m_CameraName;
			Game.GetInstance().GetCameraManager().SwitchGameCamera( "AnimDrivenCamera", 0.0f );
			
			Game.GetInstance().GetHUD().SetMeleeMode(true);

            // Taps are re-enabled for every melee, whatever SetThreatIndicatorTapEnabled set
            // earlier.
            m_ThreatIndicatorTapAllowed = true;

			return true;
		}
		return false;
	}

	//-------------------------------------------------------------------|
	public void EndMelee()
	{
		// Does nothing when already dead. Otherwise damage is re-enabled and remaining HP decides
		// whether the player returns to Normal or dies here.
		if( m_eState != EPlayerState.Dead )
		{
			m_bEnableDamage = true;
			// A death deferred by Update during melee is finalised on this branch: Dead state,
			// death stat and death camera.
			if( GetHP() > 0.0f )
			{
				m_eState = EPlayerState.Normal;
				Game.GetInstance().GetCameraManager().SwitchGameCamera( m_strCamBeforeMelee, 0.0f );
				// The second argument to SetActive differs between the survive and death branches.
				m_MeleeWeapon.SetActive(false, 3.0f);
				m_MeleeWeapon.SwitchToMecanimMode();
			}	
			else
			{
				m_eState = EPlayerState.Dead;
				GameData.GetInstance().GetStatTracker().Increment( "PlayerDeaths", 1 );
				Game.GetInstance().GetCameraManager().SwitchGameCamera( "DeathCamera", 3.0f );
				m_MeleeWeapon.SetActive(false, 0.0f);
			}

			Game.GetInstance().GetHUD().SetMeleeMode(false);
		}

	}

    //-------------------------------------------------------------------|
    public void StartCutsceneIntroOutro(int introOutroVal)
    {
        // The intro and outro clips are added to the camera animation on every start, before the
        // camera switch.
        InitMPIntroOutroCutsceneCamAnims();

        // Shares the saved-camera field with melee, so OnEndCutsceneIntroOutro restores the camera
        // active here.
        m_strCamBeforeMelee = Game.GetInstance().GetCameraManager().GetCurrentGameCamera().m_CameraName;
        Game.GetInstance().GetCameraManager().SwitchGameCamera("AnimDrivenCamera", 0.0f);
        GetCameraAnimator().SetFoV( c_mp_introOutroCamFOV );

        m_fMPIntroOutroCamAnimTimer = 0.0f;

        // 1 selects the intro and 2 the outro. Any other value leaves the state unchanged although
        // the camera has already switched.
        if (introOutroVal == 1)
            m_eState = EPlayerState.MPCutscene_Intro;
        else if (introOutroVal == 2)
            m_eState = EPlayerState.MPCutscene_Outro;
    }

    //-------------------------------------------------------------------|
    public void OnEndCutsceneIntroOutro()
    {
        // Returns to Normal and the saved camera without resetting the cutscene timer;
        // StartCutsceneIntroOutro resets it.
        m_eState = EPlayerState.Normal;
        Game.GetInstance().GetCameraManager().SwitchGameCamera(m_strCamBeforeMelee, 0.0f);
    }

    private void InitMPIntroOutroCutsceneCamAnims()
    {
        m_CameraAnimation = GetCameraAnimator().GetComponent<Animation>();
        m_CameraAnimation.AddClip(m_multiplayerIntroCutsceneCamAnim, m_multiplayerIntroCutsceneCamAnim.name);
        // Clip states are looked up by clip name, so each clip needs a name distinct from the
        // other clips on that animation.
        m_CameraAnims[0] = m_CameraAnimation[m_multiplayerIntroCutsceneCamAnim.name];

        m_CameraAnimation.AddClip(m_multiplayerOutroCutsceneCamAnim, m_multiplayerOutroCutsceneCamAnim.name);
        m_CameraAnims[1] = m_CameraAnimation[m_multiplayerOutroCutsceneCamAnim.name];
    }

    private void UpdateIntroOutroCutsceneCamAnim()
    {
        if (m_eState == EPlayerState.MPCutscene_Intro ||
            m_eState == EPlayerState.MPCutscene_Outro)
        {
            // The timer advances with game time, and each clip is placed at that time with speed 0
            // so it only moves by this scrubbing.
            m_fMPIntroOutroCamAnimTimer += Time.deltaTime;

            if (m_CameraAnims[0] != null)
            {
                // Only the clip matching the current cutscene state gets weight 1 and is enabled;
                // the other gets weight 0.
                m_CameraAnims[0].weight = (m_eState == EPlayerState.MPCutscene_Intro ? 1 : 0);
                m_CameraAnims[0].enabled = (m_eState == EPlayerState.MPCutscene_Intro);
                m_CameraAnims[0].time = m_fMPIntroOutroCamAnimTimer;
                m_CameraAnims[0].speed = 0.0f;
                m_CameraAnims[0].blendMode = AnimationBlendMode.Blend;
            }

            if (m_CameraAnims[1] != null)
            {
                m_CameraAnims[1].weight = (m_eState == EPlayerState.MPCutscene_Outro ? 1 : 0);
                m_CameraAnims[1].enabled = (m_eState == EPlayerState.MPCutscene_Outro);
                m_CameraAnims[1].time = m_fMPIntroOutroCamAnimTimer;
                m_CameraAnims[1].speed = 0.0f;
                m_CameraAnims[1].blendMode = AnimationBlendMode.Blend;
            }
            
            // Sample applies the scrubbed pose immediately for this frame.
            m_CameraAnimation.Sample();
        }
    }

    //-------------------------------------------------------------------|
    public float Demo_ScaleDamageToKeepMeAlive( float dmgIn )
    {
        // Scales damage by projected remaining HP as a fraction of initial HP, minus 0.1. Example:
        // 500 of 1000 HP and 100 damage gives 400/1000 = 0.4, then 0.3, so 30 damage. At or below
        // 10% projected HP it returns 0.
        float postHealth = m_fCurrentHP - dmgIn;
        float zeroToOne = Mathf.Clamp01( postHealth / GetInitialHP() );
        float zero2_9 = Mathf.Clamp01(zeroToOne - 0.1f);
        return dmgIn * zero2_9;
    }

	//-------------------------------------------------------------------|
	public override void OnAttacked( AttackInfo atk )
	{
		// Hits are ignored while damage is disabled (melee), from the player's own faction, after
		// death, or from a null source.
		if( m_bEnableDamage &&
			atk.SourceFaction != Faction &&
			!IsDead() &&
			atk.Source != AttackSource.Null )
		{
            var shieldPercent = ItemEffects.GetInstance().GetItemEffectPercentage( EItemEffectType.DamageReduction );
            if( shieldPercent > 0 )
			{
                // Damage reduction is a fraction: 0.3 leaves 70% of the damage, and values of 1 or
                // more reduce it to zero.
                float roundedMod = Mathf.Max(0, 1.0f - shieldPercent);
                atk.Damage *= roundedMod;
			}
            
            // If it is a blockable attack and the miss attacks is reached, display the shield hint and do nothing
            if( atk.Blockable && !atk.Blocked && !GetShield().IsOnCooldown() && !m_inMultiplayer )
            {
                m_iBlockableAttacksMissed++;
                if(m_iBlockableAttacksMissed >= c_iMaxTimesBlockableHitNotBlocked)
                {
                    // Reset misses and show the shield hint, and after a few seconds after the attack stops, disable the shield hint
                    m_iBlockableAttacksMissed = 0;
                    Game.GetInstance().GetHUD().ToggleShieldAmmoHint(true);
                    StartCoroutine(DelayedDisableShieldAmmoHint( 3.0f ) );
                }
            }

            // if in multiplayer and the attack is from a NPCKnight, the Resist and DmgMult stats should be applied
            if (m_inMultiplayer && atk.Source == AttackSource.NPCKnight && atk.Source == AttackSource.NPCKnight)
            {
                // Applied only in multiplayer to hits from the opposing knight, using the factors
                // cached in SetGameSpline.
                atk.Damage *= m_playerWargearStatDmgResistance * m_npcKnightWargearStatDmgMultiplier;
            }

            // scale damage if it's Multiplayer Easy Mode
            if (Game.GetInstance().IsInMultiplayerEasyMode())
            {
                atk.Damage *= Game.GetInstance().GetMultiplayerEasyModeDamageScale();
            }
            
            // The base class applies the scaled damage; blocking is possible only for blockable
            // attacks.
            OnAttacked_Internal( atk, atk.Blockable );        // can only be blocked if blockable by attack

            // Haptic strength depends on damage as a percentage of initial HP. Example: 70 of 1000
            // is 7%, a Medium impact; below 3% there is none.
            float damagePercent = atk.Damage / GetInitialHP() * 100f;
			if( damagePercent >= 10f )
			{
				Haptics.Instance.TriggerImpact( Haptics.ImpactTypes.Heavy );
			}
			else if( damagePercent >= 6f )
			{
				Haptics.Instance.TriggerImpact( Haptics.ImpactTypes.Medium );
			}
			else if( damagePercent >= 3f )
			{
                Haptics.Instance.TriggerImpact( Haptics.ImpactTypes.Light );
            }

            if (m_inMultiplayer)
            {
                m_playerFuryMeter.ApplyDamageTakeFury(atk.Damage);
            }

            // Dynamic Carapace Tutorial - Suggest weapon after taking certain level up 
            if ( !m_inMultiplayer &&
                !GameData.GetInstance().GetPlayerData().GetHasFirstTimeUseCarapaceDynamicTutBeenShown() &&
                !string.IsNullOrEmpty(atk.SourceUnitID) &&
                GameDataUnlocking.GetLevelCompleted( CoreValues.Get().Tutorials.DynamicCarapaceWeaponAllowFromLvlCompleted ) &&
                Game.GetInstance().GetPlayer().GetSpecialWeaponCooldown() != null )
            {
                TriggerDynamicCarapaceTutorial( atk.SourceUnitID );
            }

			if( atk.HitFlash != AttackHitFlash.NONE )
			{
				Game.GetInstance().GetHUD().TriggerHitFlash( atk );
			}

			// Every renderer with a mesh filter gets the vertex alpha damage effect at the hit
			// position.
			foreach( Renderer pRenderer in Renderers )
			{
				if( pRenderer != null )
				{
					MeshFilter pMeshFilter = pRenderer.gameObject.GetComponent<MeshFilter>();
					if( pMeshFilter != null )
					{
						VertexAlphaDamage.Apply( pMeshFilter, atk.HitPos );
					}
				}
			}
		}
	}

    private void TriggerDynamicCarapaceTutorial(string nPCAttackID)
    {
        // The prefab is instantiated before checking the attacker. The shown flag is saved only
        // when the tutorial is actually shown, so a later hit can trigger it again.
        GameObject tutorial = Instantiate(m_dynamicCarapaceTutorialPrefab);
        AttackableObjectReference attackable = AttackableObjectManager.GetFirstActiveObjectRefWithID(nPCAttackID);

        // Make sure attackable isn't null, could've been unloaded after firing the attack
        if (attackable != null && attackable.IsValid())
        {
            tutorial.GetComponent<WeaponTutorial>().AttackableObject = attackable.Attackable;
            tutorial.GetComponent<WeaponTutorial>().Show();
            GameData.GetInstance().GetPlayerData().SetFirsttimeUseCarapaceDynamicTutShown(true);
            GameData.GetInstance().RequestSaveGame();
        }
    }

    //-------------------------------------------------------------------|
    public void WeaponButtonPressed()
	{
		m_playerWeaponControl.WeaponButtonPressed();
	}

	//-------------------------------------------------------------------|
	public void SpecialWeaponButtonPressed()
	{
		m_playerWeaponControl.SpecialWeaponButtonPressed();
	}

	//-------------------------------------------------------------------|
	public bool IsPrimaryWeaponActive()
	{
		return m_playerWeaponControl.SelectedWeapon == SelectedWeaponType.PrimaryCannon;
	}

	//-------------------------------------------------------------------|
	public PlayerCooldown GetPrimaryWeaponCooldown()
	{
        // Each cooldown getter returns null when its weapon is not assigned; OnAttacked relies on
        // this for the carapace tutorial check.
        return m_PrimaryCannon == null ? null : m_PrimaryCannon.GetCooldown();
	}

	//-------------------------------------------------------------------|
	public bool IsSpecialWeaponActive()
	{
		return m_playerWeaponControl.SelectedWeapon == SelectedWeaponType.CarapaceWeapon;
	}

	//-------------------------------------------------------------------|
	public PlayerCooldown GetSpecialWeaponCooldown()
	{
        return m_CarapaceWeapon == null ? null : m_CarapaceWeapon.GetCooldown();
	}

	//-------------------------------------------------------------------|
	public bool IsStubberWeaponActive()
	{
		return m_playerWeaponControl.SelectedWeapon == SelectedWeaponType.Default;
	}

	//-------------------------------------------------------------------|
	public PlayerCooldown GetStubberWeaponCooldown()
	{
        return m_SmallGun == null ? null : m_SmallGun.GetCooldown();
	}

	//-------------------------------------------------------------------|
	public void PlaySoundEvent( string clipName )
	{
	}

	//-------------------------------------------------------------------|
	public void StartPlayerSprint( object target, string data="" )
	{
		StartMotion( EPlayerMovementSpeed.Sprint );
	}

	//-------------------------------------------------------------------|
	public void StartPlayerRun( object target, string data="" )
	{
		StartMotion( EPlayerMovementSpeed.Run );
	}

	/// <summary>
	/// Unlike the other speed requests, pause goes straight to movement without unsubscribing the
	/// current control point's key event responder.
	/// </summary>
	public void StartPlayerPause( object target, string data="" )
	{
		GetMovement().RequestSpeed(EPlayerMovementSpeed.Pause);
	}

	//-------------------------------------------------------------------|
	public void StartPlayerWalk( object target, string data="" )
	{
		StartMotion( EPlayerMovementSpeed.Walk );
	}

	public void StartPlayerSlowWalk( object target, string data="" )
	{
		StartMotion( EPlayerMovementSpeed.SlowWalk );
	}

	//-------------------------------------------------------------------|
	public void SetGameFeaturesData( object target, string data )
	{
		// Expects four comma-separated booleans in the order default gun, primary cannon, carapace
		// weapon, shield, e.g. "true,false,true,true". bool.Parse throws on any other text, and
		// fewer than four entries throws on indexing.
		string[] strWeaponAvail = data.Split( new Char[]{ ',' } );		
		GameFeatures.GetInstance().SetWeaponAvailability( SelectedWeaponType.Default, bool.Parse( strWeaponAvail[ 0 ] ) );
		GameFeatures.GetInstance().SetWeaponAvailability( SelectedWeaponType.PrimaryCannon, bool.Parse( strWeaponAvail[ 1 ] ) );
		GameFeatures.GetInstance().SetWeaponAvailability( SelectedWeaponType.CarapaceWeapon, bool.Parse( strWeaponAvail[ 2 ] ) );
		GameFeatures.GetInstance().SetShieldAvailability( bool.Parse( strWeaponAvail[ 3 ] ) );
	}

	//-------------------------------------------------------------------|
	public void SwitchSpline( object target, string splineID= "" )
	{
		// Unsubscribes the current control point's responder before the ID lookup, without the
		// empty-ID check StartMotion makes.
		KeyEventResponder keyEventResponder = m_CurrentSpline.GetControlPoint( GetFurthestSplinePointPassed() ).GetKeyEventResponder();
		KeyEventManager.GetInstance().GetListenerByID( keyEventResponder.GetListenerID() ).MarkUnsubscribe( keyEventResponder,m_sKeyEventRefID );

		if( GameSpline.SplinesList.ContainsKey( splineID ) )
		{
			GameSplineControlPoint gcpCurrentControlPoint = m_CurrentSpline.GetControlPoint( GetFurthestSplinePointPassed() );
			GameSpline csNewSpline = GameSpline.SplinesList[ splineID ];
			GameSplineControlPoint gcpTarget = csNewSpline.GetControlPoint( 0 );
			// Moves the new spline's first control point onto the current one so it starts where
			// the player is, then places the player at point 0. Unknown IDs leave the player on
			// the old spline.
			gcpTarget.m_vPos = gcpCurrentControlPoint.m_vPos;

			SetGameSpline( csNewSpline, true, 0 );
		}
	}

	//-------------------------------------------------------------------|
	void StartMotion( EPlayerMovementSpeed speed )
	{
		// Detaches this object from the current control point's key event listener, when one is
		// set, before requesting the new speed.
		KeyEventResponder keyEventResponder = m_CurrentSpline.GetControlPoint( GetFurthestSplinePointPassed() ).GetKeyEventResponder();
		if( !string.IsNullOrEmpty(keyEventResponder.GetListenerID()) )
        {
			KeyEventManager.GetInstance().GetListenerByID( keyEventResponder.GetListenerID() ).MarkUnsubscribe(keyEventResponder,m_sKeyEventRefID );
        }

		GetMovement().RequestSpeed( speed );
	}

	//-------------------------------------------------------------------|
	public override Vector3 GetLocalTargetPoint()
	{
		// Outside melee, or without hips, the base target point is used.
		if( m_eState != EPlayerState.Melee || m_Hips == null )
		{
			return base.GetLocalTargetPoint();
		}

		// In melee, picks a random point around the hips: x within ±0.25 radius, z within ±0.125
		// radius, and y from 0.5 to 1.0 of the approximate height.
		Vector3 pos = UnityEngine.Random.insideUnitSphere;
		pos.x *= (ApproxRadius * 0.25f);
		pos.z *= (ApproxRadius * 0.125f);

		pos.y *= (ApproxHeight * 0.25f);
		pos.y += (ApproxHeight * 0.75f);

		pos.x += m_Hips.transform.localPosition.x;
		pos.z += m_Hips.transform.localPosition.z;

		return pos;
	}

	//-------------------------------------------------------------------|
	public override Vector3 GetPosition()
	{
		// While in melee or dead, x and z follow the hips bone, since animation can move the body
		// away from the root; y stays at the root.
		if( ( m_eState == EPlayerState.Melee || m_eState == EPlayerState.Dead ) && m_Hips != null )
		{
			Vector3 pos = transform.position;
			pos.x = m_Hips.transform.position.x;
			pos.z = m_Hips.transform.position.z;
			return pos;
		}
		return transform.position;
	}

	//-------------------------------------------------------------------|
	public EPlayerState GetState()
	{
		return m_eState;
	}

	//-------------------------------------------------------------------|
	public Transform GetTransform()
	{
		return transform;
	}

	//-------------------------------------------------------------------|
	public PlayerMovement GetMovement()
	{
		return m_Movement;
	}

	//-------------------------------------------------------------------|
	public Vector3 GetSplinePosition( float fDistanceAhead )
	{
		// Samples the spline ahead of the tracked distance; requires SetGameSpline to have
		// assigned a spline.
		return m_CurrentSpline.SampleAtDistance( m_fSplineDistance + fDistanceAhead ).vPos;
	}

	//-------------------------------------------------------------------|
	public AttackableObject GetMeleeOpponent()
	{
		return m_MeleePlayer.GetOpponent();
	}

	//-------------------------------------------------------------------|
	public Vector3 GetGunCameraPosition()
	{
		return m_GunCameraAttachPoint.transform.position;
	}

	//-------------------------------------------------------------------|
	public GameSpline GetSpline()
	{
		return m_CurrentSpline;
	}

	//-------------------------------------------------------------------|
	public int GetSplineStartPoint()
	{
		return m_iSplineStartPoint;
	}

	//-------------------------------------------------------------------
	public GameSplineTracker GetSplineTracker()
	{
		return m_SplineTracker;
	}

	//-------------------------------------------------------------------|
	public int GetFurthestSplinePointPassed()
	{
		return m_SplineTracker.GetFurthestControlPointPassed();
	}

	//-------------------------------------------------------------------|
	public bool HasPassedLastCheckpoint()
	{
		return m_SplineTracker.PassedLastCheckpoint();
	}

	//-------------------------------------------------------------------|
	public bool IsMovingQuickly()
	{
		return m_Movement.IsMovingQuickly();
	}

	//-------------------------------------------------------------------|
	public Animator GetAnimator()
	{
		return m_Animator;
	}

	//-------------------------------------------------------------------|
	public float GetHealthBarFillValue()
	{
		// Current over initial HP, floored at 0. Example: 250 of 1000 gives 0.25, and negative HP
		// gives 0.
		float fFill = Mathf.Max( 0.0f, m_fCurrentHP / m_fInitialHP );
		return fFill;
	}

	//-------------------------------------------------------------------|
	public float GetEnemyHealthBarFillValue()
	{
		// Assumes a melee opponent exists; it is read from the melee player without a null check.
		AttackableObject obj = GetMeleeOpponent();
		float fFill = Mathf.Max( 0.0f, obj.GetHP() / obj.GetInitialHP() );
		return fFill;
	}

    //-------------------------------------------------------------------|
    public override bool IsDead()
    {
        // Death is state-based, so HP at or below zero does not count as dead until Update or
        // EndMelee sets the Dead state.
        return m_eState == EPlayerState.Dead;
    }

	//-------------------------------------------------------------------|
	public MeleePlayer GetMeleePlayer()
	{
		return m_MeleePlayer;
	}

	//-------------------------------------------------------------------|
	public PlayerShield GetShield()
	{
		return m_Shield;
	}

	//-------------------------------------------------------------------|
	public PlayerGun GetGun()
	{
		return m_SmallGun;
	}

	//-------------------------------------------------------------------|
	public PlayerCannon GetCannon()
	{
		return m_PrimaryCannon;
	}

	//-------------------------------------------------------------------|
	public PlayerCameraAnimator GetCameraAnimator()
	{
		return m_CameraAnimator;
	}

	//-------------------------------------------------------------------|
	public bool IsInMeleeMode()
	{
		return m_eState == EPlayerState.Melee;
	}

	//-------------------------------------------------------------------|
	public float InvMeleeTimeScale()
	{
		return m_MeleePlayer.InvMeleeTimeScale();
	}

	//-------------------------------------------------------------------|
	public void SetFacingTarget( GameObject t, float fBlendTime )
	{
		// With a positive blend time the current look-at and facing are captured as the blend
		// start; otherwise the new target takes effect on the next UpdateFacingDir.
		m_FacingTarget = t;
		if( fBlendTime > 0.0f )
		{
			m_fFacingTargetBlendDuration = fBlendTime;
			m_fFacingTargetBlendTimer = fBlendTime;

			m_qPrevFacingDir = m_qFacingDir;
			m_vPrevLookAtPos = m_vLookAtPos;
		}
	}

	//-------------------------------------------------------------------|
	public Vector3 GetFacingTarget()
	{
		return m_vLookAtPos;
	}

	//-------------------------------------------------------------------|
	public Quaternion GetFacingDir()
	{
		return m_qFacingDir;
	}

	//-------------------------------------------------------------------|
	public void UpdateFacingDir( float fTimeStep )
	{
		// Without a facing target, the look-at point is on the spline ahead and facing follows the
		// body. With one, both point at the target.
		if( m_FacingTarget == null )
		{
			m_vLookAtPos = GetSplinePosition( m_FocusDistAlongSpline );
			m_qFacingDir = transform.rotation;
		}
		else
		{
			m_vLookAtPos = m_FacingTarget.transform.position;
			m_qFacingDir = Quaternion.LookRotation( m_FacingTarget.transform.position - transform.position );
		}

		if( m_fFacingTargetBlendTimer > 0.0f )
		{
			// The blend factor falls from 1 to 0, so the result starts at the captured pose and
			// eases to the new one. Example: 1 s blend, 0.5 s in gives SmoothStep 0.5, halfway.
			float fT = m_fFacingTargetBlendTimer / m_fFacingTargetBlendDuration;
			float fTInOut = Mathf.SmoothStep( 0.0f, 1.0f, fT );
			m_vLookAtPos = Vector3.Lerp( m_vLookAtPos, m_vPrevLookAtPos, fTInOut );
			m_qFacingDir = Quaternion.Slerp( m_qFacingDir, m_qPrevFacingDir, fTInOut );

			m_fFacingTargetBlendTimer -= fTimeStep;
		}
	}

	//-------------------------------------------------------------------|
	public void Toggle( bool enabled )
	{
		gameObject.SetActive( enabled );
	}

	//-------------------------------------------------------------------|
	public void SetThreatIndicatorTapEnabled( bool enabled )
	{
		// Gates melee taps and threat indicator checks until BeginMelee turns taps back on.
		m_ThreatIndicatorTapAllowed = enabled;
	}

    IEnumerator DelayedDisableShieldAmmoHint(float delay)
    {
        // Hides the shield hint after the delay; a new hint within that time still ends when this
        // earlier timer fires.
        yield return new WaitForSeconds( delay );
        Game.GetInstance().GetHUD().ToggleShieldAmmoHint(false);
    }

    //-------------------------------------------------------------------|
    public FootstepAudio GetFootStepAudio()
    {
        return m_FootstepAudio;
    }

    //-------------------------------------------------------------------|
    public bool HasPowerFist()
    {
        return m_MeleeWeapon.IsPowerFist();
    }

    public float GetFuryPercentage()
    {
        // Zero when no fury meter was cached, as outside multiplayer.
        return (m_playerFuryMeter != null) ? m_playerFuryMeter.GetFuryPercentage() : 0f;
    }
    
    /// <summary>
    /// Each wargear stat getter reads the main knight state and returns 1 when none is available.
    /// </summary>
    public float GetMultiplayerWargearStatOpponentDmgResistance()
    {
        KnightState knight = GameData.GetInstance().GetMainKnightState();
        if (knight != null)
            return knight.CalcTotalMultiplayerOpponentDmgResistance();
        return 1f;
    }
    
    public float GetMultiplayerWargearStatOpponentDmgMultiplier()
    {
        KnightState knight = GameData.GetInstance().GetMainKnightState();
        if (knight != null)
            return knight.CalcTotalMultiplayerOpponentDmgMultiplier();
        return 1f;
    }

    public float GetMultiplayerWargearStatFuryBuildupMultiplier()
    {
        KnightState knight = GameData.GetInstance().GetMainKnightState();
        if (knight != null)
            return knight.CalcTotalMultiplayerFuryMeterBuildupMultiplier();
        return 1f;
    }
    
    public float GetMultiplayerWargearStatFuryBuildupResistance()
    {
        KnightState knight = GameData.GetInstance().GetMainKnightState();
        if (knight != null)
            return knight.CalcTotalMultiplayerFuryMeterBuildupResistance();
        return 1f;
    }
    
    public Transform GetHipsTransform()
    {
        // Null when no Hips child was found in Awake.
        if ( null != m_Hips )
        {
            return m_Hips.transform;
        }

        return null;
    }

    private void OnDestroy()
    {
    }
}
