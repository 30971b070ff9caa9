/// <summary>
/// Seven score events valued 0 to 6, with Kill first and default.
/// </summary>
public enum EScoreEvent
{
	Kill,
	SwiftDeath,
	KillStreak,
	KillBeforeSpawnUnits,
	Melee,
	Execution,
	DropCombo
}
