/*
 * Sets the tooltip text from a fixed string ID chosen in the inspector, or from a free ID when
 * FromID is chosen, looked up through GameText.Get. The text is set after the base setup has
 * initialised the layout.
 */
using UnityEngine;
using UnityEngine.UI;

public class PTUIToolTipNew_Simple : PTUIToolTipNew
{
    public enum StandardStrings
    {
        FromID,
        OreDescription,
        GoldDescription,
        CampaignStarDesc,
        PatrolMedalDesc,
        XPDescription,
        ValourDescription,
    }

    private const string ORE_DESC_ID = "STR_TOOLTIP_ORE";
    private const string GOLD_DESC_ID = "STR_TOOLTIP_GOLD";
    private const string VALOUR_DESC_ID = "STR_TOOLTIP_VALOUR";
    private const string CAMP_STAR_DESC_ID = "STR_TOOLTIP_STARS";
    private const string PAT_MEDAL_DESC_ID = "STR_TOOLTIP_PATROLS";
    private const string XP_DESC_ID = "STR_TOOLTIP_XP";
    
    [SerializeField]
    private StandardStrings m_stringToShow;

    [SerializeField]
    private string m_otherStringID;
    
    protected override void Start()
    {
        base.Start();
    }

    protected override void SetupVisuals()
    {
        base.SetupVisuals();

        // If no case matches, the ID stays empty.
        var str = string.Empty;
        
        switch(m_stringToShow)
        {
            case StandardStrings.FromID:
                str = m_otherStringID;
                break;
            case StandardStrings.OreDescription:
                str = ORE_DESC_ID;
                break;
            case StandardStrings.GoldDescription:
                str = GOLD_DESC_ID;
                break;
			case StandardStrings.ValourDescription:
				str = VALOUR_DESC_ID;
				break;
            case StandardStrings.CampaignStarDesc:
                str = CAMP_STAR_DESC_ID;
                break;
            case StandardStrings.PatrolMedalDesc:
                str = PAT_MEDAL_DESC_ID;
                break;
            case StandardStrings.XPDescription:
                str = XP_DESC_ID;
                break;
        }
        
        // The text is set after Initialise. If the result is empty, the layout's Show refuses to
        // open.
        m_createdTooltip.SetText(GameText.Get(str, false));
    }
}
