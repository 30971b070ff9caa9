/// <summary>
/// Multiplayer core values: fury gained per kill by unit type, fury meter tuning and matchmaking
/// limits. Plain field holder, filled by deserialization.
/// </summary>
public class MultiplayerCV
{
	public float FuryGainForKill_Assault;
	public float FuryGainForKill_Grenadiers;
	public float FuryGainForKill_RocketLauncher;
	public float FuryGainForKill_Captain;
	public float FuryGainForKill_Choppers;
	public float FuryGainForKill_Hellblade;
	public float FuryGainForKill_Plane;
	public float FuryGainForKill_DropPod;
	public float FuryGainForKill_Biker;
	public float FuryGainForKill_Warbuggy;
	public float FuryGainForKill_Default;

	public float TimeBeforeFuryMeterLoss;
	public float FuryLossPerSeconds;
	public float DammageFuryDecreaseMultiplier;
	public float FuryDamageMultiplier;

	public float LightningCannonBlastRadiusMultiplier;

	public int MultiplayerValuesEnemyLevelOffset;
	public int MaxLevelDiffSinceLastFullRescan;
}
