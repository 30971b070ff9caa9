/// <summary>
/// Picks one of six directions: the X, Y or Z axis, positive or negative.
/// </summary>
public enum CharacterEffectOrientation
{
	X,
	Y,
	Z,
	NegativeX,
	NegativeY,
	NegativeZ
}
