/// <summary>
/// Idle until the objective is started.
/// </summary>
public enum EObjectiveState
{
	Idle,
	Active,
	Success,
	Failure
}
