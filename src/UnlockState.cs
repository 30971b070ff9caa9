/// <summary>
/// Whether something is unlocked, and if not, what keeps it locked
/// </summary>
public enum UnlockState
{
	/// <summary>
	/// The two locked states come first, so Unlocked is 2, not 0. A default value reads as
	/// ProgressLocked.
	/// </summary>
	ProgressLocked,
	CurrencyLocked,
	Unlocked,
};
