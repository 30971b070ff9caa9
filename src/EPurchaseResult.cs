/// <summary>
/// How a store purchase ended, as handed to PTStoreManager.PurchaseEndedDelegate.
/// </summary>
public enum EPurchaseResult
{
	Succeeded,
	Failed,
	Cancelled
}
