/// <summary>
/// Every speed declared after Walk except Pause counts as moving quickly.
/// </summary>
public enum EPlayerMovementSpeed
{
	SlowWalk,
	Walk,
	Run,
	Sprint,
	Pause,
	HardPause,
	Unpause
}
