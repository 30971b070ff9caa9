/// <summary>
/// Challenge types, read by name from the Type attribute of a Challenge in the GameData XML.
/// </summary>
public enum EChallengeType
{
	Story,
	Challenge,
	Patrol,
	Periodic
}
