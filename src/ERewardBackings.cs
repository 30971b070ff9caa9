/// <summary>
/// Backing art for reward views; the value indexes UIIcons' reward backing list.
/// </summary>
public enum ERewardBackings
{
	Crate_Uncoloured,
	Gold,
	Ore,
	Blessings
}
