/*
 * Drives a gatling-style player cannon that fires a held burst as a stream of fixed-step simulated
 * shots, each spreading rays in a cone and dealing damage scaled to the bullets it stands for.
 * FireShot refills the burst and starts firing, Update_Internal steps the shots and audio every
 * frame, and firing stops through CancelFiring when the burst runs dry or input ends. A small
 * audio state machine, shared by BeginAiming, FireShot, DryFire and the update, picks the clip on
 * one AudioSource, using the previous state to choose start offsets. One impact-effect instance is
 * created in Init and moved to each hit.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class PlayerGatlingCannon : PlayerCannon
{
	[SerializeField]
	private float				m_targetConeAngle				= 6.5f;
	[SerializeField]
	private float				m_tracerLife					= 0.05f;
	[SerializeField]
	private float				m_tracerWidth					= 1.0f;
	[SerializeField]
	private	AttackDef			m_attackDefinition;
	[SerializeField]
	private AudioClip			m_AimingLoop;
	[SerializeField]
	private AudioClip			m_FireLoop;
	[SerializeField]
	private AudioClip			m_FireTail;
	[SerializeField]
	private	Mesh				m_tracerRenderMesh				= null;
	[SerializeField]
	private Material			m_tracerRenderMaterial			= null;
	[SerializeField]
	private GameObject			m_ImpactEffectPrefab;
	[SerializeField]
	private BulletDef			m_TracerBulletDef;
	[SerializeField]
	private GunGatlingSpin		m_BarrelSpinner;
	private PlayerShotRaycaster m_shotRaycaster					= new PlayerShotRaycaster();
	private RaycastHit			m_ValidHit						= new RaycastHit();



    private bool				m_isFiring						= false;
	private float				m_timeToNextShot				= 0.0f;
	/// <summary>
	/// Burst length in seconds, used in Init with the item's attack rate to size the burst and the
	/// per-shot share.
	/// </summary>
	private float				m_fBurstDuration				= 1.0f;
	/// <summary>
	/// Overwritten in Init from the equipped weapon's attack rate; the starting value only applies
	/// until then.
	/// </summary>
	private float				m_bulletsPerBurst				= 2000.0f;
	/// <summary>
	/// Bullets one simulated shot stands for; damage and ammo use are multiplied and reduced by it,
	/// so it can be fractional.
	/// </summary>
	private float				m_bulletsPerShot				= 10.0f;
    private float				m_timePerShot					= 0.0f;
	private const float			TIME_PER_SHOT_IN_LOOPING_SOUND	= 0.1f;

	private GatlingCannonAudioState m_currentAudioState			= GatlingCannonAudioState.Idle;
	private GatlingCannonAudioState m_prevAudioState			= GatlingCannonAudioState.Idle;
	private AudioSource			m_audioSrc						= null;
	private float				m_audioPitch					= 0.0f;
	private Matrix4x4			m_Matrix						= new Matrix4x4();
	private bool				m_bValidHit						= false;
	private int					m_currentShotCount				= 0;
	/// <summary>
	/// Bullets left in the current burst; FireShot refills it and firing cancels at zero.
	/// </summary>
	private float				m_currentAmmoCount				= 0.0f;
	private GameObject			m_ImpactEffectInstance;
	private List<ParticleSystem> m_ImpactEffectParticles		= new List<ParticleSystem>();

	public override bool		AllowSingleTouch				{ get { return true; } }

	// ====================================================================================================================
	protected override void Init(int capacity, float timePerShotReloaded)
	{
		base.Init(capacity, timePerShotReloaded);

		m_audioSrc = GetComponent<AudioSource>();
		// Assigned before m_bulletsPerBurst is recomputed below, so it takes the serialized
		// starting value.
		m_currentAmmoCount = m_bulletsPerBurst;
		m_prevAudioState = GatlingCannonAudioState.Idle;
		m_currentAudioState	= GatlingCannonAudioState.Idle;
		
		GameData data = GameData.GetInstance();
		InventoryItem inventoryItem	= data.GetActiveKnightState().GetEquippedItem(ItemSlot.Weapon_Cannon);
		

		// The attack rate is in milliseconds. For example, 50 gives 0.05 s per bullet, a burst of
		// round(1 / 0.05) = 20 bullets, and 20 / 1 * (1 / 60) ≈ 0.333 bullets per simulated shot
		// at 60 shots per second.
		float secondsPerShot		= inventoryItem.GetStats().m_fAttackRate / 1000.0f;
		m_bulletsPerBurst			= Mathf.Round(m_fBurstDuration / secondsPerShot);
		m_timePerShot = 1.0f / 60.0f;
		m_bulletsPerShot = (m_bulletsPerBurst / m_fBurstDuration) * m_timePerShot;
		
		if (m_ImpactEffectPrefab != null)
		{
			m_ImpactEffectInstance						= (GameObject)GameObject.Instantiate(m_ImpactEffectPrefab);
			if (m_ImpactEffectInstance != null)
			{
				m_ImpactEffectInstance.name				= "PlayerGun Impact FX";
				ParticleSystem particleSystem           = m_ImpactEffectInstance.GetComponent<ParticleSystem>();
				if (particleSystem != null)
				{
					m_ImpactEffectParticles.Add(particleSystem);
				}
				// Collects particle systems from the root and its direct children only, so
				// SpawnImpactEffect can replay them together; deeper descendants are not played.
				for (int i = 0; i < m_ImpactEffectInstance.transform.childCount; ++i)
				{
					particleSystem                      = m_ImpactEffectInstance.transform.GetChild(i).GetComponent<ParticleSystem>();
					if (particleSystem != null)
					{
						m_ImpactEffectParticles.Add(particleSystem);
					}
				}
			}
		}
		if (m_MuzzleFlash != null) 
		{
			m_MuzzleFlash.Init();
		}
	}

	// ====================================================================================================================
	public override void BeginAiming() 
	{
		// Aim audio restarts only from DryFire or Idle, so aiming again while already aiming or
		// firing keeps the current clip.
		if(m_currentAudioState == GatlingCannonAudioState.DryFire || m_currentAudioState == GatlingCannonAudioState.Idle)
		{
			SwitchAudioState(GatlingCannonAudioState.AimStart);
			GatlingAudio();
		}
	}
	// ====================================================================================================================
	protected override void FireShot()
	{
		m_isFiring								= true;
		// Each trigger grants a full burst, so at the numbers in Init firing lasts about
		// m_fBurstDuration seconds unless cancelled.
		m_currentAmmoCount						= m_bulletsPerBurst;
		m_CoolDown.ConsumeCharge();
		Haptics.Instance.StartDrumroll_LightFast();
		
		if(m_currentAudioState == GatlingCannonAudioState.AimStart || m_currentAudioState == GatlingCannonAudioState.AimLoop || m_currentAudioState == GatlingCannonAudioState.FireLoop)
		{
			SwitchAudioState(GatlingCannonAudioState.FireLoop);
			GatlingAudio();
		}
	}
	// ====================================================================================================================
	protected override void LateUpdate_Internal(float timeStep)
	{
		// The cooldown recovers only while not firing.
		if( m_isFiring == false )
		{
			m_CoolDown.Process( timeStep, true, false );
		}
	}
	// ====================================================================================================================
	protected override void Update_Internal( float fTimeStep )
	{
		UpdateFiringInternal(fTimeStep);

		if (m_currentAudioState == GatlingCannonAudioState.AimStart || m_currentAudioState == GatlingCannonAudioState.DryFire)
		{
			// AimStart and DryFire play non-looping clips; within 0.05 s of the clip end, AimStart
			// hands over to the aim loop and DryFire returns to Idle.
			if (m_audioSrc.clip.length - m_audioSrc.time <= 0.05f)
			{
				if (m_currentAudioState == GatlingCannonAudioState.AimStart)
				{
					SwitchAudioState(GatlingCannonAudioState.AimLoop);
					GatlingAudio();
				}
				else if (m_currentAudioState == GatlingCannonAudioState.DryFire)
				{
					SwitchAudioState(GatlingCannonAudioState.Idle);
				}
			}
		}
	}

	// ====================================================================================================================
	private void UpdateFiringInternal( float fTimeStep )
	{
        if( m_isFiring )
		{
			// The shot timer runs on Time.deltaTime while the barrel spin uses the passed time
			// step.
			m_timeToNextShot -= Time.deltaTime;

			if( m_BarrelSpinner != null )
			{
				m_BarrelSpinner.Spin(fTimeStep);
			}
			// Fires as many fixed-step shots as the elapsed time covers; at 1/60 s per shot, a
			// 0.05 s frame fires three shots and leaves any remainder carried into the next frame.
			while( m_timeToNextShot <= 0.0f )
			{
				if( m_HeatGlow != null )
				{
					m_HeatGlow.Trigger();
				}
				if( m_ShellEjector != null )
				{
					m_ShellEjector.SetContinuousEjection(true);
				}
				AttackableObject attackable							= null;
				RaycastHit rh										= new RaycastHit();

				m_bValidHit											= CheckForHit(ref attackable, ref rh);
				m_ValidHit											= rh;

				if(m_bValidHit && attackable != null)
				{
					AttackInfo attackInfo							= m_shotRaycaster.m_AttackInfo;
					// Scales the raycaster's damage by the bullets this shot represents, keeping
					// damage per second independent of frame rate.
					attackInfo.Damage								*= m_bulletsPerShot;
					attackInfo.SourceFaction						= FactionType.DarkAngel;
					attackable.OnAttacked(attackInfo);
				}
				// The count starts at 0, so the flash plays on shots 0, 3, 6 and so on.
				if(m_currentShotCount % 3 == 0 && m_MuzzleFlash != null)
				{
					m_MuzzleFlash.Play();
				}
				m_currentShotCount++;

				m_currentAmmoCount									= Mathf.Max(0.0f, m_currentAmmoCount - m_bulletsPerShot);
				m_timeToNextShot									+= m_timePerShot;
			}
			// Checked after the loop, so a frame that empties the burst still fires all the shots
			// its time covered.
			if( m_currentAmmoCount <= 0.0f )
			{
				CancelFiring();
			}
		}
		else
		{
			if( m_ShellEjector != null )
			{
				m_ShellEjector.SetContinuousEjection(false);
			}
			// When firing ends with the fire loop playing, a held dual touch returns to the aim
			// loop and anything else plays the fire tail.
			if(m_currentAudioState == GatlingCannonAudioState.FireLoop)
			{
				if(PlayerInputControl.GetInstance().CurrentTouchState() == TouchState.DualTouchHeld)
				{
					SwitchAudioState(GatlingCannonAudioState.AimLoop);
					GatlingAudio();
				}
				else
				{
					SwitchAudioState(GatlingCannonAudioState.FireTail);
					GatlingAudio();
				}
			}
		}
	}

	// ====================================================================================================================
	private void SwitchAudioState(GatlingCannonAudioState newState)
	{
		// Either way m_prevAudioState ends up holding the state being replaced, since when the two
		// are equal it already does.
		if(m_prevAudioState != m_currentAudioState)
		{
			m_prevAudioState = m_currentAudioState;
		}
		m_currentAudioState = newState;
	}

	// ====================================================================================================================
	private void GatlingAudio()
	{
		switch(m_currentAudioState)
		{
		case GatlingCannonAudioState.AimStart:
			float timeToPlay = 0.0f;
			// Coming from DryFire, the aim clip starts at the mirror of how far the old clip had
			// played: dry fire at 30% starts the aim clip at 70%. The old clip's time is read
			// before the clip is swapped.
			if(m_prevAudioState == GatlingCannonAudioState.DryFire)
			{
				timeToPlay = (1.0f - (m_audioSrc.time / m_audioSrc.clip.length));
			}
			m_audioSrc.clip = m_AimingSound;
			m_audioSrc.time = timeToPlay * m_audioSrc.clip.length;
			m_audioSrc.loop = false;
			break;
		case GatlingCannonAudioState.AimLoop:
			m_audioSrc.clip = m_AimingLoop;
			m_audioSrc.loop = true;
			break;
		case GatlingCannonAudioState.FireLoop:
			m_audioSrc.clip = m_FireLoop;
			m_audioSrc.loop = true;
			break;
		case GatlingCannonAudioState.FireTail:
			m_audioSrc.clip = m_FireTail;
			m_audioSrc.loop = false;
			// The tail clip keeps playing, but the state is Idle at once, so BeginAiming can
			// restart aiming during the tail.
			SwitchAudioState(GatlingCannonAudioState.Idle);
			break;
		case GatlingCannonAudioState.DryFire:
			float timePlayed = 0.0f;
			if(m_prevAudioState == GatlingCannonAudioState.AimStart)
			{
				// Mirrors the aim clip's progress but never starts before the dry-fire clip's
				// halfway point: aim at 80% gives 0.2, raised to 0.5.
				timePlayed = Mathf.Max(1.0f - (m_audioSrc.time / m_audioSrc.clip.length), 0.5f);
			}
			
			m_audioSrc.clip = m_DryFireSound;
			m_audioSrc.time = timePlayed * m_audioSrc.clip.length;
			m_audioSrc.loop = false;
			SwitchAudioState(GatlingCannonAudioState.Idle);
			break;
		}
		// Play is called after every case, restarting the newly assigned clip from the time set
		// above.
		m_audioSrc.Play();
	}

	// ====================================================================================================================
	private void SpawnImpactEffect(Vector3 vPos, Vector3 vNormal)
	{
		if( m_ImpactEffectInstance != null )
		{
			// A single instance is moved to each impact and nudged 0.05 units off the surface
			// along the normal; replaying restarts effects still running from an earlier hit.
			m_ImpactEffectInstance.transform.position				= vPos + vNormal * 0.05f;
			for (int i = 0; i < m_ImpactEffectParticles.Count; ++i)
			{
				m_ImpactEffectParticles[i].Play();
			}
		}
	}
	
	// ====================================================================================================================
	public override void DryFire()
	{	//If the player is aiming, but not firing a dry fire sound will play.
		// The dry-fire sound plays only while aiming, but firing is cancelled in every case.
		if(m_currentAudioState == GatlingCannonAudioState.AimStart || m_currentAudioState == GatlingCannonAudioState.AimLoop)
		{
			SwitchAudioState(GatlingCannonAudioState.DryFire);
			GatlingAudio();
		}
		CancelFiring();
    }
	
	// ====================================================================================================================
	public override void CancelFiring()
	{
		m_isFiring						= false;
		// Stopping firing also resets aiming and ends the haptic drumroll that FireShot started.
		UpdateAiming(false, Vector3.zero);
        Haptics.Instance.StopDrumroll();
    }
	
	// ====================================================================================================================
	public override void SetCrosshairState(bool isActive, Vector2 screenPos, float colorLerp, float overheatFactor = 0.0f, float zoomTimer = -1)
	{
		Game.GetInstance().GetHUD().SetCrosshairState(HUD.ECrosshairType.GatlingCannon, isActive, screenPos, colorLerp, overheatFactor, zoomTimer, false);
	}
	
	// ====================================================================================================================
    private bool CheckForHit( ref AttackableObject attackable, ref RaycastHit rh )
    {
        // Aims from the barrel end toward m_vNewPos. The cross products below build two
        // perpendicular axes around that direction to offset the spread rays.
        Ray r							= new Ray( m_EndOfBarrel.transform.position, m_vNewPos - m_EndOfBarrel.transform.position );

        Vector3 xVec					= r.direction;

        Vector3 yVec					= new Vector3(0.0f, 1.0f, 0.0f);

        Vector3 zVec					= Vector3.Cross( yVec, xVec );
        yVec							= Vector3.Cross( xVec, zVec );

        // shoot a circle of rays, randomly modulated
        const int nShots				= 4;
        float maxAngle					= m_targetConeAngle;
        // A random start angle turns the four evenly spaced rays, at 0°, 90°, 180° and 270° from
        // it, so the pattern differs every shot.
        float rndAngle					= UnityEngine.Random.Range( 0.0f, Mathf.PI * 2.0f );

        // Tangent of half the cone angle, so with 6.5° it is tan(3.25°) ≈ 0.057; each ray gets a
        // random fraction of this as its sideways offset.
        float fTan						= Mathf.Tan( Mathf.Deg2Rad * maxAngle * 0.5f );	// tan = opp/adj => opp = tan * adj

        bool bHit						= false;
		bool bSpawnedTracerAndDecal		= false;

        for( int i=0; i<nShots; ++i )
        {
            float rndFac				= fTan * UnityEngine.Random.Range(0.0f, 1.0f);
            float circleAngle			= rndAngle + (float)i / (float)nShots * Mathf.PI * 2.0f;
            float si					= Mathf.Sin( circleAngle );
            float co					= Mathf.Cos( circleAngle );

            // The vertical offset is halved, so the spread is an ellipse twice as wide as it is
            // tall.
            Vector3 vDir				= xVec + (si*rndFac*0.5f*yVec + co*rndFac*zVec);			// 0.5f number taken from pentagon fire shot direction
            vDir						= vDir.normalized;
            r.direction					= vDir;
            // rh and attackable are passed by ref to every Fire call, so they hold whatever the
            // last call left, and bHit stays true once any ray hits.
            bHit						|= m_shotRaycaster.Fire( m_attackDefinition, r, ref rh, ref attackable );

			// Only the first ray spawns a tracer, impact effect or decal; tracers and impacts are
			// skipped for hits within 3 units of the barrel.
			if (bSpawnedTracerAndDecal == false)
			{
				bSpawnedTracerAndDecal	= true;
				if (Vector3.Distance(r.origin, rh.point) > 3.0f)
				{
					SpawnTracer(r.origin, rh.point);
					SpawnImpactEffect(rh.point, rh.normal);
				}
				if (rh.collider != null && rh.collider.gameObject.layer == LayerHelper.GetDefaultLayer())
				{
					DecalManager.SpawnDecal("TestDecal", rh.point, rh.normal, rh.collider);
				}
			}
			// Returns at the first ray that hits an attackable, so at most one target is damaged
			// per simulated shot.
			if (attackable != null && bHit)
			{
				return bHit;
			}
        }
        return bHit;
	}
	
	// ====================================================================================================================
	private void SpawnTracer(Vector3 startPos, Vector3 destPos)
	{
		// Spawn Bullet/Bolt projectile
		BulletManager.GetInstance().Launch(m_TracerBulletDef, startPos, destPos, Game.GetInstance().GetPlayer(), 0, false, FactionType.DarkAngel);
	}

	// ====================================================================================================================
	public override void OnEnterPause()
	{
		// Only the audio is paused here; firing state and timers are left as they are.
		m_audioSrc.Pause();
	}

	// ====================================================================================================================
	public void OnDestroy()
	{
		// Stops the drumroll so haptics do not outlive the cannon if it is destroyed mid-burst.
		Haptics.Instance.StopDrumroll();
	}
}
