/*
 * Drives an NPC gun through a loop of cooldown, ready, an optional threat-indicator warning and a
 * burst of shots, advanced each frame by Update. Init starts the loop in a first cooldown. The
 * caller then passes a target to CanFire. In Ready, and after an optional line-of-sight raycast,
 * CanFire hands out a fresh attack ID and sets the warning time. Fire then starts either the
 * warning or the burst. FireShot launches each shot as a managed bullet or a pooled projectile,
 * stepping through the launch points in ShotLaunchDataList. The HUD threat indicator is allocated
 * once per burst and released on disable, on the owner's death, or when no warning time is set.
 */
using System.Collections.Generic;
using UnityEngine;

public class NPCWeapon : MonoBehaviour
{
	public GameObject ProjectilePrefab;
	public BulletDef BulletDefinition;
	/// <summary>
	/// Launch points are used in turn, one per shot: FireShot advances m_iShotLaunchDataIndex and
	/// wraps it to 0, so with two entries the shots alternate. Init, CanFire with CheckLOSFirst,
	/// and FireShot index this list directly, so it needs at least one entry.
	/// </summary>
	public List<ShotLaunchData> ShotLaunchDataList;
	/// <summary>
	/// When set, FireShot drops both the shot origin and the aim point onto whatever the layer mask
	/// hits within 50 units below, then lifts each by k_snapToGroundDist.
	/// </summary>
	public bool m_bSnapToGround = false;
	public LayerMask m_snapToGroundRaycastLayerMask = 0;
	public string ShotAudioID;
	/// <summary>
	/// When true, the shot sound plays once as the burst begins (in Fire, or when the warning ends)
	/// instead of once per FireShot.
	/// </summary>
	public bool OneSoundPerBurst = false;
	public int ShotsPerBurst;
	public float DelayBetweenShots;
	/// <summary>
	/// After each burst the cooldown is a random value between CooldownMin and CooldownMax, with no
	/// first-shot scale applied.
	/// </summary>
	public float CooldownMin;
	public float CooldownMax;
	public float InaccuracyConeAngle;
	public bool CheckLOSFirst = false;
	/// <summary>
	/// Scales only the cooldown set by Init. For example, 0.5 with a 2 to 4 second range gives a
	/// first wait of 1 to 2 seconds.
	/// </summary>
	public float CooldownScaleBeforeFirstShot = 1.0f;
	public string ThreatAudioID;
	public bool UseThreatIndicator = false;
	/// <summary>
	/// The random inaccuracy rotation is rolled only on the shot from launch point 0 and reused for
	/// the others. Projectile aim points are shifted by each barrel's offset from the average of
	/// all launch points.
	/// </summary>
	public bool DualLinked = false;
	/// <summary>
	/// The warning lasts 1 / ThreatIndicatorSpeed seconds, so a value of 2 gives 0.5 s. It applies
	/// only when UseThreatIndicator is set.
	/// </summary>
	public float ThreatIndicatorSpeed = 1.0f;
	public float MuzzleFlashDuration = 0.2f;
	
	/// <summary>
	/// Shared by every NPCWeapon. Each granted CanFire takes the next value, so granted attacks get
	/// distinct IDs counting up from 1.
	/// </summary>
	private static int s_iNPCAttackIDCounter = 1;
	private AttackableObject m_ParentAttackable;
	/// <summary>
	/// Ready waits for CanFire, Cooldown counts down to Ready, ThreatIndicator counts the warning
	/// down to Firing, and Firing spends the burst and returns to Cooldown.
	/// </summary>
	private enum EState
	{
		Ready,
		Cooldown,
		ThreatIndicator,
		Firing
	}
	private EState m_eState;
	private float m_fCooldownTimer;
	private float m_fShotTimer;
	private int m_iShotsFired;
	/// <summary>
	/// Only CanFire sets this. Fire does nothing unless the latest CanFire returned true.
	/// </summary>
	private bool m_bCanFire;
	int m_NPCAttackID;
	float m_fThreatIndicatorTimer;
	bool m_bMuzzleFlashActive;
	/// <summary>
	/// Kept between shots so DualLinked weapons reuse the rotation rolled on launch point 0.
	/// </summary>
	Quaternion m_qInaccuracyRot = Quaternion.identity;
	/// <summary>
	/// UpdateTargetPosition turns this reference and m_vTargetLocalPos into the world point
	/// m_vTarget. If the reference stops being valid, m_vTarget keeps its last value.
	/// </summary>
	AttackableObjectReference m_TargetObjRef;
	Vector3 m_vTargetLocalPos;
	Vector3 m_vTarget;
	/// <summary>
	/// While set, this beam object is relaunched for each shot of the burst instead of allocating a
	/// new projectile.
	/// </summary>
	GameObject m_continuousBeam;
	/// <summary>
	/// Set on every CanFire. Zero means no warning, and it also makes Update release any indicator.
	/// </summary>
	private float m_fThreatIndicatorDuration;
	FactionType m_sourceFaction = FactionType.Ork;
	private int m_iShotLaunchDataIndex;
	private HUDThreatIndicator m_ThreatIndicator;

	const float k_snapToGroundDist = 0.5f;

	public delegate void OnShootDelegate();
	public OnShootDelegate OnShoot = null;
	public delegate void OnBurstFiredDelegate();
	public OnBurstFiredDelegate OnBurstFired = null;
	public delegate void OnShootProjectile(Projectile p);
	public OnShootProjectile OnProjectileShot = null;
	

	/// <summary>
	/// Finds the owner early so Update's death check has a parent before Init runs. Init then
	/// overwrites it with the given parent.
	/// </summary>
	public void Awake()
	{
		m_ParentAttackable = GetComponentInParent<AttackableObject>();
	}
	
	//-----------------------------------------------------------------------------------
	public void Init(AttackableObject parent)
	{
		m_ParentAttackable = parent;
		m_eState = EState.Cooldown;
		// The weapon starts in Cooldown, not Ready. For example, a 2 to 4 second range with a
		// scale of 1.5 gives a first wait of 3 to 6 seconds.
		m_fCooldownTimer = CooldownScaleBeforeFirstShot * Random.Range(CooldownMin, CooldownMax);
		m_fShotTimer = 0;
		m_iShotsFired = 0;
		m_NPCAttackID = 0;
		m_ThreatIndicator = null;
		
		// Re-enables Update, which turns itself off while Ready and no muzzle flash is marked
		// active.
		enabled = true;

		foreach( ShotLaunchData data in ShotLaunchDataList)
		{
			if (data.MuzzleFlash != null)
			{
				data.MuzzleFlash.Init();
			}	
		}
		m_bMuzzleFlashActive = false;
		m_iShotLaunchDataIndex = 0;

		// Read from the parent just assigned, so Init needs a non-null parent.
		m_sourceFaction = m_ParentAttackable.Faction;
	}

	//-----------------------------------------------------------------------------------
	public bool CanFire(AttackableObjectReference target, Vector3 vLocalPosOnTarget)
	{
		m_fThreatIndicatorDuration = 0;
		// Clears the previous decision and stores the target before the validity check, so a
		// rejected call leaves no permission and no warning.
		m_bCanFire = false;
		m_TargetObjRef = target;
		m_vTargetLocalPos = vLocalPosOnTarget;
		UpdateTargetPosition();

		if (target == null || !target.IsValid())
		{
			return false;
		}

		// Only display threat indicators for player now to keep us from overloading the shield and the HUD
		// Special case for player shield - indicator is to closely connected to feedback for shield taking hits
		if (target.Attackable.GetType() == typeof(Player) && 
			!Game.GetInstance().GetPlayer().GetShield().IsOnCooldown())
		{
			// A warning time is set only for a target whose type is exactly Player and only while
			// the player's shield is off cooldown. Other targets keep zero and never get an
			// indicator.
			m_fThreatIndicatorDuration = UseThreatIndicator ? (1.0f / ThreatIndicatorSpeed) : 0f;
		}

		if (m_eState == EState.Ready)
		{
			bool isVisible = true;
			if (CheckLOSFirst)
			{
				// Any hit on the enemy-shot LOS layers between the next launch point to fire and
				// the target blocks the shot.
				Vector3 shotOrigin = ShotLaunchDataList[m_iShotLaunchDataIndex].LaunchTransform.position;
				Vector3 dir = m_vTarget - shotOrigin;
				float dist = dir.magnitude;
				dir.Normalize();
				int layermask = LayerHelper.GetLayerMaskForEnemyShotLOSTest();
				if (Physics.Raycast(shotOrigin, dir, dist, layermask))
				{
					isVisible = false;
				}
			}
			m_bCanFire = isVisible;
			if (m_bCanFire)
			{
				// The counter advances only when firing is granted, so rejected calls don't use up
				// IDs.
				m_NPCAttackID = s_iNPCAttackIDCounter++;
			}
			return m_bCanFire;
		}

		return false;
	}

	public float GetThreatIndicatorDuration()
	{
		return m_fThreatIndicatorDuration;
	}
	
	//-----------------------------------------------------------------------------------
	public void ResetCooldown()
	{
		// Doesn't change the state. If the weapon is in Cooldown, the next Update sees a timer at
		// or below zero and moves to Ready.
		m_fCooldownTimer = 0;
	}
	
	//-----------------------------------------------------------------------------------
	private void UpdateTargetPosition()
	{
		if (m_TargetObjRef != null && m_TargetObjRef.IsValid())
		{
			m_vTarget = m_TargetObjRef.Attackable.transform.TransformPoint(m_vTargetLocalPos);
		}
	}
	
	//-----------------------------------------------------------------------------------
	public void Fire()
	{
		// With m_fShotTimer at 0, the first Firing Update only subtracts deltaTime and the next
		// one fires, so the first shot comes one frame into the burst.
		if (m_bCanFire)
		{
			m_fShotTimer = 0f;
			m_iShotsFired = 0;
			enabled = true;
			// The warning path needs both the shield feature and a nonzero warning from CanFire.
			// Otherwise firing starts at once.
			if (GameFeatures.GetInstance().IsShieldAvailable() &&
				m_fThreatIndicatorDuration > 0f)
			{
				// Hands back any indicator left from an earlier burst before allocating a new one.
				ReleaseThreatIndicator();
				m_fThreatIndicatorTimer = m_fThreatIndicatorDuration;

				m_ThreatIndicator = Game.GetInstance().GetHUD().AllocThreatIndicator();
				m_ThreatIndicator.OnThreatStart(m_NPCAttackID, m_fThreatIndicatorDuration);
				// Pushes a first position and a full time fraction of 1, since the timer equals
				// the duration here.
				UpdateThreatIndicator();
				m_eState = EState.ThreatIndicator;
				
				if( UseThreatIndicator )
				{
					PTAudio.GetInstance().Play( ThreatAudioID, transform.position, false );
				}
			}
			else
			{
				m_eState = EState.Firing;
				if (OneSoundPerBurst)
				{
					PTAudio.GetInstance().Play(ShotAudioID, transform.position, false);
				}
			}
		}
   }

	public void OnDisable()
	{
		// Also runs when Update disables the component in Ready, so the indicator is handed back
		// then.
		ReleaseThreatIndicator();
	}

	//-----------------------------------------------------------------------------------
	private void UpdateThreatIndicator()
	{
		if (m_ThreatIndicator != null)
		{
			int count = ShotLaunchDataList.Count;
			Vector3 pos = Vector3.zero;
			for (int i = 0; i < count; i++)
			{
				pos += ShotLaunchDataList[i].LaunchTransform.position;
			}
			// The indicator sits at the average of all launch points.
			pos /= count;

			// The fraction runs from 1 at the start of the warning down to 0; for example, 0.25 s
			// left of 0.5 s gives 0.5. Callers reach this only while the duration is above zero.
			float timeLeft = m_fThreatIndicatorTimer / m_fThreatIndicatorDuration;
			m_ThreatIndicator.UpdateState(pos, timeLeft);
		}
	}

	//-----------------------------------------------------------------------------------
	private void ReleaseThreatIndicator()
	{
		if (m_ThreatIndicator != null)
		{
			// The HUD is notified before the reference is dropped.
			m_ThreatIndicator.OnThreatEliminated();
			m_ThreatIndicator = null;
		}
	}

	//-----------------------------------------------------------------------------------
	public bool IsActive()
	{
		// Cooldown counts as inactive even while Update is still running.
		return enabled && m_eState != EState.Cooldown;
	}

	//-----------------------------------------------------------------------------------
	public bool IsReady()
	{
		return m_eState == EState.Ready;
	}

	//-----------------------------------------------------------------------------------
	public bool IsThreatIndicatorActive()
	{
		return m_eState == EState.ThreatIndicator;
	}

	//-----------------------------------------------------------------------------------
	public void StopFiringContinuousBeam()
	{
		if (m_continuousBeam != null)
		{
			m_continuousBeam.SetActive(false);
			m_continuousBeam = null;

			// Only a ContinuousMuzzleFlash at the current launch index is stopped.
			ContinuousMuzzleFlash ml = ShotLaunchDataList[m_iShotLaunchDataIndex].MuzzleFlash as ContinuousMuzzleFlash;
			if (ml != null)
			{
				ml.Stop();
			}
		}
	}

	//-----------------------------------------------------------------------------------
	void Update()
	{
		// If the owner dies mid-loop, the weapon is forced to Ready and its indicator and beam are
		// dropped.
		if (null != m_ParentAttackable &&
			m_ParentAttackable.IsDead() &&
			m_eState != EState.Ready)
		{
			m_eState = EState.Ready;
			ReleaseThreatIndicator();
			StopFiringContinuousBeam();
		}
		switch (m_eState)
		{
			case EState.Ready:
				// m_bMuzzleFlashActive is set by FireShot and cleared only by Init, so after any
				// shot Update keeps running while Ready.
				if (!m_bMuzzleFlashActive)
				{
					enabled = false;
				}
				break;
			case EState.Cooldown:
				m_fCooldownTimer -= Time.deltaTime;
				if (m_fCooldownTimer <= 0)
				{
					m_eState = EState.Ready;
				}
				break;
			case EState.ThreatIndicator:
				UpdateTargetPosition();
				if (m_ThreatIndicator != null)
				{
					// Clamped at zero so the indicator never gets a negative time fraction.
					m_fThreatIndicatorTimer = Mathf.Max(m_fThreatIndicatorTimer - Time.deltaTime, 0f);
					if (m_fThreatIndicatorTimer <= 0f)
					{
						m_eState = EState.Firing;
						if (OneSoundPerBurst)
						{
							PTAudio.GetInstance().Play(ShotAudioID, transform.position, false);
						}
						// If the indicator can still be blocked when the warning runs out, the
						// player's shield is told the block was missed.
						if (m_ThreatIndicator.IsStillBlockable())
						{
							Game.GetInstance().GetPlayer().GetShield().OnFailedToBlockAttack();
						}
					}
				}
				break;
			case EState.Firing:
				// The timer must drop below zero before each shot, then DelayBetweenShots is added
				// back, so leftover frame time carries over. For example, -0.01 plus a 0.1 delay
				// gives 0.09 until the next shot.
				if (m_fShotTimer < 0)
				{
					UpdateTargetPosition();
					FireShot();
					m_iShotsFired++;
					if (m_iShotsFired >= ShotsPerBurst)
					{
						// Last shot of the burst: a new random cooldown starts, the indicator is
						// told the threat ended, OnBurstFired listeners run, and any beam is
						// stopped.
						m_eState = EState.Cooldown;
						m_fCooldownTimer = Random.Range(CooldownMin, CooldownMax);
						if (m_ThreatIndicator)
						{
							m_ThreatIndicator.OnThreatEnded();
						}
						if (OnBurstFired != null)
						{
							OnBurstFired();
						}
						StopFiringContinuousBeam();
					}
					else
					{
						m_fShotTimer += DelayBetweenShots;
					}
				}
				else
				{
					m_fShotTimer -= Time.deltaTime;
				}
				break;
			default:
				break;
		}

		// Runs in every state, so the indicator follows the launch points through both the warning
		// and the burst.
		if (m_fThreatIndicatorDuration > 0f)
		{
			UpdateThreatIndicator();
		}
		else
		{
			ReleaseThreatIndicator();
		}
	}
	
	//-----------------------------------------------------------------------------------
	void FireShot()
	{
		// Copy launch position so we can modify
		Transform launchTransform = ShotLaunchDataList[m_iShotLaunchDataIndex].LaunchTransform;
		Vector3 vFrom = launchTransform.position;
		Vector3 vAt = m_vTarget;
		bool bModifyDamageForNPC = false;
		if (m_TargetObjRef == Game.GetInstance().GetPlayer().Ref)
		{
			// Only apply NPC damage mod when NPC is hitting the player
			bModifyDamageForNPC = false;
		}
		else
		{
			// The damage modifier flag is true only when the target reference isn't the player's.
			// It is passed to both the bullet and the projectile launch.
			bModifyDamageForNPC = true;
		}



		if (InaccuracyConeAngle > 0)
		{
			Vector3 vAtDir = vAt - vFrom;
			if (!DualLinked || m_iShotLaunchDataIndex == 0)
			{
				float fHalfCone = InaccuracyConeAngle * 0.5f;
				// Each Euler axis gets a random angle within half the cone either way; a 10 degree
				// cone gives up to 5 degrees on each axis. The rotation is applied to the aim
				// vector, so the distance to the aim point stays the same.
				m_qInaccuracyRot = Quaternion.Euler(Random.Range(-fHalfCone, fHalfCone), Random.Range(-fHalfCone, fHalfCone), Random.Range(-fHalfCone, fHalfCone));

			}
			vAtDir = m_qInaccuracyRot * vAtDir;
			vAt = vFrom + vAtDir;
		}

		// Snap shooting position to ground, if enabled
		if (m_bSnapToGround)
		{
			RaycastHit hit;
			// On a hit the origin sits k_snapToGroundDist above the ground. With no hit within 50
			// units it is placed at that height above world y 0.
			if (Physics.Raycast(vFrom, Vector3.down, out hit, 50f, m_snapToGroundRaycastLayerMask))
			{
				vFrom = hit.point;
				vFrom.y += k_snapToGroundDist;
			}
			else
			{
				vFrom.y = k_snapToGroundDist;
			}

		}

		// Snap projectile target to ground, if enabled
		float distFromGround = 0f;
		if (m_bSnapToGround)
		{
			RaycastHit hit;
			if (Physics.Raycast(vAt, Vector3.down, out hit, 50f, m_snapToGroundRaycastLayerMask))
			{
				// Records how far the aim point was lowered, e.g. aim at y 3 over ground at y 1
				// gives 2. This is later passed on as the projectile's collision Y offset.
				distFromGround = vAt.y - hit.point.y;
				vAt = hit.point;
				vAt.y += k_snapToGroundDist;
			}
			else
			{
				distFromGround = vAt.y;
				vAt.y = k_snapToGroundDist;
			}

		}
		
		// BulletDefinition takes precedence over ProjectilePrefab. With neither set, nothing is
		// launched, but the muzzle flash, index step and OnShoot still run.
		if (BulletDefinition)
		{
			BulletManager.GetInstance().Launch(BulletDefinition, vFrom, vAt, m_ParentAttackable, m_NPCAttackID, bModifyDamageForNPC, m_sourceFaction);
			if (!OneSoundPerBurst)
			{
				PTAudio.GetInstance().Play(ShotAudioID, vFrom, false);
			}
		}
		else if (ProjectilePrefab)
		{
			if (!OneSoundPerBurst)
			{
				PTAudio.GetInstance().Play(ShotAudioID, vFrom, false);
			}
			// Spawn projectile
			Vector3 targetVelocity = Vector3.zero;
			if (m_TargetObjRef.IsValid())
			{
				targetVelocity = m_TargetObjRef.Attackable.GetVelocity();
			}
			GameObject newProjectileGo;

			// While a beam is alive, the same object is relaunched. A ProjectileLaser result is
			// kept as that beam.
			if (m_continuousBeam != null)
			{
				newProjectileGo = m_continuousBeam;
			}
			else
			{
				newProjectileGo = PTPoolManager.AllocFromPool(ProjectilePrefab, PTPoolManager.EObjectType.Projectile);
			}

			Projectile projectile = newProjectileGo.GetComponent<Projectile>();
			if (projectile is ProjectileLaser)
			{
				m_continuousBeam = newProjectileGo;
			}

			AttackableProjectile attackableProj = projectile.gameObject.GetComponent<AttackableProjectile>();
			if (attackableProj != null)
			{
				attackableProj.UnitID = m_ParentAttackable.UnitID;
			}

			if (DualLinked)
			{
				Vector3 barrelCenter = ShotLaunchDataList[m_iShotLaunchDataIndex].LaunchTransform.position;
				Vector3 gunCenter = Vector3.zero;
				for (int i = 0; i < ShotLaunchDataList.Count; i++)
				{
					gunCenter += (ShotLaunchDataList[i].LaunchTransform.position);
				}
				gunCenter /= ShotLaunchDataList.Count;
				// For example, barrels at x -1 and +1 around a centre at 0 shift their aim points
				// by -1 and +1, so the shots stay apart.
				Vector3 barrelOffsetFromGun = barrelCenter - gunCenter;
				vAt += barrelOffsetFromGun;
			}

			projectile.SetLaunchTransform(launchTransform);
			if (m_bSnapToGround)
			{
				projectile.SetCollisionYOffset(distFromGround);
			}

			// Support a different launch for homing missile projectiles
			ProjectileHomingMissile missileProjectile = projectile as ProjectileHomingMissile;
			if (null != missileProjectile)
			{
				// Homing missiles take a direction and the target reference instead of an aim
				// point and target velocity.
				Vector3 vLaunchDir = vAt - vFrom;
				missileProjectile.Launch(vFrom, vLaunchDir, m_TargetObjRef, m_ParentAttackable, Vector3.zero, m_sourceFaction, m_NPCAttackID, bModifyDamageForNPC);
			}
			else
			{
				projectile.Launch(vFrom, vAt, targetVelocity, m_ParentAttackable, Vector3.zero, m_sourceFaction, m_NPCAttackID, bModifyDamageForNPC);
			}

			if (OnProjectileShot != null)
			{
				OnProjectileShot(projectile);
			}
		}

		if (ShotLaunchDataList[m_iShotLaunchDataIndex].MuzzleFlash != null)
		{
			Vector3 vDir = (vAt - vFrom).normalized;
			// The flash points along the final shot direction, after inaccuracy, ground snapping
			// and the dual-link shift.
			ShotLaunchDataList[m_iShotLaunchDataIndex].MuzzleFlash.Play(vDir);
		}

		m_bMuzzleFlashActive = true;

		m_iShotLaunchDataIndex++;
		if (m_iShotLaunchDataIndex >= ShotLaunchDataList.Count)
		{
			m_iShotLaunchDataIndex = 0;
		}
		
		if (OnShoot != null)
		{
			OnShoot();
		}
	}

	//-----------------------------------------------------------------------------------
	public Vector3 GetTargetPointOnPlayer()
	{
		// Find player "center of mass" and scatter a bit
		Vector3 vTargetLocalPos = Game.GetInstance().GetPlayer().GetPosition() + new Vector3(0f, 7.5f, 0f);
		// Scatters the aim point up to 2 units around a point 7.5 units above the player's
		// position.
		vTargetLocalPos += Random.insideUnitSphere * 2f; // aim near the center of the player
		return vTargetLocalPos;
	}

	//-----------------------------------------------------------------------------------
	public HUDThreatIndicator GetThreatIndicator()
	{
		return m_ThreatIndicator;	
	}

}
