/// <summary>
/// Periodic challenge rank icons in UIIcons.m_ChallengeRanks, zero-based (rank tier 1 is Gold);
/// Untier is the icon for no rank yet.
/// </summary>
public enum EUIChallengeRank
{
	Gold,
	Silver,
	Bronze,
	Tin,
	Untier
}
