/// <summary>
/// Describes item sub types
/// </summary>
public enum ItemSubType {
	/// <summary>
	/// None is -1, so Chainsword is 0 and Count equals the number of real sub-types (19).
	/// </summary>
	None = -1,

	// Weapon
	Chainsword,
	PowerFist,
	Stubber,
	Melta,
	BattleCannon,
	ThermalCannon,
	GatlingCannon,
	RocketLauncher,
	MissileLauncher,
	AutoCannon,
	Helm,
	Shield,
	Carapace,
	Pauldrons,
	Chest,
	Legs,
	LightningCannon,
	Graviton,
	Count,
}
