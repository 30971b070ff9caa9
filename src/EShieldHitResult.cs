/// <summary>
/// Four results valued 0 to 3, with PassedThrough first and default.
/// </summary>
public enum EShieldHitResult
{
	PassedThrough,
	PartBlocked,
	Blocked,
	Impacted
}
