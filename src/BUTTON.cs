/// <summary>
/// Pointer buttons by the index PTMouse takes; the first touch counts as LEFT.
/// </summary>
public enum BUTTON
{
	LEFT = 0
}
