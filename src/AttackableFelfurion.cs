/*
 * A large enemy whose jump preparation step does nothing.
 */
using UnityEngine;

[SelectionBase]
public class AttackableFelfurion : AttackableLargeEnemy {

	protected override void Prepare_Jump(WaypointCommand wpComm)
	{
	}

}
