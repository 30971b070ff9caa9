/// <summary>
/// Tooltip that returns false while the supply run screen runs a sequence.
/// </summary>
public class UIToolTipSupplyRunFreeTeam : PTUIToolTip
{
    public override bool SetUpPositionAndText()
    {
        if (UIScreen_SupplyRun.RunningSequence())
        {
            return false;
        }

        return true;
    }
}
