/// <summary>
/// Valid tutorial screens for the weapon-specific tutorials, which occur when the weapon is found.
/// </summary>
public enum TutorialScreen
{
	DefaultWeapon,
	CannonWeapon,
	CarapaceWeapon
};
