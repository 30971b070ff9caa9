/*
 * Aims a two-axis turret at the player and fires its NPCWeapon. The turret yaws on YRotNode and
 * pitches on XRotNode. Update runs a state machine: Idle waits to be enabled, Tracking eases from
 * the current angles to the target's angles over one timer pass and fires near the end, Firing
 * keeps aiming until the weapon finishes, and Recentering eases back to the start angles after the
 * turret is disabled. Angles are tracked in degrees, with rest angles mapped to -180..180, and
 * both nodes are written at the end of every Update.
 */
using UnityEngine;

public class Turret : MonoBehaviour
{
	enum EState
	{
		Idle,
		Tracking,
		Firing,
		Recentering
	}
	
	public float XRotMin = -20f;
	public float XRotMax = 20f;
	
	public float YRotMin = -180f;
	public float YRotMax = 180f;

	public GameObject YRotNode;
	public GameObject XRotNode;
	public GameObject LaunchPos;
	
	public float TrackingRate;
	
    NPCWeapon m_Weapon;

	EState m_eState;
	
	bool m_bInitialised;
	bool m_bEnabled;
	bool m_bUnconstrainedY;

	float m_fCurrentXRot;
	float m_fCurrentYRot;
	
	float m_fSourceXRot;
	float m_fSourceYRot;
	
	float m_fTargetXRot;
	float m_fTargetYRot;
	
	float m_fInitialXRot;
	float m_fInitialYRot;

	float m_fTrackingTimer;
	
	/// <summary>
	/// Scales the swing speed by distance: 90 / (delta + 45). A 45 degree swing gives 1, a 135
	/// degree swing gives 0.5 and so takes twice as long, and no swing gives 2.
	/// </summary>
	float m_TrackingRateScale;

	AttackableObjectReference m_Target;
	Vector3 m_vLocalTarget;
	Vector3 m_vTarget;
	Vector3 m_vTargetDir;
	
	bool m_bHasFired;

	// Use this for initialization
	void Awake ()
	{
		Init();
	}

	public void Init()
	{
		AttackableObject parenttObject = AttackableObject.FindParentAttackable(transform);
		m_Weapon = GetComponent<NPCWeapon>();
		m_Weapon.Init(parenttObject);

		m_Target = null;
		m_vLocalTarget = Vector3.zero;
	
		// The rest angles are captured only on the first call. Later calls snap both nodes back to
		// them, which lets Init reset a reused turret.
		if(!m_bInitialised)
		{
			m_fInitialXRot = XRotNode.transform.localRotation.eulerAngles.x;
			m_fInitialYRot = YRotNode.transform.localRotation.eulerAngles.y;
		
			if(m_fInitialXRot > 180f)
			{
				// Maps Euler angles in 0..360 to -180..180, so 350 becomes -10.
				m_fInitialXRot = -(360f - m_fInitialXRot);	
			}
		
			if(m_fInitialYRot > 180f)
			{
				m_fInitialYRot = -(360f - m_fInitialYRot);	
			}
		
			m_fCurrentXRot = m_fInitialXRot;
			m_fCurrentYRot = m_fInitialYRot;
			
			m_bInitialised = true;
		}
		else
        {
			m_fCurrentXRot = m_fInitialXRot;
			m_fCurrentYRot = m_fInitialYRot;
			
			XRotNode.transform.localRotation = Quaternion.Euler(new Vector3(m_fCurrentXRot, 0f, 0f));
			YRotNode.transform.localRotation = Quaternion.Euler(new Vector3(0f, m_fCurrentYRot, 0f));
        }
		
        m_fSourceXRot = m_fTargetXRot = m_fInitialXRot;
		m_fSourceYRot = m_fTargetYRot = m_fInitialYRot;
	
		m_fTrackingTimer = 0f;
		
		m_eState = EState.Idle;
		m_bEnabled = false;

		// A yaw range of about a full turn, such as -180..180, allows free rotation with
		// wraparound instead of clamping.
		m_bUnconstrainedY = (YRotMax - YRotMin >= 359f);
	}

	// Update is called once per frame
	void Update ()
	{
		switch(m_eState)
		{
			case EState.Idle:
			{
				if(m_bEnabled)
				{
					m_Target = Game.GetInstance().GetPlayer().Ref;
					if(m_Target.IsValid())
					{
						// The point is stored in the target's local space so the aim can follow it
						// as the target moves.
						m_vLocalTarget = m_Target.Attackable.GetLocalTargetPoint();
						
						CalculateDesiredAngles(true);
						
						m_fTrackingTimer = 1f;
						m_eState = EState.Tracking;
						m_bHasFired = false;
						
						m_fSourceXRot = m_fCurrentXRot;
						m_fSourceYRot = m_fCurrentYRot;
						
						break;
					}
				}
				
				break;
			}
			
			case EState.Tracking:
			{
				CalculateDesiredAngles();

				// The timer runs from 1 down to 0 at TrackingRate * scale per second.
				// SmoothStep(1, 0, timer) then eases the blend from 0 to 1.
				m_fTrackingTimer = Mathf.Max(0f, m_fTrackingTimer - Time.deltaTime*TrackingRate*m_TrackingRateScale);

				m_fCurrentXRot = Mathf.Lerp(m_fSourceXRot, m_fTargetXRot, Mathf.SmoothStep(1f,0f,m_fTrackingTimer));
				m_fCurrentYRot = Mathf.Lerp(m_fSourceYRot, m_fTargetYRot, Mathf.SmoothStep(1f,0f,m_fTrackingTimer));
				
				if(!m_bHasFired)
				{
					// Converts the timer into the seconds left in the swing. With TrackingRate 1,
					// scale 1 and ThreatIndicatorSpeed 2, the weapon may fire once less than 0.5 s
					// remain.
					float fNormTimer = m_fTrackingTimer / (TrackingRate*m_TrackingRateScale);
					
					if(fNormTimer < 1f / m_Weapon.ThreatIndicatorSpeed)
					{
						if(m_Target.IsValid() && m_Weapon.CanFire(m_Target, m_vLocalTarget)) 
						{
							m_Weapon.Fire();
							m_bHasFired = true;
						}
					}
				}

				// If no shot was possible during the swing an enabled turret goes straight back to Idle
				// and starts a new pass on the next frame; a disabled one recenters.
				if(m_fTrackingTimer <= 0f)
				{
					if(m_bHasFired) 
					{
						m_eState = EState.Firing;
					}
					else if(!m_bEnabled)
					{
						BeginRecentering();
					}
					else
					{
						m_eState = EState.Idle;
					}
				}
				
				break;
			}
			
			case EState.Firing:
			{
				// Update desired angles incase target has moved
				CalculateDesiredAngles();
				
				// Snaps straight onto the target while the shot is active instead of easing.
				m_fCurrentXRot = m_fTargetXRot;
				m_fCurrentYRot = m_fTargetYRot;
				
				// Wait until fire effect has finished
				if(!m_Weapon.IsActive())
				{
					if(!m_bEnabled)
					{
						BeginRecentering();
					}
					else
					{
						m_eState = EState.Idle;
					}
				}
				break;
			}
			
			case EState.Recentering:
			{
				m_fTrackingTimer = Mathf.Max(0f, m_fTrackingTimer - Time.deltaTime*TrackingRate*m_TrackingRateScale);

				m_fCurrentXRot = Mathf.Lerp(m_fSourceXRot, m_fTargetXRot, Mathf.SmoothStep(1f,0f,m_fTrackingTimer));
				m_fCurrentYRot = Mathf.Lerp(m_fSourceYRot, m_fTargetYRot, Mathf.SmoothStep(1f,0f,m_fTrackingTimer));
				
				// Being enabled again cuts recentering short, and the turret picks a new target
				// from Idle.
				if(m_fTrackingTimer <= 0f || m_bEnabled)
				{
					m_eState = EState.Idle;	
				}
				
				break;
			}
		}
			
		XRotNode.transform.localRotation = Quaternion.Euler(new Vector3(m_fCurrentXRot, 0f, 0f));
		YRotNode.transform.localRotation = Quaternion.Euler(new Vector3(0f, m_fCurrentYRot, 0f));
	}
	
	void BeginRecentering()
	{
		m_fSourceXRot = m_fCurrentXRot;
		m_fSourceYRot = m_fCurrentYRot;
		
		m_fTargetXRot = m_fInitialXRot;
		m_fTargetYRot = m_fInitialYRot;
		
		float fRotDelta = Mathf.Max(Mathf.Abs(m_fTargetXRot - m_fSourceXRot), Mathf.Abs(m_fTargetYRot - m_fSourceYRot));
		
		m_TrackingRateScale = (90f / (fRotDelta + 45f));
		
		
		m_eState = EState.Recentering;
		m_fTrackingTimer = 1f;
	}
		
	void CalculateDesiredAngles(bool bNewMovement = false)
	{
		// We don't always have an AttackableObjectReference.Ref so need to store the local target point
		// on the objects when getting our targert
		if(m_Target.IsValid())
		{
			// When the reference is invalid, the last world target point is kept.
			m_vTarget = m_Target.Attackable.transform.TransformPoint(m_vLocalTarget);
		}

		// Work out desired angles for Y
		m_vTargetDir = (m_vTarget - transform.position).normalized;
		Vector3 vLocalTargetDir = YRotNode.transform.parent.InverseTransformDirection(m_vTargetDir);
		float fAngle = PTMath.XZAngleBetweenVectors(vLocalTargetDir, Vector3.forward);
		
		if(m_bUnconstrainedY)
		{
			m_fTargetYRot = fAngle;
			
			// Check to see if we have moved across a multiple of 360 degrees
			float fAngDist = Mathf.Abs(fAngle - m_fCurrentYRot);
			
			// With free yaw, the current and source angles are shifted by 360 when the target is
			// closer that way, so the lerp takes the short path. For example, current 170 and
			// target -170 are 340 apart, but -190 and -170 are only 20 apart, so current becomes
			// -190.
			if(Mathf.Abs(fAngle - (m_fCurrentYRot + 360f)) < fAngDist)
			{
				m_fSourceYRot += 360f;
				m_fCurrentYRot += 360f;
			}
			
			if(Mathf.Abs(fAngle - (m_fCurrentYRot - 360f)) < fAngDist)
			{
				m_fSourceYRot -= 360f;
				m_fCurrentYRot -= 360f;
			}
		}
		else
		{
			m_fTargetYRot = Mathf.Clamp(fAngle, YRotMin, YRotMax);
		}
		
		// Work out desired angles for X
		vLocalTargetDir = XRotNode.transform.parent.InverseTransformDirection(m_vTargetDir);
		
		Vector3 vTestVector = vLocalTargetDir;
		vTestVector.y = 0f;
		// Pitch is the angle above the horizontal plane, negated because a positive X rotation in
		// Unity tilts the node down.
		fAngle = -Mathf.Atan(vLocalTargetDir.y / vTestVector.magnitude) * Mathf.Rad2Deg;
		m_fTargetXRot = Mathf.Clamp(fAngle, XRotMin, XRotMax);
		
		if(bNewMovement)
		{
			// The rate scale is set only when a new swing starts, from the larger of the pitch and
			// yaw changes.
			float fRotDelta = Mathf.Max(Mathf.Abs(m_fTargetXRot - m_fSourceXRot), Mathf.Abs(m_fTargetYRot - m_fSourceYRot));
			
			m_TrackingRateScale = (90f / (fRotDelta + 45f));
		}
	}
	
	public void Enable(bool bEnabled)
	{
		if(bEnabled != m_bEnabled)
		{
			m_bEnabled = bEnabled;
			// Disabling during Tracking or Firing is handled when those states end, and they
			// recenter instead of returning to Idle.
			if(!bEnabled && m_eState == EState.Idle)
			{
				BeginRecentering();	
			}
		}
	}
	
	public bool IsActive()
	{
		return m_eState != EState.Idle;
	}
}
