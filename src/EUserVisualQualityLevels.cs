/// <summary>
/// Visual quality choices, lowest first. The values are saved as ints and stepped through one at a
/// time, so they stay contiguous.
/// </summary>
public enum EUserVisualQualityLevels
{
	Low,
	Medium,
	High,
	SuperHigh
}
