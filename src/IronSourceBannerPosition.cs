public enum IronSourceBannerPosition
{
	// Banner Position
	TOP = 1,
	/// <summary>
	/// There is no 0 value, so an unset position matches neither TOP nor BOTTOM.
	/// </summary>
	BOTTOM = 2
}
