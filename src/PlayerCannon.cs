/*
 * Runs the player's primary cannon. On attach it registers with the player knight, or for an
 * opponent outside the front end it hands its recoil, heat glow and shell ejector to the NPC
 * knight and disables itself. Start sizes the charge cooldown from the equipped cannon's stats. A
 * controller feeds aim state through UpdateAiming. Update slerps toward that target, or recenters
 * when not aiming, and LateUpdate advances the cooldown. BeginAiming starts the autofire clock.
 * UpdateFiring fires a pooled projectile and triggers every attached effect. It also spends a
 * charge and clears the autofire clock.
 */
using UnityEngine;
using System;

public class PlayerCannon : MonoBehaviour 
{
	public ParticleSystem[] m_MuzzleFlashEffects;
	public MuzzleFlash m_MuzzleFlash;
	public GameObject m_EndOfBarrel;
	public GameObject m_ProjectilePrefab;
	public float m_CooldownDuration;
	public GunBarrelRecoil m_Recoil;
	public GunBarrelHeatGlow m_HeatGlow;
	public ShellEjector m_ShellEjector;
	public AudioClip m_FireSound;
	public AudioClip m_DryFireSound;
	public AudioClip m_AimingSound;

	public bool m_Autofire = true;
	public float m_AutofireWaitTime = 0.7f;
	
	private bool m_bActive;

	protected Vector3 m_vTargetPos;
	protected Vector3 m_vNewPos;
	protected PlayerCooldown m_CoolDown = new PlayerCooldown();
	
	private Quaternion m_qPrevWorldRot;
	private const float c_fTrackingSpeed = 8.0f;
	private const float c_fRecenterSpeed = 3.5f;

	/// <summary>
	/// MaxValue means "not aiming". MaxValue plus the wait time stays huge, so ShouldAutofire
	/// returns false until BeginAiming sets a real time.
	/// </summary>
	private float m_aimStartTime = float.MaxValue;

	public void OnAttach(WeaponWargearAttachData attachData)
	{
		GameObject knightRoot = attachData.KnightRoot;
		if(attachData.KnightInstance == KnightInstance.Player)
		{
			Player player = knightRoot.GetComponent<Player>();
			if( player != null )
			{
				player.m_PrimaryCannon = this;
			}

			// Initialize this weapon's muzzle flashes so they are active.
			if(m_MuzzleFlash != null)
			{
				// MuzzleFlash is initialized only for the player instance.
				m_MuzzleFlash.Init();
			}
		}
		// NPCs get cannons that are NPCWeapons, and the players will never set this
		else if((attachData.KnightInstance == KnightInstance.Opponent) && (FrontEnd.GetInstance() == null))
		{
			NPCWeapon weapon = GetComponent<NPCWeapon>();
			NPCKnight knight = knightRoot.GetComponent<NPCKnight>();
			if((knight != null) && (weapon != null))
			{
				knight.SetNPCWeapon(weapon, EBHWeaponType.Primary, m_Recoil, m_HeatGlow, m_ShellEjector, null);
				// Disabling stops this component's Update and LateUpdate, leaving firing to the
				// NPC weapon.
				this.enabled = false;
			}
		}
	}
	
	public virtual bool AllowSingleTouch
	{
		get
		{
			return false;
		}
	}

	/////////////////////////////////////////////////////////////////////////////////////////////////////////////////
	void Start()
	{
		InventoryItem equippedMainCannon = GameData.GetInstance().GetActiveKnightState().GetEquippedItem(ItemSlot.Weapon_Cannon);

		// Init variables for the Cannon. 
		int maxCharges = 3;			// How many charges can we store
		float coolDown = 9.0f;		// Time between bullet fired (Time that takes one charge to by totally empty)

		if(equippedMainCannon != null)
		{
			// The float capacity stat is truncated by the cast, so 3.9 gives 3 charges.
			maxCharges = (int)equippedMainCannon.GetStats().m_fWeaponCapacity;
			// The reload stat is divided by 1000. For example, 9000 gives the 9.0 fallback value.
			coolDown = (equippedMainCannon.GetStats().m_fReloadRate / 1000.0f);
		}

		Init(maxCharges, coolDown);
	}

	protected virtual void Init(int capacity, float timePerShotReloaded)
    {
		m_CoolDown.Init(capacity, timePerShotReloaded);
		m_CoolDown.m_RechargeAudio = "Player_PrimaryAmmoUp";
		m_CoolDown.m_Parent = transform;
    }

	/////////////////////////////////////////////////////////////////////////////////////////////////////////////////
	void LateUpdate()
	{
		// Running in LateUpdate lets the cooldown see a charge consumed by firing in this frame's
		// Update.
		LateUpdate_Internal(Time.deltaTime);
	}
	
	/////////////////////////////////////////////////////////////////////////////////////////////////////////////////
	void Update()
	{
        float fTimeElapsed = Time.deltaTime;
		
		if( m_bActive == true )
		{
			Quaternion rot = Quaternion.identity;
			
			// Aiming turns the world rotation toward the target. Recentering instead eases the
			// local rotation to identity, so the cannon settles back to its parent's facing.
			Vector3 vDirection = m_vTargetPos - transform.position;
			rot = Quaternion.LookRotation(vDirection);

			// At 60 fps this moves about 13% of the remaining angle per frame, giving an eased
			// approach. The clamp keeps a very long frame from overshooting: any frame longer than
			// 1/8 s simply snaps to the target.
			float lerp = Mathf.Clamp(fTimeElapsed * c_fTrackingSpeed, 0.0f, 1.0f);
			transform.rotation = Quaternion.Slerp(transform.rotation, rot, lerp);
		}
		else
		{
			Quaternion rot = Quaternion.identity;

			float lerp = Mathf.Clamp(fTimeElapsed * c_fRecenterSpeed, 0.0f, 1.0f);
			transform.localRotation = Quaternion.Slerp(transform.localRotation, rot, lerp);
		}

		// Subclasses hook in here after the rotation is applied.
		Update_Internal(fTimeElapsed);
	}
	
	/////////////////////////////////////////////////////////////////////////////////////////////////////////////////
	protected virtual void Update_Internal( float fTimeStep )
	{
	}
	
	/////////////////////////////////////////////////////////////////////////////////////////////////////////////////
	protected virtual void LateUpdate_Internal( float fTimeStep )
	{
		// Process cooldown timer and set our charges, determine if we still heat
		m_CoolDown.Process(fTimeStep);		
	}

	
	/////////////////////////////////////////////////////////////////////////////////////////////////////////////////	
	public virtual void BeginAiming()
	{
		m_aimStartTime = Time.time;
		PTAudio.GetInstance().Play(m_AimingSound, transform.position, 1.0f, 200.0f, false);
		// Readies the impact haptics so that the Medium impact in FireShot is prepared ahead of
		// the shot.
		Haptics.Instance.Prewarm_ImpactGenerators();
    }

	/////////////////////////////////////////////////////////////////////////////////////////////////////////////////
	public bool ShouldAutofire()
    {
		if(!m_Autofire)
			return false;

		// With the default 0.7 s, autofire becomes true 0.7 s after BeginAiming and stays true
		// until a shot resets the clock.
		return Time.time >= m_aimStartTime + m_AutofireWaitTime;
    }

	/////////////////////////////////////////////////////////////////////////////////////////////////////////////////
	public void UpdateAiming(bool bActive, Vector3 vTarget)
	{	
		// These values persist until the next call, and Update reads them every frame.
		m_bActive = bActive;
		m_vTargetPos = vTarget; 
	}
	
	/////////////////////////////////////////////////////////////////////////////////////////////////////////////////
	public virtual void UpdateFiring(bool bFire)
	{
		if( bFire == true )
		{
			// The target is captured at fire time, so the projectile heads for the point aimed at
			// when fired, even if aiming moves later.
			m_vNewPos = m_vTargetPos;
			// No charge check happens here. GetCooldown exposes the PlayerCooldown for callers
			// that decide between firing and DryFire.
			FireShot();
		}
	}
	
	/////////////////////////////////////////////////////////////////////////////////////////////////////////////////
	protected virtual void FireShot()
	{
		GameObject projectile = PTPoolManager.AllocFromPool(m_ProjectilePrefab, PTPoolManager.EObjectType.Projectile);
		Player oPlayer = Game.GetInstance().GetPlayer();
        // The projectile launches from the barrel tip toward the captured point, owned by the
        // player and in the DarkAngel faction.
        projectile.GetComponent<Projectile>().Launch(m_EndOfBarrel.transform.position, m_vNewPos, Vector3.zero, oPlayer, Vector3.zero, FactionType.DarkAngel, 0, false, 1.0f);
		
		PTAudio.GetInstance().Play(m_FireSound, transform.position, 1.0f, 200.0f, false);
		
		// Play the muzzle flashes FX
		for(int i = 0; i < m_MuzzleFlashEffects.Length; i++)
		{
			m_MuzzleFlashEffects[i].Play();
		}

		// Weapon Projector Effect		
		if(m_Recoil != null)
		{
			m_Recoil.Trigger();
		}

		if(m_HeatGlow != null)
		{
			m_HeatGlow.Trigger();
		}

		if(m_ShellEjector != null)
		{
			m_ShellEjector.Trigger();
		}

		m_CoolDown.ConsumeCharge();
        // Resetting the clock stops autofire from repeating until BeginAiming is called again.
        m_aimStartTime = float.MaxValue;

		Haptics.Instance.TriggerImpact(Haptics.ImpactTypes.Medium);

		Analytics.GetCastedInstance().GetStatsTracker().Count(AnalyticsStatsTracker.ECount.CannonUses);
	}

	/////////////////////////////////////////////////////////////////////////////////////////////////////////////////
	public virtual void DryFire()
	{
		PTAudio.GetInstance().Play("Player_PrimaryFail", transform.position, false);
	}
	
	/////////////////////////////////////////////////////////////////////////////////////////////////////////////////
	public PlayerCooldown GetCooldown()
	{
		return m_CoolDown;
	}
	 
	/////////////////////////////////////////////////////////////////////////////////////////////////////////////////
	public virtual void CancelFiring()
	{
	}

	/////////////////////////////////////////////////////////////////////////////////////////////////////////////////
	public virtual void SetCrosshairState(bool isActive, Vector2 screenPos, float colorLerp, float overheatFactor=0.0f, float zoomTimer=-1.0f)
	{
		// This always uses the BattleCannon crosshair type. Subclasses may override it.
		Game.GetInstance().GetHUD().SetCrosshairState(HUD.ECrosshairType.BattleCannon, isActive, screenPos, colorLerp, overheatFactor, zoomTimer, false);
	}
	
	/////////////////////////////////////////////////////////////////////////////////////////////////////////////////
	public virtual void OnEnterPause()
	{
	}
}
