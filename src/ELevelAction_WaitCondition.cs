/// <summary>
/// Two conditions: Time (0, the default) and KeyEvent (1).
/// </summary>
public enum ELevelAction_WaitCondition
{
	Time,
	KeyEvent
}
