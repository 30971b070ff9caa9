/*
 * A large enemy whose death also kills all units made by its spawn behaviour, if it has one.
 */
using UnityEngine;

public class AttackableGargantuanSquiggoth : AttackableLargeEnemy {
	
	public override void 
	OnKilled ( AttackInfo atk )
	{
		base.OnKilled( atk );
		
		BehaviourHandlerSpawnUnits spawnBehaviour = GetComponent<BehaviourHandlerSpawnUnits>();
		if ( null != spawnBehaviour )
		{
			spawnBehaviour.KillAllSpawnedUnits( AttackType.VehicleExplosion, AttackSource.Environment );
		}
	}
}
