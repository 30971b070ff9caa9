/// <summary>
/// Six outcomes declared from ExtremelyEarly to Late, valued 0 to 5.
/// </summary>
public enum EMeleeOutcomeType
{
	ExtremelyEarly,
	Early,
	SlightlyEarly,
	Hit,
	Critical,
	Late
}
