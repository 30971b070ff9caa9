/// <summary>
/// None is 0 and the default; HealthOver and HealthUnder follow it.
/// </summary>
public enum EWPCondition
{
	None,
	HealthOver,
	HealthUnder
}
