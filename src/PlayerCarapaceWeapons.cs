/*
 * Two carapace weapons fire pooled missiles at locked burst targets. The homing launcher keeps its
 * own shot timer and a shot count for each target. The rocket launcher reuses the timing loop of
 * its rotating-launcher base and only supplies how a single missile is launched. Both fill a
 * shared AttackInfo from their missile's AttackDef at the player's current level to report burst
 * damage, and both refuse ground troops as targets. Each launch alternates sides and adds random
 * spread, and the homing launcher turns toward the average direction of all valid targets before
 * firing.
 */
using UnityEngine;

//----------------------------------------------------------------------------------
public class PlayerMissileLauncher : PlayerCarapaceWeapon
{
	[SerializeField]
	private ProjectileHomingMissile m_homingMissile;

	/// <summary>
	/// Target being fired at, set by BeginFiring and read each frame by Update_Firing.
	/// </summary>
	PlayerAttackBurstTarget m_currentTarget;
	[SerializeField]
	private float m_shotCooldownTime = 0.1f;
	float m_shotTimer = 0.0f;
	/// <summary>
	/// Shots fired at the current target and that target's NumBursts limit; BeginFiring resets both
	/// together.
	/// </summary>
	int m_shotCount = 0;
	int m_totalShots = 0;

	//----------------------------------------------------------------------------------
	public override AttackDef AmmoDef
	{
		get
		{
			return m_homingMissile.AttackDef;
		}
	}

	//----------------------------------------------------------------------------------
	public override AttackInfo GetBurstDamage()
	{
		// The AttackInfo is created once and refilled on each call, so callers get the same
		// instance every time and see its contents change on the next call.
		if (m_attackInfo == null)
		{
			m_attackInfo = new AttackInfo();
		}

		Player player = Game.GetInstance().GetPlayer();
		int playerLevel = player.GetLevel();

		m_homingMissile.AttackDef.GetAttackInfo(m_attackInfo, playerLevel);

		return m_attackInfo;
	}

	//----------------------------------------------------------------------------------
	protected override void BeginFiring(PlayerAttackBurstTarget target)
	{
		m_shotCount = 0;
		// Starting the timer at the full cooldown delays the first shot by one cooldown after
		// firing begins.
		m_shotTimer = m_shotCooldownTime;
		m_totalShots = target.NumBursts;
		m_currentTarget = target;

		base.BeginFiring(target);
	}
	
	//----------------------------------------------------------------------------------
	protected override bool WeaponCanTarget(AttackableObject obj)
	{
		// Homing Missiles will target everything except ground troops
		if (obj.BaseType != AttackableLockType.GroundTroop)
		{
			return true;
		}
		return false;
	}

	//----------------------------------------------------------------------------------
	protected override void Update_Firing()
	{
		m_shotTimer -= Time.deltaTime;
		if (m_shotTimer <= 0.0f)
		{
			// A target that is no longer valid, or that has taken all its shots, hands control to
			// TargetNext instead. With NumBursts 3 and a 0.1 cooldown, shots go out at about 0.1,
			// 0.2 and 0.3 seconds, and the next expiry at 0.4 moves on.
			if (m_currentTarget.AttackRef.IsValid() && m_shotCount < m_totalShots)
			{
				FireProjectile(m_currentTarget.AttackRef);
				m_shotTimer = m_shotCooldownTime;
				m_shotCount++;
			}
			else
			{
				TargetNext(m_currentTarget);
			}
		}
	}
	
	//----------------------------------------------------------------------------------
	protected override void Update_Facing()
	{
		// The facing vector for this weapon is calculated by averaging the directions to the targets
		// this is inaccurate unless the player is perfectly still, but good enough for these weapons
		if (m_attackTargets != null && m_attackTargets.Count > 0 && m_currentState == State.StartAttack)
		{
			m_endFacingVec = Vector3.zero;

			Vector3 dir = Vector3.zero;
			int numAveraged = 0;
			foreach (PlayerAttackBurstTarget target in m_attackTargets)
			{
				if (target.AttackRef.IsValid())
				{
					Vector3 targetPos = target.AttackRef.Attackable.GetWorldTargetPosition();
					Vector3 projStart = transform.position + m_barrellOffset;

					// Each direction is normalised before summing, so near and far targets count
					// equally; the averaged result is not normalised again.
					dir += Vector3.Normalize(targetPos - projStart);
					numAveraged++;
				}
			}

			// If no target is valid the state stays StartAttack and the facing stays zero, so the
			// same check runs again next frame.
			if (numAveraged > 0)
			{
				dir /= numAveraged;
				m_endFacingVec = dir;
				m_prevWorldRot = transform.rotation;
				m_rotTimer = 0.0f;

				m_currentState = State.Turning;
			}
		}

		TurnToTarget();

	}
	
	//----------------------------------------------------------------------------------
	void FireProjectile(AttackableObjectReference attackableRef)
	{
		ProjectileHomingMissile launchedMissile = PTPoolManager.AllocFromPool(m_homingMissile.gameObject, PTPoolManager.EObjectType.Projectile).GetComponent<ProjectileHomingMissile>();

		// The launch offset is a random distance up to m_launchOffset along the launcher's right
		// axis. m_side flips after every shot, so consecutive missiles leave from alternate sides.
		Vector3 launchOffsetVec = transform.right * m_side * Random.Range(0.0f, m_launchOffset);
		m_side = -m_side;

		// Random pitch and yaw of up to m_rotRandomisation degrees each, applied in the launcher's
		// local space by TransformDirection.
		Quaternion rot = Quaternion.Euler(Random.Range(-m_rotRandomisation, m_rotRandomisation), Random.Range(-m_rotRandomisation, m_rotRandomisation), 0.0f);
		Vector3 dir = transform.TransformDirection(rot * Vector3.forward);

		Player player = Game.GetInstance().GetPlayer();

		launchedMissile.Launch(transform.position + launchOffsetVec + m_barrellOffset, dir, attackableRef, player, launchOffsetVec, FactionType.DarkAngel, 0, false);

        Haptics.Instance.TriggerImpact(Haptics.ImpactTypes.Light);
    }
}

//----------------------------------------------------------------------------------
public class PlayerRocketLauncher : PlayerRotatingLauncher
{
	[SerializeField]
	protected ProjectileMissile m_missile;

	//----------------------------------------------------------------------------------
	public override AttackDef AmmoDef
	{
		get
		{
			return m_missile.AttackDef;
		}
	}

	//----------------------------------------------------------------------------------
	public override AttackInfo GetBurstDamage()
	{
		if (m_attackInfo == null)
		{
			m_attackInfo = new AttackInfo();
		}

		Player player = Game.GetInstance().GetPlayer();
		int playerLevel = player.GetLevel();

		m_missile.AttackDef.GetAttackInfo(m_attackInfo, playerLevel);

		return m_attackInfo;
	}

	//----------------------------------------------------------------------------------
	protected override bool WeaponCanTarget(AttackableObject obj)
	{
		// Rockets will target anything except ground troops
		if (obj.BaseType != AttackableLockType.GroundTroop)
		{
			return true;
		}
		return false;
	}

	//----------------------------------------------------------------------------------
	protected override void FireBurst()
	{
		ProjectileMissile launchedMissile = PTPoolManager.AllocFromPool(m_missile.gameObject, PTPoolManager.EObjectType.Projectile).GetComponent<ProjectileMissile>();
		
		Vector3 launchOffsetVec = transform.right * m_side * Random.Range(0.0f, m_launchOffset);
		m_side = -m_side;		
		
		Vector3 dir;
		
		// Small humanoid targets get a direct aim from the missile's own launch point. Any other
		// target, or an invalid one, gets the same random spread as the homing launcher.
		if (m_currentTarget.AttackRef.IsValid() && m_currentTarget.AttackRef.Attackable as AttackableSmallHumanoid != null)
		{

			Vector3 targetPos = m_currentTarget.AttackRef.Attackable.GetWorldTargetPosition();
			Quaternion rot = Quaternion.LookRotation(targetPos - (transform.position + launchOffsetVec + m_barrellOffset));
			dir = rot * Vector3.forward;
		}
		else
		{
			float rotRand = m_rotRandomisation;
			Quaternion rot = Quaternion.Euler(Random.Range(-rotRand, rotRand), Random.Range(-rotRand, rotRand), 0.0f);
			dir = transform.TransformDirection(rot * Vector3.forward);
		}
		
		Player player = Game.GetInstance().GetPlayer();

		// The offset handed to the missile is doubled here, whereas the homing launcher passes it
		// unscaled.
		launchedMissile.Launch(transform.position + launchOffsetVec + m_barrellOffset, dir, m_currentTarget.AttackRef, player, launchOffsetVec * 2, FactionType.DarkAngel, 0, false);
	}
}
