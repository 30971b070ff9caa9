/// <summary>
/// Two modes: StandardSequence (0, the default) and ShuffleUntilKeyEvent (1).
/// </summary>
public enum ESpawnSequencerMode
{
	StandardSequence,
	ShuffleUntilKeyEvent
}
