/// <summary>
/// Valid kinds of NPC we have
/// </summary>
public enum NPCType
{
	/// <summary>
	/// A player knight
	/// </summary>
	PlayerKnight,

	/// <summary>
	/// A pure NPC knight
	/// </summary>
	NPCKnight
}
