/*
 * Shows one wargear advisor suggestion as a pressable row and carries it out when pressed. Refresh
 * stores the action in m_action, then fills the gear score label, the two text lines and an icon;
 * each text helper returns null for action types it does not cover, and a null hides that label
 * rather than showing it empty. Pressed reads the same m_action, so Refresh must run before
 * Pressed. If the crafting screen exists, the action runs in place. Otherwise the advisor is
 * primed and the player is sent to crafting, or to the salvage screen when collecting an item.
 */
using UnityEngine;
using UnityEngine.UI;

public class Crafting_AdvisorAction : MonoBehaviour
{
    [SerializeField]
    private DrateLinMeshPro   m_actionTextTop;
    [SerializeField]
    private DrateLinMeshPro   m_actionTextBottom;
    [SerializeField]
    private DrateLinMeshPro   m_gearScoreText;
    [SerializeField]
    private Image           m_itemIconBG;
    [SerializeField]
    private Image           m_itemIcon;
    [SerializeField]
    private Image           m_otherIcon;

    /// <summary>
    /// Taken from this GameObject in Awake and used only by HighlightButton.
    /// </summary>
    private UINavButton m_button;
    private WargearAdvisorAction    m_action;

    /// <summary>
    /// Indexed by the integer value of the action type in the default branch of Refresh, so entry
    /// order must follow the enum's numbering, and only action types with values 0 to 3 can be
    /// looked up here.
    /// </summary>
    private static EWargearAdvisorActionIcon[] s_actionToIcon = new EWargearAdvisorActionIcon[]
    {
        EWargearAdvisorActionIcon.CampaignMapMissions,
        EWargearAdvisorActionIcon.CampaignMapPatrols,
        EWargearAdvisorActionIcon.LockedChapter,
        EWargearAdvisorActionIcon.SupplyDrop
    };

    void Awake()
    {
        // Replaces any text the labels held before the first Refresh.
        m_actionTextTop.text = " ";
        m_actionTextBottom.text = " ";
        m_button = GetComponent<UINavButton>();
    }

    public void Refresh(WargearAdvisorAction action)
    {
        m_action = action;
        WargearAdvisorActionType actionType = action.GetActionType();

        // The gear score label is optional here, so a prefab without it still works; the other
        // labels and m_otherIcon are used without a null check.
        if (m_gearScoreText != null)
        {
            string gearScore = GetActionGearScoreText();
            if (gearScore == null)
            {
                m_gearScoreText.gameObject.SetActive(false);
            }
            else
            {
                m_gearScoreText.gameObject.SetActive(true);
                m_gearScoreText.text = gearScore;
            }
        }

        string actionTextTop = GetActionTopText();
        if (actionTextTop == null)
        {
            m_actionTextTop.gameObject.SetActive(false);
        }
        else
        {
            m_actionTextTop.gameObject.SetActive(true);
            m_actionTextTop.text = actionTextTop;
        }

        string actionTextBottom = GetActionBottomText();
        if (actionTextBottom == null)
        {
            m_actionTextBottom.gameObject.SetActive(false);
        }
        else
        {
            m_actionTextBottom.gameObject.SetActive(true);
            m_actionTextBottom.text = actionTextBottom;
        }

        // Item-based actions show the wargear sprites: CraftNewItem uses the target subtype
        // because no item exists yet, and the other four use the existing item's subtype. Every
        // remaining type hides the item background and shows the generic icon from s_actionToIcon.
        switch (actionType)
        {
            case WargearAdvisorActionType.CraftNewItem:
                {
                    ItemSubType subType = action.GetTargetSubType();
                    SetItemSprites(subType);
                    m_otherIcon.gameObject.SetActive(false);
                    break;
                }
            case WargearAdvisorActionType.HurryPipeline:
            case WargearAdvisorActionType.UpgradeItem:
            case WargearAdvisorActionType.CollectItem:
            case WargearAdvisorActionType.EquipItem:
                {
                    InventoryItem item = action.GetItem();
                    SetItemSprites(item.GetSubType());
                    m_otherIcon.gameObject.SetActive(false);
                    break;
                }
            default:
                {
                    if (m_itemIconBG != null)
                    {
                        m_itemIconBG.gameObject.SetActive(false);
                    }
                    m_otherIcon.sprite = UIIcons.GetInstance().GetWargearAdvisorActionIcon(s_actionToIcon[(int)actionType]);
                    m_otherIcon.gameObject.SetActive(true);
                    break;
                }
        }
    }

    /// <summary>
    /// Requests the small wargear icon twice for the same subtype, with true for the background
    /// image and false for the item image. The background is switched back on because the default
    /// branch of Refresh may have hidden it.
    /// </summary>
    private void SetItemSprites(ItemSubType subType)
    {
        m_itemIconBG.gameObject.SetActive(true);
        m_itemIconBG.sprite = UIIcons.GetInstance().GetWargearIconSmall(subType, true);
        m_itemIcon.sprite = UIIcons.GetInstance().GetWargearIconSmall(subType, false);
    }

    /// <summary>
    /// UpgradeItem shows current and target scores, CraftNewItem shows only the target, and the
    /// three item actions show the item's current score. Every other type returns null, which hides
    /// the label.
    /// </summary>
    private string GetActionGearScoreText()
    {
        string returnVal = null;

        switch (m_action.GetActionType())
        {
            case WargearAdvisorActionType.UpgradeItem:
                {
                    InventoryItem currentItem = m_action.GetItem();
                    int currentItemGS = currentItem.CalcGearScore();
                    int targetItemGS = m_action.GetTargetGearScore();
                    // Only the current score goes through GetGearScoreString; the target is passed
                    // as a raw int into the second placeholder of the localized "x to y" string.
                    returnVal = string.Format(GameText.Get("STR_X_TO_Y"), GameText.GetGearScoreString(currentItemGS), targetItemGS);
                    break;
                }
            case WargearAdvisorActionType.CraftNewItem:
                {
                    int targetItemGS = m_action.GetTargetGearScore();
                    returnVal = GameText.GetGearScoreString(targetItemGS);
                    break;
                }
            case WargearAdvisorActionType.HurryPipeline:
            case WargearAdvisorActionType.CollectItem:
            case WargearAdvisorActionType.EquipItem:
                {
                    InventoryItem item = m_action.GetItem();
                    int currentItemGS = item.CalcGearScore();
                    returnVal = GameText.GetGearScoreString(currentItemGS);
                    break;
                }
        }

        return returnVal;
    }

    /// <summary>
    /// One localized heading per action type; any type not listed returns null and Refresh hides
    /// the top label.
    /// </summary>
    private string GetActionTopText()
    {
        string returnVal = null;
        switch (m_action.GetActionType())
        {
            case WargearAdvisorActionType.UpgradeItem:
                returnVal = GameText.Get("STR_UPGRADE_A_X");
                break;
            case WargearAdvisorActionType.CraftNewItem:
                returnVal = GameText.Get("STR_CRAFT_A_NEW_X");
                break;
            case WargearAdvisorActionType.CollectItem:
                returnVal = GameText.Get("STR_COLLECT_AND_EQUIP");
                break;
            case WargearAdvisorActionType.EquipItem:
                returnVal = GameText.Get("STR_EQUIP");
                break;
            case WargearAdvisorActionType.HurryPipeline:
                returnVal = GameText.Get("STR_ADVISOR_HURRY_PIPELINE");
                break;
            case WargearAdvisorActionType.GoToSupplyDrop:
                returnVal = GameText.Get("STR_SUPPLY_DROP");
                break;
            case WargearAdvisorActionType.GoToChapter:
                returnVal = GameText.Get("STR_ADVISOR_GO_TO_CHAPTER");
                break;
            case WargearAdvisorActionType.GoToPatrols:
                returnVal = GameText.Get("STR_ADVISOR_GO_TO_PATROLS");
                break;
            case WargearAdvisorActionType.ViewNextLockedChapter:
                returnVal = GameText.Get("STR_ADVISOR_VIEW_NEXT_LOCKED_CHAPTER");
                break;
        }
        return returnVal;
    }

    /// <summary>
    /// Item actions show the item's name, and CraftNewItem shows the name of the item definition
    /// for the target subtype. HurryPipeline shows the remaining time and the hurry cost on two
    /// lines. Navigation types show a fixed hint, and unlisted types return null.
    /// </summary>
    private string GetActionBottomText()
    {
        string returnVal = null;

        switch (m_action.GetActionType())
        {
            case WargearAdvisorActionType.UpgradeItem:
            case WargearAdvisorActionType.CollectItem:
            case WargearAdvisorActionType.EquipItem:
                {
                    InventoryItem currentItem = m_action.GetItem();
                    returnVal = currentItem.GetNameText();
                    break;
                }
            case WargearAdvisorActionType.CraftNewItem:
                {
                    ItemSubType subTypeTarget = m_action.GetTargetSubType();
                    WargearItemDef itemDef = WargearDatabase.GetInstance().GetItemDef(subTypeTarget);
                    returnVal = GameText.Get(itemDef.GetStringID());
                    break;
                }
            case WargearAdvisorActionType.HurryPipeline:
                {
                    GameDataCrafting crafting = GameData.GetInstance().GetCraftingData();
                    int pipeline = m_action.GetPipelineOrMission();
                    // The remaining time for the pipeline index stored in the action is formatted
                    // as days, hours, minutes and seconds.
                    string hurryTimeText = GameText.GetDaysHoursMinsSecs(crafting.GetPipelineTimeRemaining(pipeline));
                    string hurryCostText = crafting.GetHurryCostText(pipeline);
                    returnVal = hurryTimeText + "\n" + hurryCostText;
                    break;
                }
            case WargearAdvisorActionType.GoToChapter:
            case WargearAdvisorActionType.GoToPatrols:
                {
                    returnVal = GameText.Get("STR_ADVISOR_PLAY_TO_ACQUIRE");
                    break;
                }
            case WargearAdvisorActionType.ViewNextLockedChapter:
                {
                    returnVal = GameText.Get("STR_ADVISOR_UNLOCK_TO_INCREASE_FORGE");
                    break;
                }
            case WargearAdvisorActionType.GoToSupplyDrop:
                {
                    returnVal = GameText.Get("STR_ADVISOR_GET_MORE_WARGEAR");
                    break;
                }
        }

        return returnVal;
    }

    /// <summary>
    /// When the crafting screen is instanced, the action is carried out immediately. Otherwise the
    /// crafting screen has to be opened first with the right mode set.
    /// </summary>
    public void Pressed()
    {
        if (UIScreen_Crafting.IsInstanced())
        {
            DoAction(m_action);
        }
        else
        {
            SetUpActionAndGoToCraftingScreenIfNeeded();
        }
    }

    /// <summary>
    /// Runs the action against the live crafting screen. EquipItem changes inventory directly and
    /// then calls RefreshAll so the screen shows the new state. The three mission-type actions all
    /// go to the campaign map with the mission index from the action, starting at challenge 0.
    /// </summary>
    private void DoAction(WargearAdvisorAction action)
    {
        switch (action.GetActionType())
        {
            case WargearAdvisorActionType.EquipItem:
                GameData.GetInstance().GetInventory().EquipItemAndRefreshKnight(action.GetItem());
                UIScreen_Crafting.GetInstance().RefreshAll();
                break;

            case WargearAdvisorActionType.UpgradeItem:
                UIScreen_Crafting.GetInstance().GoToUpgrading(action.GetTargetSubType(), action.GetTargetGearScore());
                break;

            case WargearAdvisorActionType.CraftNewItem:
                UIScreen_Crafting.GetInstance().GoToPipeline(action.GetPipelineOrMission(), action.GetTargetSubType());
                break;

            case WargearAdvisorActionType.CollectItem:
                UIScreen_Crafting.GetInstance().GoToPipeline(action.GetPipelineOrMission(), ItemSubType.None);
                break;

            case WargearAdvisorActionType.HurryPipeline:
                UIScreen_Crafting.GetInstance().SkipCrafting(action.GetPipelineOrMission());
                break;

            case WargearAdvisorActionType.GoToSupplyDrop:
                UIActions.GetInstance().GoToScreen("SupplyDrops");
                break;

            case WargearAdvisorActionType.GoToChapter:
            case WargearAdvisorActionType.GoToPatrols:
            case WargearAdvisorActionType.ViewNextLockedChapter:
                {
                    int missionIndex = action.GetPipelineOrMission();
                    UIActions_Missions.GetInstance().SetCurrentMission(missionIndex);
                    UIActions_Missions.GetInstance().SetSelectedChallengeIndex(0);
                    // The advisor is deactivated before leaving for the campaign map, and the
                    // map's back screen is set to Home after the screen change.
                    FrontEnd.GetInstance().GetWargearAdvisor().Deactivate();
                    UIActions.GetInstance().GoToScreen("CampaignMap");
                    PTUIScreenManager.GetInstance().SetBackScreen("CampaignMap", "Home");
                    break;
                }
        }
    }

    /// <summary>
    /// AutoEquip runs before EnterMission, so the mission starts with the advisor's equipment
    /// choice applied.
    /// </summary>
    public void TryEnterMissionIntegrityOK()
    {
        FrontEnd.GetInstance().GetWargearAdvisor().AutoEquip();
        UIActions_Missions.GetInstance().EnterMission();
    }

    /// <summary>
    /// Prepares the advisor for the crafting screen that is about to open. UpgradeItem and
    /// CraftNewItem clear any preselected pipeline with -1, and HurryPipeline stores the action's
    /// pipeline index instead. Types not listed open crafting in Normal mode.
    /// </summary>
    private void SetUpActionAndGoToCraftingScreenIfNeeded()
    {
        bool goToCrafting = true;
        CraftingScreenMode screenMode = CraftingScreenMode.Normal;
        WargearAdvisor advisor = FrontEnd.GetInstance().GetWargearAdvisor();
        switch (m_action.GetActionType())
        {
            case WargearAdvisorActionType.UpgradeItem:
                screenMode = CraftingScreenMode.Upgrading;
                advisor.SetPreSelectedPipelineIndex(-1);
                break;

            case WargearAdvisorActionType.CraftNewItem:
                screenMode = CraftingScreenMode.Crafting;
                advisor.SetPreSelectedPipelineIndex(-1);
                break;

            case WargearAdvisorActionType.CollectItem:
                {
                    int pipeline = m_action.GetPipelineOrMission();
                    GameDataCrafting gameCrafting = GameData.GetInstance().GetCraftingData();
                    // CollectItem does not open crafting: the finished item in this pipeline is
                    // converted into a crate item and opened on the salvage screen, and
                    // goToCrafting is set to false.
                    InventoryItem fakeCrate = gameCrafting.ConvertCraftedItemToCrate(pipeline);
                    UIScreen_OpenSalvage.GetInstance().EnterSalvageScreen(null, fakeCrate, null);
                    goToCrafting = false;
                }
                break;

            case WargearAdvisorActionType.HurryPipeline:
                screenMode = CraftingScreenMode.Crafting;
                int pipelineIndex = m_action.GetPipelineOrMission();
                advisor.SetPreSelectedPipelineIndex(pipelineIndex);
                break;
        }

        if (goToCrafting)
        {
            UIScreen_Wargear.GetInstance().GoToCrafting(screenMode);
        }        
    }

    /// <summary>
    /// Uses the button cached in Awake, so this must not be called before Awake has run.
    /// </summary>
    public void HighlightButton(bool highlight)
    {
        m_button.SetHighlighted(highlight);
    }
}
