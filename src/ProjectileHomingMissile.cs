/*
 * Guides a pooled missile toward a target. The missile turns toward the target each frame, speeds
 * up, and ends on a hit, a timeout or time off screen. Launch checks the target, places the
 * missile, records the target point and its distance, and picks the sideways offset used by the
 * chaotic path. Each frame, Update refreshes the target position, blends m_vDir toward it by path
 * type and distance, then moves one speed step and raycasts it with CheckForHit. All ends of
 * flight set m_eState to Dead and hide the missile; Update later returns it to the pool.
 */
using UnityEngine;

public class ProjectileHomingMissile : Projectile
{
    public float BaseSpeed = 10.0f;
    public float Acceleration;
    public ParticleSystem SmokeParticles;
    public Renderer MainRenderer;
	public string PTAudioID = string.Empty;
	public AudioClip[] m_TrailSounds;
    public GameObject ExplosionPrefab;

    private const float k_fTimeOffScreenThreshold = 0.2f;
    private const float k_fFlightTimeBeforeDespawn = 5.0f;
    private const float k_fTimeBeforeDespawn = 2.0f;
    /// <summary>
    /// Applies only within 5 units of a still-valid target, where the per-frame slerp fraction is
    /// distance/5 capped at this value.
    /// </summary>
    private const float k_maxTurnLerpAtCloseProximity = 0.5f;  //maximum turning percentage per frame when the missiles are really close to the target. We stop trying to guide the missiles better and we just point them directly at the target to ensure that they hit.

    protected AudioSource m_AudioSrc;
    private Vector3 m_vFrom;
    private Vector3 m_vAt;
    private Vector3 m_vDir;
    /// <summary>
    /// A point in the target's local space, turned into a world point through the target's
    /// transform each frame so the aim follows the target as it moves.
    /// </summary>
    private Vector3 m_vTargetLocalTargetPoint;
    private Vector3 m_vTargetPos;
    private AttackableObjectReference m_Target;
    private float m_fTimeOffScreen;
    private float m_fDespawnTimer;

    public bool DoRaycasts;

    public enum EPathType
    {
        Curved,
        Straight,
        CurvedChaotic
    }

    public EPathType PathType;    
    public AnimationCurve m_ChaoticCurve;

    private enum EState
    {
        Active,
        Dead
    }
    private EState m_eState;

    /// <summary>
    /// Reset to 0.375 seconds each frame the target is valid, and counted down once it is not.
    /// </summary>
    private float m_fValidTargetTimer;
    private float m_fCurrentSpeed;
    /// <summary>
    /// Straight-line distance from the launch position to the target point, measured once at
    /// launch.
    /// </summary>
    private float m_totalDistToTarget;

    //Chaotic curve stuff
    private float m_horizontalOffsetAmount;
    private Vector3 m_perpendicularToOriginalDirWithFlatVertical;   //this is the vector perpendicular to the original shooting direction, but projected onto the horizontal plane so the missile doesn't ping up and down.
    private float m_estimatedTimeToTarget;
    private float m_timeAlive;

    //------------------------------------------------------------------------
    public virtual void Launch(Vector3 vFrom, Vector3 vDir, AttackableObjectReference target,
        AttackableObject parent, Vector3 vOffset, FactionType sourceFaction, int iNPCAttackID = 0, bool bApplyDamageMod = false)
    {
        // With no usable target the missile never starts and goes straight back to the pool.
        if (target != null && target.IsValid() && target.Attackable != null)
        {
            // The base class receives an aim point one vDir step ahead of the start, with no
            // target velocity, no damage modifier and a buff factor of 1.
            base.Launch(vFrom, vFrom + vDir, Vector3.zero, parent, vOffset, sourceFaction, iNPCAttackID, false, 1.0f);

            m_vFrom = vFrom;
            m_vDir = vDir;
            m_Target = target;

            if (null == m_projectileTransform)
            {
                m_projectileTransform = this.transform;
            }

            m_projectileTransform.localPosition = vFrom;
            m_projectileTransform.LookAt(m_vFrom + m_vDir);
            SetVisible(true);

            m_fTimeOffScreen = 0;
            m_fDespawnTimer = 0;
            m_eState = EState.Active;

            m_fCurrentSpeed = BaseSpeed;

            m_vTargetLocalTargetPoint = m_Target.Attackable.GetLocalTargetPoint();
            m_vTargetPos = m_Target.Attackable.transform.TransformPoint(m_vTargetLocalTargetPoint);

            m_totalDistToTarget = Vector3.Distance(m_vTargetPos, transform.position);
            m_estimatedTimeToTarget = m_totalDistToTarget / m_fCurrentSpeed;
            m_timeAlive = 0.0f;

            m_horizontalOffsetAmount = Random.Range(-1.0f, 1.0f);

            Vector3 vTargetDir = m_vTargetPos - m_vFrom;
            // Rotating the launch-to-target vector 90 degrees in the horizontal plane gives the
            // sideways axis. Example: a target direction of (1, 5, 0) gives (0, 0, -1).
            m_perpendicularToOriginalDirWithFlatVertical = new Vector3(vTargetDir.z, 0.0f, -vTargetDir.x).normalized;

            PTAudio.GetInstance().Play(PTAudioID, vFrom);

            m_AudioSrc = GetComponent<AudioSource>();
            if (m_AudioSrc != null && m_TrailSounds.Length > 0)
            {
                // Picks one trail clip at random per launch, only when the object has an
                // AudioSource.
                m_AudioSrc.clip = m_TrailSounds[Random.Range(0, m_TrailSounds.Length)];
                m_AudioSrc.Play();
            }
        }
        else
        {
            PTPoolManager.ReturnToPool(this.gameObject);
        }
    }

    //------------------------------------------------------------------------
    public override void OnReturnToPool()
    {
        SmokeParticles.Stop();
        SmokeParticles.Clear();
    }

    //------------------------------------------------------------------------
    void Update()
    {
        float fDT = Time.deltaTime;
        switch (m_eState)
        {
            case EState.Active:

                m_timeAlive += fDT;

                Vector3 vFrom = m_projectileTransform.position;
                // With no target reference the missile neither moves nor tests for hits; Launch
                // only starts with a valid target.
                if (m_Target != null)
                {
                    if (m_Target.IsValid())
                    {
                        m_vTargetPos = m_Target.Attackable.transform.TransformPoint(m_vTargetLocalTargetPoint);
                        m_fValidTargetTimer = 0.375f;
                    }

                    // grace timer to keep steering towards the last known target position
                    if (m_fValidTargetTimer > 0.0f)
                    {
                        m_fValidTargetTimer -= Time.deltaTime;

                        Vector3 vDirToTarget = (m_vTargetPos - vFrom).normalized;

                        if (PathType == EPathType.CurvedChaotic)
                        {
                            float distToTarget = Vector3.Distance(m_vTargetPos, m_projectileTransform.position);
                            float distanceRatio = (distToTarget / m_totalDistToTarget);
                            float timeOffsetAtMax = 1.07f;

                            float queryRatio = distanceRatio;
                            float offsetFromDirAngleToTarget = 0.0f;

                            if (m_timeAlive < timeOffsetAtMax)
                            {
                                //get the ratio and flip it, clamped to the start of the graph
                                queryRatio = Mathf.Clamp01(timeOffsetAtMax - ((m_timeAlive) / (timeOffsetAtMax)));

                                //finally, sample the graph
                                offsetFromDirAngleToTarget = m_ChaoticCurve.Evaluate(Mathf.Clamp01(queryRatio));
                            }
                            else
                            {
                                //point straight at target after time passes
                                offsetFromDirAngleToTarget = 0.0f;
                            }

                            // The curve value lifts the aim and, scaled by the random offset,
                            // pushes it sideways; since vDirToTarget is not normalized again here,
                            // the blend below takes the whole sum.
                            vDirToTarget.y += offsetFromDirAngleToTarget;

                            //horizontal offset
                            Vector3 eccentricityOffsetDir = m_perpendicularToOriginalDirWithFlatVertical * m_horizontalOffsetAmount * offsetFromDirAngleToTarget;
                            vDirToTarget += eccentricityOffsetDir;
                        }

                        // lerp speed increases when closer
                        Vector3 vDistToTarget = m_vTargetPos - vFrom;
                        // Only the horizontal distance sets how fast a curved missile can turn.
                        vDistToTarget.y = 0.0f;
                        float fLerpAmount = 20.0f;       
							
						if (PathType == EPathType.Curved || PathType == EPathType.CurvedChaotic)
						{
							float fDist = vDistToTarget.magnitude;
							// Example: 10 units away gives a blend rate of 12 per second, 20 or
							// more gives 4, and right next to the target gives 20; the Straight
							// path always uses 20.
							fLerpAmount = Mathf.Lerp(20.0f, 4.0f, Mathf.Clamp(fDist / 20.0f, 0.0f, 1.0f));
						}

                        // m_vDir changes only while the target is still valid; once it is not, the
                        // missile keeps its last heading.
                        if (m_Target.IsValid())
                        {
                            float distToTarget = Vector3.Distance(m_vTargetPos, m_projectileTransform.position);
                            //we're close to the target, tighten up our turns
                            if (distToTarget < 5.0f)
                            {
                                // Example: 4 units away gives 0.8, capped to 0.5; 1 unit away
                                // gives 0.2 of the remaining angle per frame.
                                float maxTurn = Mathf.Clamp(distToTarget / 5.0f, 0.0f, k_maxTurnLerpAtCloseProximity);
                                m_vDir = Vector3.Slerp(m_vDir, (m_vTargetPos - m_projectileTransform.position).normalized, maxTurn);
                            }
                            else
                            {
                                //interpolate the direction vector to the target, so we can change our direction very fast if the target is really close, 
                                //but we maintain momentum and don't seem jittery when the target is far away.
                                m_vDir = Vector3.Lerp(m_vDir, vDirToTarget, fDT * fLerpAmount).normalized;
                            }
                        }
                    }

                    // accelerate
                    m_fCurrentSpeed += Acceleration;

                    Vector3 vTo = vFrom + m_vDir * m_fCurrentSpeed * fDT;

                    if (!CheckForHit(vFrom, vTo))
                    {
                        m_projectileTransform.position = vTo;
                        // The missile faces along m_vDir from its new position.
                        m_projectileTransform.LookAt(vTo + m_vDir);

                        m_fDespawnTimer += fDT;
                        // Off-screen time resets whenever the renderer is visible, so only more
                        // than 0.2 seconds in a row off screen ends the flight.
                        if (MainRenderer.isVisible)
                        {
                            m_fTimeOffScreen = 0;
                        }
                        else
                        {
                            m_fTimeOffScreen += fDT;
                        }

                        // The flight also ends after 5 seconds in the air, even if the missile is
                        // still on screen.
                        if ((m_fTimeOffScreen > k_fTimeOffScreenThreshold) || (m_fDespawnTimer > k_fFlightTimeBeforeDespawn))
                        {
                            m_eState = EState.Dead;
                            SetVisible(false);
                        }
                    }
                }

                break;

            case EState.Dead:
                // The Dead wait reuses m_fTimeOffScreen and carries over whatever time it already
                // held, so a missile that died off screen returns to the pool a little sooner.
                m_fTimeOffScreen += Time.deltaTime;
                if (m_fTimeOffScreen > k_fTimeBeforeDespawn)
                {
                    PTPoolManager.ReturnToPool(gameObject);
                }
                break;

            default:
                break;
        }
    }

    //------------------------------------------------------------------------
    private bool CheckForHit(Vector3 vFrom, Vector3 vTo)
    {
        Vector3 vDir = vTo - vFrom;
        Ray ray = new Ray(vFrom, vDir.normalized);

        RaycastHit hitInfo;
        if (Physics.Raycast(ray, out hitInfo, vDir.magnitude, m_iCollisionLayers))
        {
            // Every raycast hit, including a pass-through or a hit on the parent, gives a light
            // haptic pulse when the parent is the player.
            if (m_parentIsPlayer)
            {
                Haptics.Instance.TriggerImpact(Haptics.ImpactTypes.Light);
            }

            Vector3 vImpactPoint = hitInfo.point;
			transform.position = vImpactPoint;
			vTo = vImpactPoint;

            AttackableObject target     = Projectile.GetAttackable(hitInfo.collider.gameObject);
            EShieldHitResult eShieldHit = EShieldHitResult.Impacted;
            bool bIsShield              = false;
            bool bEndOfLife             = true;

			m_AttackInfo.HitPos = hitInfo.point;
			m_AttackInfo.HitNormal = hitInfo.normal;
			m_AttackInfo.HitCollider = hitInfo.collider;

			m_AttackInfo.OriginPos = m_vFrom;

            if (target != null)
            {
                bIsShield = (target.gameObject.layer == LayerHelper.GetShieldLayer());
                if (bIsShield)
                {
					PlayerShield shield = target as PlayerShield;
					eShieldHit = shield.TestForBlock(m_AttackInfo);
                }
            }

            if (eShieldHit == EShieldHitResult.Blocked)
            {
            }
            else if (eShieldHit == EShieldHitResult.PassedThrough)
            {
                bEndOfLife = false;

                // Remove shield layer so we pass through the shield
                m_iCollisionLayers &= ~(1 << LayerHelper.GetShieldLayer());
            }
            else if ((target == m_parent) || (target == null) )
            {
                // Hits on the parent or on colliders with no attackable do not end the flight;
                // Update then moves the missile on to vTo.
                bEndOfLife = false; 
            }
            else
            {

                AttackableObjectManager.ApplyDamage(m_AttackInfo, target);
                // On a partial shield block, damage is still applied but no explosion effect is
                // spawned.
                if (eShieldHit != EShieldHitResult.PartBlocked)
                {
                    GameObject impactFx = PTPoolManager.AllocFromPool(ExplosionPrefab, PTPoolManager.EObjectType.FX);
                    if (impactFx)
                    {
                        if (!bIsShield)
                        {
                            vImpactPoint = SnapToTarget(vImpactPoint, target, ExplosionSnapDist);
                        }
                        impactFx.transform.localPosition = vImpactPoint;
                        impactFx.transform.localRotation = Quaternion.identity;
                    }
                }
            }

            if (bEndOfLife)
            {
                m_eState = EState.Dead;
                SetVisible(false);
            }

			// True tells Update not to move the missile past the impact point.
			return bEndOfLife;
        }

        return false;
    }

    //------------------------------------------------------------------------
    private void SetVisible(bool bEnable)
    {
        if (bEnable)
        {
            // The smoke trail starts and stops together with the mesh.
            SmokeParticles.Play();
            MainRenderer.enabled = true;
        }
        else
        {
            SmokeParticles.Stop();
            MainRenderer.enabled = false;
        }
    }

}
