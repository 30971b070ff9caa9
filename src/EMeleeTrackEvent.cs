/// <summary>
/// Five event kinds valued 0 to 4, with Impact first and default.
/// </summary>
public enum EMeleeTrackEvent
{
	Impact,
	Audio,
	StopLoopingAudio,
	PlayerFX,
	EnemyFX
}
