using UnityEngine;
using System.Collections.Generic;

public class PlayerAutoCannon : PlayerRotatingLauncher
{
	[SerializeField] private AttackDef m_attackDef;	// The def to use to fire the cannon bullets.
	/// <summary>
	/// Total shots in a volley are bursts times this value.
	/// </summary>
	[SerializeField] private int m_bulletsPerBurst = 3;	// How many shoots your are gonna do
	[SerializeField] private AudioClip m_gunSound;			// Sound to use when firing.

	[SerializeField] private PTPointLight m_muzzleFlashLight;	// Light component to toggle on/off when firing.

	[SerializeField] private GameObject m_ImpactEffectPrefab;
	[SerializeField] private BulletDef m_TracerBulletDef;

	[SerializeField] public MuzzleFlash[] m_MuzzleFlashes;

	AudioSource m_audioSrc;
    float m_flash;

	GameObject m_ImpactEffectInstance;
	List<ParticleSystem> m_ImpactEffectParticles = new List<ParticleSystem>();


	public override AttackDef AmmoDef
	{
		get
		{
			return m_attackDef;
		}
	}

	public override AttackInfo GetBurstDamage()
	{
		if(m_attackInfo == null)
		{
			m_attackInfo = new AttackInfo();
		}

		// Damage is scaled to the player's current level, as FireBurst fires it.
		Player player = Game.GetInstance().GetPlayer();
		int currentLevel = player.GetLevel();

		m_attackDef.GetAttackInfo(m_attackInfo, currentLevel);

		return m_attackInfo;
	}

	/////////////////////////////////////////////////////////////////
	protected override void Init()
	{
		base.Init();

		m_audioSrc = GetComponent<AudioSource>();

        // Make sure muzzle flash light is off.
        if (m_muzzleFlashLight != null)
        {
            m_muzzleFlashLight.enabled = false;
        }

		// Instantiate our impact effect object.
		if(m_ImpactEffectPrefab != null)
		{
			// One shared instance is reused for every hit, so a new impact moves any effect still
			// playing.
			m_ImpactEffectInstance = GameObject.Instantiate(m_ImpactEffectPrefab) as GameObject;
			if(m_ImpactEffectInstance != null)
			{
				m_ImpactEffectInstance.name = "PlayerGun Impact FX";

				ParticleSystem curParticleSystem = m_ImpactEffectInstance.GetComponent<ParticleSystem>();
				if(curParticleSystem != null)
				{
					m_ImpactEffectParticles.Add(curParticleSystem);
				}

				// Children Particle FX too!
				for(int i = 0; i < m_ImpactEffectInstance.transform.childCount; i++)
				{
					curParticleSystem = m_ImpactEffectInstance.transform.GetChild(i).GetComponent<ParticleSystem>();
					if(curParticleSystem != null)
					{
						m_ImpactEffectParticles.Add(curParticleSystem);
					}
				}
			}
		}

		// Initialize muzzle flash array.
		for(int i = 0; i < m_MuzzleFlashes.Length; i++)
		{
			m_MuzzleFlashes[i].Init();
		}
	}


	/////////////////////////////////////////////////////////////////
	protected override void BeginFiring(PlayerAttackBurstTarget target)
	{		
		base.BeginFiring(target);

		// Initialize.
		m_totalShots = target.NumBursts * m_bulletsPerBurst;
		m_shotTimer = 0.0f;
	}

	/////////////////////////////////////////////////////////////////
	// Gun can either shoot flying or ground can't do both
	protected override bool WeaponCanTarget( AttackableObject obj )
	{
		// Only flying targets are accepted; ground targets always return false.
		if(obj.BaseType == AttackableLockType.Flying)
		{
			return true;
		}

		return false;
	}

	/////////////////////////////////////////////////////////////////
	private void SpawnImpactEffect(Vector3 vPos, Vector3 vNormal)
	{
		if(m_ImpactEffectInstance != null)
		{
			// Set it's position.
			m_ImpactEffectInstance.transform.position = vPos + (vNormal * 0.05f);

			// Play the particle system.
			for(int i = 0; i < m_ImpactEffectParticles.Count; i++)
			{
				m_ImpactEffectParticles[i].Play();
			}
		}
	}

	//////////////////////////////////////////////////////////////////
	protected override void Update_Internal()
	{
		base.Update_Internal();
		
		// Process muzzle flash timer.
		if ( (m_flash > 0.0f) || ((m_muzzleFlashLight != null) && (m_muzzleFlashLight.enabled)) )
		{
			if (m_muzzleFlashLight != null)
			{
				// Enable light while active.
				m_muzzleFlashLight.enabled = (m_flash > 0.0f);

				// Fade the light with the flash timer.
				m_muzzleFlashLight.LightData.fIntensity = m_flash * 2.0f;
			}

            // The flash lasts about 1/7.5 seconds, starting at intensity 2 and fading to 0.
            m_flash -= Time.deltaTime * 7.5f;
		}
	}

	/////////////////////////////////////////////////////////////////
	protected override void FireBurst()
	{
		// Calculate Target pos.
		Vector3 vTargetHitPos = m_currentTarget.AttackRef.Attackable.GetLocalTargetPoint();
		vTargetHitPos = m_currentTarget.AttackRef.Attackable.transform.TransformPoint(vTargetHitPos);
        
		// Provide the attack parameters.
		m_attackDef.GetAttackInfo(m_attackInfo, Game.GetInstance().GetPlayer().GetLevel());
		m_attackInfo.HitPos = vTargetHitPos;
		m_attackInfo.SourceFaction = FactionType.DarkAngel;

		// Call on attack directly instead, so we don't have overhead of launching projectiles.
		m_currentTarget.AttackRef.Attackable.OnAttacked(m_attackInfo);

		// Spawn our impact effect.
		SpawnImpactEffect(vTargetHitPos, m_attackInfo.HitNormal);
		
		// Alternate between the muzzle flashes.
		int shotIndex = s_shotCount % m_MuzzleFlashes.Length;
		m_MuzzleFlashes[shotIndex].Play();

		// Play gun sound.
		PlayGunSound();

        // Update position of our flash light to affect the right area.
        if (m_muzzleFlashLight != null)
        {
            m_muzzleFlashLight.transform.localPosition = m_MuzzleFlashes[shotIndex].transform.localPosition;
        }

		SpawnTracer(m_MuzzleFlashes[shotIndex].transform.position, vTargetHitPos);

        // Increment shot count.
        ++s_shotCount;

        // Restarts the light fade each shot.
        m_flash = 1.0f;
    }

	/////////////////////////////////////////////////////////////////
	private void SpawnTracer(Vector3 startPos, Vector3 destPos)
	{
		BulletManager.GetInstance().Launch(m_TracerBulletDef, startPos, destPos, Game.GetInstance().GetPlayer(), 0, false, FactionType.DarkAngel);

	}

	/////////////////////////////////////////////////////////////////
	private void PlayGunSound()
	{
		if(m_audioSrc != null)
		{
			m_audioSrc.clip = m_gunSound;
			m_audioSrc.Play();
		}
	}
	
	/////////////////////////////////////////////////////////////////////////////////////////////////////////////////
	private static int s_shotCount = 0;
}
