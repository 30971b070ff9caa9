/// <summary>
/// One value per HUD objective template; None shows no HUD element.
/// </summary>
public enum EHUDObjectiveLayout
{
	None,
	KillCount,
	PercentageBar,
	HealthBar,
	Timer
}
