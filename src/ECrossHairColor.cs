/// <summary>
/// Colour of the weapon tutorial crosshair: its own colour while the aim is valid, grey otherwise.
/// </summary>
public enum ECrossHairColor
{
	Original,
	GrayedOut,
}
