/*
 * Turns touch input into use of three player weapons: a default rapid-fire gun, a cannon and a
 * lock-on weapon. The input controller reports touch-state changes to OnInputStateChanged, which
 * ends the active mode and begins another; each Begin method resets the shared aiming fields and
 * sets m_inputState. Each frame, Process runs the Update method for that mode, which raycasts an
 * aim point from GetAimPosition and drives the weapon and its HUD crosshair; it then applies
 * camera zoom and processes input. The End methods put the mode back to Idle, and tutorial flags
 * and timers decide whether a tutorial step is completed or restarted. Init must run before
 * Process, which reads the player reference.
 */
using UnityEngine;
using PT;

/// <summary>
/// Shared through GetInstance; the constructor sets nothing up, so Init must supply the player and
/// the input controller before frames or callbacks arrive.
/// </summary>
public class PlayerWeaponControl
{
	// Use this for initialization
	public PlayerWeaponControl()
	{
	}

	/// <summary>
	/// Current weapon mode; it is assigned only by the Begin and End methods below.
	/// </summary>
	public WeaponControlState State
	{
		get { return m_inputState; }
	}

	public SelectedWeaponType SelectedWeapon
	{
		get { return m_selectedWeapon; }
	}

	/// <summary>
	/// In basic and cannon modes this stays true after the first raycast hit until an End method
	/// clears it; in target locking it is overwritten by every frame's raycast result.
	/// </summary>
	public bool AimingHasTarget
	{
		get { return m_aimingHasTarget; }
	}

	/// <summary>
	/// In basic and cannon modes this keeps the last hit point when a later raycast misses.
	/// </summary>
	public Vector3 AimingTarget
	{
		get { return m_aimingTarget; }
	}

	public PlayerInputControl InputController
	{
		get { return m_playerInputControl; }
	}

	// Allow controlling zooming from outside this class
	public bool PlayerZoomingAllowed
	{
		// When false, UpdateZoom still applies each mode's minimum zoom but ignores pressure and
		// platform zoom input.
		get { return m_playerZoomingAllowed; }
		set { m_playerZoomingAllowed = value; }
	}

	public static PlayerWeaponControl GetInstance()
	{
		// Created lazily on first request; every later caller gets the same object and its state.
		if (m_instance == null)
		{
			m_instance = new PlayerWeaponControl();
		}
		return m_instance;
	}

	public void Init(Player playerRef)
	{
		m_player = playerRef;
		m_playerInputControl = PlayerInputControl.GetInstance();
		// From here on, touch-state changes arrive through OnInputStateChanged.
		m_playerInputControl.Init(OnInputStateChanged);

		GameFeatures.GetInstance().OnGameFeaturesDataChanged += OnGameFeaturesStateChange;

		m_bPlayerHasShotLongEnoughDuringDefaultTutorial = false;

		// Screen.dpi is 0 when unknown; the guard avoids dividing by zero and keeps the default
		// offset of 0.16.
		if (Screen.dpi != 0)
		{
			float screenPhysicalHeight = Screen.height / (float)Screen.dpi;

			if (screenPhysicalHeight > 2f)
			{
				// from 2 to 7.76 inches repersents 0 to 1.0 interpolation
				const float minPhysicalHeight = 2f;
				const float maxPhysicalHeight = 7.76f;
				const float imperialScreenRange = maxPhysicalHeight - minPhysicalHeight;
				// Example: 1920 px at 480 dpi is 4 inches, t = (4 - 2) / 5.76 ≈ 0.347, scale ≈
				// 0.826, offset ≈ 0.132. Screens of 7.76 inches or more get 0.08.
				float t = Mathf.Clamp((screenPhysicalHeight - minPhysicalHeight) / imperialScreenRange, 0f, 1f);
				float scaleMagnitude = Mathf.Lerp(1.0f, 0.5f, t);

				m_aimedShotYOffset = AIMED_SHOT_Y_OFFSET * scaleMagnitude;
			}
		}
	}

	public void Process(float timeStep, bool isShootingAllowed)
	{
		// if player is melee if we end, need to check if our state needs resetting
		if (m_player.GetState() == Player.EPlayerState.Melee)
		{
			// Ending every mode while in melee means the switch below normally sees Idle, provided
			// the player has the weapons.
			EndBasicShooting();
			EndCannonShooting();
			EndTargetLocking();
		}

		switch (m_inputState)
		{
			case WeaponControlState.Idle:
				{
					// use this for zoom
					m_zoomPosition = GetAimPosition(PTMouse.Position, 1f);
					break;
				}

			case WeaponControlState.BasicShooting:
				{
					UpdateBasicShooting(timeStep);
					break;
				}

			case WeaponControlState.CannonShooting:
				{
					UpdateCannonShooting(timeStep);
					break;
				}

			case WeaponControlState.TargetLocking:
				{
					UpdateTargetLocking(timeStep);
					break;
				}
		}

		// Runs after the mode update so it uses the zoom position that update just stored.
		UpdateZoom(isShootingAllowed);

		if (m_TutorialScreenActive ||TutorialScreenManager.GetInstance().TutorialCannonWeaponScrnActive)
		{
			// Unscaled time keeps the tutorial timers advancing regardless of Time.timeScale.
			m_timeSinceTutorialScreenActive += Time.unscaledDeltaTime;
			m_timeSinceTutorialWeaponBegan += Time.unscaledDeltaTime;
		}

		m_playerInputControl.Process(isShootingAllowed);

		//* Idle timer for playing footstep audio when idle for a while
		float oldTimer = m_idleTimer;
		// The timer starts at float.MaxValue, so nothing plays before the first non-idle frame
		// resets it to 0. The audio reset fires once, on the frame the timer crosses 0.5 s, for
		// example going from 0.49 to 0.51.
		if (m_inputState == WeaponControlState.Idle)
		{
			if (m_idleTimer < float.MaxValue)
				m_idleTimer += Time.unscaledDeltaTime;

			if (m_idleTimer >= 0.5f && oldTimer < 0.5f)//play audio when timer hits 0.5 seconds as during this first half seconds (when finger is down, default weapon) due to that.
				Game.GetInstance().GetPlayer().GetFootStepAudio().ResetAudioToMax();
		}
		else
			m_idleTimer = 0f;
	}

	/// <summary>
	/// When shooting is blocked, the camera is zoomed out once and the method returns. Otherwise it
	/// takes a normalised zoom from iOS touch pressure (basic shooting only) or from Windows Store
	/// or Gameroom input (basic shooting or idle), scales it by m_maxZoom, then enforces a per-mode
	/// minimum.
	/// </summary>
	private void UpdateZoom(bool isShootingAllowed)
	{
		if (!isShootingAllowed)
		{
			// Make sure we zoom back out in the case in which we were zoomed during a state in which we cannot shoot
			if (!m_zoomedOut)
			{
				Game.GetInstance().GetCameraManager().ZoomInOn(Vector2.zero, 0.0f, false);
				m_zoomedOut = true;
			}

			return;
		}

		// Normalized [0,1]
		float normalisedZoom = 0f;
		float zoomAmount = 0f;
		if (m_playerZoomingAllowed)
		{
			if (ControlsManager.OnOrEmulatingIOS() && ControlsManager.State.TouchPressureActive())
			{
				if (m_inputState == WeaponControlState.BasicShooting)
				{
					normalisedZoom = ForceTouchProcessor.GetNormZoom;
				}
			}
			else if(ControlsManager.OnOrEmulatingWindowsStore() || ControlsManager.OnOrEmulatingWindowsGameroom())
			{
				if (m_inputState == WeaponControlState.BasicShooting ||
					m_inputState == WeaponControlState.Idle)
				{
					normalisedZoom = WindowsControlsManager.Instance.NormalisedZoomAmount;
				}
			}

			// Raw zoom amount
			zoomAmount = normalisedZoom * ControlsManager.ZoomAttributes.m_maxZoom;
		}

		// Zoom during BasicShooting, CannonShooting and TargetLocking.
		if (m_inputState == WeaponControlState.BasicShooting)
		{
			// Even with no pressure input, basic shooting zooms to at least 1.25; cannon shooting
			// zooms to at least 1.8.
			zoomAmount = Mathf.Max(PRIMARY_WEAPON_CROSSHAIR_ZOOM_SPEED, zoomAmount);
		}
		else if (m_inputState == WeaponControlState.CannonShooting)
		{
			zoomAmount = Mathf.Max(1.8f, zoomAmount);
		}
		else if (m_inputState == WeaponControlState.TargetLocking)
		{
			zoomAmount = Mathf.Max(PRIMARY_WEAPON_CROSSHAIR_ZOOM_SPEED, zoomAmount);
		}

		// Hacky opitmisation to avoid excesive function calls
		if (!m_zoomedOut || zoomAmount != 0f)
			Game.GetInstance().GetCameraManager().ZoomInOn(m_zoomPosition, zoomAmount, false);

		m_zoomedOut = zoomAmount == 0f;
	}

	// Internal functions for processing

	private void OnGameFeaturesStateChange()
	{
		// If the active mode's weapon stops being available, that mode is ended. For the gun and
		// the cannon the player must also lift the finger before either can begin again; target
		// locking needs no release.
		if (m_inputState == WeaponControlState.BasicShooting &&
			!GameFeatures.GetInstance().IsWeaponAvailable(SelectedWeaponType.Default))
		{
			EndBasicShooting();
			m_waitingForReleaseFinger = true;
		}

		if (m_inputState == WeaponControlState.CannonShooting &&
			!GameFeatures.GetInstance().IsWeaponAvailable(SelectedWeaponType.PrimaryCannon))
		{
			EndCannonShooting();
			m_waitingForReleaseFinger = true;
		}

		if (m_inputState == WeaponControlState.TargetLocking &&
			!GameFeatures.GetInstance().IsWeaponAvailable(SelectedWeaponType.CarapaceWeapon))
		{
			EndTargetLocking();
		}
	}

	public void OnPress(TKPressRecognizer touch)
	{
		// Forwards taps to the input controller, which decides the resulting touch state.
		m_playerInputControl.OnPress(touch);
	}

	private void BeginBasicShooting()
	{
		// The checks run in this order: no gun, cannon tutorial showing, optional focus-circle
		// restriction, then waiting for a finger release. Any failure leaves the mode unchanged.
		if (m_player.m_SmallGun == null)
			return;

		TutorialScreenManager tutorialManager = TutorialScreenManager.GetInstance();

		if (tutorialManager.TutorialCannonWeaponScrnActive)
			return;

		// Must begin shooting inside a railgun tutorial circle
		if (m_defaultWeaponInputOnlyAllowedInsideLargeFocusCircle &&
			!tutorialManager.CheckInputIsInsideFocusCircle(GetAimPosition(m_playerInputControl.PrimaryTouch.position, 1f), ETutorialBackgroundHoleScale.Big))
			return;

		if (m_waitingForReleaseFinger)
			return;

		// Listeners are notified before the tutorial focus-circle check below, so they can run
		// even when that check then aborts.
		if (OnDefaultWeaponBegin != null)
			OnDefaultWeaponBegin();

		ResetAimAssist();

		// Update the zoom position
		Vector2 pos = GetAimPosition(m_playerInputControl.PrimaryTouch.position, m_aimingZoomTimer);
		pos = AimAssist(pos);

		// Should we let the player shoot
		bool tm = tutorialManager.CheckInputIsInsideFocusCircle(GetAimPosition(m_playerInputControl.PrimaryTouch.position, 1f), ETutorialBackgroundHoleScale.Big);
		// While a weapon tutorial screen is up, a touch whose fully tilted aim point lies outside
		// the big focus circle does not start shooting.
		if (tutorialManager.TutorialCannonWeaponScrnActive ||
			tutorialManager.TutorialDefaultWeaponScrnActive)
		{
			if (!tm)
			{
				return;
			}
		}

		// Tutorial actions
		if (TutorialScreenManager.GetInstance().TutorialDefaultWeaponScrnActive &&
			m_TutorialScreenActive && m_timeSinceTutorialScreenActive >= MIN_TIME_BEFORE_SHOOTING_DURING_TUTORIAL &&
			tm)
		{
			// The tutorial advances only after its screen has been up for 0.5 s. The weapon timer
			// restarts here and must then reach 0.5 s before the shot counts.
			TutorialScreenManager.GetInstance().OnDefaultTutorialSecondStageStarted();
			m_timeSinceTutorialWeaponBegan = 0f;
		}

		// Init data
		m_aimingZoomTimer = 0.0f;
		m_aimingTarget = Vector3.zero;

		// The zoom timer restarts at 0, so aim tilt eases in from the raw touch. The state is set
		// before the immediate update so the crosshair appears on this frame.
		m_inputState = WeaponControlState.BasicShooting;

		UpdateBasicShooting(Time.deltaTime);
	}

	/// <summary>
	/// The zoom timer grows at 2 per second, reaching 1 after 0.5 s, and eases the aim tilt in
	/// GetAimPosition.
	/// </summary>
	private void UpdateBasicShooting(float fTimeStep)
	{
		CameraManager camMgr = Game.GetInstance().GetCameraManager();

		// Update the zoom
		m_aimingZoomTimer = Mathf.Min(1.0f, m_aimingZoomTimer + RealTime.deltaTime * BASIC_SHOOTING_CROSSHAIR_ZOOM_SPEED);
		// Get the zoom position
		Vector3 updatedAimingTarget = Vector3.zero;

		// With no primary touch, nothing is aimed or fired this frame, although the zoom timer has
		// already advanced.
		if (m_playerInputControl.PrimaryTouch == null)
			return;

		// The camera zooms toward the fully tilted point, while the crosshair uses the partly
		// eased one.
		m_zoomPosition = GetAimPosition(m_playerInputControl.PrimaryTouch.position, 1f);
		Vector2 pos = GetAimPosition(m_playerInputControl.PrimaryTouch.position, m_aimingZoomTimer);


		pos = AddAimAssist(pos);
		if (camMgr.RaycastAimPos(pos, out updatedAimingTarget))
		{
			m_aimingTarget = updatedAimingTarget;
			m_aimingHasTarget = true;
		}

		if (m_aimingHasTarget)
		{
			// While not overheated the gun fires and the out-of-ammo flag is re-armed. When
			// overheated it stops, and the out-of-ammo event fires once per overheat.
			if (m_player.m_SmallGun.IsOverheated() == false)
			{
				m_player.m_SmallGun.UpdateFiring(true,m_aimingTarget);
				m_firstTimeOverHeating = true;
			}
			else
			{
				if (m_firstTimeOverHeating)
				{
					Game.GetInstance().OnWeaponOutOfAmmo(SelectedWeaponType.Default);
					m_firstTimeOverHeating = false;
				}
				m_player.m_SmallGun.UpdateFiring(false,m_aimingTarget);
			}

			// Crosshair fill is 1 - ammo × (1 - red). Example: 75% ammo while firing gives 0.25;
			// while recharging and not firing, red is 1 and fill is 1.
			float fLerpToRed = 0.0f;
			if (m_player.m_SmallGun.IsRecharging() && !m_player.m_SmallGun.IsFiring())
			{
				fLerpToRed = 1.0f;
			}

			Game.GetInstance().GetHUD().SetCrosshairState(HUD.ECrosshairType.MachineGun,
				true,
				pos,
				fLerpToRed,
				1f - m_player.m_SmallGun.GetAmmoPercentage() * (1f - fLerpToRed),
				m_aimingZoomTimer,
				false);
		}

		if (TutorialScreenManager.GetInstance().TutorialDefaultWeaponScrnActive &&
			m_TutorialScreenActive && m_timeSinceTutorialWeaponBegan >= MIN_TIME_SHOOTING_DEFAULT_WEAPON_TUTORIAL)
		{
			// HasPlayerShotLongEnoughDefaultTutorial exposes this flag.
			m_bPlayerHasShotLongEnoughDuringDefaultTutorial = true;//the false value is set in the OnTutorialScreenEnabled func.
		}

		// Releasing the finger ends basic shooting from inside its own update.
		if (m_playerInputControl.PrimaryTouch == null || m_playerInputControl.PrimaryTouch.isReleased())
		{
			EndBasicShooting();
		}
	}

	/// <summary>
	/// Also called when basic shooting isn't active (melee, tutorial start, forced stop, finger
	/// release), so it forces Idle and stops the gun whatever the current mode.
	/// </summary>
	private void EndBasicShooting()
	{
		if (m_player.m_SmallGun == null)
			return;

		ResetAimAssist();

		// During tutorial we must shoot for a minimum time before we care about lifting finger
		if (TutorialScreenManager.GetInstance().TutorialDefaultWeaponScrnActive &&
			m_TutorialScreenActive && m_timeSinceTutorialWeaponBegan < MIN_TIME_SHOOTING_DEFAULT_WEAPON_TUTORIAL)
		{
			// Releasing within 0.5 s of the tutorial's second stage restarts the default-weapon
			// tutorial screen.
			TutorialScreenManager.GetInstance().RestartTutorialScreen(TutorialScreen.DefaultWeapon, 1f);
		}

		m_inputState = WeaponControlState.Idle;
		m_aimingHasTarget = false;

		m_player.m_SmallGun.UpdateFiring(false, Vector3.one * 0.5f);

		// The hidden crosshair stays red when the gun is overheated.
		float fLerpToRed = m_player.m_SmallGun.IsOverheated() == true ? 1f : 0.0f;
		Game.GetInstance().GetHUD().SetCrosshairState(HUD.ECrosshairType.MachineGun, false, Vector2.zero, fLerpToRed, 0f, -1.0f, false);

		// Analytics
		Analytics.GetCastedInstance().GetStatsTracker().OnEndBasicShooting();
	}

	void BeginCannonShooting()
	{
		// Uses the primary touch and falls back to the secondary one; with neither, the cannon is
		// not started.
		if (m_player == null)
			return;

		if (m_playerInputControl == null)
			return;

		if (m_player.m_PrimaryCannon == null)
			return;

		if (m_waitingForReleaseFinger)
			return;

		TKTouch touch = m_playerInputControl.PrimaryTouch;

		if (touch == null)
		{
			touch = m_playerInputControl.SecondaryTouch;
		}

		if (null == touch) {
			return;
		}

		if (OnCannonWeaponBegin != null)
			OnCannonWeaponBegin();

		// Must begin shooting inside a tutorial circle
		if (TutorialScreenManager.GetInstance() != null &&
			TutorialScreenManager.GetInstance().TutorialCannonWeaponScrnActive)
		{
			// During the cannon tutorial with two fingers down, their midpoint must lie inside the
			// big focus circle or the cannon is not started. With one finger the tutorial check is
			// skipped.
			if (m_playerInputControl.PrimaryTouch != null && m_playerInputControl.SecondaryTouch != null)
			{
				Vector2 tutorialFingerPos = (m_playerInputControl.PrimaryTouch.position +
					m_playerInputControl.SecondaryTouch.position) * 0.5f;
				if (TutorialScreenManager.GetInstance().CheckInputIsInsideFocusCircle(GetAimPosition(tutorialFingerPos, 1f), ETutorialBackgroundHoleScale.Big))
				{
					((UIScreen_Tutorial_Weapon)PTUIScreenManager.GetInstance().GetCurrentScreen()).ShowInfoText(1);
					TutorialScreenManager.GetInstance().OnCannonTutorialSecondStageStarted();
					//Save distance between 2 touches during this moment, so while player moves them they dont check to see focusCirlce, as for cannon that is annoying.
					m_DistanceBetweenTwoTouchesDuringCannonTutorial = m_playerInputControl.SecondaryTouch.position - m_playerInputControl.PrimaryTouch.position;
					m_timeSinceTutorialWeaponBegan = 0f;
				}
				else
				{
					return;
				}
			}
		}

		// Callers end the previous mode first, so the state is still Idle here and the selection
		// can succeed.
		TrySelectWeapon(SelectedWeaponType.PrimaryCannon);

		// Init data
		m_aimingZoomTimer = 0f;
		m_aimingTarget = Vector3.zero;
		m_aimingTouchOffset = Vector2.zero;
		m_aimingTouchPos = touch.position;

		// Cannons that allow a single touch use a different crosshair type.
		if (m_player.m_PrimaryCannon.AllowSingleTouch)
		{
			Game.GetInstance().GetHUD().SetCrosshairState(HUD.ECrosshairType.GatlingCannon, true, m_aimingTouchPos, 0f, 0f, -1f, false);
		}
		else
		{
			Game.GetInstance().GetHUD().SetCrosshairState(HUD.ECrosshairType.BattleCannon, true, m_aimingTouchPos, 0f, 0f, -1f, false);
		}

		m_inputState = WeaponControlState.CannonShooting;

		// Allow the cannon to initialize aiming state
		m_player.m_PrimaryCannon.BeginAiming();

		// Show prompt if cannon is not able to be fired.
		if (m_player.m_PrimaryCannon.GetCooldown().GetNumCharges() <= 0)
		{
			// Having no charges only triggers the prompt; aiming still begins.
			Game.GetInstance().OnWeaponOutOfAmmo(SelectedWeaponType.PrimaryCannon);
		}

		UpdateCannonShooting(Time.deltaTime);
	}

	/// <summary>
	/// The aim point is (offset + sum of down touches), halved when two are down. Example: fingers
	/// at (100,200) and (300,400) with zero offset give (200,300). When a finger lifts, the offset
	/// is set to the last aim point minus the primary touch: with the primary at (100,200) it
	/// becomes (100,100), so the next one-finger frame still aims at (200,300). The zoom timer
	/// grows at 1.25 per second and reaches 1 after 0.8 s.
	/// </summary>
	void UpdateCannonShooting(float fTimeStep)
	{
		CameraManager camMgr = Game.GetInstance().GetCameraManager();

		// Update the zoom
		m_aimingZoomTimer = Mathf.Min(1.0f, m_aimingZoomTimer + Time.deltaTime * PRIMARY_WEAPON_CROSSHAIR_ZOOM_SPEED);
		// Get the zoom position
		Vector2 touchPos = m_aimingTouchOffset;
		int fingerCount = 0;
		if (m_playerInputControl.PrimaryTouch != null)
		{
			touchPos += m_playerInputControl.PrimaryTouch.position;
			fingerCount++;

			if (m_playerInputControl.PrimaryTouch.isReleased() && m_playerInputControl.PrimaryTouch != null)
			{
				m_aimingTouchOffset = m_aimingTouchPos - m_playerInputControl.PrimaryTouch.position;
			}
		}
		if (m_playerInputControl.SecondaryTouch != null)
		{
			touchPos += m_playerInputControl.SecondaryTouch.position;
			fingerCount++;

			if (m_playerInputControl.SecondaryTouch.isReleased() && m_playerInputControl.PrimaryTouch != null)
			{
				m_aimingTouchOffset = m_aimingTouchPos - m_playerInputControl.PrimaryTouch.position;
			}
		}

		if (fingerCount == 2)
		{
			touchPos *= 0.5f;
		}
		m_aimingTouchPos = touchPos; 

		Vector3 updatedAimingTarget = Vector3.zero;

		// Tutorial
		if (TutorialScreenManager.GetInstance().TutorialCannonWeaponScrnActive)
		{
			// The tutorial applies full tilt at once instead of easing it in.
			m_aimingZoomTimer = 1;
		}

		Vector2 pos = GetAimPosition(touchPos, m_aimingZoomTimer);

		m_zoomPosition = GetAimPosition(touchPos, 1f);
		pos = AddAimAssist(pos);

		if (camMgr.RaycastAimPos(pos, out updatedAimingTarget))
		{
			m_aimingTarget = updatedAimingTarget;
			m_aimingHasTarget = true;
		}

		// The crosshair goes red when the cannon has no charges left.
		float fLerpToRed = (m_player.m_PrimaryCannon.GetCooldown().GetNumCharges() > 0) ? 0f : 1f;
		if (m_aimingHasTarget)
		{
			m_player.m_PrimaryCannon.UpdateAiming(true, m_aimingTarget);

			if (TutorialScreenManager.GetInstance().TutorialCannonWeaponScrnActive)
			{
				// In the tutorial, the tutorial overlay's crosshair follows the aim point and
				// shows whether it is inside the circle, while the cannon's own crosshair is
				// hidden.
				TutorialScreenManager.GetInstance().SetCrosshairPosition(GetAimPosition(touchPos, 1f));

				// set crosshair color
				TutorialScreenManager.GetInstance().SetCrosshairColor(TutorialScreenManager.GetInstance().CheckInputIsInsideFocusCircle(GetAimPosition(touchPos, 1f), ETutorialBackgroundHoleScale.Big));

				// hide cross hair
				m_player.m_PrimaryCannon.SetCrosshairState(false, pos, fLerpToRed, 0f, m_aimingZoomTimer);
			}
			else
			{
				m_player.m_PrimaryCannon.SetCrosshairState(true, pos, fLerpToRed, 0f, m_aimingZoomTimer);
			}
		}
	}

	/// <summary>
	/// The mode goes to Idle first. In the cannon tutorial, a release less than 0.3 s after the
	/// second stage began, or outside the focus circle, restarts the first stage and cancels the
	/// shot. A release inside the circle completes the tutorial. Otherwise the cannon fires when
	/// shooting is allowed and a charge is left, dry-fires when no charge is left, and cancels when
	/// shooting isn't allowed.
	/// </summary>
	void EndCannonShooting()
	{
		if (m_player.m_PrimaryCannon == null)
			return;

		CameraManager camMgr = Game.GetInstance().GetCameraManager();

		m_aimingHasTarget = false;
		m_inputState = WeaponControlState.Idle;
		float fLerpToRed = 0f;

		// Disable Locking Feedback
		ResetAimAssist();

		// Tutorial restart on error
		if (TutorialScreenManager.GetInstance().TutorialCannonWeaponScrnActive &&
			m_timeSinceTutorialScreenActive >= MIN_TIME_BEFORE_SHOOTING_DURING_TUTORIAL)
		{
			if (m_timeSinceTutorialWeaponBegan < MIN_TIME_BEFORE_RELEASING_CANNON_SHOT_TUTORIAL)
			{
				TutorialScreenManager.GetInstance().OnCannonTutorialFirstStageStarted();
				m_player.m_PrimaryCannon.CancelFiring();
				OnEndCannonShot(camMgr, fLerpToRed);
				return;
			}

			Vector2 FingerPosition = m_aimingTouchOffset;
			if (m_playerInputControl.PrimaryTouch != null && m_playerInputControl.SecondaryTouch != null)
			{
				FingerPosition += (m_playerInputControl.PrimaryTouch.position +
					m_playerInputControl.SecondaryTouch.position) * 0.5f;
			}
			else if (m_playerInputControl.PrimaryTouch != null)
			{
				FingerPosition += m_playerInputControl.PrimaryTouch.position
							 + m_DistanceBetweenTwoTouchesDuringCannonTutorial * 0.5f;
			}
			else if (m_playerInputControl.SecondaryTouch != null)
			{
				FingerPosition += m_playerInputControl.SecondaryTouch.position
							 - m_DistanceBetweenTwoTouchesDuringCannonTutorial * 0.5f;
			}

			// The circle test uses the last aim point stored by UpdateCannonShooting.
			if (TutorialScreenManager.GetInstance().CheckInputIsInsideFocusCircle(GetAimPosition(m_aimingTouchPos, 1f), ETutorialBackgroundHoleScale.Big))
			{
				Analytics analyticsMgr = Analytics.GetCastedInstance();
				analyticsMgr.GetStatsTracker().OnTutorialCompleted();
				analyticsMgr.RecordEvent_Tutorial(TutorialScreen.CannonWeapon.ToString());

				TutorialScreenManager.GetInstance().HideTutorialScreen(TutorialScreen.CannonWeapon);
			}
			else
			{
				TutorialScreenManager.GetInstance().OnCannonTutorialFirstStageStarted();
				m_player.m_PrimaryCannon.CancelFiring();
				OnEndCannonShot(camMgr, fLerpToRed);
				return;
			}
		}

		if (m_player.IsShootingAllowed())
		{
			// Tutorial ensure 1 charge atleast if we succesfully shot with this weapon
			if (TutorialScreenManager.GetInstance().TutorialCannonWeaponScrnActive &&
				m_TutorialScreenActive)
			{
				// Guarantees that a successful tutorial shot actually fires.
				m_player.m_PrimaryCannon.GetCooldown().SetAtLeastOneCharge();
			}

			if (m_player.m_PrimaryCannon.GetCooldown().GetNumCharges() > 0)
			{
				m_player.m_PrimaryCannon.UpdateFiring(true);
			}
			else
			{
				fLerpToRed = 1f;
				m_player.m_PrimaryCannon.DryFire();
			}
		}
		else
		{
			m_player.m_PrimaryCannon.CancelFiring();
		}

		// Clear the tutorial flag
		m_TutorialScreenActive = false;
		// The early tutorial returns also use this cleanup but skip clearing the tutorial flag, so
		// the tutorial can be retried.
		OnEndCannonShot(camMgr, fLerpToRed);
	}

	/// <summary>
	/// Ends aiming only for cannons that need two touches, hides the crosshair with the given red
	/// amount, and sets the selection back to Default.
	/// </summary>
	void OnEndCannonShot(CameraManager camMgr, float lerpToRed)
	{
		// Reset aiming end
		if (!m_player.m_PrimaryCannon.AllowSingleTouch)
		{
			m_player.m_PrimaryCannon.UpdateAiming(false, Vector3.zero);
		}

		// Hide crosshair if visible
		m_player.m_PrimaryCannon.SetCrosshairState(false, Vector2.zero, lerpToRed, 0f, -1f);

		// Restore weapon back to default
		m_selectedWeapon = SelectedWeaponType.Default;
	}

	Vector2 AimAssist(Vector2 pos)
	{
		// Returns Vector2.zero for every input.
		return Vector2.zero;
	}

	void ResetAimAssist()
	{
		// Clears the help offset; the dual-touch switch to the cannon saves and restores it around
		// EndBasicShooting.
		m_currentAimHelpOffset = Vector2.zero;
	}

	Vector2 AddAimAssist(Vector2 pos)
	{
		// Returns the position unchanged, so the raycast uses the point GetAimPosition produced.
		return pos;
	}

	void BeginTargetLocking()
	{
		if (m_player.m_CarapaceWeapon == null)
			return;

		if (OnCarapaceWeaponBegin != null)
			OnCarapaceWeaponBegin();

		// Init data
		m_aimingZoomTimer = 0.0f;
		m_aimingTarget = Vector3.zero;
		m_aimingTouchOffset = Vector2.zero;
		m_aimingTouchPos = Vector2.zero;

		// With the zoom timer at 0, the lock-on starts from a point with no added tilt.
		m_aimingTouchPos = m_playerInputControl.PrimaryTouch.position;

		Vector3 pos = GetAimPosition(m_aimingTouchPos, m_aimingZoomTimer);

		// Runs while still Idle, so the selection succeeds when the player has the weapon.
		TrySelectWeapon(SelectedWeaponType.CarapaceWeapon);

		Game.GetInstance().GetHUD().SetCrosshairState(HUD.ECrosshairType.LockOn, true, m_aimingTouchPos, 0f, 0f, -1f, false);

		m_inputState = WeaponControlState.TargetLocking;

		// Allow the cannon to initialize aiming state
		m_player.m_CarapaceWeapon.BeginTargetLocking(pos);
	}

	/// <summary>
	/// The zoom timer grows at 4 per second and reaches 1 after 0.25 s. There is no release check
	/// here; lock-on ends through OnInputStateChanged and the other End callers.
	/// </summary>
	void UpdateTargetLocking(float fTimeStep)
	{
		CameraManager camMgr = Game.GetInstance().GetCameraManager();

		// Update the zoom
		m_aimingZoomTimer = Mathf.Min(1.0f, m_aimingZoomTimer + Time.deltaTime * 4.0f);
		// Get the zoom position

		if (m_playerInputControl.PrimaryTouch == null)
			return;

		Vector2 pos = GetAimPosition(m_playerInputControl.PrimaryTouch.position, m_aimingZoomTimer);

		m_zoomPosition = GetAimPosition(m_playerInputControl.PrimaryTouch.position, 1f);
		m_aimingHasTarget = camMgr.RaycastAimPos(pos, out m_aimingTarget);

		Game.GetInstance().GetPlayer().m_CarapaceWeapon.UpdateTargetLocking(pos, m_aimingZoomTimer);
	}

	public void EndTargetLocking()
	{
		if (m_player.m_CarapaceWeapon == null)
			return;

		m_aimingHasTarget = false;
		m_inputState = WeaponControlState.Idle;

		Game.GetInstance().GetHUD().SetCrosshairState(HUD.ECrosshairType.LockOn, false, Vector2.zero, 0f, 0f, -1f, false);
		// The weapon receives whether shooting is allowed and decides for itself whether the
		// lock-on fires.
		m_player.m_CarapaceWeapon.EndTargetLocking(m_player.IsShootingAllowed());

		// Restore weapon back to default
		m_selectedWeapon = SelectedWeaponType.Default;

		// Tutorial
		if (TutorialScreenManager.GetInstance().TutorialCarapaceWeaponScrnActive
			&& m_TutorialScreenActive && m_timeSinceTutorialScreenActive >= MIN_TIME_BEFORE_SHOOTING_DURING_TUTORIAL)
		{
			Analytics analyticsMgr = Analytics.GetCastedInstance();
			analyticsMgr.GetStatsTracker().OnTutorialCompleted();
			analyticsMgr.RecordEvent_Tutorial(TutorialScreen.CarapaceWeapon.ToString());

			TutorialScreenManager.GetInstance().HideTutorialScreen(TutorialScreen.CarapaceWeapon);
		}
	}

	// Callbacks
	public void OnInputStateChanged(TouchState oldState, TouchState newState)
	{
		// Touch changes are ignored unless the game is active. Idle ends whichever mode matches
		// the selected weapon; a double tap switches from the gun to lock-on; two held fingers
		// switch to the cannon; one held finger returns from the cannon to the gun; a single tap
		// starts the gun.
		if (Game.GetInstance().GetState() != Game.EState.Active)
			return;

		switch (newState)
		{
			case TouchState.Idle:
				{
					// The release wait clears only once no weapon mode is active.
					if (m_waitingForReleaseFinger && m_inputState == WeaponControlState.Idle)
					{
						m_waitingForReleaseFinger = false;
					}

					if (m_selectedWeapon == SelectedWeaponType.Default)
					{
						EndBasicShooting();
					}
					else if (m_selectedWeapon == SelectedWeaponType.CarapaceWeapon)
					{
						EndTargetLocking();
					}
					else if (m_selectedWeapon == SelectedWeaponType.PrimaryCannon)
					{
						EndCannonShooting();
					}
					break;
				}
			case TouchState.DoubleTapActive:
				{
					if (TutorialScreenManager.GetInstance().TutorialCannonWeaponScrnActive)
						break;

					// Blocked during the cannon tutorial; it also needs the lock-on weapon to be
					// available.
					if (m_selectedWeapon == SelectedWeaponType.Default &&
						GameFeatures.GetInstance().IsWeaponAvailable(SelectedWeaponType.CarapaceWeapon))
					{
						EndBasicShooting();
						BeginTargetLocking();
					}
					break;
				}
			case TouchState.DualTouchHeld:
				{
					if (TutorialScreenManager.GetInstance().TutorialCarapaceWeaponScrnActive)
						break;

					if (m_selectedWeapon == SelectedWeaponType.Default &&
						GameFeatures.GetInstance().IsWeaponAvailable(SelectedWeaponType.PrimaryCannon))
					{
						// EndBasicShooting resets the aim help offset, so it is saved and restored
						// before the cannon begins.
						Vector2 tempAimHelp = m_currentAimHelpOffset;
						EndBasicShooting();

						m_currentAimHelpOffset = tempAimHelp;
						BeginCannonShooting();
					}
					else if (m_selectedWeapon == SelectedWeaponType.CarapaceWeapon &&
						GameFeatures.GetInstance().IsWeaponAvailable(SelectedWeaponType.PrimaryCannon))
					{
						EndTargetLocking();
						BeginCannonShooting();
					}
					break;
				}
			case TouchState.SingleTouchHeld:
				{
					if (m_selectedWeapon == SelectedWeaponType.PrimaryCannon &&
						GameFeatures.GetInstance().IsWeaponAvailable(SelectedWeaponType.Default))
					{
						EndCannonShooting();
						BeginBasicShooting();
					}
					break;
				}
			case TouchState.SingleTapActive:
				{
					if (GameFeatures.GetInstance().IsWeaponAvailable(SelectedWeaponType.Default))
					{
						// During the first 0.5 s of a tutorial screen, taps are ignored.
						if (m_TutorialScreenActive &&
							m_timeSinceTutorialScreenActive < MIN_TIME_BEFORE_SHOOTING_DURING_TUTORIAL)
						{
							// Sit around and twiddle until the min time has passed
						}
						else
						{
							BeginBasicShooting();
						}
					}
					break;
				}
		}
	}

	// Weapon Api

	public void WeaponButtonPressed()
	{
		// Only while idle: toggles between cannon and default. If the player has no cannon,
		// TrySelectWeapon fails and the selection stays as it was.
		if (m_inputState != WeaponControlState.Idle)
			return;

		if (m_selectedWeapon != SelectedWeaponType.PrimaryCannon)
			TrySelectWeapon(SelectedWeaponType.PrimaryCannon);
		else
			m_selectedWeapon = SelectedWeaponType.Default;
	}

	public void SpecialWeaponButtonPressed()
	{
		if (m_inputState != WeaponControlState.Idle)
			return;

		// Same toggle as the cannon button, but for the lock-on weapon.
		if (m_selectedWeapon != SelectedWeaponType.CarapaceWeapon)
			TrySelectWeapon(SelectedWeaponType.CarapaceWeapon);
		else
			m_selectedWeapon = SelectedWeaponType.Default;
	}

	private bool TrySelectWeapon(SelectedWeaponType newWeapon)
	{
		// Returns false when any mode is active or when the requested weapon is missing.
		if (m_inputState == WeaponControlState.Idle)
		{
			if (newWeapon == SelectedWeaponType.PrimaryCannon && m_player.m_PrimaryCannon != null)
			{
				m_selectedWeapon = SelectedWeaponType.PrimaryCannon;
				return true;
			}
			else if (newWeapon == SelectedWeaponType.CarapaceWeapon && m_player.m_CarapaceWeapon != null)
			{
				m_selectedWeapon = SelectedWeaponType.CarapaceWeapon;
				return true;
			}
			else if (newWeapon == SelectedWeaponType.Default)
			{
				m_selectedWeapon = SelectedWeaponType.Default;
				return true;
			}
		}

		return false;
	}

	public Vector2 GetAimPosition(Vector2 touchPos, float zoomTimer)
	{
		// Shifts the touch upward by a fraction of the screen height, blended in by the eased zoom
		// timer. Mouse, virtual cursor and tvOS get no tilt; a pencil gets 0.008. Example: an
		// eased value of 1 with tilt 0.16 on a 1080 px screen adds 172.8 px.
		float lerpAddTilt = PTMath.EaseIn(zoomTimer);

		float tiltAmount;

		// If we're using a mouse or a stylus, tilt for aim is not required.
		if (WindowsControlsManager.Instance.MouseInUse ||
			(ControlsManager.s_instance.InputState.VirtualMouseRequired() && PTVirtualCursor.IsAvailable) ||
			ControlsManager.OnOrEmulatingTVOS())
			tiltAmount = 0f;
		else if (ForceTouchProcessor.IsPencilInUse)
			tiltAmount = 0.008f;
		else
			tiltAmount = m_aimedShotYOffset;
	
		float addTilt = Mathf.Lerp(0f, tiltAmount, lerpAddTilt);
		touchPos.y += addTilt * Screen.height;

		return touchPos;
	}

	public void OnTutorialScreenEnabled()
	{
		// To ensure shooting will not be allowed by cancelling any current input during a tutorial
		m_TutorialScreenActive = false;
		bool oldPlayerShootingAllowedState = Game.GetInstance().GetPlayer().EnableShooting;
		Game.GetInstance().GetPlayer().EnableShooting = false;
		ForceHideCrosshairs();
		EndBasicShooting();
		EndCannonShooting();
		EndTargetLocking();
		Game.GetInstance().GetPlayer().EnableShooting = oldPlayerShootingAllowedState;

		// Reset tutorial flag
		m_TutorialScreenActive = true;
		// Tutorial time gates are measured from this moment.
		m_timeSinceTutorialScreenActive = 0f;
		m_bPlayerHasShotLongEnoughDuringDefaultTutorial = false;
	}

	public void ForceHideCrosshairs()
	{
		Game.GetInstance().GetHUD().DespawnAllCrosshairs();
	}

	public void ForceStopShooting()
	{
		// Each End call forces Idle when the player has that weapon.
		EndBasicShooting();
		EndCannonShooting();
		EndTargetLocking();
	}

	public bool HasPlayerShotLongEnoughDefaultTutorial()
	{
		return m_bPlayerHasShotLongEnoughDuringDefaultTutorial;
	}
	// Member data
	private WeaponControlState m_inputState = WeaponControlState.Idle;
	/// <summary>
	/// Stays Default during basic shooting; OnInputStateChanged uses it to choose which mode a
	/// release ends.
	/// </summary>
	private SelectedWeaponType m_selectedWeapon = SelectedWeaponType.Default;

	private static PlayerWeaponControl m_instance = null;
	private Player m_player = null;
	private bool m_aimingHasTarget;
	private PlayerInputControl m_playerInputControl;
	private Vector3 m_aimingTarget;
	private Vector2 m_aimingTouchPos = new Vector2();
	private Vector2 m_aimingTouchOffset = new Vector2();
	/// <summary>
	/// A fraction of the screen height that Init scales by physical screen size.
	/// </summary>
	private float m_aimedShotYOffset = AIMED_SHOT_Y_OFFSET;
	/// <summary>
	/// Ranges from 0 to 1; each Begin method resets it to 0 so the aim tilt eases in.
	/// </summary>
	private float m_aimingZoomTimer = 1.0f;
	private float m_idleTimer = float.MaxValue;

	/// <summary>
	/// Re-armed whenever the gun fires without overheating, so the out-of-ammo event fires once per
	/// overheat.
	/// </summary>
	private bool m_firstTimeOverHeating = true;

	// Only for use during tutorial
	private bool m_TutorialScreenActive = false;
	private float m_timeSinceTutorialScreenActive = 0f;

	//During tutorial distance between 2 touches save at beginning of shooting with main cannon.
	Vector2 m_DistanceBetweenTwoTouchesDuringCannonTutorial = Vector2.zero;

	//data for default shot (machinegun) during first tutorial to make sure its not too short shot - so that we can show a next tutorial when pressed longer
	private float m_timeSinceTutorialWeaponBegan = 0f;
	/// <summary>
	/// Also the minimum time the default-weapon tutorial shot must last before release.
	/// </summary>
	const float MIN_TIME_SHOOTING_DEFAULT_WEAPON_TUTORIAL = 0.5f;
	private bool m_bPlayerHasShotLongEnoughDuringDefaultTutorial = false;

	const float MIN_TIME_BEFORE_SHOOTING_DURING_TUTORIAL = 0.5f;
	const float MIN_TIME_BEFORE_RELEASING_CANNON_SHOT_TUTORIAL = 0.3f;

	const float EDITOR_BORDER_ONE_FINGER = 0.02f;
	const float EDITOR_BORDER_TWO_FINGER_LR = 0.06f;

	// Constant data
	const float TARGETING_CROSSHAIR_ZOOM_SPEED = 4.0f;
	const float BASIC_SHOOTING_CROSSHAIR_ZOOM_SPEED = 2.0f;
	const float PRIMARY_WEAPON_CROSSHAIR_ZOOM_SPEED = 1.25f;

	/// <summary>
	/// When true, basic shooting may start only inside the big tutorial focus circle.
	/// </summary>
	public bool m_defaultWeaponInputOnlyAllowedInsideLargeFocusCircle = false;

	const float AIMED_SHOT_Y_OFFSET = 0.16f;

	// Callbacks
	public delegate void OnWeaponBegin();

	public OnWeaponBegin OnDefaultWeaponBegin;

	public OnWeaponBegin OnCannonWeaponBegin;

	public OnWeaponBegin OnCarapaceWeaponBegin;

	/// <summary>
	/// Set when a weapon is withdrawn mid-use; it blocks starting the gun or the cannon until a
	/// release seen while idle.
	/// </summary>
	private bool m_waitingForReleaseFinger = false;

	protected Vector2 m_currentAimHelpOffset = Vector2.zero;
	/// <summary>
	/// The screen point the camera zooms toward; updated in Idle and in each aiming update.
	/// </summary>
	private Vector2 m_zoomPosition = Vector2.zero;

	// Allow zooming
	private bool m_playerZoomingAllowed = true;

	/// <summary>
	/// Starts true so no camera call is made until zoom first becomes non-zero.
	/// </summary>
	private bool m_zoomedOut = true;
}
