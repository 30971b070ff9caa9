using UnityEngine;
//
public class BehaviourHandlerWaypointSlideMovement : BehaviourHandlerWaypointMovement
{
	const float c_SteeringLookatDistanceForward = 10.0f;
	const float c_fMinLookaheadToSteerTowards = 4.0f;
	const float c_fMaxSteeringAngle = 60.0f;

	const float c_fSteeringAngleScale = 1.5f;

	private enum EMovementState
	{
		Normal,
		EndOfSpline,
		Pause
	}

	[SerializeField]
	private float		m_endOfPathRotationSpeed = 20;
	[SerializeField]
	private float		m_steeringSpeed = 2.5f;
	[SerializeField]
	private float		m_velocityRotationSpeed = 3.0f;
	[SerializeField]
	private float		m_exagerationTurnFactor = 2.0f;
	[SerializeField]
	private float		m_wheelSpinSpeed = 30;
	[SerializeField]
	private Transform	m_backwheelsTransform;
	[SerializeField]
	private Transform	m_frontLeftWheelTransform;
	[SerializeField]
    private Transform	m_frontRightWheelTransform;

	public Vector3 Velocity
	{
		set {m_velocity = value;}
		get{return m_velocity;}
	}

	private Vector3		m_velocity = Vector3.zero;
	
	[SerializeField]
	private float		m_slidingAmount          = 0.0f;

	public float SlideAmount
	{
		set		{m_slidingAmount = value;}
		get		{return m_slidingAmount;}
	}

	private float	m_invDiffVelAndSteerVecDir	 = 0.0f;

	public float SlideDirection
	{
		set{m_invDiffVelAndSteerVecDir = value;}
		get{return m_invDiffVelAndSteerVecDir;}
	}

	private float	m_slideEnableTimer           = 0.0f;

	public bool		m_isFallingDown = false;
	private Vector3	m_endTargetSteerPos = Vector3.zero;

	private float		m_wheelRot = 0;
	private Quaternion	m_wheelSteering = Quaternion.identity;

	private EMovementState m_MovementState;

	//--------------------------------------------------------------
	public override void Init()
    {
        base.Init();
		
		m_MovementState = EMovementState.Normal;
    }

    //--------------------------------------------------------------
  	public override void OnSpawned()
    {
        base.OnSpawned();

		float fDistance = m_PathTracker.GetDistance();
		SpawnerPathSample newSample = m_Spawner.SampleAtDistance(fDistance + 15.0f, AttackableWaypNPC.GetSpawnOfset ());

		TargetFaceDir = (newSample.vPos - transform.position).normalized;

		transform.rotation  = Quaternion.LookRotation(TargetFaceDir);
		m_velocity = transform.forward;
    }
    //--------------------------------------------------------------
    protected override void Update_TargetMoveDirection()
    {
    	//don't overide like the base class.
    }
    //--------------------------------------------------------------
	protected override void Update_Movement()
	{
		if(m_PathTracker == null)
			m_MovementState = EMovementState.EndOfSpline;
		else
		{
			{
				m_PathTracker.Update(transform.position);
				if(m_PathTracker.EndReached() && m_MovementState != EMovementState.EndOfSpline)
					m_MovementState = EMovementState.EndOfSpline;
			}
		}

		switch(m_MovementState)
		{
		case EMovementState.EndOfSpline:
			m_TargetSpeedMultiplier = 0.0f;
			Update_GoToStop();
			break;
		case EMovementState.Pause:
			Update_GoToStop();
			break;
		case EMovementState.Normal:
			Update_SlidingMovement();
			break;
		}

		UpdateWheels();
		#region debug
		#if PT_GAME_DEBUG_EVENT_CAPTURING 
		const float c_debugRayHeight = 0.01f;
			Vector3 posOnPath = Spawner.SampleAtDistance(m_PathTracker.GetDistance()).vPos;
			posOnPath.y += c_debugRayHeight;
			Debug.DrawLine(transform.position, posOnPath);
		#endif
		#endregion
	}

	private void UpdateWheels()
	{
		m_wheelRot += BaseSpeed * m_CurrentSpeedMultiplier * Time.deltaTime * m_wheelSpinSpeed;

		if(m_wheelRot > 360)
		{
			m_wheelRot = 0;
		}

		Quaternion rot = Quaternion.Euler(m_wheelRot, 0, 0);

		Vector3 vecDir = (m_endTargetSteerPos - transform.position);
		vecDir.y = 0.0f;
		vecDir.Normalize();

		Vector3 forward = transform.forward;
		forward.y = 0.0f;
		forward.Normalize();

		float dot = Vector3.Dot(forward, vecDir);
		if(dot > 0)
		{
			float angle = PTMath.XZAngleBetweenVectors(forward, vecDir);
			angle = Mathf.Clamp(angle * c_fSteeringAngleScale, -c_fMaxSteeringAngle, c_fMaxSteeringAngle);
			m_wheelSteering = Quaternion.Euler(0, -angle, 0);
		}

		Quaternion steeringAndRot = m_wheelSteering * rot;
		m_frontLeftWheelTransform.localRotation = steeringAndRot;
		m_frontRightWheelTransform.localRotation = steeringAndRot;
		m_backwheelsTransform.localRotation = rot;
	}

	private void Update_SlidingMovement()
	{
		#region sliding
		
		float dist = m_PathTracker.GetDistance();
		SpawnerPathSample stepSamp = m_Spawner.SampleAtDistance(dist + c_SteeringLookatDistanceForward, AttackableWaypNPC.GetSpawnOfset ());
		SpawnerPathSample vPos = m_Spawner.SampleAtDistance(dist + 20.0f, AttackableWaypNPC.GetSpawnOfset ());
		m_endTargetSteerPos = vPos.vPos;
		SpawnerPathSample stepSampVelocity = m_Spawner.SampleAtDistance(dist + 15.0f, AttackableWaypNPC.GetSpawnOfset ());
		Vector3 stepSampForVelocity = stepSampVelocity.vPos;

		//Slerp forward for turning.
		Vector3 targetDir = Vector3.Slerp(TargetFaceDir, (stepSampForVelocity - transform.position).normalized, m_CurrentSpeedMultiplier * m_steeringSpeed * Time.deltaTime);
		TargetFaceDir = targetDir;
		
		#if PT_EVENT_RECORDING && UNITY_EDITOR
		Debug.DrawRay(transform.position, TargetFaceDir * 20, Color.green);
		#endif
		//Slerp Velocity To Target step Samp

		m_velocity = Vector3.Slerp( m_velocity, (stepSamp.vPos - transform.position).normalized, m_velocityRotationSpeed * Time.deltaTime);
		m_velocity.y = 0;

		Vector3 distance = m_velocity * BaseSpeed * m_CurrentSpeedMultiplier * Time.deltaTime;
		transform.position += distance;

		//Slide amounts.
		m_slidingAmount = Mathf.Clamp01(m_slideEnableTimer) * Mathf.Lerp(m_slidingAmount, PTMath.XZAngleBetweenVectors(distance, TargetFaceDir), Time.deltaTime * 6.0f);
		m_slideEnableTimer += Time.deltaTime;
		m_invDiffVelAndSteerVecDir = -1;

		float angle = m_invDiffVelAndSteerVecDir * m_slidingAmount * m_exagerationTurnFactor * BaseSpeed * m_CurrentSpeedMultiplier;

		//Driving the rotation.
		Quaternion newRot = Quaternion.LookRotation(TargetFaceDir) * Quaternion.Euler(new Vector3(0, angle, 0));
		UpdateAlignToTerrain();
		m_groundRot *= newRot;
		transform.rotation = Quaternion.Slerp(newRot, m_groundRot, Time.deltaTime * 6.0f);
		
		#endregion
		
		
		//DriveBodyOrientation
		transform.position = m_groundPos;

		if(!m_groundPosValid)
		{
			transform.position = m_Spawner.SampleAtDistance(dist + 1.0f, Vector3.zero).vPos;
		}
	}

	private void Update_GoToStop()
	{
		if(m_CurrentSpeedMultiplier > 0.0f)
		{
			transform.rotation = Quaternion.LookRotation(transform.forward) * Quaternion.Euler(0, m_invDiffVelAndSteerVecDir * m_endOfPathRotationSpeed * BaseSpeed * m_CurrentSpeedMultiplier * Time.deltaTime, 0.0f);

			Vector3 pos;
			if(m_PathTracker != null)
			{
				float fDistance = m_PathTracker.GetDistance ();
				pos = m_Spawner.SampleAtDistance (fDistance + c_SteeringLookatDistanceForward, AttackableWaypNPC.GetSpawnOfset ()).vPos - transform.position;
			}
			else
			{
				pos = transform.forward;
			}

			transform.position += pos.normalized * BaseSpeed * m_CurrentSpeedMultiplier * Time.deltaTime;

			TargetFaceDir = transform.forward;
			m_velocity = transform.forward;
			m_velocity.y = 0;
			m_slidingAmount = 0;
			m_slideEnableTimer = -1.0f;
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
		m_MovementState = EMovementState.Pause;
	}
	//--------------------------------------------------------------
    protected override void OnComingOutOfPause()
    {
    	base.OnComingOutOfPause();
		m_MovementState = EMovementState.Normal;
    }

	//angle calculating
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
	
}//class
