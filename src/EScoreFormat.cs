public enum EScoreFormat
{
	XP,
	SoftCurr,
	ValourMedal
}
