/// <summary>
/// Enum that picks the player or the opponent; Count equals 2 and can size arrays indexed by the
/// enum.
/// </summary>
public enum KnightInstance
{
	Player,
	Opponent,
	Count
};
