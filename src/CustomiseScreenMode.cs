/// <summary>
/// How the customise screen may be left: Normal goes back to the previous screen, NoExit (after
/// the knight is first named) only lets the player finish.
/// </summary>
public enum CustomiseScreenMode
{
	Normal,
	NoExit
}
