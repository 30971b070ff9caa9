/// <summary>
/// Four weapon values, Primary to Quaternary, numbered 0 to 3 in order.
/// </summary>
public enum EBHWeaponType
{
	Primary,
	Secondary,
	Tertiary,
	Quaternary
}
