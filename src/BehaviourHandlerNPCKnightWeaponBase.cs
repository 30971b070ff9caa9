/*
 * Extends the attack handler for knight NPCs. It hooks the weapon's shot and burst callbacks, can
 * cancel shooting on entering melee, and turns the upper body toward the current target. Update
 * works out a smoothed yaw and pitch, passes the yaw to the animator, and stores a rotation that
 * LateUpdate layers on the animated pose. A linked second handler's target can also steer the
 * body.
 */
using UnityEngine;

public class BehaviourHandlerNPCKnightWeaponBase : BehaviourHandlerAttack 
{
	/// <summary>
	/// Added to the NPC's position so the pitch is measured from head height rather than from the
	/// feet.
	/// </summary>
	public const float c_fHeadHeight = 8.0f;
	private const float c_fUpperBodyYRotLimit = 120.0f;
	private const float c_fUpperBodyXRotLimit = 45.0f;
	private const float c_fUpperBodyYRotFromAnims = 90.0f;
	
	/// <summary>
	/// Holds the last pose applied in LateUpdate, so that in inactive frames the body keeps that
	/// pose.
	/// </summary>
	private Quaternion m_prevUpperBodyRotation = Quaternion.identity;
	private Quaternion m_CodeDrivenUpperBodyRotation = Quaternion.identity;
	[SerializeField]
	private bool m_drivingBodyOrientation;
	[SerializeField]
	private Transform m_UpperBody;

	[SerializeField]
	private bool m_cancelShootingOnEnteringMelee = true;
	[SerializeField]
	private BehaviourHandlerNPCKnightWeaponBase m_otherTargettingBH;
	[SerializeField]
	private GunBarrelHeatGlow m_HeatGlow;

	private bool m_updatedThisFrame;

	/// <summary>
	/// Grows by frame time while a valid target is tracked and is capped at 1. It sets how fast the
	/// body turns when the looking state holds but the target is not valid.
	/// </summary>
	private float m_fAutoCenterBodyRate;
	private float m_fUpperBodyLocalYRot;
	private float m_fUpperBodyLocalXRot;

	protected void SetupBase(GunBarrelHeatGlow gbhg = null)
	{
		// These assignments replace any callbacks already set on the weapon.
		Weapon.OnShoot = OnShotFired;
		Weapon.OnBurstFired = OnBurstFinished;

		m_HeatGlow = gbhg;
	}

	public void OnEnteredMelee()
	{
		if( m_cancelShootingOnEnteringMelee )
		{
			// Sends the command for this weapon type with a value of 0 through the normal command
			// path.
			WaypointCommand cancelCommand = new WaypointCommand(BehaviourHandlerAttack.GetEWPCommandForWeaponType(WeaponType), 0);
			ProcessCommand(cancelCommand);
		}
	}

	public void OnExitedMelee()
	{
	}

	protected virtual void OnShotFired()
	{
		if( null != m_HeatGlow )
			m_HeatGlow.Trigger ();
	}
	
	protected virtual void OnBurstFinished()
	{
	}

	protected override void Update () 
	{
		base.Update();

		m_updatedThisFrame = Game.GetInstance().IsInActiveState();
			// Runs every frame; the active-state flag only affects what LateUpdate does.
			UpdateUpperBody(Time.deltaTime);

	}

	public void LateUpdate()
	{
		//only needed because animations and code work out the upper body rotation differently and thus fight each other.  There are ways to work round this by specifying animations as additive, but since there are few animations used to drive this upperbody rotation it's easy to just force it for now.
		if( m_drivingBodyOrientation )
		{
			if( m_updatedThisFrame )
			{
				// LateUpdate runs after the Animator, so multiplying here adds the code rotation
				// on top of the animated pose instead of being overwritten by it.
				m_UpperBody.localRotation = m_UpperBody.localRotation * m_CodeDrivenUpperBodyRotation;
				m_prevUpperBodyRotation = m_UpperBody.transform.localRotation;
			}
			else
			{
				m_UpperBody.localRotation = m_prevUpperBodyRotation;
			}
		}
	}

	private void UpdateUpperBody(float fTimeStep)
	{
		if( m_drivingBodyOrientation )
		{
			AttackableObjectReference  targetA = null;
			AttackableObjectReference targetB = null;
			// Short-circuits, so the linked handler is only checked when this one is not looking,
			// and targetB stays null otherwise.
			if( IsLookingAtTarget(out targetA) || ( null != m_otherTargettingBH && m_otherTargettingBH.IsLookingAtTarget(out targetB) ) )
			{
				Vector3 eyeOffset = new Vector3(0, c_fHeadHeight, 0);
				// Defaults to forward, so the desired yaw is 0 when there is no valid target.
				Vector3 deltaToTarget = transform.forward;
				bool targetIsValid = false;
				AttackableObjectReference target = targetA != null ? targetA : targetB;
				if( target != null && target.IsValid() && null != target.Attackable )
				{
					targetIsValid = true;
					deltaToTarget = target.Attackable.transform.position - (transform.position + eyeOffset);
					m_fAutoCenterBodyRate = Mathf.Min(1, m_fAutoCenterBodyRate + fTimeStep);
				}

				// At a 0.02 s frame, a valid target gives a lerp factor of 0.06; an invalid one
				// with a rate of 0.5 gives 0.0225.
				float fDeltaTime = fTimeStep * (targetIsValid ? 3.0f : 2.25f * Mathf.Clamp01(m_fAutoCenterBodyRate));

				float fUpperBodyLocalDesiredYRot = PTMath.XZAngleBetweenVectors(deltaToTarget, transform.forward);
				fUpperBodyLocalDesiredYRot = Mathf.Clamp(fUpperBodyLocalDesiredYRot, -c_fUpperBodyYRotLimit, c_fUpperBodyYRotLimit);
				m_fUpperBodyLocalYRot = Mathf.Lerp(m_fUpperBodyLocalYRot, fUpperBodyLocalDesiredYRot, fDeltaTime);

				Vector3 xzPlaneProjection = deltaToTarget;
				// The divisor is the full delta length, including its height. The result is
				// negated, so a target above head height gives a negative X angle, clamped to
				// ±45°.
				float fUpperBodyLocalDesiredXRot = -Mathf.Atan(deltaToTarget.y / xzPlaneProjection.magnitude) * Mathf.Rad2Deg;
				fUpperBodyLocalDesiredXRot = Mathf.Clamp(fUpperBodyLocalDesiredXRot, -c_fUpperBodyXRotLimit, c_fUpperBodyXRotLimit);
				m_fUpperBodyLocalXRot = Mathf.Lerp(m_fUpperBodyLocalXRot, fUpperBodyLocalDesiredXRot, fDeltaTime);

			}
			else
			{
				// With no target, yaw and pitch both ease back to 0.
				float fDeltaTime = fTimeStep * 2.25f;
				m_fUpperBodyLocalYRot = Mathf.Lerp(m_fUpperBodyLocalYRot, 0, fDeltaTime);
				m_fUpperBodyLocalXRot = Mathf.Lerp(m_fUpperBodyLocalXRot, 0, fDeltaTime);
			}

			// Yaw is clamped to ±120°, so this stays within -1..1; for example, 60° gives 0.5.
			float fLookDirYAnimValue = m_fUpperBodyLocalYRot / c_fUpperBodyYRotLimit;
			m_Animator.SetFloat("LookDirection", fLookDirYAnimValue);

			// Code adds only 30° per unit of LookDirection, for example 15° at 0.5, and leaves the
			// rest of the turn to the animation.
			m_CodeDrivenUpperBodyRotation = Quaternion.Euler(m_fUpperBodyLocalXRot, 30.0f * fLookDirYAnimValue, 0);
		}
	}

	public bool IsLookingAtTarget(out AttackableObjectReference target)
	{
		// Counts as looking while the weapon is active or not ready. The target returned may still
		// be null or invalid.
		if (m_bWeaponActive || !Weapon.IsReady())
		{
			target = m_TargetObjRef;
			return true;
		}

		target = null;
		return false;
	}
}
