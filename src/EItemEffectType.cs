/// <summary>
/// Item effects. The values 0..8 index the effect table in ItemEffects, so they follow its order;
/// None stays outside that range.
/// </summary>
public enum EItemEffectType
{
	None = -1,
	IncreaseItemDropRate,
	IncreaseResourceDropRate,
	IncreaseShieldRechargeRate,
	BonusDamageVsOrks,
	BonusDamageVsChaos,
	HealthGainOnKill,
	DamageReduction,
	DamageIncrease,
	QuestorisDamageIncrease
}
