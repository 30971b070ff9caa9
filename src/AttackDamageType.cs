/// <summary>
/// Names how an attack deals its damage: Piercing, Single or AOE.
/// </summary>
public enum AttackDamageType
{
	Piercing,
	Single,
	AOE
}
