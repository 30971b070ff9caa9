/*
 * Starts the mission chosen in the front end. The selected mission and challenge indices live in
 * static fields, so every instance shares them. They must be set before EnterMission runs.
 * EnterMission records the level and challenge in GameData and then leaves the front end. For
 * locked levels, or when fake missions are enabled, it instead applies fake results, grants random
 * crates, and opens the salvage screen or the campaign map.
 */
using UnityEngine;



public class UIActions_Missions : MonoBehaviour
{
    static UIActions_Missions s_instance;

    /// <summary>
    /// Both indices start at -1 for "nothing selected". EnterMission indexes the level's challenge
    /// list with m_selectedChallengeIndex, so that index must be valid before entering an enabled
    /// level.
    /// </summary>
    static int m_selectedMissionIndex = -1;
    static int m_selectedChallengeIndex = -1;

    public int GetSelectedMissionIndex() { return m_selectedMissionIndex; }
    public void SetCurrentMission(int missionIndex) { m_selectedMissionIndex = missionIndex; }

    public int GetSelectedChallengeIndex() { return m_selectedChallengeIndex; }
    public void SetSelectedChallengeIndex(int chall) { m_selectedChallengeIndex = chall; }

    public void Awake()
    {
        if (s_instance == null)
        {
            s_instance = this;
        }
    }

    public static UIActions_Missions GetInstance()
    {
        return s_instance;
    }

    public void EnterMission()
    {
        bool unlocked = false;
        // A level that is not enabled skips all selection setup and goes straight to the
        // fake-results path below.
        if (GameDataUnlocking.GetLevelEnabled(m_selectedMissionIndex))
        {
            GameDataLevel level = GameData.GetInstance().GetLevel(m_selectedMissionIndex);
            GameData.GetInstance().SetSelectedLevel(level);
            GameDataChallenge selected = level.GetChallenges()[m_selectedChallengeIndex];
            if (selected.IsPatrol())
            {
                GameData.GetInstance().SetJustPlayedPatrol();
            }
            else if (selected.IsStory())
            {
                GameData.GetInstance().SetJustPlayedStory();
            }
            GameData.GetInstance().SetSelectedChallenge(selected);
            selected.ClearNewlyUnlocked();

            if (GameData.GetInstance().AutoLoadoutEnabled)
                GameData.GetInstance().ForceEquipRecommendedItemsForCurrentChallenge(true);

            // With fake missions enabled, ExitFE is not called; control falls through to the
            // fake-results block instead.
            if (GameData.GetInstance().FakeMissionsEnabled)
                unlocked = true;
            else
                FrontEnd.GetInstance().ExitFE();
        }
        else
        {
            unlocked = true;
        }

        if (unlocked)
        {
            GameDataUnlocking.ApplyFakeMissionResults(m_selectedMissionIndex, m_selectedChallengeIndex);
            GameData.GetInstance().GetInventory().GivePlayerRandomCrates();

            // If EnterSalvageScreen returns false, the campaign map is shown instead.
            if (!UIScreen_OpenSalvage.GetInstance().EnterSalvageScreen())
                UIActions.GetInstance().GoToScreen("CampaignMap");
        }
    }
}
