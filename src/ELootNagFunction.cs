/// <summary>
/// What the player asked for when the loot warning (UIDialog_LootReviveNag) stopped them.
/// </summary>
public enum ELootNagFunction
{
	Restart,
	Quit
}
