/*
 * A hover vehicle whose animator blends a Direction parameter from the tilt movement's turn
 * direction while it is not firing. While the attack behaviour is active, it eases that parameter
 * back to zero and then disables the animator. Init must run before Update, since Update uses the
 * components it caches. On death it adds a pooled explosion whose debris carries its forward
 * speed, applies blast damage ahead of it and despawns at once.
 */
using UnityEngine;

[SelectionBase]
public class AttackableHellBlade : AttackableHoverVehicle
{
	#region CachedComponents

	private Animator						m_animator 					= null;

	private BehaviourHandlerFaceTargetAttack m_attackBehaviour          = null;
	private BehaviourHandlerWaypointTiltMovement m_tiltMovementBehaviour = null;

	#endregion
	#region PublicParameters

	[SerializeField]
	float									m_explosionDebrisVelocityForce = 3.0f;

	#endregion

	#region NativeMonoBehaviourMethods

	protected override void Init( bool forceReinitMaterials = false )
	{
		base.Init( false );

		m_animator = GetComponent< Animator >();

		m_tiltMovementBehaviour = GetComponent< BehaviourHandlerWaypointTiltMovement >();

		m_attackBehaviour = GetComponent< BehaviourHandlerFaceTargetAttack >();

		m_tiltMovementBehaviour.ForkRotationEnabled = false;
	}

	protected override void Update()
	{
		base.Update();

		bool firing = m_attackBehaviour.IsInactive() == false ? true : false;

		if ( firing == false )
		{
			if ( m_animator.enabled == false )
			{
				m_animator.enabled = true;
			}
			
			float currentValue = m_animator.GetFloat( "Direction" );

			// Example: TurnDirection 1 and speed multiplier 1 give a target of -1.5; from 0, one
			// frame moves Direction 15% of the gap, to -0.225.
			float valueToLerp = -m_tiltMovementBehaviour.TurnDirection * 1.5f * m_tiltMovementBehaviour.CurrentSpeedMultiplier;

			float lerpedValue = Mathf.Lerp( currentValue, valueToLerp, 0.15f );

			m_animator.SetFloat( "Direction", lerpedValue );
		}
		// Turn off this predefined animation
		else if ( m_animator.enabled == true )
		{
			float angle = m_animator.GetFloat( "Direction" );

			// Values inside ±0.05 are snapped to exactly 0, so the next frame reaches this branch
			// and disables the animator; larger values move 1 unit per second toward zero.
			if ( angle == 0.0f )
			{
				m_animator.enabled = false;
			}	
			else if ( angle > 0.05f )
			{
				angle -= 1.0f * Time.deltaTime;
				m_animator.SetFloat( "Direction", angle );
			}
			else if ( angle < -0.05f )
			{
				angle += 1.0f * Time.deltaTime;
				m_animator.SetFloat( "Direction", angle );
			}
			else
			{
				angle = 0.0f;
				m_animator.SetFloat( "Direction", angle );
			}
		}
	}

	#endregion

	public override void
	OnKilled( AttackInfo atk )
	{
		base.OnKilled( atk );
		// Spawn an explosion just above us whose debris carries the hellblade's forward velocity.
		GameObject explosion = PTPoolManager.AllocExplosionDebisWithCustomAdditionalVelocityFromPool( m_FirstExplosionPrefab, 
		                                                                                              PTPoolManager.EObjectType.FX, 
		                                                                                              transform.forward * m_explosionDebrisVelocityForce * m_tiltMovementBehaviour.CurrentSpeedMultiplier );
		// The base OnKilled has already started the crash state, and DespawnNow below removes the
		// vehicle right away.
		explosion.transform.position = transform.position + new Vector3( 0.0f, 1.0f, 0.0f );
		explosion.transform.rotation = transform.rotation;
		
		ExplosionPooled explosionPooled = explosion.GetComponent<ExplosionPooled>();
		if( null != explosionPooled )
		{
			explosionPooled.ApplyBlastAOE( transform.position, transform.position + transform.forward * 2.0f, m_iLevel );
		}
		Game.GetInstance().GetCameraManager().TriggerSmallShake();

		DespawnNow();
	}
}
