/// <summary>
/// How the HUD flashes when the player takes an attack (HUDHealthBar.TriggerHitFlash).
/// </summary>
public enum AttackHitFlash
{
	NONE,
	Standard,
	Small
}
