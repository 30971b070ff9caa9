/// <summary>
/// Fourteen commands valued 0 to 13; the four weapon commands are consecutive.
/// </summary>
public enum EWPCommand
{
	SetDirection,
	SetMovementSpeed,
	Pause,
	AnimTrigger,
	PrimaryWeapon,
	SecondaryWeapon,
	TertiaryWeapon,
	QuaternaryWeapon,
	Melee,
	Jump,
	SpawnUnits,
	Despawn,
	ToggleDestructibleBodyPart,
	WaypCommSeqGOTO
}
