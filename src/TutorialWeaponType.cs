/// <summary>
/// All the possible types of weapon that can trigger a tutorial
/// </summary>
public enum TutorialWeaponType
{
	/// <summary>
	/// MeltaGun is 0 and is the default value.
	/// </summary>
	MeltaGun,
	GatlingCannon,
	ThermalCannon,
	BattleCannon,
	CarapaceWeapon,
	Stubber
};
