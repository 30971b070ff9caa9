/// <summary>
/// Five sound positions, two player and three enemy, valued 0 to 4.
/// </summary>
public enum EMeleeTrackSoundPos
{
	PlayerWeapon,
	PlayerBody,
	EnemyWeapon,
	EnemyBody,
	EnemyCustom
}
