/// <summary>
/// Three positions: Left (0, the default), Right (1) and Bottom (2).
/// </summary>
public enum EMissionDialogPosition
{
	Left,
	Right,
	Bottom
}
