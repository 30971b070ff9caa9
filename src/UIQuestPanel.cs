/*
 * Shows one quest slot and handles its buttons. Init stores the slot and calls Refresh, which
 * picks the locked, empty or active layout and fills in the title, description, progress, timer,
 * reward and go-to label. Each frame, RefreshTimers updates the timer or empty-slot text. It
 * reruns Refresh when the slot's quest changes while the screen is not fading, and for two frames
 * after a cheat skip. GoToScreen sends the go-to button to the quest's target screen; campaign
 * quests first choose a suggested mission.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIQuestPanel : MonoBehaviour
{

    [SerializeField] GameObject m_inactiveLayout = null;
    [SerializeField] GameObject m_activeLayout = null;
    [SerializeField] GameObject m_questCompletedGroup = null;
    [SerializeField] GameObject m_questProgressGroup = null;
    [SerializeField] DrateLinMeshPro m_inactiveInfo = null;
    [SerializeField] DrateLinMeshPro[] m_questTitle = null;
    [SerializeField] DrateLinMeshPro m_questTimer = null;
    [SerializeField] DrateLinMeshPro m_questProgress = null;
    [SerializeField] Image m_questProgressBar = null;
    [SerializeField] DrateLinMeshPro m_questDescription = null;
	[SerializeField] DrateLinMeshPro m_rewardInfo = null;
	[SerializeField] UIRewardView m_reward = null;
	[SerializeField] GameObject m_debugSkipButton = null;
	[SerializeField] GameObject m_collectButton = null;
	[SerializeField] PTUIScreenButton m_goToButton;
	[SerializeField] DrateLinMeshPro m_goToLabel;
	[SerializeField] GameObject m_separator;
	/// <summary>
	/// The number of frames in which RefreshTimers still forces a Refresh; CheatSkip sets it to 2.
	/// </summary>
	int m_justSkipped = 0;

	QuestSlot m_slot;
	/// <summary>
	/// The quest shown by the last Refresh; RefreshTimers compares it with the slot's current quest
	/// to spot a change.
	/// </summary>
	QuestTypeBase m_quest;

	public void Init(QuestSlot slot)
	{
		m_slot = slot;
		Refresh();
	}

	public void Update ()
	{
		RefreshTimers();
	}

	void RefreshTimers()
	{

		// Only text fields change here; switching layouts is left to Refresh.
		if (m_slot.IsUnlocked())
		{
			QuestTypeBase quest = m_slot.GetQuest();

			if (quest != null)
			{
				bool bCompleted = m_slot.IsCompleted();
				if (!bCompleted)
				{
					if (m_slot.UsesTimer())
					{
						// The timer is updated only for an unfinished quest, matching the
						// condition Refresh uses to show it.
						if (!quest.IsCompleted())
						{
							m_questTimer.text = m_slot.GetTimerString();
						}
					}
				}
			}
			else
			{
				m_inactiveInfo.text = m_slot.GetNoQuestMessage();
			}
		}
		// A change during a screen fade is held back: the comparison runs again every frame and
		// catches up once the fade ends.
		if (!UIScreen_Quests.GetInstance().IsFading())
		{
			if (m_slot.GetQuest() != m_quest)
			{
				Refresh();
			}
		}
		if (m_justSkipped > 0)
		{
			// This counts down once per frame, so after a skip's own Refresh, two more refreshes
			// follow on the next frames.
			m_justSkipped--;
			Refresh();
		}
	}

    public void Refresh()
    {
		// Returns early when there is no slot, for example if it is called before Init.
		if (m_slot == null)
		{
			return;
		}

		m_quest = m_slot.GetQuest();
		// Every title label gets the same slot title, whichever layout is visible.
		foreach (DrateLinMeshPro titleText in m_questTitle)
		{
			titleText.text = m_slot.GetTitle();
		}

		if (!m_slot.IsUnlocked())
        {
            m_inactiveLayout.SetActive(true);
            m_activeLayout.SetActive(false);
            m_inactiveInfo.text = m_slot.GetLockedMessage();
            // A locked slot shows neither the collect button nor the skip button.
            ShowButtons(false, false);
        }
        else
        {
			QuestTypeBase quest = m_slot.GetQuest();
            
            if (quest == null)
            {
                m_inactiveLayout.SetActive(true);
                m_activeLayout.SetActive(false);
                m_inactiveInfo.text = m_slot.GetNoQuestMessage();
                ShowButtons(false, true);
            }
            else
            {
                m_inactiveLayout.SetActive(false);
                m_activeLayout.SetActive(true);

				bool bCompleted = m_slot.IsCompleted();
				// The timer shows only while the slot uses one and the quest is unfinished; a
				// completed slot turns it off just below.
				bool bUsesTimer = m_slot.UsesTimer() && !quest.IsCompleted();

                m_questDescription.text = quest.GetFormattedDescription();

				if (bCompleted)
				{
					ShowButtons(true, false);
					bUsesTimer = false;
					m_questCompletedGroup.SetActive(true);
					m_questProgressGroup.SetActive(false);
				}
				else
				{
					ShowButtons(false, true);
					m_questProgress.text = quest.GetFormattedProgress();
					// Clamping keeps progress values outside 0..1 from pushing the bar past empty
					// or full.
					m_questProgressBar.fillAmount = Mathf.Clamp(quest.GetProgressBarValue(), 0, 1);
					m_questCompletedGroup.SetActive(false);
					m_questProgressGroup.SetActive(true);

                    // m_quest was just set from the same slot, so here it is the same object as
                    // quest.
                    if (m_quest.IsRequiresInternetConnection() && !PTInternet.IsConnected())
                    {
                        m_goToButton.SetInteractable(false);
                    }
                    else
                    {
                        m_goToButton.SetInteractable(true);
                    }
                }

				m_questTimer.gameObject.SetActive(bUsesTimer);
                if (bUsesTimer)
                {
		            m_questTimer.text = m_slot.GetTimerString();
                }

				RewardInstance reward = m_slot.GetReward();
				m_reward.ShowReward(reward);

				m_goToLabel.text = quest.GetGoToString();
			}
        }
    }

	void ShowButtons(bool collect, bool skip)
	{
		// The skip button is always hidden. Only the collect button follows its argument, and it
		// is switched only when its state actually differs.
		m_debugSkipButton.SetActive(false);
		if (m_collectButton.activeSelf != collect)
		{
			m_collectButton.SetActive(collect);
		}
	}

	public void CheatSkip()
	{
		m_slot.CheatSkip();
		m_justSkipped = 2;
		Refresh();
		GameData.GetInstance().RequestSaveGame();
	}

	public void CollectReward()
	{
		m_slot.CollectReward();
		UIScreen_OpenSalvage.GetInstance().EnterSalvageScreen();
		GameData.GetInstance().RequestSaveGame();
		
	}

	public void GoToScreen()
	{
		// A screen value with no branch below also does nothing.
		if (m_quest.Screen == QuestTypeBase.EScreen.None)
		{
			return;
		}
		else if (m_quest.Screen == QuestTypeBase.EScreen.Campaign)
		{
			GoToCampaignScreen();
		}
		else if (m_quest.Screen == QuestTypeBase.EScreen.FacebookInvite || m_quest.Screen == QuestTypeBase.EScreen.FacebookConnect)
		{
			GoToFacebookScreen();
		}
		else if (m_quest.Screen == QuestTypeBase.EScreen.Crafting)
		{
			GoToCraftingScreen();
		}
		else if (m_quest.Screen == QuestTypeBase.EScreen.Wargear)
		{
			PTUIScreenManager.ActivateScreen("Wargear", PTUIScreenActivate.Normal);
		}
		else if (m_quest.Screen == QuestTypeBase.EScreen.Settings)
		{
			PTUIScreenManager.ActivateScreen("Settings", PTUIScreenActivate.Normal);
		}
		else if (m_quest.Screen == QuestTypeBase.EScreen.Codex)
		{
			PTUIScreenManager.ActivateScreen("Codex", PTUIScreenActivate.Normal);
		}
		else if (m_quest.Screen == QuestTypeBase.EScreen.Customisation)
		{
			PTUIScreenManager.ActivateScreen("Customise", PTUIScreenActivate.Normal);
		}
		else if (m_quest.Screen == QuestTypeBase.EScreen.PeriodicChallenge)
        {
            // The events overview is opened through the inventory limit check, not directly.
            UIActions.GetInstance().GoToScreenWithInventoryLimitCheck("EventsOverview");            
        }
		else if (m_quest.Screen == QuestTypeBase.EScreen.ViewKnight)
		{
			PTUIScreenManager.ActivateScreen("ViewKnight", PTUIScreenActivate.Normal);
		}
	}


	public void GoToCampaignScreen()
	{
		GameData gameData = GameData.GetInstance();
		// A value of -1 means no specific mission, so the campaign map opens instead of mission
		// details.
		int nMission = -1;

		// use the mission ID to work out which mission we're aiming for, if set
		if (m_quest is QuestTypeProgressCounter || m_quest is QuestTypeEventCounter)
		{
			// Counter quests prefer an unplayed mission and fall back to a general suggestion.
			nMission = gameData.SuggestUnplayedMissionIndex();
			if (nMission == -1)
				nMission = gameData.SuggestMission(true, true);
		}
		else if (m_quest is QuestTypeMission)
		{
			QuestTypeMission missionQuest = (QuestTypeMission)m_quest;

            if (missionQuest.CountMissions)
            {
                // Don't want to count silenced missions here, when the quest counts every win.
                // Can't currently tell definitively which event it is, so this check will have to do:
                if (missionQuest.QuestEvent == EQuestEvent.PatrolMission)
                    nMission = gameData.SuggestMission(true, false);
                else
                    nMission = gameData.SuggestMission(false, true);
            }
            else
            {
                // A quest tied to one mission gets its level index from the mission ID.
                nMission = gameData.GetLevelIndexByID(missionQuest.MissionID);                
            }

			// Don't go to a mission that the player has not normally unlocked
			bool bMissionUnlocked = false;
			if (missionQuest.QuestEvent == EQuestEvent.PatrolMission)
			{
				// For patrol quests, any suggested mission counts as unlocked; if there is none,
				// the first patrol level is used and treated as locked.
				if (nMission != -1)
				{
					bMissionUnlocked = true;
				}
				else
				{
					nMission = gameData.GetPatrols().GetLevelIndex(0);
				}
			}
			else
			{
				int nMissionChapter = gameData.GetChapterIndexFromLevel(nMission);
				bMissionUnlocked = GameDataUnlocking.GetChapterUnlocked(nMissionChapter, ref bMissionUnlocked);
			}

			// A locked mission is preselected with challenge index 0, then nMission is reset to -1
			// so the campaign map opens instead of its details.
			if (!bMissionUnlocked)
			{
				UIActions_Missions.GetInstance().SetCurrentMission(nMission);
				UIActions_Missions.GetInstance().SetSelectedChallengeIndex(0);
				nMission = -1;
			}
		}
		else if (m_quest is QuestTypeKillFaction)
		{
			QuestTypeKillFaction killFactionQuest = (QuestTypeKillFaction)m_quest;
			// The faction names must match exactly; any other faction leaves nMission at -1, which
			// opens the campaign map.
			if (killFactionQuest.Faction == "Ork")
			{
				nMission = gameData.SuggestMission(false, true, true, false);
			}
			else if (killFactionQuest.Faction == "Chaos")
			{
				nMission = gameData.SuggestMission(false, true, false, true);
			}
		}
		else if (m_quest is QuestTypeKill)
		{
			QuestTypeKill killQuest = (QuestTypeKill)m_quest;
			// Vehicle and melee kill quests pass different SuggestMission flags; every other kill
			// type uses the general suggestion.
			if (killQuest.Type == QuestTypeKill.EType.Vehicle)
			{
				nMission = gameData.SuggestMission(false, true, false, false, true);
			}
			else if (killQuest.Type == QuestTypeKill.EType.Melee)
			{
				nMission = gameData.SuggestMission(false, true, false, false, false, true);
			}
			else
			{
				nMission = gameData.SuggestMission(false, true);
			}
		}
		else if (m_quest is QuestTypeKillWithSpecificWeapon)
		{
			QuestTypeKillWithSpecificWeapon killQuest = (QuestTypeKillWithSpecificWeapon)m_quest;
			// Suggests a mission that favours the weapon subtype the quest asks for.
			nMission = gameData.SuggestMissionWithPreferredItem(killQuest.WeaponSubType);
		}

		if (nMission != -1)
		{ 
			UIScreen_CampaignMap.GoToMissionDetails(nMission);
		}
		else
		{
			PTUIScreenManager.ActivateScreen("CampaignMap", PTUIScreenActivate.Normal);
		}
	}

	public void GoToFacebookScreen()
	{
		// Connect quests always open the login flow; invite quests open the invite only when
		// already logged in, and the login flow otherwise.
		if (m_quest.Screen == QuestTypeBase.EScreen.FacebookConnect)
		{
			UIActions_GameServices.GetInstance().ConfigureFacebookLogin();
		}
		else if (m_quest.Screen == QuestTypeBase.EScreen.FacebookInvite)
		{
			if (PTFacebook.IsLoggedIn())
			{
				PTFacebook.InviteFriends();
			}
			else
			{
				UIActions_GameServices.GetInstance().ConfigureFacebookLogin();
			}
			
		}
		else
		{
			UIActions_GameServices.GetInstance().ConfigureFacebookLogin();
		}

	}

	public void GoToCraftingScreen()
	{
		// For any quest that is not a crafting quest, this does nothing.
		if (m_quest is QuestTypeCrafting)
		{
			QuestTypeCrafting craftingQuest = (QuestTypeCrafting)m_quest;
			// The wargear mode, crafting entry mode, advisor and quest crafting target are all set
			// before the screen is activated, so it opens already set up for the quest's item
			// subtype.
			UIActions.GetInstance().SetWargearScreenMode(WargearScreenMode.Normal);
			WargearAdvisor advisor = FrontEnd.GetInstance().GetWargearAdvisor();
			UIScreen_Crafting.SetEntryMode(CraftingScreenMode.Crafting, ItemSlot.None);
			advisor.SetUpForQuest(craftingQuest.ItemSubType);
			UIScreen_Crafting.SetDoingQuestCrafting(craftingQuest);
			PTUIScreenManager.ActivateScreen("Crafting", PTUIScreenActivate.Normal);
		}
	}

	public void HideSeparator()
	{
		m_separator.SetActive(false);
	}
	public void ShowSeparator()
	{
		m_separator.SetActive(true);
	}
}
