using UnityEngine;

public class BehaviourHandlerWaypointTiltMovement : BehaviourHandlerWaypointMovement 
{
	const float c_steeringLookatDistanceForward = 10.0f;
	const float c_maxTilt = 30.0f;
	const float c_forkMaxRotationY = 20.0f;
	const float c_delayBeforeWheelie = 1.0f;
	const float c_slowDownFactorMultiplier = 4.0f;

	[SerializeField]
	private float m_tiltFactor = 2.0f;

	[SerializeField]
	private float m_wheelSpinSpeed = 30;

	[SerializeField]
	private Transform m_forkTransform;

	[SerializeField]
	private Transform m_frontWheelTransform;

	[SerializeField]
	private Transform m_backWheelTransform;

	private Vector3 m_additionalForkRotation = Vector3.zero;
	private bool m_forkRotationEnabled = true;
	public bool ForkRotationEnabled
	{
		set {m_forkRotationEnabled = value;}
		get {return m_forkRotationEnabled;}
	}

	public Vector3 AdditionalForkRotation
	{
		set {m_additionalForkRotation = value;}
		get { return m_additionalForkRotation;}
	}

	[SerializeField]
	private float m_turnAmount;
	public float TurnDirection
	{
		private set {m_turnAmount = value;}
		get { return m_turnAmount / c_maxTilt;}
	}

	[SerializeField]
	private Transform m_zRotationTransform;

	private float m_diffSteerDirMoveDir;
	private float m_wheelieCurrentAmount;
	private float m_wheelieCurrentTime;

	[SerializeField]
	private bool m_enableWheelie = true;

	[SerializeField]
	private bool m_startWithWheelie = true;

	[SerializeField]
	private float m_wheelieTotalTime = 2.0f;

	[SerializeField]
	private float m_wheelieHeight = 10.0f;

	[SerializeField]
	private bool m_hasWheels = true;

	private float m_wheelieFastIncreaseFactor = 20.0f;
	private float m_wheelieFastDecreaseFactor = 60.0f;
	private float m_wheelieNormalDecreaseFactor = 30.0f;
	private float m_currentTimeSinceStartMoving;

	private float m_cornerSlowDownFactor = 1.0f;

	private enum EMovementState
	{
		Moving,
		Stop
	}
	private EMovementState m_movementState;

	//--------------------------------------------------------------
	public override void Init()
    {
        base.Init();
		
		if(m_forkTransform != null)
			m_forkTransform.localRotation = Quaternion.Euler(new Vector3(0, 0, 0));

		m_movementState = EMovementState.Moving;

		if(m_enableWheelie && m_startWithWheelie)
		{
			m_wheelieCurrentAmount = m_wheelieHeight;
			m_wheelieCurrentTime = m_wheelieTotalTime;
		}

		m_currentTimeSinceStartMoving = 0.0f;
    }

	protected override void Update_TargetMoveDirection()
	{
		//overriding the normal beaviour, this doesn't make sense.
	}

	protected override void Update_Movement ()
	{
		float timeStep = Time.deltaTime;

		m_PathTracker.Update(transform.position);

		m_currentTimeSinceStartMoving += timeStep;

		if(m_PathTracker.EndReached())
		{
			m_TargetSpeedMultiplier = 0.0f;
		}

		if(m_CurrentSpeedMultiplier == 0.0f && m_TargetSpeedMultiplier == 0.0f)
		{
			m_movementState = EMovementState.Stop;
		}

		switch(m_movementState)
		{
			case EMovementState.Moving:
				Update_TiltedMovement();
				if(m_forkRotationEnabled)
				{
					Update_ForkRotation();
				}
				if(m_hasWheels)
				{
					Update_Wheels();
				}

				break;
			case EMovementState.Stop:
				Update_Stop();
				if(m_forkRotationEnabled)
				{
					Update_ForkRotation();
				}
				break;
		}
	}

	private void UpdateFaceTargetDirection(float fTimeStep)
	{
		if (FaceTargetState == EFaceDir.TowardsTarget)
		{
			Vector3 forward = TargetFaceDir.normalized;
			
			if(!SteerOnXEnabled)
			{
				SteerTowards (forward, fTimeStep, true);
			}
			else
			{
				transform.rotation = Quaternion.Lerp(transform.rotation, Quaternion.LookRotation(forward), 0.15f);
			}
			
		} 
		else if (FaceTargetState == EFaceDir.Forward)
		{
			if(m_PathTracker.EndReached())
				TargetMoveDir = CalculateTargetMoveDirOverShooting();
			else
				TargetMoveDir = CalculateTargetMoveDir();

			Vector3 fwd = TargetMoveDir.normalized;

			#region debug

			#if PT_EVENT_RECORDING
			Debug.DrawRay(transform.position, fwd * c_steeringLookatDistanceForward, Color.red);
			#endif

			#endregion

			UpdateAlignToTerrain();
					
			if(m_groundPosValid)
				{
				transform.rotation = Quaternion.Slerp(transform.rotation, m_groundRot, Time.deltaTime * 4.0f);
				transform.position = Vector3.Lerp (transform.position, m_groundPos, Time.deltaTime * 4.0f);
				}
			else// For cliffs etc.
				transform.rotation = Quaternion.Lerp(transform.rotation, Quaternion.LookRotation(fwd), Time.deltaTime * 4.0f);
		}
		else if (FaceTargetState == EFaceDir.UnChanged)
		{
			//just do nothing
		}
	}
	
	private void Update_ForkRotation()
	{
		if(m_forkTransform == null)
			return;
		float forkRot = -Mathf.Max(Mathf.Min(m_turnAmount * 0.8f, c_forkMaxRotationY), -c_forkMaxRotationY );
		float forkMaxInd = Mathf.Min(c_forkMaxRotationY-Mathf.Abs(forkRot),m_additionalForkRotation.y);
		m_forkTransform.rotation = m_zRotationTransform.rotation * Quaternion.Euler(new Vector3(0,forkRot,0)) * Quaternion.Euler(new Vector3(0, forkMaxInd,0));
	}

	private void Update_Wheels()
	{
		m_frontWheelTransform.Rotate (Vector3.right * BaseSpeed * m_CurrentSpeedMultiplier * Time.deltaTime * m_wheelSpinSpeed);
		m_backWheelTransform.Rotate (Vector3.right * BaseSpeed * m_CurrentSpeedMultiplier * Time.deltaTime * m_wheelSpinSpeed);
	}

	private void Update_TiltedMovement()
	{
		float dist = m_PathTracker.GetDistance();

		SpawnerPathSample newSample = m_Spawner.SampleAtDistance(dist + c_steeringLookatDistanceForward, AttackableWaypNPC.GetSpawnOfset ());

		float dot = Vector3.Dot(transform.forward, (newSample.vPos - transform.position).normalized);

		if(!float.IsNaN(dot))
		{
			float a = Mathf.Acos(Vector3.Dot(transform.forward, (newSample.vPos - transform.position).normalized));
			float angle = a * Mathf.Rad2Deg;
			m_diffSteerDirMoveDir = float.IsNaN(angle) ? m_diffSteerDirMoveDir : angle;
		}

		float dir = -AngleDir(transform.forward, (newSample.vPos - transform.position).normalized, Vector3.up);

		float turn = Mathf.Max ( Mathf.Min(m_diffSteerDirMoveDir * dir * m_tiltFactor * BaseSpeed * m_CurrentSpeedMultiplier, c_maxTilt), -c_maxTilt);
		m_turnAmount = Mathf.Lerp(m_turnAmount, turn, 0.2f);

		if(!m_enableWheelie)
		{
			m_wheelieCurrentAmount = 0.0f;
		}

		UpdateFaceTargetDirection(Time.deltaTime);

		//slows down when turning
		m_cornerSlowDownFactor = Mathf.Lerp(m_cornerSlowDownFactor, ((1.0f - Mathf.Min(Mathf.Abs(m_turnAmount),29)/c_maxTilt) * c_slowDownFactorMultiplier), 0.1f);

		transform.position += (newSample.vPos - transform.position).normalized * BaseSpeed * m_CurrentSpeedMultiplier * Mathf.Max(0.8f,Mathf.Min (1.0f,m_cornerSlowDownFactor)) * Time.deltaTime;
	}

	private void Update_Stop()
	{
		if(m_enableWheelie)
		{
			if(m_wheelieCurrentAmount > 0.0f)
			{
				m_wheelieCurrentAmount -= m_wheelieFastDecreaseFactor * Time.deltaTime;
			}
			else
			{
				m_wheelieCurrentAmount = 0.0f;
			}
		}
		else
		{
			m_wheelieCurrentAmount = 0.0f;

		}
		m_turnAmount = Mathf.Lerp(m_turnAmount, 0.0f, 0.2f);
		UpdateFaceTargetDirection(Time.deltaTime);

	}

	private void Update_Wheelie()
	{
		m_wheelieCurrentTime += Time.deltaTime;

	    if(m_wheelieCurrentTime < m_wheelieTotalTime)
		{
			if(m_wheelieCurrentAmount < m_wheelieHeight)
			{
				m_wheelieCurrentAmount += m_wheelieFastIncreaseFactor * Time.deltaTime;
			}
			else
			{
				m_wheelieCurrentAmount = m_wheelieHeight;
			}
		}
		else if(m_wheelieCurrentTime >= m_wheelieTotalTime && IsSlowingDown())
		{
			if(m_wheelieCurrentAmount > 0.0f)
			{
				m_wheelieCurrentAmount -= m_wheelieFastDecreaseFactor * Time.deltaTime;
			}
			else
			{
				m_wheelieCurrentAmount = 0.0f;
			}		
		}
		else if(m_wheelieCurrentTime >= m_wheelieTotalTime)
		{
			if(m_wheelieCurrentAmount > 0.0f)
			{
				m_wheelieCurrentAmount -= m_wheelieNormalDecreaseFactor * Time.deltaTime;
			}
			else
			{
				m_wheelieCurrentAmount = 0.0f;
			}	
		}
	}

	//------------------------------------------------------
    // Command handlers
    //------------------------------------------------------
    protected override void HandleWaypointCommand_SetDirection(WaypointCommand waypComm)
	{
		// DO NOT OVERRIDE THIS!  THIS WONT BE NEEDED FOR THIS BEAHVIOUR
	}
	//------------------------------------------------------
    // Command handlers
    //------------------------------------------------------
    protected override void HandleWaypointCommand_Pause(WaypointCommand waypCom)
	{
		base.HandleWaypointCommand_Pause(waypCom);
		m_TargetSpeedMultiplier = 0.0f;
	}
	//--------------------------------------------------------------
    protected override void OnComingOutOfPause()
    {
    	base.OnComingOutOfPause();
		m_movementState = EMovementState.Moving;

		m_currentTimeSinceStartMoving = 0.0f;
		m_wheelieCurrentTime = 0.0f;
    }
    //pass in direction, fwd of agent, up where you  
	float AngleDir(Vector3 fwd, Vector3 targetDir, Vector3 up)
	{
		Vector3 perp = Vector3.Cross(fwd, targetDir);
		float dir = Vector3.Dot(perp, up);
			
		if (dir > 0.0f) {
			return 1.0f;
		} else if (dir < 0.0f) {
			return -1.0f;
		} else {
			return 0.0f;
		}
	}

}
