/// <summary>
/// Tooltip for the extra team button that returns false while the supply run screen runs a
/// sequence. In SupplyRun mode its text depends on whether free salvage is available; in any other
/// mode it says no Valour crates are left.
/// </summary>
public class UIToolTipSupplyRunExtraTeam : PTUIToolTip
{
    public override bool SetUpPositionAndText()
    {
        if(UIScreen_SupplyRun.RunningSequence())
        {
            return false;
        }

        if (UIScreen_SupplyRun.GetCurrentMode() == SingleCrateScreen.SupplyRun)
        {
            if (SupplyRun.IsFreeSalvageAvailable())
            {
                m_text.text = GameText.Get("STR_TOOLTIP_DEPLOY_PAID_TEAM_NOTYET");
            }
            else
            {
                m_text.text = GameText.Get("STR_TOOLTIP_DEPLOY_PAID_TEAM");
            }
        }
        else
        {
            m_text.text = GameText.Get("STR_NO_VALOUR_CRATES_LEFT");
        }

        return true;
    }
}
