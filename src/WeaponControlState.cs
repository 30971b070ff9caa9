/// <summary>
/// The action state of the weapon controller. This describes the current mode of firing the player is using.
/// </summary>
public enum WeaponControlState
{
	/// <summary>
	/// Idle is 0. Only one firing mode is active at a time.
	/// </summary>
	Idle,						// There's nothing going on with the weapons
	BasicShooting,				// The knight's weapon is being fired
	CannonShooting,				// The knight's secondary weapon is being fired
	TargetLocking				// The player is trying to lock to a target
};
