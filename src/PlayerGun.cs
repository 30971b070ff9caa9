/*
 * Drives a rapid-fire player gun: an outside caller passes trigger state and a target point
 * through UpdateFiring. LateUpdate then aims the barrel, refills ammo while idle and fires hitscan
 * shots whenever the shot timer runs out. Update lets the shared cooldown recharge and clears
 * overheat once it is full. Each shot raycasts toward the target, damages the hit object or
 * launches a beam projectile, plays impact particles, spends one round and one cooldown charge,
 * and then picks the next interval from the ammo left: normal, slowed or overheated. Audio moves
 * through warm-up, loop, tail and overheat states, which SwitchState records and GunAudio applies.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class PlayerGun : MonoBehaviour
{
    /// <summary>
    /// Fraction of capacity that can be spent before overheating. With the default 0.5 and 100
    /// rounds, m_iOverheatAmmoCapacity becomes 50, and any shot that leaves 50 or fewer rounds
    /// overheats the gun.
    /// </summary>
    public float m_OverheatThreshold = 0.5f;
    public AttackDef AttackDefinition;
    /// <summary>
    /// Shot interval that the looping clip matches at its preset pitch. Pitch is this value divided
    /// by the actual interval, so 1/15 s against a 0.05 s interval gives 1.33 times the preset
    /// pitch.
    /// </summary>
    public float m_fTimePerShotInLoopingSound = 1.0f/15.0f;
    public MuzzleFlash m_MuzzleFlash;
    public PTPointLight m_MuzzleFlashLight;
    public GameObject m_ImpactEffectPrefab;
    public BulletDef m_TracerBulletDef;
    public AudioClip WarmUpSound;
    public AudioClip LoopingSound;
    public AudioClip EndSound;
    public AudioClip OverheatSound;
    public AudioClip OverheatLoop;
    public float m_fAudioVolume = 0.6f;

    [SerializeField]
    float m_SlowdownThreshold = 0.5f;
    [SerializeField]
    float m_OverheatReloadModifier = 4.0f;
    [SerializeField]
    GameObject m_BeamPrefab;
    [SerializeField]
    GameObject m_MuzzleEndMarker;
    [SerializeField]
    GunBarrelHeatGlow m_HeatGlow;

    private GunAudioState m_currentAudioState;
    private GunAudioState m_prevAudioState;
    private GameObject		m_continuousBeam;
    private AudioSource     m_AudioSrc;
    private bool			m_bFiring;
    private Vector3			m_vTargetPos;
    /// <summary>
    /// Seconds between shots at the normal rate, taken from the item's attack rate in milliseconds.
    /// </summary>
    private float			m_fTimePerShot			    = 1.0f/15.0f;
    private float			m_fTimePerShotReloaded		= 1.0f/15.0f;
    /// <summary>
    /// Reload interval used while overheated.
    /// </summary>
    private float			m_fTimePerShotReloadedOverheat = 1.0f/30.0f;
    /// <summary>
    /// Counts down by frame time while firing. A shot fires when it reaches zero, and the chosen
    /// interval is added back, so leftover time carries into the next shot.
    /// </summary>
    private float           m_fTimeToNextShot;
    /// <summary>
    /// Muzzle flash strength: set to 1 on each shot and faded out in LateUpdate.
    /// </summary>
    private float			m_fFlash;
    private float           m_fReloadTimer;
    private float			m_fAudioPitch;
    private float			m_fWarmUpSoundTimer;

    private int				m_iAmmoCapacity				= 100;
    private int				m_iAmmo						= 100;
    /// <summary>
    /// Ammo level at or below which a shot triggers overheat.
    /// </summary>
    private int				m_iOverheatAmmoCapacity		= 100;
    /// <summary>
    /// Ammo level below which the fire rate slows.
    /// </summary>
    private int				m_iSlowdownAmmoCapacity		= 100;
    /// <summary>
    /// Shots left until the next tracer. It is zeroed whenever the trigger is up, so the first shot
    /// of a burst fires a tracer.
    /// </summary>
    private int				m_shotsUntilTracer;
    private int				m_shotsPerTracer			= 2;
    
    protected float			m_fPresetAudioPitch = 1.0f;
    private PlayerShotRaycaster m_ShotRaycaster         = new PlayerShotRaycaster();
    private PlayerCooldown m_CoolDown                   = new PlayerCooldown();
    private Quaternion      m_qPrevWorldRot;
    /// <summary>
    /// Threshold that LateUpdate compares the reload timer against. Each shot switches it between
    /// the normal and the overheated reload interval.
    /// </summary>
    private float m_fReloadShotTime                     = 1;

    private const float c_fTrackingSpeed                = 10.0f;
    private const float c_fRecenterSpeed                = 4.0f;
    private const float c_fOutOfAmmoFireRateScale				= 2.5f;

    /// <summary>
    /// Set by a shot that drops ammo to the overheat level. It stops a new burst from starting
    /// until Update sees the cooldown fully recharged.
    /// </summary>
    private bool m_bIsOverheated;
    /// <summary>
    /// Particle systems on the shared impact instance; every one of them is replayed on each hit.
    /// </summary>
    private List<ParticleSystem> m_ImpactEffectParticles = new List<ParticleSystem>();
    private GameObject m_ImpactEffectInstance   = null;
    protected float m_tvOSTimePerShotReloadScaler = 0.75f;
    protected float m_tvOSCapacityScaler = 1.50f;

    Player m_player;

	public PlayerCooldown GetCooldown()
	{
		return m_CoolDown;
	}

	public bool IsRecharging()
	{
		return m_CoolDown.GetNumCharges() < m_CoolDown.GetMaxCharges();
	}
		
	public bool IsFiring()
	{
		return m_bFiring;
	}

    public bool IsOverheated()
    {
        return m_bIsOverheated;
    }

    /// <summary>
    /// On the player, registers this gun as the player's small gun. On an opponent outside the
    /// front end, it hands the NPC weapon the heat glow and impact prefab, then disables this
    /// component so its own Update and LateUpdate stop running.
    /// </summary>
    public void OnAttach( WeaponWargearAttachData attachData )
    {
        GameObject player = attachData.KnightRoot;
        if( attachData.KnightInstance == KnightInstance.Player )
        {
            Player playerBase = player.GetComponent<Player>();
            if( playerBase != null )
            {
                playerBase.m_SmallGun = this;
            }
        }
        else if( attachData.KnightInstance == KnightInstance.Opponent && FrontEnd.GetInstance() == null )
        {
			NPCWeapon npcWeapon = GetComponent<NPCWeapon>();
            NPCKnight npcBase = player.GetComponent<NPCKnight>();
            if( npcBase != null && npcWeapon != null )
            {
				npcBase.SetNPCWeapon(npcWeapon, EBHWeaponType.Secondary,
					null, m_HeatGlow, null, m_ImpactEffectPrefab);
				enabled = false;
            }
        }
    }
	
	void Start()
	{
        m_player = Game.GetInstance().GetPlayer();

        if( m_ImpactEffectPrefab != null )
        {
            // A single impact instance is created here and moved to each hit, rather than one
            // being spawned per shot.
            m_ImpactEffectInstance = Instantiate(m_ImpactEffectPrefab) as GameObject;

            if( m_ImpactEffectInstance != null )
            {
                m_ImpactEffectInstance.name = "PlayerGun Impact FX";

                ParticleSystem particleSystm = m_ImpactEffectInstance.GetComponent<ParticleSystem>();
                if( particleSystm != null )
                {
                    m_ImpactEffectParticles.Add(particleSystm);
                }
                
                // find all the other systems in the children
                for (int i = 0; i < m_ImpactEffectInstance.transform.childCount; i++)
                {
                    // Only direct children of the instance are checked, so particle systems nested
                    // deeper are not collected.
                    particleSystm = m_ImpactEffectInstance.transform.GetChild(i).GetComponent<ParticleSystem>();
					if (particleSystm != null)
					{
                        m_ImpactEffectParticles.Add(particleSystm);
                    }
                }
            }
        }

        m_MuzzleFlashLight.enabled = false;
		m_AudioSrc = GetComponent<AudioSource>();
		if(m_AudioSrc != null)
		{
			// The inspector pitch becomes the base value that the firing rate scales.
			m_fPresetAudioPitch = m_AudioSrc.pitch;
			m_AudioSrc.volume = m_fAudioVolume;
		}

		// If no gun is equipped, the field defaults stay in force: 100 rounds and 15 shots a
		// second.
		InventoryItem item = GameData.GetInstance().GetActiveKnightState().GetEquippedItem( ItemSlot.Weapon_Gun );
        if (item != null)
        {
            m_iAmmoCapacity = (int)item.GetStats().m_fWeaponCapacity;
            if(ShouldTweakWeaponValueOnTvos())
            {
                m_iAmmoCapacity = (int) (m_iAmmoCapacity * m_tvOSCapacityScaler);
            }
            m_iAmmo = m_iAmmoCapacity;
            // Item rates are in milliseconds, so an attack rate of 50 gives 0.05 s per shot, or 20
            // shots a second.
            m_fTimePerShot = item.GetStats().m_fAttackRate / 1000.0f;
            m_fTimePerShotReloaded = item.GetStats().m_fReloadRate / 1000.0f;
            if(ShouldTweakWeaponValueOnTvos())
            {
                m_fTimePerShotReloaded = m_fTimePerShotReloaded * m_tvOSTimePerShotReloadScaler;
            }
            m_fTimePerShotReloadedOverheat = m_fTimePerShotReloaded * m_OverheatReloadModifier;
            // Truncated to int and held to at least 1, so even a tiny capacity still has an
            // overheat level. 100 rounds at threshold 0.5 gives 50.
            m_iOverheatAmmoCapacity = Mathf.Max((int)(m_iAmmoCapacity * (1.0f - m_OverheatThreshold)), 1);
            // This value has no floor, so a small capacity can yield 0, and then the slowdown
            // branch, which needs ammo below it, never applies.
            m_iSlowdownAmmoCapacity = (int)(m_iAmmoCapacity * (1.0f - m_SlowdownThreshold));
            m_fReloadShotTime = m_fTimePerShotReloaded;
        }

        // The cooldown gets the same capacity and reload interval, plus both thresholds expressed
        // as remaining fractions.
        m_CoolDown.Init(m_iAmmoCapacity, m_fTimePerShotReloaded, 1, 1 - m_OverheatThreshold, 1 - m_SlowdownThreshold);

        if( m_MuzzleFlash != null)
            m_MuzzleFlash.Init();
    }

    /// <summary>
    /// Returns false, so the tvOS scalers in Start are not applied.
    /// </summary>
    bool ShouldTweakWeaponValueOnTvos()
    {
        return false;
    }

    void Update ()
    {
        // Recharge is requested only while the trigger is up, and the overheated flag is passed
        // along with it.
        m_CoolDown.Process(Time.deltaTime, !m_bFiring, m_bIsOverheated);

        // Overheat lasts until every charge is back; only then can UpdateFiring start a new burst.
        // The audio reset and the ready sound run only if the overheat loop is still the current
        // audio state.
        if (m_bIsOverheated && IsRecharging() == false)
        {
            if (m_currentAudioState == GunAudioState.Overheat)
            {
                m_AudioSrc.Stop();
                m_AudioSrc.loop = false;
                SwitchState(GunAudioState.Idle);
                PTAudio.GetInstance().Play( "Player_SecondaryReady", transform.position, false );
            }
            m_bIsOverheated = false;
        }
    }

    void LateUpdate ()
	{
        float fTimeStep = Time.deltaTime;
        UpdateGunTracking( fTimeStep );
        if (!m_bFiring)
        {
            m_fReloadTimer += fTimeStep;

            // Once the timer passes m_fReloadShotTime, each loop step adds one round, capped at
            // capacity, and removes one normal reload interval. At 1/15 s per round, a 0.2 s pause
            // refills about three rounds.
            while (m_fReloadTimer > m_fReloadShotTime)
            {
                m_fReloadTimer -= m_fTimePerShotReloaded;
                m_iAmmo = Mathf.Min(m_iAmmo + 1, m_iAmmoCapacity);
            }
        }
        else
        {
            // Holding the trigger discards partial reload progress, so refilling starts from zero
            // after release.
            m_fReloadTimer = 0;
        }
        
        UpdateFiringInternal(fTimeStep);

        // The flash decays at 7.5 per second, so a full flash lasts about 0.13 s. Checking enabled
        // as well lets one more frame switch the light off after the value drops to zero.
        if (m_fFlash > 0 || m_MuzzleFlashLight.enabled)
        {
            m_MuzzleFlashLight.enabled = m_fFlash > 0;
            m_MuzzleFlashLight.LightData.fIntensity = m_fFlash * 2.0f;
            m_fFlash -= Time.deltaTime * 7.5f;
        }
    }

    void UpdateGunTracking(float fTimeStep)
    {
        if (m_bFiring)
        {
            Quaternion qTargetRot = Quaternion.identity;
            Vector3 dir = m_vTargetPos - transform.position;
            qTargetRot = Quaternion.LookRotation( dir );
            
            // At 60 fps the alpha is about 0.17, so the barrel covers a sixth of the remaining
            // angle to the target each frame.
            float fAlpha = Mathf.Clamp( fTimeStep * c_fTrackingSpeed, 0.0f, 1.0f );
            m_qPrevWorldRot = transform.rotation;
            transform.rotation = Quaternion.Slerp( m_qPrevWorldRot, qTargetRot, fAlpha );
        }
        else
        {
            // return to default local rot
            Quaternion qDefaultRot = Quaternion.identity;

            float fAlpha = Mathf.Clamp( fTimeStep * c_fRecenterSpeed, 0.0f, 1.0f );
            // Recentring works in local space, so the gun eases back to its mount's orientation at
            // 4 per second.
            transform.localRotation = Quaternion.Slerp(transform.localRotation, qDefaultRot, fAlpha );
            m_qPrevWorldRot = transform.rotation;
        }
    }

    void UpdateFiringInternal( float fTimeStep )
    {
        if( m_bFiring )
        {
            // The ray runs from the gun toward the target point, not along the barrel's current
            // facing.
            Ray ray = new Ray(transform.position, m_vTargetPos - transform.position);
            m_fTimeToNextShot -= Time.deltaTime;
            if (m_fTimeToNextShot <= 0.0f)
            {
                // fire!
                if (m_HeatGlow != null)
                {
                    m_HeatGlow.Trigger();
                }
                // Starting from 0, the first shot drops the count to -1 and fires a tracer, which
                // resets it to 2. After that, every second shot fires a tracer.
                m_shotsUntilTracer--;
                if (m_TracerBulletDef != null && m_shotsUntilTracer <= 0)
                {
                    BulletManager.GetInstance().Launch( m_TracerBulletDef, transform.position, m_vTargetPos, m_player, 0, false, FactionType.DarkAngel );
                    m_shotsUntilTracer = m_shotsPerTracer;
                }
                // Warm-up plays once. Its countdown shrinks only on frames that fire a shot, and
                // when it runs out the loop takes over. Without a warm-up clip, the loop starts at
                // once.
                if (m_currentAudioState != GunAudioState.Loop)
                {
                    if (WarmUpSound != null)
                    {
                        if (m_currentAudioState != GunAudioState.WarmUp)
                        {
                            SwitchState(GunAudioState.WarmUp);

                            GunAudio();
                            m_fWarmUpSoundTimer = WarmUpSound.length;
                        }
                        else if (m_fWarmUpSoundTimer >= 0)
                        {
                            m_fWarmUpSoundTimer -= fTimeStep;
                        }
                        else
                        {
                            SwitchState(GunAudioState.Loop);

                            GunAudio();
                        }
                    }
                    else
                    {
                        SwitchState(GunAudioState.Loop);
                        GunAudio();
                    }
                }

                RaycastHit raycastHit = new RaycastHit();
                AttackableObject hitObj = null;
                // A valid hit damages the hit object only when no beam prefab is set. With a beam
                // prefab, a projectile goes toward the hit point instead, and it is launched even
                // on a miss.
                bool bValidHit = m_ShotRaycaster.Fire( AttackDefinition, ray, ref raycastHit, ref hitObj );
                if (bValidHit)
                {
                    if (m_BeamPrefab != null)
                    {
                        FireBeam(raycastHit.point);
                    }
                    else if (hitObj != null)
                    {
                        AttackInfo attackInfo = m_ShotRaycaster.m_AttackInfo;
                        attackInfo.SourceFaction = FactionType.DarkAngel;
                        hitObj.OnAttacked(attackInfo);
                    }
                    SpawnImpactEffect(raycastHit.point, raycastHit.normal, raycastHit.collider);
                }
                else if (m_BeamPrefab != null)
                {
                    FireBeam(raycastHit.point);
                }
                
                if (m_MuzzleFlash != null)
                    m_MuzzleFlash.Play();

                m_iAmmo = Mathf.Max(0, m_iAmmo - 1);
                m_CoolDown.ConsumeCharges( 1 );

                float fTimePerShot = 0;
                // This test runs first, so overheat wins when both levels are reached; with the
                // default thresholds both are 50 and the slowdown branch never runs. The branch
                // leaves fTimePerShot at 0, so the shot timer is not pushed back, and it records
                // an overheat analytics event on every such shot.
                if (m_iAmmo <= m_iOverheatAmmoCapacity)
                {
                    m_CoolDown.SetCooldownTime(m_fTimePerShotReloadedOverheat);
                    m_fReloadShotTime = m_fTimePerShotReloadedOverheat;
                    m_bIsOverheated = true;

                    Analytics analytics = Analytics.GetCastedInstance();
                    analytics.GetStatsTracker().OnOverheat();
                    analytics.RecordEvent_Overheat();
                }
                else if (m_iAmmo < m_iSlowdownAmmoCapacity)
                {
                    // At 0.05 s per shot, the slowed interval is 0.125 s, and pitch eases toward
                    // (1/15)/0.125, about 0.53 times the preset pitch.
                    fTimePerShot = m_fTimePerShot * c_fOutOfAmmoFireRateScale;
                    float fTargetPitch = (m_fTimePerShotInLoopingSound / fTimePerShot) * m_fPresetAudioPitch;
                    m_fAudioPitch = Mathf.Lerp(m_fAudioPitch, fTargetPitch, fTimeStep * 20);
                }
                else
                {
                    m_CoolDown.SetCooldownTime(m_fTimePerShotReloaded);
                    m_fReloadShotTime = m_fTimePerShotReloaded;

                    fTimePerShot = m_fTimePerShot;
                    m_fAudioPitch = (m_fTimePerShotInLoopingSound / fTimePerShot) * m_fPresetAudioPitch;
                }
                // Adding rather than assigning keeps any overshoot from this frame, so the average
                // rate holds steady despite uneven frames.
                m_fTimeToNextShot += fTimePerShot;

                m_AudioSrc.pitch = m_fAudioPitch;

                Game.GetInstance().GetCameraManager().TriggerWobble();
                m_fFlash = 1;
            }
        }
        else
        {
            m_shotsUntilTracer = 0;
            if (m_continuousBeam != null)
            {
                m_continuousBeam.GetComponent<ProjectileLaser>().StopFiring();
                m_continuousBeam = null;
            }
        }
    }

    /// <summary>
    /// Called by the owner with the trigger state and aim point. Firing starts only when the gun is
    /// not overheated, with the first shot 0.1 s later. Releasing the trigger always stops firing
    /// and plays either the overheat loop or the tail sound.
    /// </summary>
    public void UpdateFiring( bool bFiring, Vector3 vTarget )
    {
        m_vTargetPos = vTarget;
        if (bFiring != m_bFiring)
        {
            if (bFiring && !m_bIsOverheated)
            {
                //startFiring
                m_bFiring = bFiring; 
                m_fTimeToNextShot = 0.1f;
                
                SwitchState(GunAudioState.Idle);
            }
            else if (!bFiring)
            {
                m_bFiring = bFiring;
                if (m_bIsOverheated)
                {
                    SwitchState(GunAudioState.Overheat);
                    GunAudio();
                }
                else if (m_currentAudioState == GunAudioState.Loop || m_currentAudioState == GunAudioState.WarmUp)
                {
                    SwitchState(GunAudioState.Tail);
                    GunAudio();
                }

                // Graviton attacks use a continuous muzzle flash, which has to be stopped
                // explicitly on release.
                if (AttackDefinition.Type == AttackType.Graviton)
                {
                    ((ContinuousMuzzleFlash)m_MuzzleFlash).Stop();
                }
            }
            
        }
    }

    /// <summary>
    /// Stays 0 at a quarter full or more, then rises to 1 at empty; 10% ammo gives 1 - 0.4 = 0.6.
    /// </summary>
    public float GetLowAmmoWarningValue()
    {
        float fPercentFull = (float)m_iAmmo / (float)m_iAmmoCapacity;
        return 1 - Mathf.Clamp01(fPercentFull * 4.0f);
    }
    
    public int GetAmmo()
    {
        return m_iAmmo;
    }

    public float GetAmmoPercentage()
    {
        float retVal = (float)m_iAmmo / (float)m_iAmmoCapacity;
		return retVal;
    }

    public float GetOverHeatAmmoCapacity()
    {
        return m_iOverheatAmmoCapacity;
    }

    /// <summary>
    /// Keeps the state being left in m_prevAudioState before storing the new one.
    /// </summary>
    private void SwitchState(GunAudioState newState)
    {
        if (m_prevAudioState != m_currentAudioState)
        {
            m_prevAudioState = m_currentAudioState;
        }

        m_currentAudioState = newState;
    }

    /// <summary>
    /// Tail switches to Idle before the clip plays, so the end sound plays out while the state
    /// already reads Idle.
    /// </summary>
    private void GunAudio()
    {
        switch (m_currentAudioState)
        {
            case GunAudioState.WarmUp:
                m_AudioSrc.clip = WarmUpSound;
                m_AudioSrc.loop = false;
                break;
            case GunAudioState.Loop:
                m_AudioSrc.clip = LoopingSound;
                m_AudioSrc.loop = true;
                break;
            case GunAudioState.Tail:
                m_AudioSrc.clip = EndSound;
                m_AudioSrc.loop = false;

                SwitchState(GunAudioState.Idle);
                break;
            case GunAudioState.Overheat:
                m_AudioSrc.clip = OverheatLoop;
                m_AudioSrc.loop = true;
                break;
        }

        m_AudioSrc.Play();
    }
    
    private void SpawnImpactEffect(Vector3 vPos, Vector3 vNormal, Collider col)
    {
        if (m_ImpactEffectInstance != null)
        {
            // Lifted 5 cm along the surface normal so the effect sits just off the surface.
            m_ImpactEffectInstance.transform.position = vPos + (vNormal * 0.05f);

            for (int i=0; i<m_ImpactEffectParticles.Count; ++i)
            {
                m_ImpactEffectParticles[i].Play();
            }

            // Decals are spawned only for non-Graviton attacks that hit a collider on the default
            // layer.
            if (AttackDefinition.Type != AttackType.Graviton
                && col != null
                && col.gameObject.layer == LayerHelper.GetDefaultLayer())
            {
                DecalManager.SpawnDecal("TestDecal", vPos, vNormal, col);
            }
        }
    }

    private void FireBeam(Vector3 targetPos)
    {
        Player player = Game.GetInstance().GetPlayer();
        // Graviton reuses one pooled beam, relaunched on every shot; UpdateFiringInternal stops
        // and clears it when firing ends.
        if (this.AttackDefinition.Type == AttackType.Graviton)
        {
            if (m_continuousBeam == null)
            {
                m_continuousBeam = PTPoolManager.AllocFromPool(m_BeamPrefab, PTPoolManager.EObjectType.Projectile);
            }

            m_continuousBeam.GetComponent<Projectile>().Launch(m_MuzzleEndMarker.transform.position, targetPos, Vector3.zero, player, Vector3.zero, FactionType.DarkAngel);
        }
        else
        {
            // Other attack types take a new pooled projectile for each shot.
            GameObject bullet = PTPoolManager.AllocFromPool(m_BeamPrefab, PTPoolManager.EObjectType.Projectile);
            bullet.GetComponent<Projectile>().Launch(m_MuzzleEndMarker.transform.position, targetPos, Vector3.zero, player, Vector3.zero, FactionType.DarkAngel);
        }
    }

    public void OnEnterPause()
    {
        m_AudioSrc.Pause();
    }
}
