/// <summary>
/// Loyalty levels; the value indexes UIIcons' loyalty icon list. No level is named in the code.
/// </summary>
public enum ELoyaltyLevels
{
}
