/// <summary>
/// Output resolution choices, from full native resolution down. The values are saved as ints and
/// stepped through one at a time, so they stay contiguous with Lowest last.
/// </summary>
public enum EUserResolutionLevels
{
	Full,
	Reduced,
	Lowest
}
