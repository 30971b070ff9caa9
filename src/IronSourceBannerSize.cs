/// <summary>
/// Enum of banner sizes. BANNER is set to 1, so LARGE_BANNER is 2 and RECTANGLE_BANNER is 3.
/// </summary>
public enum IronSourceBannerSize
{
	BANNER = 1,
	LARGE_BANNER,
	RECTANGLE_BANNER,
}
