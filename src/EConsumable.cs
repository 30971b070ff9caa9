/// <summary>
/// Consumables (blessings and revives). The values below NUM_CONSUMABLES index the array in
/// GameDataConsumables; Random and Random_Blessing are reward picks, not stored consumables.
/// </summary>
public enum EConsumable
{
	Invalid = -1,
	Revive,
	BoostXP,
	BoostLoot,
	BoostCurrency,
	BoostKnight,
	NUM_CONSUMABLES,
	Random,
	Random_Blessing
}
