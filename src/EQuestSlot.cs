/// <summary>
/// The kinds of quest slot a quest can be instantiated into.
/// </summary>
public enum EQuestSlot
{
	AlwaysOn,
	Progress,
	Daily,
	Weekly,
	VIP
}
