/*
 * Moves a missile forward each frame, steering it toward a fixed world point and accelerating it,
 * then raycasts the segment just travelled. The targeted Launch reads the target point once from
 * the target object; the other Launch uses the supplied point. Every movement and aiming step goes
 * through m_projectileTransform, so a subclass can swap in a different transform before calling
 * Launch. A hit that is not a shield pass-through applies damage, spawns an explosion and switches
 * the missile to Dead. Missing for too long, or staying off screen, also ends the flight. In the
 * Dead state the off-screen timer keeps running until the missile returns to the pool, and OnDeath
 * and UpdateDeathState let subclasses change that ending.
 */
using UnityEngine;

public class ProjectileMissile : Projectile
{
	public enum EPathType 
	{
		Curved,
		Straight
	}

    public float BaseSpeed = 10.0f;
    public float Acceleration;
    public float SpinRate = 700.0f;
    public ParticleSystem SmokeParticles;
    public Renderer MainRenderer;
    public string PTAudioID = string.Empty;
    public GameObject ExplosionPrefab;
    public bool DoRaycasts;
	public EPathType PathType;
	public AudioClip[] m_TrailSounds;
	protected AudioSource m_AudioSrc;

	private const float k_fTimeOffScreenThreshold = 0.2f;
	private const float k_fFlightTimeBeforeDespawn = 3.0f;
	private const float k_fTimeBeforeDespawn = 0.2f; // returns to pool if inactive for this amount of time after hitting any surface

	private enum EState
	{
		Active,
		Dead
	}
	
	private Vector3 m_vFrom;
	private Vector3 m_vAt;
	private Vector3 m_vDir;
	private Vector3 m_vTargetLocalTargetPoint;
	private Vector3 m_vTargetPos;

	protected float m_fTimeOffScreen = 0.0f;
	private float m_fDespawnTimer = 0.0f;
	private EState m_eState;
	private float m_fValidTargetTimer;
	private float m_fCurrentSpeed;
	private float m_spin;
	
	private AttackableObjectReference m_Target;
	
	public virtual void Launch(Vector3 vFrom, Vector3 vDir, AttackableObjectReference target, AttackableObject parent, 
                               Vector3 vOffset, FactionType sourceFaction, int iNPCAttackID = 0, bool bApplyDamageMod = false)
	{
        // Passes vFrom + vDir as the aim point, so the base sees a target one direction-length
        // ahead.
        base.Launch(vFrom, vFrom + vDir, Vector3.zero, parent, vOffset, sourceFaction, iNPCAttackID);

		m_vFrom = vFrom;
		m_vDir = vDir;
		m_Target = target;

        m_projectileTransform.localPosition = vFrom;
        m_projectileTransform.LookAt(m_vFrom + m_vDir);
		
		SetVisible(true);
		
		m_fTimeOffScreen = 0.0f;
		m_fDespawnTimer = 0.0f;
		m_eState = EState.Active;
		m_fCurrentSpeed = BaseSpeed;
		// The target point is turned into world space only here, so the missile homes on where the
		// target was at launch, not where it moves later. m_Target must have an Attackable.
		m_vTargetLocalTargetPoint = m_Target.Attackable.GetLocalTargetPoint();
		m_vTargetPos = m_Target.Attackable.transform.TransformPoint(m_vTargetLocalTargetPoint);

		PTAudio.GetInstance().Play(PTAudioID, vFrom, false);
		
		// The other Launch overload reads m_AudioSrc without fetching it, so it is non-null there
		// only after this overload has run on the same instance.
		m_AudioSrc = GetComponent<AudioSource>();
		
		if (m_AudioSrc != null && m_TrailSounds.Length > 0)
		{
			// The int overload of Random.Range excludes the upper bound, so every clip in the
			// array can be picked.
			m_AudioSrc.clip = m_TrailSounds[Random.Range(0, m_TrailSounds.Length)];
			m_AudioSrc.Play();
		}
	}
    
    public override void Launch(Vector3 vFrom, Vector3 vAt, Vector3 vTargetVel, AttackableObject parent, Vector3 vOffset, 
                                FactionType sourceFaction, int iNPCAttackID = 0, bool bModifyDamage = false, float fDamageBuffFactor = 1f)
	{
		base.Launch(vFrom, vAt, vTargetVel, parent, vOffset, sourceFaction, iNPCAttackID, bModifyDamage, fDamageBuffFactor);

		m_vFrom = vFrom;
		m_vDir = (vAt - vFrom).normalized;
		m_vTargetPos = vAt;
		
        m_projectileTransform.localPosition = vFrom;
        m_projectileTransform.LookAt(vAt);
		
		SetVisible(true);
		
		m_fTimeOffScreen = 0.0f;
		m_fDespawnTimer = 0.0f;
		m_eState = EState.Active;
		m_fCurrentSpeed = BaseSpeed;
		
		if (m_AudioSrc != null && m_TrailSounds.Length > 0)
		{
			// Plays a one-shot at the launch position through PTAudio instead of on the attached
			// AudioSource.
			PTAudio.GetInstance().Play(m_TrailSounds[Random.Range(0, m_TrailSounds.Length)], m_projectileTransform.position,
										1.0f,
										200.0f, false);
		}
	}

	public override void OnReturnToPool()
	{
		// Clearing as well as stopping removes particles left over from the previous flight before
		// the pooled object is reused.
		if (null != SmokeParticles)
		{
			SmokeParticles.Stop();
			SmokeParticles.Clear();
		}
	}
	
	private void Update()
	{
		float fDeltaTime = Time.deltaTime;

		switch(m_eState)
		{
		case EState.Active:
			{
                Vector3 vFrom = m_projectileTransform.position;
                // change heading to target

                Vector3 desiredHeading = (m_vTargetPos - vFrom).normalized;

                Vector3 dirToTarget = m_vTargetPos - vFrom;
                // Dropping y makes the curve depend only on horizontal distance to the target.
                dirToTarget.y = 0;

				float lerpMultiplier = 20.0f;

				if(PathType == EPathType.Curved)
				{
					float distAlongYZ = dirToTarget.magnitude;
					// Curved paths turn fast when close and slowly when far: at 10 units the ratio
					// is 0.5, giving a multiplier of 12; at 20 units or more it is 4.
					lerpMultiplier = Mathf.Lerp(20.0f, 4.0f, Mathf.Clamp(distAlongYZ / 20.0f, 0.0f, 1.0f));
				}

                Vector3 prevHeading = m_vDir;
				// Vector3.Lerp clamps t to 1, so a long frame or a large multiplier snaps the
				// heading straight onto the target direction.
				m_vDir = Vector3.Lerp(m_vDir, desiredHeading, fDeltaTime * lerpMultiplier).normalized;
                // A swing of more than 90 degrees in one frame means the missile has passed the
                // target, so it keeps its old heading and the aim point is pushed 1000 units ahead
                // to make it fly straight on.
                if (Vector3.Angle(m_vDir, prevHeading) > 90.0f)
                {
                    m_vDir = prevHeading;
                    m_vTargetPos = m_vTargetPos + m_vDir.normalized * 1000.0f;
                }

				// Added once per frame and not scaled by delta time, so the gain in speed grows
				// with frame rate.
				m_fCurrentSpeed += Acceleration;

				// Update our translated position
    			Vector3 vTo = vFrom + m_vDir * m_fCurrentSpeed * fDeltaTime;
                m_projectileTransform.position = vTo;

                m_projectileTransform.LookAt(vTo + m_vDir);
                if (SpinRate != 0.0f)
                {
                    // After LookAt resets the roll, the accumulated m_spin is applied around the
                    // world z axis, so the roll angle grows by SpinRate degrees per second.
                    m_projectileTransform.Rotate(0, 0, m_spin, Space.World);
                    m_spin += Time.deltaTime * SpinRate;
                }

				// Run raycasts against the level and see if we hit anything
				if (!CheckForHit(vFrom, vTo))
				{
					// Flight and off-screen times only advance on frames without a hit, because a
					// hit already handles death inside CheckForHit.
					m_fDespawnTimer += fDeltaTime;
					if (MainRenderer.isVisible)
					{
						m_fTimeOffScreen = 0.0f;
					}
					else
					{
						m_fTimeOffScreen += fDeltaTime;
					}
					
					// The flight ends after more than 0.2 s continuously off screen, or more than
					// 3 s in flight in total.
					if (m_fTimeOffScreen > k_fTimeOffScreenThreshold || m_fDespawnTimer > k_fFlightTimeBeforeDespawn)
					{
						m_eState = EState.Dead;
						OnDeath();
					}
				}
			}

		    break;
		
		case EState.Dead:
			// The despawn wait reuses m_fTimeOffScreen, so a missile that died off screen (already
			// above 0.2) is returned to the pool on the next Dead frame.
			UpdateDeathState();
            break;
        default:
            break;
		}
	}
	
	private bool CheckForHit(Vector3 vFrom, Vector3 vTo)
	{
		Vector3 vDir = vTo - vFrom;
		Ray r = new Ray(vFrom, vDir.normalized);
		RaycastHit rcInfo;
        // The ray covers exactly this frame's step, so each frame tests only the segment the
        // missile has just moved through.
        if (Physics.Raycast(r, out rcInfo, vDir.magnitude, m_iCollisionLayers))
        {
			if( m_parentIsPlayer )
				Haptics.Instance.TriggerImpact(Haptics.ImpactTypes.Light); // let's do a light tap for all missiles

			Vector3 vFinalPos = rcInfo.point;
			// Moves the root transform to the hit point, not m_projectileTransform.
			transform.position = vFinalPos;
			vTo = vFinalPos;

			AttackableObject atkObj = GetAttackable(rcInfo.collider.gameObject);
			
			EShieldHitResult eResult = EShieldHitResult.Impacted;
			bool bShield = false;
			bool bBlocked = true;
			m_AttackInfo.HitPos = rcInfo.point;
			m_AttackInfo.HitNormal = rcInfo.normal;
			m_AttackInfo.HitCollider = rcInfo.collider;
			m_AttackInfo.OriginPos = m_vFrom;
			
			if (null != atkObj)
			{
				bShield = atkObj.gameObject.layer == LayerHelper.GetShieldLayer();
				
				if (bShield)
				{
					PlayerShield shield = atkObj as PlayerShield;
					eResult = shield.TestForBlock(m_AttackInfo);
				}
			}
			
			if (eResult == EShieldHitResult.Blocked)
			{
				Haptics.Instance.TriggerImpact(Haptics.ImpactTypes.Light);
			}
			else if (eResult == EShieldHitResult.PassedThrough)
			{
				// disable collision detection with the shield
				bBlocked = false;
				// Removes the shield layer from the mask so later rays pass through it, and the
				// missile stays alive.
				m_iCollisionLayers &= ~(1 << LayerHelper.GetShieldLayer(  ));
			}
			else
			{
				AttackableObjectManager.ApplyDamage(m_AttackInfo, atkObj);
				
				if (eResult != EShieldHitResult.PartBlocked)
				{
					GameObject prj = PTPoolManager.AllocFromPool(ExplosionPrefab, PTPoolManager.EObjectType.FX);
					if (prj)
					{
						if (!bShield)
						{
							vTo = SnapToTarget (vTo, atkObj, ExplosionSnapDist);
						}
							
						prj.transform.localPosition = vTo;
						prj.transform.localRotation = Quaternion.identity;
					}
				}
			}
	          
			// Every result except a pass-through ends the flight.
			if(bBlocked)
			{
				m_eState = EState.Dead;
	            OnDeath();
			}

			return bBlocked;
        }

        return false;
    }
	
	private void SetVisible(bool bEnable)
	{
		if (bEnable)
		{
            if (null != SmokeParticles)
            {
                SmokeParticles.Play();
            }

			MainRenderer.enabled = true;
		}
		else
		{
            if (null != SmokeParticles)
            {
                SmokeParticles.Stop();
            }

			MainRenderer.enabled = false;
		}
	}
	
	protected virtual void UpdateDeathState()
	{
		// Continues from whatever off-screen time had built up before death.
		m_fTimeOffScreen += Time.deltaTime;
		
		if (m_fTimeOffScreen > k_fTimeBeforeDespawn)
		{
			PTPoolManager.ReturnToPool(gameObject);
		}
	}

	/// <summary>
	/// Hides the mesh and stops the smoke, and the object then waits in the Dead state until it
	/// returns to the pool.
	/// </summary>
	protected virtual void OnDeath()
	{
		SetVisible(false);
	}
}
