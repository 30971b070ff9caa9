/// <summary>
/// Five action kinds an FSAction value picks from: Anim, SFX, FX, Destroy and CharacterFX.
/// </summary>
public enum FSAction
{
	Anim,
	SFX,
	FX,
	Destroy,
	CharacterFX
}
