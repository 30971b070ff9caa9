/// <summary>
/// A subscription made in code that only cues its callback when the event fires; it names no
/// function and carries no command of its own.
/// </summary>
public class KeyEventSub_Cue : KeyEventSub
{
}
