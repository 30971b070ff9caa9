public enum EScoreFormat
{
	XP,
	SoftCurr,
	ValourMedal,
	/// <summary>A plain number, as a score is shown (ScoreTotalTweener's format for any other value).</summary>
	Score
}
