/// <summary>
/// None is 0, so an unset value means no special knight.
/// </summary>
public enum EPatrolSpecialKnightType
{
	None,
	RenegadeKnight,
	Demon,
	CustomPlayer
}
