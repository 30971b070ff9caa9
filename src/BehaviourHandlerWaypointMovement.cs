using UnityEngine;
using System.Collections;
using System.Collections.Generic;

// Base class that does some basic movement behaviours and implements the spawner interface
public class BehaviourHandlerWaypointMovement : BehaviourHandlerBase
{
	public enum EBHMovementType
	{
		Forward,
		Reverse
	}

	public enum EFaceDir
	{
		UnChanged,
		Forward,
		TowardsTarget
	}

	private const float						c_fAcceleration = 2.0f;

	protected EBHMovementType				m_CurrentMovementType	= EBHMovementType.Forward;

	[RangeAttribute(0, 5)]	
	public float							AccelerationFactor = 0.3f;

	public float							BaseSpeed = 1.0f;					// Base speed
	public float							ChasisRotLimit = 5.0f;

	public bool								SteerOnXEnabled = false;
	
	public bool								MecanimDrivenMovement = false;
	
	public bool								ApplyWalkSpeedToMecanimController = false;
	
	public bool								StopAttackingWhenStartMoving = false;

	// Ram movement, (class in engine tbh, should put a flag in the engine really)
	public float							ChasisMovementAmount = 0.0f;
	public Transform						Chasis = null;
	private float							m_currentDiffSpeedMultiplier = 0.0f;
	protected float							m_chassisRot = 0.0f;
	
	// Align to terrain
	public EAlignToTerrain					m_alignToTerrain = EAlignToTerrain.None ;
	public float							m_alignToTerrainHW = 3.0f;
	public float							m_alignToTerrainHL = 4.5f;
	protected bool							m_groundPosValid = false;
	protected Vector3						m_groundPos = Vector3.zero;
	protected Quaternion					m_groundRot = Quaternion.identity;

	public float							MaxRotationSpeed = 1.0f;
	
	public string							m_StopAudioID = string.Empty;
	
	public string							m_LoopingVehicleSound = string.Empty;
	
	public float							m_VehicleSoundPitch = 1.0f;

	[HideInInspector]
	public EFaceDir							FaceTargetState = EFaceDir.Forward;

	[HideInInspector]
	public bool								EnableMovement = true;
	
	protected Spawner						m_Spawner;									// Cached ref to spawner
	
	protected SpawnerPathTracker			m_PathTracker;

	// Store distance infront of the dinosaur we're looking for our orientation direction, ideallly be changed to a speed dependant thing.
	public float							m_fDistanceLookingForwardForOrientation = 4.0f;

	public Transform[]						NotOrientatedWheels;							// These wheels are rotated to simulate progession forwards and backwards only, they do not follow the angle of the direction the vehicle is heading.
	public Transform[]						OrientatedWheelsYTransforms;					// These wheels are rotated to simulate progession and orientation, these wheels roate on their apparent forward axis (Y transform).
	public Transform[]						OrientatedWheelsXTransforms;					// These wheels are rotated to simulate progession forwards and backwards (X transform), they follow the angle of the direction ( turing ) in the orientation route
	// The last frame euler transform is used to help lerp the rotation
	private Vector3							m_lastFrameOrientatedWheelEuler = Vector3.forward;
	
	protected float							m_TargetSpeedMultiplier = 1.0f;
	
	protected float							m_CurrentSpeedMultiplier = 1.0f;

	public float							CurrentSpeedMultiplier
	{
		get { return m_CurrentSpeedMultiplier; }
		// Negative values are clamped to zero.
		set { m_CurrentSpeedMultiplier = Mathf.Max(value, 0.0f); }
	}

	private AudioSource						m_AudioSrcLooping;

	public Vector3 TargetMoveDir
	{
		get;
		set;
	}
	
	public Vector3 TargetFaceDir
	{
		get;
		set;
	}

	protected AttackableWaypointNPC			AttackableWaypNPC;

	/// <summary>
	/// Starting at -1 lets waypoint 0 trigger key events.
	/// </summary>
	private int LastWaypointProcessed = -1;

	protected float							m_PresetAudioVolume = 1;
	
	private bool							m_ignoreYInOrientationTowardMoveDir = false;

	//
	//	INHERITED METHODS
	// 
	public override void 	Init()
	{
		base.Init();
		
		// Get the target direction that we should demince our rotation on

		TargetMoveDir = transform.forward;
		TargetFaceDir = TargetMoveDir;
		m_CurrentMovementType = EBHMovementType.Forward;

		AttackableWaypNPC = GetComponent<AttackableWaypointNPC>();

		EnableMovement = true;
		FaceTargetState = EFaceDir.Forward;

		LastWaypointProcessed = -1;

		m_TargetSpeedMultiplier = 1.0f;
		m_CurrentSpeedMultiplier = 1.0f;
		m_chassisRot = 0.0f;
		
		if (!string.IsNullOrEmpty(m_LoopingVehicleSound))
		{
			// The loop starts silent and Update_EngineLoop fades it up to its preset volume.
			m_AudioSrcLooping = PTAudio.GetInstance().Play(m_LoopingVehicleSound, Vector3.zero, 1.0f, true, transform, false);
		}

		if (m_AudioSrcLooping != null)
		{
			m_PresetAudioVolume = m_AudioSrcLooping.volume;
			m_AudioSrcLooping.pitch = m_VehicleSoundPitch;
			m_AudioSrcLooping.volume = 0;
		}

		// Random start angles stop all wheels looking identical.
		foreach (Transform wheel in NotOrientatedWheels)
			wheel.Rotate(new Vector3(Random.Range(-180f, 180f), 0, 0));

		foreach (Transform wheel in OrientatedWheelsXTransforms)
			wheel.Rotate(new Vector3(Random.Range(-180f, 180f), 0, 0));
	}

	public override void 	UnInit()
	{
		base.UnInit();
	}

	/// <summary>
	/// Stops or fades the engine sound when the attackable changes state
	/// </summary>
	/// <param name="dead">If set to <c>true</c> the attackable is dead so were immediately stopping the engine sound.</param>
	public void UnInitAudio(bool dead)
	{
		if (m_AudioSrcLooping != null)
		{
			if(dead)
				PTAudio.GetInstance().StopLoopingSound(m_AudioSrcLooping);
			else
				PTAudio.GetInstance().FadeOutLoopingSound(m_AudioSrcLooping);
		}
	}

	protected override void Update()
	{
		base.Update();
		
		// The direction comes first so this frame's movement uses it. The speed blend comes after
		// movement, so a speed change takes effect next frame.
		Update_TargetMoveDirection();
		Update_Movement();
		Update_BlendToTargetSpeed();
		Update_EngineLoop();
	}
	
	protected virtual void Update_Movement()
	{
		// Movement type and speed
		float dt	= Time.deltaTime;

		// Rolling chasis rotation is used on the overgrowth game to pitch the 4 wheel vehicle when moving with the direction of movement.
		if (SteerOnXEnabled == false)
		{
			if (Chasis != null && ChasisMovementAmount > 0)
			{
				// This smooths the gap between target and current speed. The chassis pitches
				// against acceleration: a gap of 0.5 with ChasisMovementAmount 4 gives -2 degrees,
				// clamped to ±ChasisRotLimit.
				m_currentDiffSpeedMultiplier = Mathf.Lerp(m_currentDiffSpeedMultiplier, m_TargetSpeedMultiplier - m_CurrentSpeedMultiplier, 0.3f);
				float ChasisTarget = Mathf.Clamp(-m_currentDiffSpeedMultiplier * ChasisMovementAmount, -ChasisRotLimit, ChasisRotLimit);
				m_chassisRot = Mathf.Lerp(m_chassisRot, ChasisTarget, dt * 6);
				Chasis.transform.rotation = transform.rotation * Quaternion.Euler(m_chassisRot, 0, 0);
			}
		}
		else
		{
			SteerOnXAlongSpline();
		}

		if (MecanimDrivenMovement)
		{
			// WalkSpeed is negative in reverse.
			m_Animator.SetFloat("WalkSpeed", BaseSpeed * m_CurrentSpeedMultiplier * GetCurrentDirectionMultiplier());  

			if (ApplyWalkSpeedToMecanimController)
			{
				m_Animator.speed	= m_CurrentSpeedMultiplier;
			}
		}
		else // If we're not animated directly to move through the keyframes then move them manually
		{
			Vector3 vMoveDir = TargetMoveDir.normalized;
			// At BaseSpeed 1, multiplier 1 and dt 0.02, the NPC moves 0.02 units along the move
			// direction.
			transform.position += vMoveDir * (dt * (BaseSpeed * m_CurrentSpeedMultiplier));
		}
		
		if (SteerOnXEnabled == false)
		{
			// Update the state of the align to terrain
			UpdateAlignToTerrain();
			if (m_groundPosValid)
			{
				// A valid ground hit overrides the facing states below. The facing direction is
				// already built into m_groundRot.
				transform.rotation 		= Quaternion.Slerp(transform.rotation, 	m_groundRot, Time.deltaTime * MaxRotationSpeed);
				transform.position 		= Vector3.Lerp(transform.position,  	m_groundPos, Time.deltaTime * MaxRotationSpeed);
			}
			else if (FaceTargetState == EFaceDir.TowardsTarget)
			{
				transform.rotation 		= Quaternion.Slerp(transform.rotation, Quaternion.LookRotation(TargetFaceDir.normalized, Vector3.up), Time.deltaTime * MaxRotationSpeed);
			}
			else if (FaceTargetState == EFaceDir.Forward)
			{
				Vector3 moveDir = Vector3.one;
				if(m_ignoreYInOrientationTowardMoveDir)
				{
					moveDir = TargetMoveDir;
					moveDir.y = 0;
					moveDir.Normalize();
				}
				else
				{
					moveDir = TargetMoveDir.normalized;
				}

				transform.rotation = Quaternion.Slerp(transform.rotation, Quaternion.LookRotation(moveDir, Vector3.up), Time.deltaTime * MaxRotationSpeed);
			}
		}
		
		foreach (Transform wheel in NotOrientatedWheels)
		{
			// The wheels spin 45 degrees per second per unit of speed, backwards in reverse.
			float quantity = Time.deltaTime * 45.0f;
			wheel.Rotate(new Vector3(quantity * BaseSpeed * m_CurrentSpeedMultiplier * GetCurrentDirectionMultiplier(), 0, 0));
		}

        foreach (Transform wheel in OrientatedWheelsXTransforms)
        {
			float quantity = Time.deltaTime * 45.0f;
			wheel.Rotate(new Vector3(quantity * BaseSpeed * m_CurrentSpeedMultiplier * GetCurrentDirectionMultiplier(), 0, 0));
        }

		if (OrientatedWheelsYTransforms.Length > 0)
		{
			// The wheels look a fixed 4 units ahead, independent of
			// m_fDistanceLookingForwardForOrientation.
			float distanceProgressed = m_PathTracker.GetDistance();
			// This offset is intentionally left alone / we dont want to use the ray offset.
			SpawnerPathSample pathSample = m_Spawner.SampleAtDistance(distanceProgressed + 4.0f, AttackableWaypNPC.GetSpawnOfset());


			// The look target is flipped in reverse so the steered wheels point back along the
			// path.
			Vector3	vPath			= (pathSample.vPos - transform.position) * GetCurrentDirectionMultiplier();
			Quaternion vQuaternLook  	= Quaternion.LookRotation(vPath);

			// Lerp the rotation of the wheels
			Vector3 targetLookEuler = vQuaternLook.eulerAngles;
			Vector3 wheelLookAlong = new Vector3(Mathf.LerpAngle(m_lastFrameOrientatedWheelEuler.x, targetLookEuler.x, 0.2f),
			                                     Mathf.LerpAngle(m_lastFrameOrientatedWheelEuler.y, targetLookEuler.y, 0.2f),
			                                     Mathf.LerpAngle(m_lastFrameOrientatedWheelEuler.z, targetLookEuler.z, 0.2f));

			// Clamp the wheel directions so that they never go >45 degrees toward or away from the model.
			if(Mathf.DeltaAngle(wheelLookAlong.y, transform.rotation.eulerAngles.y) > 45)
			{
				wheelLookAlong.y = transform.rotation.eulerAngles.y - 45;
			}
			if(Mathf.DeltaAngle(wheelLookAlong.y, transform.rotation.eulerAngles.y) < -45)
			{
				wheelLookAlong.y = transform.rotation.eulerAngles.y - -45;
			}

			vQuaternLook.eulerAngles = wheelLookAlong;
			OrientatedWheelsYTransforms[0].rotation = vQuaternLook;

			// Apply the rotation to all the other wheels
			for(int i = 1; i < OrientatedWheelsYTransforms.Length; i++)
			{
				// Every steered wheel copies the first wheel's rotation.
				OrientatedWheelsYTransforms[i].rotation = OrientatedWheelsYTransforms[0].rotation;
			}

			// store the orientation of the wheel
			m_lastFrameOrientatedWheelEuler = wheelLookAlong;
		}
	}
	
	protected virtual void Update_TargetMoveDirection()
	{
		m_PathTracker.Update(transform.position);

		if(m_PathTracker.EndReached())
		{
			TargetMoveDir = CalculateTargetMoveDirOverShooting();
		}
		else
		{
			TargetMoveDir = CalculateTargetMoveDir();
		}
	}

	// Direction of parametric path
	protected Vector3 CalculateTargetMoveDir()
	{
		float distanceProgressed = m_PathTracker.GetDistance();

		SpawnerPathSample pathSample = m_Spawner.SampleAtDistance(distanceProgressed + m_fDistanceLookingForwardForOrientation, AttackableWaypNPC.GetSpawnOfset());

		// If there's an upcoming pause or reverse then look along the segment between the
		// last waypoint and the next one
		Vector3 moveDir;
		List<SpawnerWaypoint> Waypoints = m_Spawner.GetWaypoints ();
		int FurthestWaypointPassed = m_PathTracker.GetFurthestWaypointPassed ();
		// When the next waypoint pauses or reverses, the heading runs along the segment from the
		// last passed waypoint to the next one. Looking ahead past that stop point would pull the
		// heading beyond it. The index is clamped so that passing the final waypoint still reads
		// the last one; with 5 waypoints and index 4 passed, it stays 4.
		if (ContainsCommand (Waypoints [Mathf.Max (0, Mathf.Min (FurthestWaypointPassed + 1, Waypoints.Count - 1))].lWaypointCommand, EWPCommand.Pause) ||
		    ContainsCommand (Waypoints [Mathf.Max (0, Mathf.Min (FurthestWaypointPassed + 1, Waypoints.Count - 1))].lWaypointCommand, EWPCommand.SetDirection, -1.0f)) 
		{
			SpawnerPathSample nextPathSample = m_Spawner.SampleAtDistance(Waypoints[Mathf.Max(0, Mathf.Min(FurthestWaypointPassed + 1, Waypoints.Count - 1))].m_fDistance, AttackableWaypNPC.GetSpawnOfset());
			SpawnerPathSample currPathSample = m_Spawner.SampleAtDistance(Waypoints[Mathf.Max(0, Mathf.Min(FurthestWaypointPassed, Waypoints.Count - 1))].m_fDistance, AttackableWaypNPC.GetSpawnOfset());
			moveDir = nextPathSample.vPos - currPathSample.vPos;
		} 
		else
		{
			moveDir = pathSample.vPos - transform.position;
		}
		
		return moveDir.normalized;
	}

	// Calculates the move direction once the end of the path has been reached
	protected Vector3 CalculateTargetMoveDirOverShooting()
	{
		// Once the path end is reached, the target speed is forced to zero on every frame, so the
		// NPC blends to a stop while still heading along the last segment.
		m_TargetSpeedMultiplier = 0;

		// if we get to the end of a core loop
		List<SpawnerWaypoint> Waypoints = m_Spawner.GetWaypoints ();
		int FurthestWaypointPassed = m_PathTracker.GetFurthestWaypointPassed ();

		SpawnerPathSample endOfPathSample = m_Spawner.SampleAtDistance(Waypoints[FurthestWaypointPassed].m_fDistance, AttackableWaypNPC.GetSpawnOfset());
		// This reads the waypoint before the furthest one passed, so it needs at least two
		// waypoints passed. The direction is then the last segment's heading.
		SpawnerPathSample previousPathSample = m_Spawner.SampleAtDistance(Waypoints [FurthestWaypointPassed - 1].m_fDistance, AttackableWaypNPC.GetSpawnOfset());
		
		Vector3 moveDir = endOfPathSample.vPos - previousPathSample.vPos;

		Vector3 vTargetDir = (moveDir * m_fDistanceLookingForwardForOrientation).normalized;

		return vTargetDir;
	}
	
	private void Update_BlendToTargetSpeed ()
	{
		// While disabled or paused, speed falls toward zero but the target is kept.
		if (EnableMovement == false || IsPaused())
		{
			// The lerp never reaches zero by itself, so it is snapped once below 0.1. At 60 fps
			// with AccelerationFactor 0.3, each frame closes about 0.5% of the gap.
			m_CurrentSpeedMultiplier = Mathf.Lerp(m_CurrentSpeedMultiplier, 0.0f, Time.deltaTime * AccelerationFactor);

			if (Mathf.Abs(m_CurrentSpeedMultiplier) < 0.1f)
			{
				m_CurrentSpeedMultiplier = 0.0f;
			}
		}
		else
		{
			// Blend to new speed
			m_CurrentSpeedMultiplier = Mathf.Lerp(m_CurrentSpeedMultiplier, m_TargetSpeedMultiplier, Time.deltaTime * AccelerationFactor);

			if (m_TargetSpeedMultiplier > 0.0f)
			{
				// This is also true when the current speed is above a positive target, so a drop
				// to a lower non-zero speed is applied at once rather than blended.
				if (m_CurrentSpeedMultiplier + 0.1f > m_TargetSpeedMultiplier)
				{
					m_CurrentSpeedMultiplier = m_TargetSpeedMultiplier;
				}
			}
			else if (m_TargetSpeedMultiplier == 0.0f && m_CurrentSpeedMultiplier < m_TargetSpeedMultiplier + 0.1f)
			{
				m_CurrentSpeedMultiplier = m_TargetSpeedMultiplier;
			}
		}	
	}
	
	
	private void Update_EngineLoop()
	{
		if (m_AudioSrcLooping != null)
		{
			// Pitch rises with speed. A base of 1 at multiplier 1 gives 1.3.
			m_AudioSrcLooping.pitch = m_VehicleSoundPitch + m_CurrentSpeedMultiplier * 0.3f;

			m_AudioSrcLooping.volume = Mathf.Lerp(m_AudioSrcLooping.volume, m_PresetAudioVolume, Time.deltaTime);
		}
	}
	
	//
	// WAYPOINT COMMANDS
	//
	
	// checks a waypoint waypoint commands for the instance of a command
	private bool ContainsCommand(List<WaypointCommand> wpCommlist, EWPCommand comm)
	{
		foreach(WaypointCommand wpc in wpCommlist)
		{
			if(wpc.eWaypointCommand == comm)
				return true;
		}
		return false;
	}

	// checks a waypoint waypoint commands for the instance of a command and a command param
	private bool ContainsCommand(List<WaypointCommand> wpCommlist, EWPCommand comm, float arg)
	{
		foreach(WaypointCommand wpc in wpCommlist)
		{
			// The parameter must match exactly, as with the -1 reverse check.
			if(wpc.eWaypointCommand == comm && wpc.fCommandParam == arg)
				return true;
		}
		return false;
	}


	// Steering
	//vDirToTarget is the direction we want to head
	public void SteerTowards(Vector3 vDirToTarget, float fTimeStep, bool bIgnoreReverse = false)
	{
		Vector3 vCurDir = transform.forward;
		
		// Mult velocity of direction by current direction movement (1 or -1)
		float directionMul = (bIgnoreReverse == true) ? 1 : GetCurrentDirectionMultiplier();
		
		// Direction to target used to calculate steering value to get there
		float Angle = PTMath.XZAngleBetweenVectors(vCurDir, vDirToTarget * directionMul);
		
		// A 45 degree error gives full steer before the MaxRotationSpeed clamp. At 22.5 degrees
		// the value is -0.5, squared with sign to -0.25, so 250 * -0.25 * 0.02 gives -1.25
		// degrees.
		float fStearNorm = Mathf.Clamp(-Angle / 45.0f,-MaxRotationSpeed, MaxRotationSpeed);

		// Apply exponential curve to steering value
		float ExpModifier = fStearNorm * Mathf.Abs (fStearNorm);
		
		// Apply steering value to actual steering rigidbody.  Was 300
		float Steer = (250) * ExpModifier * fTimeStep;
		
		transform.Rotate (Vector3.up, Steer, Space.Self);
	}
	
	void SteerOnXAlongSpline()
	{
		if(SteerOnXEnabled == true)
		{
			float distanceProgressed =  m_PathTracker.GetDistance();
			
			SpawnerPathSample pathSample = m_Spawner.SampleAtDistance(distanceProgressed + m_fDistanceLookingForwardForOrientation, AttackableWaypNPC.GetSpawnOfset());
			
			// The rotation follows the spline tangent, with the spawner's up as up.
			transform.localRotation = Quaternion.LookRotation(pathSample.vDir, m_Spawner.transform.up);
		}
	}
	
	
	// Get current direction of movement
	protected int GetCurrentDirectionMultiplier()
	{
		// 1 means forward
		// -1 means reverse
		return (m_CurrentMovementType == EBHMovementType.Forward) ? 1 : -1;
	}
	
	// Set the current spawner
	public void SetSpawner(Spawner sp)
	{
		m_Spawner = sp;
	}
	
	public Spawner	GetSpawner()
	{
		return m_Spawner;
	}

	public void SetPathTracker(SpawnerPathTracker PathTracker)
	{
		m_PathTracker = PathTracker;
	}
	
	
	public virtual void OnSpawned()
	{
	}

	protected override void OnComingOutOfPause()
	{
		// Leaving a pause always resumes at speed 1, whatever the target was before.
		m_TargetSpeedMultiplier = 1;
	}

	//
	// SPAWNER COMMANDS
	//
	public override void ProcessCommand(WaypointCommand waypComm)
	{
		base.ProcessCommand(waypComm);
		switch(waypComm.eWaypointCommand)
		{
		case EWPCommand.SetDirection:
			HandleWaypointCommand_SetDirection(waypComm);
			break;
		case EWPCommand.SetMovementSpeed:
			HandleWaypointCommand_SetMovementSpeed(waypComm);
			break;
		case EWPCommand.Pause:
			HandleWaypointCommand_Pause(waypComm);
			break;
		}

		// Key events are prepared once for each newly passed waypoint.
		if(LastWaypointProcessed < m_PathTracker.GetFurthestWaypointPassed())
		{
			SpawnerWaypoint lastWP = m_Spawner.GetWayPoint(m_PathTracker.GetFurthestWaypointPassed());
			LastWaypointProcessed = m_PathTracker.GetFurthestWaypointPassed();

			AttackableWaypNPC.Prepare_KeyEvents(lastWP.GetKeyEventResponder().GetListenerID(), lastWP.GetKeyEventResponder().GetKeyEventSubs());
		}
	}

	protected virtual void HandleWaypointCommand_SetDirection(WaypointCommand waypComm)
	{
		// Only exactly 1 or -1 changes direction. Other values are ignored.
		if (waypComm.fCommandParam == 1)
		{
			StartCoroutine(SlowDownAndResumeSpeedForReverse(EBHMovementType.Forward));
		}
		else if (waypComm.fCommandParam == -1)
		{
			StartCoroutine(SlowDownAndResumeSpeedForReverse(EBHMovementType.Reverse));
		}
	}

	protected virtual void HandleWaypointCommand_SetMovementSpeed(WaypointCommand waypCom)
	{
		// Any speed command ends an indefinite pause.
		m_bIndefinitePause = false;
		
		// Sending parameter 0 to all four weapons stops attacking before moving off.
		if(waypCom.fCommandParam > 0 && StopAttackingWhenStartMoving == true)
		{
			WaypointCommand stopAttack0 = new WaypointCommand(EWPCommand.PrimaryWeapon, 0);
			WaypointCommand stopAttack1 = new WaypointCommand(EWPCommand.SecondaryWeapon, 0);
			WaypointCommand stopAttack2 = new WaypointCommand(EWPCommand.TertiaryWeapon, 0);
			WaypointCommand stopAttack3 = new WaypointCommand(EWPCommand.QuaternaryWeapon, 0);
			m_Attackable.ProcessCommand(stopAttack0);
			m_Attackable.ProcessCommand(stopAttack1);
			m_Attackable.ProcessCommand(stopAttack2);
			m_Attackable.ProcessCommand(stopAttack3);
		}
		
		if(waypCom.fCommandParam == 0 && !string.IsNullOrEmpty(m_StopAudioID))
		{
			PTAudio.GetInstance().Play(m_StopAudioID, transform.position, false);
		}
		
		// The parameter becomes the target multiplier directly.
		m_TargetSpeedMultiplier = waypCom.fCommandParam;
	}

	protected virtual void HandleWaypointCommand_Pause(WaypointCommand waypCom)
	{
		m_TargetSpeedMultiplier = 0;
		
		if(!string.IsNullOrEmpty(m_StopAudioID))
		{
			PTAudio.GetInstance().Play(m_StopAudioID, transform.position, false);
		}
	}

	/// <summary>
	/// Speed drops to zero at once. The direction flips after half a second of standing still, and
	/// speed resumes at 1 after another half second, about one second in all.
	/// </summary>
	IEnumerator SlowDownAndResumeSpeedForReverse(EBHMovementType dir)
	{	
		// Slow down
		m_TargetSpeedMultiplier = 0.0f;
		m_CurrentSpeedMultiplier = 0.0f;
		yield return new WaitForSeconds(0.5f);
		
		m_CurrentMovementType = dir;
		yield return new WaitForSeconds(0.5f);
		
		SetTargetSpeedMultiplier(1.0f);
	}
	
	
	//
	// MOVEMENT ON / OFF
	//
	protected virtual Vector3	GetTargetMoveDir()
	{
		return TargetMoveDir;
	}
	
	public bool IsSpeedingUp ()
	{
		// A zero target never counts as speeding up.
		return (m_CurrentSpeedMultiplier < m_TargetSpeedMultiplier) && (m_TargetSpeedMultiplier != 0);
	}
	
	public bool IsSlowingDown ()
	{
		return (m_CurrentSpeedMultiplier > m_TargetSpeedMultiplier);
	}

	public void SetTargetSpeedMultiplier(float fVal)
	{
		m_TargetSpeedMultiplier = fVal;
		
		// The stop sound plays only for a target of exactly zero.
		if(fVal == 0 && !string.IsNullOrEmpty(m_StopAudioID))
		{
			PTAudio.GetInstance().Play(m_StopAudioID, transform.position, false);
		}
	}
	
	public void StartMovingAfterDelay(float fTime)
	{
		// Starting the coroutine by name lets it be stopped by name.
		StartCoroutine("StartMovingAfterDelayCo", fTime);
	}
	
	IEnumerator StartMovingAfterDelayCo(float time)
	{
		yield return new WaitForSeconds(time);
		SetTargetSpeedMultiplier(1.0f);
	}

	protected void UpdateAlignToTerrain()
	{
		// This is cleared on every call, so a missed ray hands rotation back to the facing logic.
		m_groundPosValid 							= false;
		
		// If set for use align to terrain
		if (m_alignToTerrain != EAlignToTerrain.None)
		{
			// The ray starts ApproxHeight above the position and is four heights long. With a
			// height of 2 it runs from 2 above to 6 below.
			float fJumpProtection 					= m_Attackable.ApproxHeight;
			float fRayLength 						= fJumpProtection * 3;
			Vector3	groundPos 						= transform.position;
			
			// Ray from above to below
			RaycastHit rch;
			if (Physics.Raycast(groundPos + Vector3.up * fJumpProtection,
			                    -Vector3.up, out rch, fJumpProtection + fRayLength, LayerHelper.TerrainAlignmentLayerMask()))
			{
				Vector3 vNewPos 	= rch.point;
				Vector3 vNormal 	= rch.normal;
				
				// If set for four point then try sample some more terrain
				if (m_alignToTerrain == EAlignToTerrain.FourPointTank || m_alignToTerrain == EAlignToTerrain.FourPointWheeled)
				{
					// Three points to help align with the terrain
					Vector3[] groundPoints			= new Vector3[3];
					// This counts hits. The plane is only built when all three samples hit, so
					// unset entries are never read.
					int nGroundPointIndex			= 0;
					
					// Calc the 3 positions around the vehicle to inform the position and orientation
					for (int i = 0; i < 3; i++)
					{
						Vector3 groundOffset 	= groundPos;
						if (i == 0)
						{
							// The samples are front-right, front-left and rear-centre. They are
							// offset by m_alignToTerrainHL along forward and m_alignToTerrainHW
							// along right.
							groundOffset 		= groundOffset + transform.forward * m_alignToTerrainHL + transform.right * m_alignToTerrainHW;
						}
						if (i == 1)
						{
							groundOffset 		= groundOffset + transform.forward * m_alignToTerrainHL - transform.right * m_alignToTerrainHW;
						}
						if (i == 2)
						{
							groundOffset 		= groundOffset - transform.forward * m_alignToTerrainHL;
						}
						
						if ( Physics.Raycast(groundOffset + Vector3.up * fJumpProtection, - Vector3.up, out rch, 
						                     fJumpProtection + fRayLength, LayerHelper.TerrainAlignmentLayerMask()) )
						{
							// valid point
							nGroundPointIndex 		= nGroundPointIndex + 1;
							groundPoints[i] = rch.point;
						}
					}
					
					// Have three points? align to a triangle
					if (nGroundPointIndex == 3)
					{
						// The point order (rear, front-left, front-right) gives a normal that
						// points up on level ground. Reversing it would flip the vehicle.
						Plane terrainPlane 			= new Plane(groundPoints[2], groundPoints[1], groundPoints[0]);
						
						float fRayCastDist 			= 0.0f;
						Vector3 origin 				= groundPos + Vector3.up * fJumpProtection;
						
						// This finds the plane's height straight under the centre.
						if (terrainPlane.Raycast(new Ray(origin, -Vector3.up), out fRayCastDist))
						{
							Vector3 v				= origin - Vector3.up * fRayCastDist;
							
							Debug.DrawLine(v, v + terrainPlane.normal * 6.0f, Color.magenta);
							
							// A tank keeps the centre hit when the plane point lies below it
							if (v.y < vNewPos.y && m_alignToTerrain == EAlignToTerrain.FourPointTank)
							{
								
							}
							else
							{
								vNewPos 			= v;
								vNormal 			= terrainPlane.normal;							
							}
						}
					}
				}
				
				Vector3 vTargetForward = transform.forward;
				if(FaceTargetState == EFaceDir.TowardsTarget)
				{
					vTargetForward 					= TargetFaceDir.normalized;
				}
				else if(FaceTargetState == EFaceDir.Forward)
				{
					// In reverse the forward is flipped, so the body keeps facing away from the
					// direction of travel.
					vTargetForward 					= TargetMoveDir.normalized * GetCurrentDirectionMultiplier();
				}

				// vT is perpendicular to the heading and the normal. vB is the heading laid onto
				// the ground plane, so the result has up along the terrain normal.
				Vector3	vT 							= Vector3.Cross(vTargetForward, vNormal);
				vT.Normalize();
				Vector3	vB 							= Vector3.Cross(vNormal, vT);
				vB.Normalize();
				
				Quaternion groundRot			= Quaternion.LookRotation(vB, vNormal);
				
				m_groundPos 					= vNewPos;
				m_groundRot 					= groundRot;
				m_groundPosValid 				= true;
			}
		}
	}

	public void SetIgnoreYInDirectionOrentation(bool val)
	{
		m_ignoreYInOrientationTowardMoveDir = val;
	}
}
