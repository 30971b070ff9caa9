/// <summary>
/// Where the front end places the player's knight (FrontEnd.SetupKnight): its main spot, the spot
/// for viewing another knight's profile, the event knight's spot, or the multiplayer line-up.
/// </summary>
public enum FEKnightLocation
{
	Default,
	OtherKnightProfile,
	EventKnight,
	Multiplayer
}
