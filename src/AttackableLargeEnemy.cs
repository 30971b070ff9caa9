/*
 * Runs a large waypoint-following enemy through four states: active, locked in a scripted melee
 * with the player, jumping to the next waypoint, and dying. Waypoint commands reaching
 * ProcessCommand arm melee or start a jump. Update drives the current state each frame, showing a
 * HUD melee indicator and switching to Melee once the player reports this enemy as its melee
 * opponent. EndMelee hands control back, or runs OnKilled if HP is gone; OnKilled picks the death
 * presentation (animation, explosion or dissolve) that Update_Dying plays out before despawning.
 * Init undoes the death changes so a pooled instance can be reused.
 */
using UnityEngine;

[SelectionBase]
public class AttackableLargeEnemy : AttackableWaypointNPC
{
    public NPCWeapon	m_PrimaryWeapon;
    public GameObject	m_MeleeIndicatorAttach;
    public GameObject	m_ExplosionPrefab;	

    /// <summary>
    /// Only applies to deaths outside melee; Update_Dying then waits for the death animation on
    /// layer 0 to finish before spawning the explosion.
    /// </summary>
    public bool			m_ExplodeAfterDeathAnim; 
    /// <summary>
    /// Chooses, for a death during melee, between an immediate explosion and a dissolve.
    /// </summary>
    public bool         m_ExplodeAfterMeleeDeath; 
    /// <summary>
    /// When set, explosions and the death decal are placed at the ground below this transform (see
    /// GetExplosionPos) rather than at GetPosition.
    /// </summary>
    public Transform    m_ExplosionTransform;

    public string		m_DeathDecal = string.Empty;
    public ParticleSystem[]     m_SmokeParticles;
    public GameObject[]         m_HideObjectsOnDeath;

    private const float	c_fTurnRate							= 150.0f;	// Degrees.

    private const float	c_fJumpAnimStartT					= 0.18f;	// Anim playback position at which player will have fully jumped.
    private const float	c_fJumpAnimEndT						= 0.65f;	// Anim playback position at which player can start being controlled again.

    private Animator	m_Animator;
    private MeleeEnemy	m_MeleeEnemy;
    private BehaviourHandlerWaypointMovement m_MovementBehaviour;
    private HUDThreatIndicator	m_MeleeIndicator;
    private GameObject  m_Hips;

    /// <summary>
    /// Counts down from 1 to 0 in single player before a forced melee starts, so the indicator
    /// shows for one second first. It is also passed to the indicator every frame; only Init resets
    /// it.
    /// </summary>
    private float m_fMeleeIndicatorTimer = 1.0f;

    private enum EState
    {
        Active,
        Melee,
        Dying,
        Jumping,
    }
    private EState	    m_eState;
    private float	    m_fDeathTimer;

    /// <summary>
    /// Set by melee waypoint commands; while false no indicator is allocated and an existing one is
    /// withdrawn in Update.
    /// </summary>
    private bool		m_bMeleeAllowed;
    private bool		m_isJoustingMelee;
    /// <summary>
    /// Makes Update start the melee itself instead of waiting for the player to respond to the
    /// indicator; cleared once BeginMelee is called.
    /// </summary>
    private bool 		m_bForceMelee;
    /// <summary>
    /// Set by OnKilled and consumed by Update_Dying, which spawns the explosion once and then
    /// clears it.
    /// </summary>
    private bool        m_explodeOnDeathAnimCompleted;
    /// <summary>
    /// Tracks whether the dissolve turned colliders off, so Init only re-enables them when needed.
    /// </summary>
    private bool        m_disabledColliders;
    /// <summary>
    /// Chosen in OnKilled; when set, Update_Dying fades the materials out over the death timer
    /// instead of despawning at once.
    /// </summary>
    private bool        m_bDissolveOnDeath;

    private Vector3		m_vJumpSrc;
    private Vector3		m_vJumpDst;
    private float		m_fJumpTimer;
    /// <summary>
    /// Scales the jump's time step: with the timer starting at 1.0 and a scale of 0.75, a jump
    /// takes about 1.33 seconds.
    /// </summary>
    private float       m_fJumpSpeedScale;

    public delegate void OnForceMeleeStart ();
    public OnForceMeleeStart OnMeleeForceStart = null;

    public override AttackableLockType BaseType { get { return AttackableLockType.LargeUnit; } }

    protected override void Init (bool forceReinitMaterials = false)
    {
        // Call base.
        base.Init (forceReinitMaterials);

        // Initialise state.
        m_eState = EState.Active;

        // Find melee controller.
        m_MeleeEnemy = GetComponent< MeleeEnemy > ();
        // Melee and force flags are cleared on every Init so a reused pooled instance does not
        // carry an armed melee into its next life.
        m_bMeleeAllowed = false;
        m_bForceMelee = false;

        m_fMeleeIndicatorTimer = 1.0f;

        if (m_MeleeEnemy != null) {
            m_MeleeEnemy.Init();
        }
		
		// Find the movement behaviour
        m_MovementBehaviour = GetComponent< BehaviourHandlerWaypointMovement > ();
        // OnKilled disables this behaviour, so it has to be re-enabled here for reuse.
        m_MovementBehaviour.enabled = true;

        // Ditto for the attack behaviour.
        BehaviourHandlerAttack atkBehaviour = GetComponent< BehaviourHandlerAttack > ();
        if (null != atkBehaviour)
        {
            atkBehaviour.enabled = true;
        }

        // Get hips - if this exists then it needs special melee handling.
        m_Hips = SceneUtil.FindChildGameObjectRecursive (gameObject, "Hips");

        // Re-enable colliders if they got disabled
        if (this.m_disabledColliders)
        {
            this.m_disabledColliders = false;
            this.SetColliderEnabledRecursively(this.transform, true);
        }

        // Restores the smoke and the objects that OnKilled stopped and hid.
        this.SetSmokeState(true);
        this.HideObjectsOnDeath(false);

        // Clear the death behaviour chosen by the previous death.
        this.m_bDissolveOnDeath = false;
}

    public override void OnSpawn (Spawner sp)
    {
        // Call base.
        base.OnSpawn (sp);

        // Init anim member.
        m_Animator = GetComponent< Animator > ();
        // The animator is fetched here rather than in Init; Prepare_Jump, Update_Dying and
        // OnKilled all rely on it being set.
        m_Animator.enabled = true;
    }

    public override void OnReturnToPool()
    {
        // Call base.
        base.OnReturnToPool();
    }

    public override void ProcessCommand (WaypointCommand wpComm)
    {
        // Call base
        base.ProcessCommand (wpComm);

        // Check for melee commands
        if (wpComm.eWaypointCommand == EWPCommand.Melee)
        {
            EWPCommandMelee	eMeleeComm = (EWPCommandMelee) wpComm.fCommandParam;

            // Check whether we should be switching to a new melee def.
            MeleeDef	newMeleeDef = wpComm.oCommandObjParam as MeleeDef;
            // The melee definition is not swapped while a melee is running, so the fight in
            // progress keeps its definition.
            if (newMeleeDef != null && m_eState != EState.Melee)
            {
                m_MeleeEnemy.SetMeleeDef (newMeleeDef);
            }

            // Update confined space flag.
            if (eMeleeComm != EWPCommandMelee.Disable)
            {
                // Every melee command except Disable updates the confined-space flag from
                // bCommandObjParam.
                m_MeleeEnemy.SetConfinedSpace (wpComm.bCommandObjParam);
            }

            // Store initiate flag.
            if (eMeleeComm == EWPCommandMelee.Enable)
            {
                // The three Enable variants differ only in the camera index requested from the
                // melee controller: 0, 1 or 2.
                m_bMeleeAllowed = true;
                m_MeleeEnemy.SetRequestedCameraIdx(0);
            }
            if (eMeleeComm == EWPCommandMelee.Enable_CamB)
            {
                m_bMeleeAllowed = true;
                m_MeleeEnemy.SetRequestedCameraIdx(1);
            }
            if (eMeleeComm == EWPCommandMelee.Enable_CamC)
            {
                m_bMeleeAllowed = true;
                m_MeleeEnemy.SetRequestedCameraIdx(2);
            }
            if (eMeleeComm == EWPCommandMelee.Disable)
            {
                m_bMeleeAllowed = false;
            }
            // ForceInitiate arms melee and also makes Update begin it without waiting for the
            // player.
            if (eMeleeComm == EWPCommandMelee.ForceInitiate)
            {
                m_bMeleeAllowed = true;
                m_bForceMelee 	= true;
            }

            // Store jousting flag.
            m_isJoustingMelee = wpComm.bCommandObjParam2;
        }
        if (wpComm.eWaypointCommand == EWPCommand.Jump)
        {
            Prepare_Jump (wpComm);
        }
    }

    protected override void Update ()
    {
        // Call base.
        float	fTimeStep = Time.deltaTime;
        base.Update ();

        switch (m_eState)
        {
        case EState.Active:
        {
            // If we can melee, do so (unless already meleeing).
            if (m_MeleeEnemy != null && m_MeleeIndicator == null && m_bMeleeAllowed && IsInMelee () == false && !m_isJoustingMelee)
            {
                ReleaseMeleeIndicator();
                m_MeleeIndicator = Game.GetInstance().GetHUD().AllocMeleeIndicator ();
                m_MeleeIndicator.OnMeleeIndicatorStart (this, m_MeleeEnemy);
            }

            // Check for melee state to end our process.
            if (m_MeleeIndicator != null || m_bForceMelee)
            {
                Player		oPlayer = Game.GetInstance ().GetPlayer();

                // Force the melee directly if we're hitting bots.
                if (m_bForceMelee)
                {
                    // In multiplayer a forced melee starts the same frame, passing BeginMelee the
                    // result of comparing this knight's fury with the player's; in single player
                    // it waits for the indicator timer and always passes true and false.
                    if(GameData.GetInstance().IsMultiplayerActive())
                    {
                        m_bForceMelee = false;

                        if (this.OnMeleeForceStart != null)
                        {
                            this.OnMeleeForceStart.Invoke();
                        }

                        NPCKnight knight = this as NPCKnight;
                        bool playerAppearsBigger = (knight.GetFuryPercentage() > oPlayer.GetFuryPercentage());
                        oPlayer.BeginMelee (this, m_MeleeEnemy, playerAppearsBigger, m_isJoustingMelee);
                    }
                    else
                    {
                        // Hack: Give the indicator a little grace time before we actually start eating away at the player's hp.
                        m_fMeleeIndicatorTimer = Mathf.Max(0, m_fMeleeIndicatorTimer - Time.deltaTime);
                        if(m_fMeleeIndicatorTimer <= 0)
                        {
                            m_bForceMelee 	= false;
                
                            if (this.OnMeleeForceStart != null)
                            {
                                this.OnMeleeForceStart.Invoke();
                            }

                            oPlayer.BeginMelee (this, m_MeleeEnemy, true, false);
                        }
                    }
                }

                // Update position of melee indicator.
                if (m_MeleeIndicator != null)
                {
                    // The indicator follows the attach point and receives the remaining grace time
                    // each frame.
                    m_MeleeIndicator.UpdateState (m_MeleeIndicatorAttach.transform.position, m_fMeleeIndicatorTimer);
                }

                // Enter melee state.
                if (oPlayer.GetMeleeOpponent () == this)
                {
                    m_MovementBehaviour.enabled = false;
                    m_eState = EState.Melee;
                }
                else if (m_bMeleeAllowed == false)
                {
                    // Melee was disabled by a waypoint command before the player engaged, so the
                    // threat is withdrawn and the indicator dropped; the next frame may allocate a
                    // new one if melee is re-enabled.
                    m_MeleeIndicator.OnThreatEnded ();
                    m_MeleeIndicator = null;
                }
            }

        } break;

	    case EState.Melee:
		    break;

	    case EState.Dying:
		    Update_Dying (fTimeStep);
		    break;
		
	    case EState.Jumping:
		    Update_Jumping ();
		    break;
		
        }
    }

    /// <summary>
    /// Called when a melee finishes. If HP is gone, OnKilled runs while the state is still Melee,
    /// so it takes the melee branch: no "Dead" trigger and the melee explosion rules.
    /// </summary>
    public void EndMelee ()
    {
        if (IsDead ())
            OnKilled (null);
        else
        {
            m_eState = EState.Active;
            m_MovementBehaviour.enabled = true;
        }
    }

    protected override void OnDisable ()
    {
        // Call base.
        ReleaseMeleeIndicator ();
        base.OnDisable ();
    }

    public void ReleaseMeleeIndicator ()
    {
        // Copied from Destroyable.OnRelease - surely melee indicators should just get cleaned up in general.
        if (m_MeleeIndicator != null)
        {
            m_MeleeIndicator.OnThreatEliminated ();
            m_MeleeIndicator = null;
        }
    }

    /// <summary>
    /// The death timer starts at 1.0 and drops by a quarter of the frame time, so it lasts four
    /// seconds once any death animation has finished. With no explosion prefab the enemy simply
    /// waits those four seconds. With a prefab and a dissolve it fades out over them. With a prefab
    /// and no dissolve the timer is zeroed, so the explosion (if flagged) spawns and the enemy
    /// despawns in the same frame.
    /// </summary>
    private void Update_Dying (float fTimeStep)
    {
        bool animStillPlaying = false;

        // When not waiting for the animation, animStillPlaying stays false and the timer runs from
        // the first Dying frame.
        if (m_ExplodeAfterDeathAnim)
        {
            if (m_Animator.IsInTransition(0))
            {
                animStillPlaying = true;
            }
            else if (m_Animator.GetCurrentAnimatorStateInfo(0).normalizedTime < 1.0f)
            {
                animStillPlaying = true;
            }
        }

        if (!animStillPlaying)
        {
            m_fDeathTimer -= Time.deltaTime * 0.25f;
            if (this.m_bDissolveOnDeath)
            {
                if (!this.m_disabledColliders)
                {
                    this.m_disabledColliders = true;
                    // Colliders are turned off once, at the start of the dissolve, across the
                    // whole child hierarchy.
                    this.SetColliderEnabledRecursively(this.transform, false);
                }

                this.m_Materials.UseInstancedMaterials();
                this.m_Materials.SetShaderVariant("_Dissolve");
                // The dissolve amount rises from 0 to 1 as the timer falls from 1 to 0.
                this.m_Materials.SetFloat("_DissolveAmount", 1 - this.m_fDeathTimer);
            }
            else
            {
                // Only when we explode at the end of the death do we stick around until the end.
                if (null != m_ExplosionPrefab)
                {
                    m_fDeathTimer = 0.0f;
                }
            }

            if (this.m_explodeOnDeathAnimCompleted)
            {
                // This comes after the timer is zeroed but before the despawn check below, so the
                // explosion still spawns in the frame the enemy despawns.
                GameObject oExplosion = PTPoolManager.AllocFromPool (m_ExplosionPrefab, PTPoolManager.EObjectType.FX);
                oExplosion.transform.position = this.GetExplosionPos();
                oExplosion.transform.localRotation = Quaternion.Euler (0.0f, transform.localRotation.eulerAngles.y, 0.0f);
                this.m_explodeOnDeathAnimCompleted = false;
            }
        }

        if (m_fDeathTimer <= 0.0f)
        {
            DespawnNow ();
        }
    }

    /// <summary>
    /// Depth-first walk that toggles the Collider on this transform and on every descendant.
    /// </summary>
    private void SetColliderEnabledRecursively(Transform t, bool toggle)
    {
        Collider myCollider = t.GetComponent<Collider>();
        if (myCollider != null)
        {
            myCollider.enabled = toggle;
        }

        for (int childIdx = 0; childIdx < t.childCount; childIdx++)
        {
            SetColliderEnabledRecursively(t.GetChild(childIdx), toggle);
        }
    }

    protected virtual void Prepare_Jump (WaypointCommand wpComm)
    {
        // A jump needs a waypoint after the last one passed; otherwise the command is ignored and
        // the state does not change.
        if (m_iLastWaypointPassed < (m_Spawner.GetWaypoints ().Count - 1))
        {
            m_eState = EState.Jumping;

            // Assume that current transform is at last waypoint.
            m_vJumpSrc = transform.position;

            // Determine jump end pos from current up-to-date path info.
            SpawnerPathSample	sample = m_Spawner.SampleAtWayPoint (m_iLastWaypointPassed + 1);
            // The path direction is flattened to XZ so the sideways offset below stays horizontal.
            sample.vDir.y = 0.0f;
            sample.vDir.Normalize();
            m_vJumpDst = sample.vPos;
            // Adds the spawn offset across the path: (dir.z, -dir.x) is the flattened direction
            // turned 90 degrees. For example, dir (0,0,1), m_vSpawnOfs.x 0.5 and half width 4 move
            // the landing point 2 units along +x.
            m_vJumpDst.x += m_vSpawnOfs.x * sample.vDir.z * sample.fHalfWidth;
            m_vJumpDst.z += m_vSpawnOfs.x * -sample.vDir.x * sample.fHalfWidth;

            // Init timer for jump sequence.
            m_fJumpTimer = 1.0f;
            m_fJumpSpeedScale = 0.75f;

            // Play full-body jump anim in another layer.
            m_Animator.SetTrigger ("Jump");
        }
    }

    /// <summary>
    /// Position only moves between 18% and 65% of the jump's elapsed fraction, mapped to 0..1 with
    /// a sine arc on top. For example, an elapsed fraction of 0.415 gives (0.415 - 0.18) / 0.47 =
    /// 0.5 and the full arc height. The arc peaks at 0.35 times the height difference, so a jump
    /// between points at the same height has no arc.
    /// </summary>
    private void Update_Jumping ()
    {
        float	fHeightOfs	= Mathf.Abs (m_vJumpSrc.y - m_vJumpDst.y) * 0.35f;
        float   fTimeStep   = Time.deltaTime * m_fJumpSpeedScale;

        // Decrement timer.
        m_fJumpTimer -= fTimeStep;

        // Compute position.
        float	fTimeUsed       = 1.0f - m_fJumpTimer;
        float   fTimeSinceAnimReady = fTimeUsed - c_fJumpAnimStartT;
        float   fTimeBetweenAnimStates = c_fJumpAnimEndT - c_fJumpAnimStartT;
        float   fNormalizedAnimTime = Mathf.Clamp (fTimeSinceAnimReady / fTimeBetweenAnimStates, 0.0f, 1.0f);

        Vector3 vCurPos = Vector3.Lerp (m_vJumpSrc, m_vJumpDst, fNormalizedAnimTime);
        vCurPos.y += Mathf.Sin (fNormalizedAnimTime * Mathf.PI) * fHeightOfs;

        transform.position = vCurPos;

        // Check for done.
        if (m_fJumpTimer <= 0.0f)
            m_eState = EState.Active;

        // Turn to face towards end.
        {
            // Compute direction to turn to.
            Vector3	vToTarget = (m_vJumpDst - m_vJumpSrc);
            vToTarget.y = 0.0f;
            vToTarget.Normalize();

            float	fAngle = PTMath.XZAngleBetweenVectors (transform.forward, vToTarget);
            // Angles past 45 degrees turn at the full rate; squaring keeps the sign and slows
            // small corrections. For example, 22.5 degrees gives 0.5, squared to 0.25, so 75 of
            // the 300 degrees per scaled second.
            float	fTurnDir = Mathf.Clamp (-fAngle / 45.0f, -1.0f, 1.0f);

            // Apply easing (parabolic).
            float	fTurnAmt = fTurnDir * Mathf.Abs (fTurnDir);

            // Convert to angle.
            float	fAngleDelta = 300.0f * fTurnAmt * fTimeStep;
            transform.Rotate (new Vector3 (0.0f, fAngleDelta, 0.0f));
        }
    }

    /// <summary>
    /// The explosion position, the melee checks and the "Dead" trigger all read the state before it
    /// becomes Dying at the end. GetPosition uses the hips only while in Melee, so this order
    /// matters.
    /// </summary>
    public override void OnKilled (AttackInfo atk)
    {
        // Call base.
        base.OnKilled (atk);

        // Release melee indicator
        ReleaseMeleeIndicator ();

        // Disable the movement and melee behaviours
        BehaviourHandlerWaypointMovement moveBehaviour = GetComponent< BehaviourHandlerWaypointMovement > ();
        BehaviourHandlerAttack atkBehaviour = GetComponent< BehaviourHandlerAttack > ();
        if (null != moveBehaviour)
        {
            moveBehaviour.enabled = false;
        }
        if (null != atkBehaviour)
        {
            atkBehaviour.enabled = false;
        }

        // Exploding?
        Vector3 vExplosionPos = GetExplosionPos();
        if (null != m_ExplosionPrefab)
        {
            // Outside melee: explode after the death animation if that is configured, otherwise
            // dissolve. During melee: explode at once or dissolve, depending on
            // m_ExplodeAfterMeleeDeath. With no prefab, neither happens.
            if (m_eState != EState.Melee)
            {
                if (m_ExplodeAfterDeathAnim)
                {
                    this.m_explodeOnDeathAnimCompleted = true;
                }
                else
                {
                    this.m_bDissolveOnDeath = true;
                }
            }
            else
            {
                if (this.m_ExplodeAfterMeleeDeath)
                {
                    GameObject oExplosion = PTPoolManager.AllocFromPool (m_ExplosionPrefab, PTPoolManager.EObjectType.FX);
                    oExplosion.transform.position = vExplosionPos;
                    oExplosion.transform.localRotation = Quaternion.Euler (0.0f, transform.localRotation.eulerAngles.y, 0.0f);
                }
                else
                {
                    this.m_bDissolveOnDeath = true;
                }
            }
        }

        // Spawn decal?
        if (m_DeathDecal != string.Empty)
        {
            Vector3 vDecalPos = vExplosionPos;
            vDecalPos.y += 1.0f;
            DecalManager.SpawnDecal (m_DeathDecal, vDecalPos, Vector3.up, 5.0f);
        }

        // Shake the screen.
        Game.GetInstance().GetCameraManager().TriggerSmallShake();

        // Melee death, or standard?
        if (m_eState != EState.Melee)
        {
            // A melee death plays no "Dead" trigger, leaving the pose to the melee sequence.
            m_Animator.SetTrigger ("Dead");
        }

        this.SetSmokeState(false);
        this.HideObjectsOnDeath(true);

        // Start the sequence.
        m_eState = EState.Dying;
        // Update_Dying counts this down; see the rates there.
        m_fDeathTimer = 1.0f;
    }

    private Vector3 GetExplosionPos()
    {
        Vector3 vExplosionPos = GetPosition();
        if (m_ExplosionTransform != null)
        {
            vExplosionPos = m_ExplosionTransform.position;

            // Casts from 1 unit above the explosion transform down 6 units against the default
            // layer only, so ground up to 5 units below is found. With no hit, the transform's own
            // position is used.
            Ray ray = new Ray(vExplosionPos + Vector3.up, -Vector3.up);
            RaycastHit raycastHit = new RaycastHit();
            if (Physics.Raycast (ray, out raycastHit, 6.0f, 1 << LayerHelper.GetDefaultLayer ()))
            {
                vExplosionPos = raycastHit.point;
            }
        }
        return vExplosionPos;
    }

    public override Vector3 GetPosition ()
    {
        // If we have our hips, no melee and have moved them north, north, north, you need to report a position based on where the hips are.
        if (this.m_eState != EState.Melee || null == m_Hips)
        {
            return transform.position;
        }

        Vector3	vPos = transform.position;
        vPos.x = m_Hips.transform.position.x;
        vPos.z = m_Hips.transform.position.z;

        return vPos;
    }

    protected override void OnAttacked_Internal (AttackInfo atk, bool bAllowHitFlash = true,
                                                 bool ResistancesAlreadyApplied = false, bool ignoreArmorBuff = false)
    {
        // Melee attack from the player?  Ignore damage, it should be a scripted kill at end of melee.
        if (m_eState == EState.Melee && atk.Slot != ItemSlot.Weapon_Melee)
        {
            // We don't let melee attacks have their resistances messed around with!  They are instakills in DCS2 so everything will die regardless,
            // but the damage log will look useful for us.
            ArmorDef.ApplyResistances(atk, this);
            // Clamp with the damage as its lower bound works as a minimum: damage becomes
            // min(damage, max(0, HP - 300)). For example, HP 1000 and damage 900 give 700, leaving
            // 300 HP; at HP 200 the damage becomes 0.
            atk.Damage = Mathf.Clamp(atk.Damage, atk.Damage, Mathf.Max(0, this.m_fCurrentHP - 300));

            // Call base.
            base.OnAttacked_Internal (atk, bAllowHitFlash, true, ignoreArmorBuff);
        }
        else
        {
            // Call base.
            base.OnAttacked_Internal (atk, bAllowHitFlash, false, false);
        }
    }

    public HUDThreatIndicator GetMeleeIndicator ()
    {
        return m_MeleeIndicator;
    }

    /// <summary>
    /// True while an indicator is out (a melee is threatened) or while in the Melee state.
    /// </summary>
    public bool IsInMeleeOrMeleeable()
    {
        if (m_MeleeIndicator != null)
            return true;

        if (m_eState == EState.Melee)
            return true;

        return false;
    }

    /// <summary>
    /// Tolerates a null array and null entries; Init passes true and OnKilled passes false.
    /// </summary>
    private void SetSmokeState(bool enabled)
    {
        if (this.m_SmokeParticles != null)
        {
            for (int i = 0; i < this.m_SmokeParticles.Length; i++)
            {
                ParticleSystem particle = this.m_SmokeParticles[i];
                if (particle != null)
                {
                    if (enabled)
                    {
                        particle.Play();
                    }
                    else
                    {
                        particle.Stop();
                    }
                }
            }
        }
    }

    // Called from animation event.
    public void ResetParticlesOnMeleeCameraCut()
    {
        // Smokey - get rid of him.
        if (this.m_SmokeParticles != null)
        {
            for (int i = 0; i < this.m_SmokeParticles.Length; i++)
            {
                ParticleSystem particle = this.m_SmokeParticles[i];
                if (particle != null)
                {
                    // Clear removes the particles already emitted without stopping the system, so
                    // emission carries on after the cut.
                    particle.Clear();
                }
            }
        }
    }

    /// <summary>
    /// Hidden means deactivated: true from OnKilled, false from Init.
    /// </summary>
    private void HideObjectsOnDeath(bool hidden)
    {
        if(this.m_HideObjectsOnDeath != null)
        {
            for(int i = 0; i < this.m_HideObjectsOnDeath.Length; i++)
            {
                GameObject obj = this.m_HideObjectsOnDeath[i];
                if(obj != null)
                {
                    obj.SetActive(!hidden);
                }
            }
        }
    }

    public bool IsInMelee()
    {
        return (m_eState == EState.Melee);
    }
}
