/// <summary>
/// Ork is 0 and Chaos 1: a seeded patrol draws its faction from that range. Count means no faction.
/// </summary>
public enum FactionType
{
	Ork,
	Chaos,
	DarkAngel,
	DestructibleObject,
	Count
}
