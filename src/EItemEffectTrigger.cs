/// <summary>
/// Four triggers; AlwaysOn is 0, the default, the rest 1 to 3.
/// </summary>
public enum EItemEffectTrigger
{
	AlwaysOn,
	OnHit,
	OnKill,
	OnBlock
}
