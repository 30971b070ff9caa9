/// <summary>
/// Four durations from None (0, the default) up to Long (3).
/// </summary>
public enum EMissionDialogPositionTimeToLive
{
	None,
	Short,
	Medium,
	Long
}
