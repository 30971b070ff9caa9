/// <summary>
/// Four attackable events valued 0 to 3, with AttackableSpawned first and default.
/// </summary>
public enum EObjectiveAttackableEvent
{
	AttackableSpawned,
	AttackableAttacked,
	AttackableKilled,
	AttackableDespawned
}
