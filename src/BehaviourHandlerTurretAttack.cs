using UnityEngine;

// A behaviour handler that handles the tracking and firing of a vehicle's turret
public class BehaviourHandlerTurretAttack : BehaviourHandlerAttack
{
	private enum EState {
		Idle = 0,
		Tracking,
		Firing,
		Recentering
	};

	public GameObject YRotNode, XRotNode;						// The node that will rotate on the Y axis when tracking the target, the node it rotates on Y needs to be a child of 
	public float		XRotMin = -20f, XRotMax = 20f;			// This allows up/down limiting				
	public float		YRotMin = -180f, YRotMax = 180f;		// This allows left/right limiting
	public float		TrackingRate;			// How fast this turret turns 
	public bool			StopWhenAttack;			// If this is set, then the vehicle will come to a stop when attacking

	private EState		m_eState;
	private bool		m_bInitialised;
	private bool		m_bEnabled;
	private bool 		m_bUnconstrainedY;
	private float		m_fCurrentXRot, m_fCurrentYRot,
						m_fSourceXRot, m_fSourceYRot,
						m_fTargetXRot, m_fTargetYRot,
						m_fInitialXRot, m_fInitialYRot;
	private float		m_fTrackingTimer;
	private float		m_TrackingRateScale; 
	private Vector3		m_vTarget, m_vTargetDir;
	private bool		m_bHasFired;
	private bool 		m_ableToPointTowardTargetY;

	// Reference to the movement behaviour handler, used when StopWhenAttack is set
	BehaviourHandlerWaypointMovement	m_movementBH;
	
	// Perform first time init - we don't want to do all this on startup because it'll be all screwed up if a vehicle containing this BH doesn't get enabled.
	public override void Init()
	{
		base.Init();

		m_TargetObjRef = null;
		m_vAttackPosOnTarget = Vector3.zero;

		if (!m_bInitialised) {
			m_fInitialXRot = XRotNode.transform.localRotation.eulerAngles.x;
			m_fInitialYRot = YRotNode.transform.localRotation.eulerAngles.y;

			// eulerAngles returns 0..360; fold into -180..180 so the values compare with the
			// signed limits, e.g. 350 becomes -10.
			if (m_fInitialXRot > 180f) m_fInitialXRot = -(360f - m_fInitialXRot);
			if (m_fInitialYRot > 180f) m_fInitialYRot = -(360f - m_fInitialYRot);

			m_fCurrentXRot = m_fInitialXRot;
			m_fCurrentYRot = m_fInitialYRot;

			m_bInitialised = true;
		} else {
			m_fCurrentXRot = m_fInitialXRot;
			m_fCurrentYRot = m_fInitialYRot;

			// On re-init the nodes are snapped back to the rest pose captured the first time.
			XRotNode.transform.localRotation = Quaternion.Euler( new Vector3(m_fCurrentXRot, 0f, 0f) );
			YRotNode.transform.localRotation = Quaternion.Euler( new Vector3(0f, m_fCurrentYRot, 0f) );
		}

		m_fSourceXRot = m_fTargetXRot = m_fInitialXRot;
		m_fSourceYRot = m_fTargetYRot = m_fInitialYRot;

		m_fTrackingTimer = 0f;

		m_eState = EState.Idle;
		m_bEnabled = false;

		// A yaw range of at least 359 degrees counts as a full circle, which turns on wrap
		// handling instead of clamping; the default -180..180 qualifies.
		m_bUnconstrainedY = (YRotMax - YRotMin) >= 359;
		if (StopWhenAttack) {
			m_movementBH = GetComponent<BehaviourHandlerWaypointMovement>();
		}
	}

	// Handle the attack waypoint command
	protected override void HandleWaypointCommand_Weapon( WaypointCommand waypComm )
	{
		base.HandleWaypointCommand_Weapon(waypComm);

		// Stop the vehicle if required
        if (StopWhenAttack && (null != m_movementBH) && (waypComm.fCommandParam != 0)) {
			// A nonzero parameter stops the vehicle; OnFinishShooting restores the speed
			// multiplier to 1.
			WaypointCommand	speedComm = new WaypointCommand( EWPCommand.SetMovementSpeed, 0.0f );

                        m_movementBH.ProcessCommand( speedComm );
                }	
	}

	// Called after the last toggle has finished firing
	protected override void OnFinishShooting()
	{
		base.OnFinishShooting();

		if (StopWhenAttack && (null != m_movementBH)) {
			m_movementBH.SetTargetSpeedMultiplier( 1.0f );
		}
	}

	// The update function
	protected override void Update_Attacking ()
	{	
		switch( m_eState ) {
			case EState.Idle:
				if ((null != Weapon) && Weapon.IsReady() && m_bWeaponActive) {

					// A negative count means unlimited bursts and is never decremented.
					if (m_iNumBurstsToFire > 0 || m_iNumBurstsToFire < 0) {
		
						SelectTarget();

						if (m_TargetObjRef != null && m_TargetObjRef.IsValid()) {
							if (m_iNumBurstsToFire > 0) {
								m_iNumBurstsToFire--;
							}

							m_vAttackPosOnTarget = m_TargetObjRef.Attackable.GetLocalTargetPoint();
		
							CalculateDesiredAngles(true);
							m_fTrackingTimer = 1f;
		
							m_eState = EState.Tracking;
							m_bHasFired = false;
							m_fSourceXRot = m_fCurrentXRot;
							m_fSourceYRot = m_fCurrentYRot;
						}
					}
				}
				break;
				
			case EState.Tracking:
				CalculateDesiredAngles();
				
				m_fTrackingTimer = Mathf.Max(0f, m_fTrackingTimer - Time.deltaTime * TrackingRate * m_TrackingRateScale);
 				
				// SmoothStep(1,0,timer) rises from 0 to 1 with easing as the timer falls from 1 to
				// 0.
				m_fCurrentXRot = Mathf.Lerp(m_fSourceXRot, m_fTargetXRot, Mathf.SmoothStep(1f, 0f, m_fTrackingTimer));
				m_fCurrentYRot = Mathf.Lerp(m_fSourceYRot, m_fTargetYRot, Mathf.SmoothStep(1f, 0f, m_fTrackingTimer));

				// Trigger a fire event if nearly aligned
				if (!m_bHasFired) {
					if (!m_bWeaponActive) {
						BeginRecentering();
					}
					else {
                        float timeToAlignment = 0.0f;
                        if( TrackingRate == 0.0f ) {
                            timeToAlignment = 0.0f;
                        }
                        else {
                            // Remaining timer divided by its per-second decrease gives the seconds
                            // until aligned; a zero TrackingRate is treated as already aligned to
                            // avoid dividing by zero.
                            timeToAlignment = m_fTrackingTimer / ( TrackingRate * m_TrackingRateScale );
                        }
                        
						bool	readyToFire = false;
						if( Weapon.UseThreatIndicator ) {
							// With a threat indicator, firing starts early by the indicator's
							// duration, e.g. speed 2 allows firing in the last 0.5 seconds.
							readyToFire = timeToAlignment < ( 1.0f / Weapon.ThreatIndicatorSpeed );
						}
						else {
							readyToFire = timeToAlignment <= 0.0f;
						}
						
						// Never fire while the target's yaw lies outside the limits, even though
						// the turret still tracks the clamped angle.
						if( readyToFire && m_ableToPointTowardTargetY ) {
							if( m_TargetObjRef.IsValid() && Weapon.CanFire( m_TargetObjRef, m_vAttackPosOnTarget ) ) {
								Weapon.Fire();
								m_bHasFired = true;
							}
                        }
					}
				}

				// Advance automatically
				if (m_fTrackingTimer <= 0f) {

					if (m_bHasFired) {
						m_eState = EState.Firing;
					}
					else {
						// Alignment finished without a shot, so Idle reselects and retries.
						m_eState = EState.Idle;
					}
				}

				break;
				
			case EState.Firing:
			
				CalculateDesiredAngles();

				// Lock this thing exactly on target so the user feels inclined to adjust the position of the object that we're tracking, if we're tracking something
				m_fCurrentXRot = m_fTargetXRot;
				m_fCurrentYRot = m_fTargetYRot;

				if (!Weapon.IsActive()) {

					// Check if we have any bursts queued, if not, then let the weapon inactivity begin
					if (m_iNumBurstsToFire == 0) {
						m_bWeaponActive = false;
						OnFinishShooting();
					}
					
					if (!m_bWeaponActive) {
						BeginRecentering();
					}
					else {
						m_eState = EState.Idle;
					}
				}
				break;
				
			case EState.Recentering:
			
				m_fTrackingTimer = Mathf.Max(0f, m_fTrackingTimer - Time.deltaTime * TrackingRate * m_TrackingRateScale);
 				
				m_fCurrentXRot = Mathf.Lerp(m_fSourceXRot, m_fTargetXRot, Mathf.SmoothStep(1f, 0f, m_fTrackingTimer));
				m_fCurrentYRot = Mathf.Lerp(m_fSourceYRot, m_fTargetYRot, Mathf.SmoothStep(1f, 0f, m_fTrackingTimer));

				// Advance automatically
				if (m_fTrackingTimer <= 0f || m_bEnabled) {
					m_eState = EState.Idle;
				}
				break;
		}
		
		XRotNode.transform.localRotation = Quaternion.Euler( new Vector3(m_fCurrentXRot, 0f, 0f) );
		YRotNode.transform.localRotation = Quaternion.Euler( new Vector3(0f, m_fCurrentYRot, 0f) );
	}

	// This tells the turret part to stop tracking, and recentre to the 'default' position that it was at when we started, its performed over time using the TrackingRate
	private void BeginRecentering()
	{
		m_fSourceXRot = m_fCurrentXRot;
		m_fSourceYRot = m_fCurrentYRot;

		m_fTargetXRot = m_fInitialXRot;
		m_fTargetYRot = m_fInitialYRot;

		// Adjust this scalar to compensate for different target positions, or we get varying speeds of movement
		float	fAngle = Mathf.Max( Mathf.Abs(m_fTargetXRot - m_fSourceXRot), Mathf.Abs(m_fTargetYRot - m_fSourceYRot));
		m_TrackingRateScale = 90f / (fAngle + 45f);

		m_eState = EState.Recentering;
		m_fTrackingTimer = 1f;
	}

	// Calculate the desired angles for our 2 nodes to chase the target object
	private void CalculateDesiredAngles(bool bNewMovement = false)
	{
		if (m_TargetObjRef.IsValid()) {
			// If the target becomes invalid, the last known world point is kept.
			m_vTarget = (m_TargetObjRef.Attackable as MonoBehaviour).transform.TransformPoint(m_vAttackPosOnTarget);
		}

		m_vTargetDir = (m_vTarget - XRotNode.transform.position).normalized;

		// Get the angle to the target position on the X/Z plane (ie work out the angle in the Y)
		Vector3 localTarget = YRotNode.transform.parent.InverseTransformDirection(m_vTargetDir);
		float	fTargetYRot = PTMath.XZAngleBetweenVectors( localTarget, Vector3.forward );


		if (m_bUnconstrainedY) {

			m_fTargetYRot = fTargetYRot;

			// Ensure we don't spin around the wrong way to get to the target
			float fCurTargetDiff = Mathf.Abs(fTargetYRot - m_fCurrentYRot);
			// The ±360 shifts unwrap the current and source yaw so the lerp takes the short way
			// round. For example, current 170 and target -170 differ by 340, but current-360 =
			// -190 is only 20 away, so the turret turns from -190 to -170.
			if (Mathf.Abs(fTargetYRot - (m_fCurrentYRot + 360)) < fCurTargetDiff) {
				m_fSourceYRot += 360;
				m_fCurrentYRot += 360;
			}
			if (Mathf.Abs(fTargetYRot - (m_fCurrentYRot - 360)) < fCurTargetDiff) {
				m_fSourceYRot -= 360;
				m_fCurrentYRot -= 360;
			}
			m_ableToPointTowardTargetY = true;
		}
		else {
			m_fTargetYRot = Mathf.Clamp(fTargetYRot, YRotMin, YRotMax);
			// The unclamped value is tested so an out-of-range target is flagged.
			if (fTargetYRot > YRotMax || fTargetYRot < YRotMin) {
				m_ableToPointTowardTargetY = false;
			}
			else {
				m_ableToPointTowardTargetY = true;
			}
		}

		// Find the position on the Y rot node that is at X=0
		Quaternion	rotNodeRotation = Quaternion.Euler(0, fTargetYRot , 0) * YRotNode.transform.parent.rotation;
		Vector3		zeroXOnRotNode = Quaternion.Inverse(rotNodeRotation) * m_vTargetDir;
		 
		// Get the angle from the positive Z axis to our X0 position
		float 	cosAngle = Vector3.Dot(zeroXOnRotNode.normalized, Vector3.forward);
		float 	angle = Mathf.Acos(cosAngle) * Mathf.Rad2Deg; 		// Convert radians to Degrees
		// If our source .y is positive then negate angle (as we should be facing that way)
		if (zeroXOnRotNode.y > 0) angle = -angle;

		m_fTargetXRot = Mathf.Clamp(angle, XRotMin, XRotMax);

		// If this is a new movement, then we need to recalculate the speed
		if (bNewMovement) {

			// Adjust this scalar to compensate for different target positions, or we get varying speeds of movement
			float	fAngle = Mathf.Max( Mathf.Abs(m_fTargetXRot - m_fSourceXRot), Mathf.Abs(m_fTargetYRot - m_fSourceYRot));
			// The timer always runs 1 to 0, so this scale sets the duration per turn: 45 degrees
			// gives 1, 135 gives 0.5, 0 gives 2. Bigger turns take longer, but not in proportion.
			m_TrackingRateScale = 90f / (fAngle + 45f);
		}
	}
}
