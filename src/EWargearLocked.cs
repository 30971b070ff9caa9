/// <summary>
/// How a locked wargear slot is drawn; the value indexes UIIcons' locked slot list.
/// </summary>
public enum EWargearLocked
{
	Normal,
	Cutout
}
