/*
 * Shared base for cards that recommend one mission challenge. Refresh asks the subclass's
 * GetMission for a level, its index and a challenge. It then fills the title, the objective label,
 * three star icons, an optional wargear warning and the chapter environment image, and clears the
 * image when no mission is found. CheckWantsToBeShown and ActivitySelected rely on the
 * m_selectedMission that Refresh set. Subclasses choose the destination through
 * GoToCorrectMapScreen.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

//------------------------------------------------------------------------
public abstract class RecommendedMissionBase : PTRecommendedActivityBase
{
    [Header("Mission UI")]
    [SerializeField] private DrateLinMeshPro m_missionTitleText;
    [SerializeField] private DrateLinMeshPro m_missionTypeText;
    [SerializeField] private GameObject[] m_missionStars;
    [SerializeField] private PTAutocroppedImage m_environmentImage;
    [SerializeField] private bool m_warnAboutWargear;
    [SerializeField] private GameObject m_wargearWarning;

    /// <summary>
    /// The values -1 and null mean that the last Refresh chose no mission.
    /// </summary>
    protected int m_selectedMissionID = -1;
    protected GameDataLevel m_selectedMission;
    protected GameDataChallenge m_selectedChallenge;

    private ItemSlot[] m_wargearSlots;

    //----------------------------------------------------------------------------

    protected RecommendedMissionBase() { }

    //----------------------------------------------------------------------------

    protected virtual void Awake()
    {
        if (m_missionStars != null && m_missionStars.Length != 3)
        {
        }
    }

    //----------------------------------------------------------------------------

    public override void Refresh()
    {
        // These are cleared first, but the out parameters of GetMission overwrite them in every
        // case, so on failure they hold whatever the subclass assigned.
        m_selectedMissionID = -1;
        m_selectedMission = null;

        if (GetMission(out m_selectedMission, out m_selectedMissionID, out m_selectedChallenge))
        {
            m_missionTitleText.text = m_selectedMission.GetMissionTitle();
            // The objective label key is the prefix plus the upper-cased challenge ID, so an ID of
            // "kill" reads "STRL_OBJECTIVE_KILL". The label is wrapped in parentheses after two
            // spaces.
            m_missionTypeText.text = "  (" + GameText.Get("STRL_OBJECTIVE_" + m_selectedChallenge.GetID().ToUpper()) + ")";

            int stars = m_selectedChallenge.GetBestStars();
            // Star n+1 is lit once the best score reaches it, so 2 best stars light the first two
            // icons and hide the third. Indices 0 to 2 are always used, so the array needs three
            // entries.
            for ( int n = 0; n < 3; ++n)
            {
                m_missionStars[n].SetActive( stars >= (n+1) );
            }

            if (m_warnAboutWargear)
            {
                // The warning shows when some slot's entry conditions cannot be met from the
                // current inventory.
                bool haveBestWargear = CanEquipItemsForChallenge();
                m_wargearWarning.SetActive(!haveBestWargear);
            }

            ChapterArtResource artResource = UIChapterArt.GetInstance().GetChapterArtResource_ForMission(m_selectedMission);
            m_environmentImage.LoadAndAssignResource(artResource.ResourceName, artResource.AtlasMode, artResource.ImageAlignV_CampaignMapBanner);
        }
        else
        {
            m_environmentImage.RemoveTexture(true);
        }
    }

    //----------------------------------------------------------------------------

    protected abstract bool GetMission(out GameDataLevel outLevel, out int outLevelIndex, out GameDataChallenge outChallenge);

    //----------------------------------------------------------------------------

    private bool CanEquipItemsForChallenge()
    {
        // Returns false as soon as any slot that has conditions has no current best item meeting
        // at least one of them. Slots without conditions are ignored, so a challenge with no slot
        // conditions passes.
        GameDataLevelEntryConditions entryConditions = m_selectedChallenge.GetEntryConditions();
        Inventory inventory = GameData.GetInstance().GetInventory();

        if (m_wargearSlots == null)
        {
            // The slot values are read from the enum once and cached for later calls.
            m_wargearSlots = Enum.GetValues(typeof(ItemSlot)) as ItemSlot[];
        }

        // foreach slot in a challenge...
        for (int s = 0; s < m_wargearSlots.Length; s++)
        {
            ItemSlot slot = m_wargearSlots[s];
            // ItemSlot.None is skipped, so only the other enum values are checked.
            if ( slot == ItemSlot.None )
            {
                continue;
            }

            // get slot-specific conditions...
            List<ItemSlotCondition> conditions = entryConditions.GetSlotConditions(slot);
            if (conditions.Count > 0)
            {
                bool haveItemForSlot = false;

                // foreach condition...
                for ( int i = 0; i < conditions.Count; i++ )
                {
                    ItemSlotCondition condition = conditions[i];

                    // See if we have a matching item.
                    InventoryItem item = inventory.FindCurrentBestItem(slot, condition.m_subType, condition.m_gearScore);
                    // One satisfied condition is enough for a slot, so the loop stops at the first
                    // match.
                    if (item != null)
                    {
                        haveItemForSlot = true;
                        break;
                    }
                }

                // No matching item for this slot, so the challenge can't be fully equipped.
                if (!haveItemForSlot)
                {
                    return false;
                }
            }
        }

        return true;
    }

    //----------------------------------------------------------------------------

    protected override bool CheckWantsToBeShown()
    {
        // Depends on Refresh having run; before that the mission is null and the card stays
        // hidden.
        if (m_selectedMission == null)
        {
            return false;
        }

        return true;
    }

    //----------------------------------------------------------------------------

    protected abstract void GoToCorrectMapScreen();

    //----------------------------------------------------------------------------

    public override void ActivitySelected()
    {
        // When no mission is selected, the campaign map is opened as a fallback.
        if (m_selectedMission != null)
        {
            GoToCorrectMapScreen();
        }
        else
        {
            // fallback
            PTUIScreenManager.ActivateScreen("CampaignMap", PTUIScreenActivate.Normal, false);
        }
    }
}
