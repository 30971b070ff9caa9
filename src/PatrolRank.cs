/// <summary>
/// Sequencing mechanism to allow us to display more complex ranking icons
/// </summary>
public enum PatrolRank {
	/// <summary>
	/// Rank1 is 0, so the ordinal is one less than the rank number.
	/// </summary>
	Rank1,
	Rank2,
	Rank3,
	Rank4,
	Rank5
}
