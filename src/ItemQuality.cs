public enum ItemQuality
{
	Common,
	Reinforced,
	Superior,
	Masterwork,
	Artifact,

	/// <summary>
	/// Count is not a quality. It equals the number of real qualities (5), so it works as an array
	/// size or loop bound.
	/// </summary>
	Count,

	/// <summary>
	/// Debug stands after Count: no real quality, and no offer art (UIScreen_Deal).
	/// </summary>
	Debug
}
