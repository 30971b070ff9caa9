/// <summary>
/// The weapon type currently selected for the weapon icon.
/// </summary>
public enum SelectedWeaponType 
{
	/// <summary>
	/// Default is 0 and means the basic weapon.
	/// </summary>
	Default,
	PrimaryCannon,
	CarapaceWeapon
};
