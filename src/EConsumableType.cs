/// <summary>
/// Two kinds: Revive (0, the default) and MissionPassive (1).
/// </summary>
public enum EConsumableType
{
	Revive,
	MissionPassive
}
