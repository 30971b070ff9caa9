/// <summary>
/// Empty front-end screen type with no members of its own.
/// </summary>
public class UIScreen_SupplyDrops : UIFrontEndScreen
{
}
