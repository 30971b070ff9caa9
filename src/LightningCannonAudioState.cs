/// <summary>
/// Enum of the lightning cannon audio states, from idle through aiming and firing to dry fire.
/// </summary>
public enum LightningCannonAudioState
{
	Idle,
	AimStart,
	AimLoop,
	Fire,
	DryFire,
}
