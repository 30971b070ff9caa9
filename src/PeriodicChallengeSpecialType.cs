/// <summary>
/// The special types of periodic challenge
/// </summary>
public enum PeriodicChallengeSpecialType
{
	/// <summary>
	/// None (0) means no special rules. The other values name special challenge kinds.
	/// </summary>
	None = 0,			// No special rules
	Renegade,
	CustomPlayerPatrol,
	Multiplayer,
	Demon,
	Anniversary,
	AnniversaryLivery,
	Styrix,
}
