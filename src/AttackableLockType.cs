/// <summary>
/// The kind of target an attackable reports as its BaseType; infantry report GroundTroop.
/// </summary>
public enum AttackableLockType
{
	Default,
	GroundTroop,
	GroundFastMover,
	LargeUnit,
	Flying,
	Projectile
}
