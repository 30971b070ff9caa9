/*
 * A large flying enemy that, when killed by a non-null attack, enables its hover-to-land movement
 * at zero target speed and gives it its measured height above ground.
 */
using UnityEngine;

[SelectionBase]
public class AttackableHellDrake : AttackableLargeEnemy
{
	#region CachedComponents

	private BehaviourHandlerMovementHoverToLand m_movementBehaviour = null;

	#endregion

	#region NativeMonoBehaviourMethods

	public override AttackableLockType BaseType
	{
		get
		{
			return AttackableLockType.Flying;
		}
	}

	protected override void Init( bool forceReinitMaterials = false )
	{
		base.Init( false );

		// This is cached here because OnKilled enables it without looking it up.
		m_movementBehaviour = GetComponent< BehaviourHandlerMovementHoverToLand >();
	}

	public override void
	OnKilled( AttackInfo attackInfo )
	{
		base.OnKilled( attackInfo );

		if ( attackInfo != null )
		{
			float distanceToGround;

			RaycastHit hit;
			
			if ( Physics.Raycast( transform.position, Vector3.down, out hit, Mathf.Infinity, LayerHelper.TerrainAlignmentLayerMask() ) ) 
			{
				distanceToGround = hit.distance;
			}
			else
			{
				// With no terrain hit below, the height above world y = 0 is used instead.
				distanceToGround = transform.position.y;
			}
			
			m_movementBehaviour.enabled = true;

			m_movementBehaviour.SetTargetSpeedMultiplier( 0.0f );
			m_movementBehaviour.SetDistanceToGround( distanceToGround );
		}
	}

	#endregion
}
