// Base class for a config setting to describe spawn levels in portal screen.
public class CS
{
    /// <summary>
    /// Fort level a player must reach before this spawn setting applies.
    /// </summary>
    public int FL; //< FortLevel required
    /// <summary>
    /// When true, the setting applies only to VIP players.
    /// </summary>
    public bool VIP; //< Is VIP only?

    public CS()
    {
    }
}
