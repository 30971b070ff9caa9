/// <summary>
/// Ammo hints associated with the weapon-specific tutorials
/// </summary>
public enum TutorialAmmoHint
{
	/// <summary>
	/// Same order as TutorialScreen, so the ordinals line up between the two.
	/// </summary>
	DefaultWeapon,
	CannonWeapon,
	CarapaceWeapon
};
