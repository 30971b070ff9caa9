/*
 * Adds a recoil effect to a ground tank. When the main weapon fires, the hull and cannon are
 * pushed back along their forward axes by two animation curves over m_ShotMoveAnimDuration
 * seconds, with waypoint movement paused. Init hooks the weapon callback, OnShotFired records the
 * start positions, and Update plays the motion and re-enables movement when it ends.
 */
using UnityEngine;

public class AttackableBurstaTank : AttackableGroundVehicle
{

	[SerializeField]
	private NPCWeapon m_mainNPCWeapon = null;

	[SerializeField]
	private BehaviourHandlerWaypointMovement m_movementBehaviourHandler = null;

	[SerializeField]
	private AnimationCurve m_shotMoveAnimCurve = null;

	[SerializeField]
	private AnimationCurve m_canonShotMoveAnimCurve = null;

	[SerializeField]
	private Transform m_canonTransform = null;

	[SerializeField]
	private float m_ShotMoveAnimDuration = 1.0f;

	private Vector3 m_ShotStartPos = Vector3.zero;
	private Vector3 m_canonShotStartPos = Vector3.zero;

	private bool m_animateShotMove = false;	

	private float m_currentShotMoveTimer = 0f;

	protected override void Init( bool forceReinitMaterials = false )
	{
		base.Init( false );

		// Assignment rather than += means repeated Init calls on a pooled tank leave a single
		// handler.
		m_mainNPCWeapon.OnShoot = OnShotFired;
		m_movementBehaviourHandler.enabled = true;
		m_animateShotMove = false;
		m_canonTransform.parent.localRotation = Quaternion.Euler( new Vector3( 0f, 0f, 0f ) );
	}

	protected override void Update()
	{
		base.Update();

		if( !IsDead() && m_animateShotMove )
		{
			m_currentShotMoveTimer += Time.deltaTime;
			m_movementBehaviourHandler.enabled = false;

			// Offsets are measured from the positions saved at the shot, so frames do not
			// accumulate drift; with a 1 s duration at 0.25 s the curve is read at 0.25.
			transform.position = m_ShotStartPos -
				transform.forward * m_shotMoveAnimCurve.Evaluate( m_currentShotMoveTimer / m_ShotMoveAnimDuration ); 

			m_canonTransform.position = m_canonShotStartPos -
				m_canonTransform.forward * m_canonShotMoveAnimCurve.Evaluate( m_currentShotMoveTimer / m_ShotMoveAnimDuration );

			if( m_currentShotMoveTimer >= m_ShotMoveAnimDuration )
			{
				m_movementBehaviourHandler.enabled = true;
				m_animateShotMove = false;
			}
		}
	}

	private void OnShotFired()
	{
		m_ShotStartPos = transform.position;
		m_canonShotStartPos = m_canonTransform.position;
		m_animateShotMove = true;
		m_currentShotMoveTimer = 0f;
	}

	public NPCWeapon GetMainWeapon()
	{
		return m_mainNPCWeapon; 
	}

	public override void OnReturnToPool()
	{
		// The cannon is reset only if the tank is pooled mid-recoil.
		if( m_animateShotMove )
		{
			m_canonTransform.localPosition = Vector3.zero;
			m_canonTransform.parent.localRotation = Quaternion.Euler( new Vector3( 0f, 0f, 0f ) );
		}
		
		m_movementBehaviourHandler.enabled = true;
		base.OnReturnToPool();
	}
}
