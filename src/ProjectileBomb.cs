/*
 * Flies a pooled bomb along a ballistic arc from a launch point toward a target, then hits,
 * despawns or is shot down. Launch derives the start velocity and resets state. Each frame, Update
 * advances the bomb by that velocity, pulls it down by Gravity, and raycasts the step. CheckForHit
 * decides whether the bomb keeps flying, is blocked, passes through a shield or explodes. Every
 * ending moves m_eState to Dead, which hides the mesh and returns the object to the pool two
 * seconds later.
 */
using UnityEngine;

public class ProjectileBomb : Projectile
{
    public float Gravity = 9.81f;
    public Renderer MainRenderer;
    public string PTAudioID = string.Empty;
    public GameObject ExplosionPrefab;
    public GameObject ShotDownExplosionPrefab;
    public GameObject ThreatIndicator;
    public float BaseTrajectoryHeight = 5.0f;
    public float HeightScaleByRange = 0.35f;
    public float TargetHeightAdjust = -3.0f;
    public bool FreefallBomb;
    public bool Skull;
    /// <summary>
    /// When positive, Launch limits the start speed to this value and keeps the direction; zero or
    /// negative leaves the velocity as computed.
    /// </summary>
    public float m_clampVelocity;

    /// <summary>
    /// FactionType.Count means no faction was read from this object, and CheckForHit then skips its
    /// same-faction test.
    /// </summary>
    private FactionType m_bombProjectileFaction = FactionType.Count;

    /// <summary>
    /// World height below which a falling bomb is treated as gone and set Dead without any
    /// explosion.
    /// </summary>
    private const float k_fOffScreenYThreshold = -100.0f;
    /// <summary>
    /// Seconds spent in Dead before the object goes back to the pool.
    /// </summary>
    private const float k_fTimeBeforeDespawn = 2.0f;

    private Vector3 m_vFrom;
    private Vector3 m_vAt;
    private Vector3 m_vVel;
    private float m_fTimeOffScreen;
    private float m_fDespawnTimer;
    private float m_fFlightTime;
    /// <summary>
    /// Written through the out parameter of GetVelocityForShot; UpdateThreatIndicator uses it to
    /// time the indicator fade-in.
    /// </summary>
    private float m_fExpectedFlightTime;

    private enum EState
    {
        Active,
        Dead
    }
    private EState m_eState;

    private Renderer m_ThreatIndicatorRenderer;
    private Material m_ThreatIndicatorMtl;
    private AudioSource m_audioSrc;
    public string LoopingAudioID = string.Empty;

    //------------------------------------------------------------------------
    public override void Launch(Vector3 vFrom, Vector3 vAt, Vector3 vTargetVel,
        AttackableObject parent, Vector3 vOffset, FactionType sourceFaction, int iNPCAttackID = 0, bool bApplyDamageMod = false,
        float fDamageBuffFactor = 1.0f)
    {
        base.Launch(vFrom, vAt, vTargetVel, parent, vOffset, sourceFaction, iNPCAttackID, bApplyDamageMod, fDamageBuffFactor);

        m_vFrom = vFrom;
        // Gravity here must be the same value Update subtracts each frame, or the bomb will not
        // follow the arc this velocity was computed for.
        m_vVel = GetVelocityForShot(vFrom, vAt, vTargetVel, Gravity, TargetHeightAdjust, BaseTrajectoryHeight, HeightScaleByRange, out m_fExpectedFlightTime);
        if (m_clampVelocity > 0)
        {
            // Example: a computed speed of 30 with m_clampVelocity 20 becomes 20 along the same
            // direction; a speed of 0.05 is raised to 0.1.
            Vector3 vClampedVel = m_vVel.normalized * Mathf.Clamp(m_vVel.magnitude, 0.1f, m_clampVelocity);
            m_vVel = vClampedVel;
        }
        m_fFlightTime = 0;

        transform.localPosition = vFrom;
        transform.LookAt(vAt);
        SetVisible(true);

        m_fDespawnTimer = 0;
        m_eState = EState.Active;

        if (ThreatIndicator != null)
        {
            m_ThreatIndicatorRenderer = ThreatIndicator.GetComponent<Renderer>();
            m_ThreatIndicatorRenderer.enabled = true;
            // Reading .material gives this renderer its own material instance, so the alpha
            // changes below affect only this bomb's indicator; alpha starts at 0 and rises as the
            // bomb flies.
            m_ThreatIndicatorMtl = m_ThreatIndicatorRenderer.material;
            Color col = m_ThreatIndicatorMtl.color;
            col.a = 0.0f;
            m_ThreatIndicatorMtl.color = col;
        }

        PTAudio.GetInstance().Play(PTAudioID, vFrom);

        if (LoopingAudioID != string.Empty)
        {
            // The loop is attached to this transform so it moves with the bomb; it is stopped on
            // every path into Dead.
            m_audioSrc = PTAudio.GetInstance().Play(LoopingAudioID, Vector3.zero, 1.0f, true, transform);
        }

        // The faction comes from an AttackableObject on the bomb itself, and CheckForHit uses it
        // to let the bomb pass through same-faction targets.
        AttackableObject component = GetComponent<AttackableObject>();
        if (null != component)
        {
            m_bombProjectileFaction = component.Faction;
        }
    }

    //------------------------------------------------------------------------
    public override void OnReturnToPool()
    {
    }

    //------------------------------------------------------------------------
    void Update()
    {
        float fDT = Time.deltaTime;
        switch (m_eState)
        {
            case EState.Active:

                Vector3 vFrom = transform.position;
                // The step uses the velocity from before this frame's gravity is applied, so
                // gravity takes effect from the next frame on.
                Vector3 vTo = vFrom + m_vVel * fDT;
                m_vVel.y -= Gravity * fDT;

                // The raycast covers exactly this frame's step, so fast bombs cannot skip thin
                // colliders; on a hit, CheckForHit handles the bomb's state.
                if (!CheckForHit(vFrom, vTo))
                {
                    transform.position = vTo;
                    m_fFlightTime += fDT;
                    UpdateOrientation();

                    if (m_ThreatIndicatorRenderer != null)
                    {
                        UpdateThreatIndicator();
                    }

                    // Only a bomb that fell past the threshold without hitting anything reaches
                    // this branch.
                    if (vTo.y < k_fOffScreenYThreshold)
                    {
                        m_eState = EState.Dead;
                        SetVisible(false);

                        if (m_audioSrc != null)
                        {
                            PTAudio.GetInstance().StopLoopingSound(m_audioSrc);
                        }
                    }
                }

                break;

            case EState.Dead:
                // The indicator stays hidden for the whole Dead wait.
                if (m_ThreatIndicatorRenderer)
                {
                    m_ThreatIndicatorRenderer.enabled = false;
                }
                m_fDespawnTimer += Time.deltaTime;
                if (m_fDespawnTimer > k_fTimeBeforeDespawn)
                {
                    // Time.deltaTime accumulates until it passes 2 seconds, then the object
                    // returns to the pool.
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
        // The ray length is the step length, so only colliders between this frame's start and end
        // positions count.
        Ray ray = new Ray(vFrom, vDir.normalized);

        RaycastHit hitInfo;
        if (Physics.Raycast(ray, out hitInfo, vDir.magnitude, m_iCollisionLayers))
        {
			Vector3 vImpactPoint = hitInfo.point;
            transform.position = vImpactPoint;
			vTo = vImpactPoint;

            AttackableObject target = Projectile.GetAttackable(hitInfo.collider.gameObject);
            // The same-faction test applies only when Launch found a faction; a same-faction hit
            // returns false, so Update moves the bomb on to vTo.
            if (m_bombProjectileFaction  != FactionType.Count)
            {
                if (null != target)
                {
                    if (target.Faction == m_bombProjectileFaction)
                    {
                        return false; // don't hit teammate
                    }
                }
            }

            // Defaults to a normal impact that ends the bomb; the shield test below can change
            // this.
            EShieldHitResult eShieldHit = EShieldHitResult.Impacted;
            bool bIsShield = false;
            bool bEndOfLife = true;

            m_AttackInfo.HitPos = hitInfo.point;
            m_AttackInfo.HitNormal = hitInfo.normal;
            m_AttackInfo.HitCollider = hitInfo.collider;

            // The recorded origin is the launch point, not this frame's start position.
            m_AttackInfo.OriginPos = m_vFrom;

            if (target != null)
            {
                // Only a target on the shield layer is tested for a block, and it is cast to
                // PlayerShield for that.
                bIsShield = (target.gameObject.layer == LayerHelper.GetShieldLayer());
                if (bIsShield)
                {
                    PlayerShield shield = target as PlayerShield;
                    eShieldHit = shield.TestForBlock(m_AttackInfo);
                }
            }

            if (eShieldHit == EShieldHitResult.Blocked)
            {
                // A blocked bomb gives a light haptic pulse and ends without damage.
                Haptics.Instance.TriggerImpact(Haptics.ImpactTypes.Light);
            }
            else if (eShieldHit == EShieldHitResult.PassedThrough)
            {
                // The bomb flies on; clearing the shield bit from the mask keeps later raycasts
                // from hitting the shield again.
                bEndOfLife = false;

                // Remove shield layer so we pass through the shield
                m_iCollisionLayers &= ~(1 << LayerHelper.GetShieldLayer());
            }
            else if (target == m_parent)
            {
                // Hitting its own parent does not end the bomb, and no damage is applied.
                bEndOfLife = false;
            }
            else
            {
                AttackableObjectManager.ApplyDamage(m_AttackInfo, target);
                if (eShieldHit != EShieldHitResult.PartBlocked)
                {
                    // On a partial shield block, damage is still applied but no explosion effect
                    // is spawned.
                    GameObject impactFx = PTPoolManager.AllocFromPool(ExplosionPrefab, PTPoolManager.EObjectType.FX);
                    if (impactFx)
                    {
                        if (!bIsShield)
                        {
                            // For non-shield targets, the effect position is moved by SnapToTarget
                            // within ExplosionSnapDist.
                            vImpactPoint = SnapToTarget(vImpactPoint, target, ExplosionSnapDist);
                        }
                        impactFx.transform.localPosition    = vImpactPoint;
                        impactFx.transform.localRotation    = Quaternion.identity;
                    }
                }
            }

            if (bEndOfLife)
            {
                m_eState = EState.Dead;
				SetVisible(false);

                if (m_audioSrc != null)
                {
                    PTAudio.GetInstance().StopLoopingSound(m_audioSrc);
                }
            }

			// Returning true tells Update not to move the bomb to vTo, since its position was
			// already set to the impact point.
			return bEndOfLife;
        }

        return false;
    }

    //------------------------------------------------------------------------
    private void SetVisible(bool bEnable)
    {
        if (bEnable)
        {
            MainRenderer.enabled = true;
        }
        else
        {
            MainRenderer.enabled = false;
        }
    }

    //------------------------------------------------------------------------
    public override void OnKilled(AttackInfo atk)
    {
        // Shot down: the bomb goes Dead and hidden, so the Dead branch returns it to the pool
        // after the usual delay.
        m_eState = EState.Dead;
        SetVisible(false);

        if (m_audioSrc != null)
        {
            PTAudio.GetInstance().StopLoopingSound(m_audioSrc);
        }

        if (ShotDownExplosionPrefab != null)
        {
            GameObject explosionGo = PTPoolManager.AllocFromPool(ShotDownExplosionPrefab, PTPoolManager.EObjectType.FX);
            if (explosionGo)
            {
                // The shot-down effect appears at the bomb's current position, not at any impact
                // point.
                explosionGo.transform.localPosition = transform.position;
                explosionGo.transform.localRotation = Quaternion.identity;
            }
        }
    }

    //------------------------------------------------------------------------
	public void UpdateThreatIndicator()
    {
        // Despite its name, this ratio rises from 0 to 1 over the first 30% of the expected
        // flight. Example: with 2 seconds expected, alpha is 0.5 after 0.3 seconds and 1 from 0.6
        // seconds on.
        float remainingFlightRatio = Mathf.Clamp(m_fFlightTime / (m_fExpectedFlightTime * 0.3f), 0.0f, 1.0f);

        Color col = m_ThreatIndicatorMtl.color;
        col.a = remainingFlightRatio;
        m_ThreatIndicatorMtl.color = col;
        ThreatIndicator.transform.LookAt(Game.GetInstance().GetCameraManager().GetMainCamera().transform.position);
        // After facing the main camera, the indicator spins about its own z axis at 180 degrees
        // per second of flight.
        ThreatIndicator.transform.localRotation = ThreatIndicator.transform.localRotation * Quaternion.Euler(0.0f, 0.0f, m_fFlightTime * 180.0f);
    }

    //------------------------------------------------------------------------
    public void UpdateOrientation()
    {
        if (FreefallBomb)
        {
            // Points along the current velocity and rolls 360 degrees per second of flight.
            transform.localRotation = Quaternion.LookRotation(m_vVel) * Quaternion.Euler(0.0f, 0.0f, m_fFlightTime * 360.0f);
        }
        else if (Skull)
        {
            // Points along the velocity with no roll.
            transform.localRotation = Quaternion.LookRotation(m_vVel);
        }
        else
        {
            // The default tumble ignores velocity: it spins 500 degrees per second about y and 200
            // about z.
            transform.localRotation = Quaternion.Euler(0.0f, m_fFlightTime * 500.0f, m_fFlightTime * 200.0f);
        }
    }
}
