/// <summary>
/// Four states valued 0 to 3; Start is the default value.
/// </summary>
public enum ESpawnerState
{
	Start,
	Ready,
	Spawning,
	Done
}
