/// <summary>
/// The cannon kinds an NPC knight can carry, as the cannon item sub types name them.
/// </summary>
public enum CannonSubType
{
	BattleCannon,
	ThermalCannon,
	GatlingCannon,
	LightningCannon
}
