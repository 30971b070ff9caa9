/// <summary>
/// Three achievement ranks, declared Bronze, Silver, Gold, with values 0, 1 and 2.
/// </summary>
public enum AchievementRank
{
	Bronze,
	Silver,
	Gold
}
