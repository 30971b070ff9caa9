/*
 * Base for carapace launchers that aim at the first queued target and fire a set number of bursts
 * at it, one per cooldown. BeginFiring resets the counter and timer. Update_Firing counts down and
 * calls the overridable FireBurst. Once the target is spent or invalid, TargetNext advances to the
 * next target and re-aims at the new first one. Subclasses supply only the projectile launch in
 * FireBurst.
 */
using UnityEngine;
using System.Linq;

public class PlayerRotatingLauncher : PlayerCarapaceWeapon
{
	protected PlayerAttackBurstTarget m_currentTarget;

	[SerializeField]
	private float m_shotCooldownTime = 0.1f;
	protected float m_shotTimer = 0.0f;
	protected int m_shotCount = 0;
	protected int m_totalShots = 0;

	
	//----------------------------------------------------------------------------------
	protected override void Update_Facing()
	{
		if (m_currentState == State.StartAttack && m_attackTargets != null && m_attackTargets.Count > 0)
		{
			// Facing aims at the first target in the list only, not an average over all targets.
			PlayerAttackBurstTarget firstTarget = m_attackTargets.First();

			Vector3 targetPos = firstTarget.AttackRef.Attackable.GetWorldTargetPosition();
			Vector3 projStart = transform.position + m_barrellOffset;
			m_endFacingVec = Vector3.Normalize(targetPos - projStart);
			m_prevWorldRot = transform.rotation;
			m_rotTimer = 0.0f;

			m_currentState = State.Turning;
		}
		TurnToTarget();
	}

	//----------------------------------------------------------------------------------
	protected override void TargetNext(PlayerAttackBurstTarget prev)
	{
		// The re-aim below runs after the base call, so it reads whatever list the base leaves
		// behind. Resetting the rotation timer restarts the turn from the current rotation.
		base.TargetNext(prev);
		
		if (m_attackTargets != null && m_attackTargets.Count > 0)
		{
			PlayerAttackBurstTarget firstTarget = m_attackTargets.First();

			Vector3 targetPos = firstTarget.AttackRef.Attackable.GetWorldTargetPosition();
			Vector3 projStart = transform.position + m_barrellOffset;
			m_endFacingVec = Vector3.Normalize(targetPos - projStart);
			m_prevWorldRot = transform.rotation;
			m_rotTimer = 0.0f;
		}

        // A light haptic pulse plays on every target switch, even when no targets remain.
        Haptics.Instance.TriggerImpact(Haptics.ImpactTypes.Light);
    }

	//----------------------------------------------------------------------------------
	protected override void BeginFiring(PlayerAttackBurstTarget target)
	{
		m_shotCount = 0;
		m_shotTimer = m_shotCooldownTime;
		m_totalShots = target.NumBursts;
		m_currentTarget = target;

		base.BeginFiring(target);
	}

	//----------------------------------------------------------------------------------
	protected override void Update_Firing()
	{
		m_shotTimer -= Time.deltaTime;
		if (m_shotTimer <= 0.0f)
		{
			// With NumBursts 2 and a 0.1 cooldown, bursts fire at about 0.1 and 0.2 seconds, and
			// the expiry at 0.3 moves to the next target.
			if (m_currentTarget.AttackRef.IsValid() && m_shotCount < m_totalShots)
			{
				FireBurst();
				m_shotTimer = m_shotCooldownTime;
				m_shotCount++;
			}
			else
			{
				TargetNext(m_currentTarget);
			}
		}
	}
	
	protected virtual void FireBurst()
	{
	}
}
