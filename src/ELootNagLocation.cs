/// <summary>
/// The screen the loot warning (UIDialog_LootReviveNag) was raised from.
/// </summary>
public enum ELootNagLocation
{
	PauseScreen
}
