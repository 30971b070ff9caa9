/// <summary>
/// The look of the animated crate: one per item quality, then one per kind of non-item reward.
/// </summary>
public enum CrateModelType
{
	White,
	Green,
	Blue,
	Purple,
	Orange,
	Consumable,
	Gold,
	Ore,
	ValourMedal,
	VIPToken
}
