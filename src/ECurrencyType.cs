/// <summary>
/// The player's currencies. Count is not a currency: it sizes the per-currency arrays and must stay
/// last.
/// </summary>
public enum ECurrencyType
{
	Soft,
	Hard,
	Ore,
	ValourMedal,
	Count
}
