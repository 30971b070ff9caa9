/*
 * Drives the details panel for the mission and challenge currently selected in UIActions_Missions.
 * Refresh sizes the panel, counts the leading unlocked challenges and picks and saves a challenge
 * index. It then sets up the holders through UpdateChallengeHolderVisibility and fills objective
 * text, portrait, rewards, bonus item and the view choice through UpdateChallenge. SelectChallenge
 * reruns those two steps for a new index, and ToggleMode flips between the details root and the
 * leaderboard root. m_detailsMode and m_leaderboardButtonUsed keep the view choice between calls.
 */
using System;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class UIMissionDetails : MonoBehaviour
{

    [SerializeField]
    public RectTransform m_mainDetailsPanel;
    /// <summary>
    /// Width bounds for the main panel; Refresh lerps from the max toward the min using the front
    /// end aspect modifier.
    /// </summary>
    [SerializeField]
    private int m_panelWidthMin;
    [SerializeField]
    private int m_panelWidthMax;
    [SerializeField]
    private DrateLinMeshPro m_title;
    /// <summary>
    /// Holders are matched to challenges by slot; challenges past the array length are never shown,
    /// and Refresh caps m_numChallenges to this length.
    /// </summary>
    [SerializeField]
    private UIMissionChallengeHolder[] m_challengeHolders;
    [SerializeField]
    private GameObject m_scorePanels;

    [SerializeField]
    private GameObject m_leaderBoardPanel;
    [SerializeField]
    private DrateLinMeshPro m_leaderBoardsButtonText;
    [SerializeField]
    private GameObject m_leaderBoardsButton;
    [SerializeField]
    private GameObject m_leaderBoardRoot;

    [SerializeField]
    private GameObject m_missionDetailsRoot;
    [SerializeField]
    private DrateLinMeshPro m_ObjectiveHeader;
    [SerializeField]
    private DrateLinMeshPro m_ObjectiveInfo;
    [SerializeField]
    private ScrollRect m_missionDescriptionScrollRect;
    [SerializeField]
    private DrateLinMeshPro m_missionDescription;
    [SerializeField]
    private Image m_missionImage;
    [SerializeField]
    private DrateLinMeshPro m_missionRewardIdentifiedText;
    [SerializeField]
    private GameObject m_starRewardRoot;
    [SerializeField]
    private UIRewardView m_rewardDisplay;
    [SerializeField]
    private GameObject m_bonusItemPanel;
    [SerializeField]
    private UIRewardView m_bonusItemDisplay;
    [SerializeField]
    private DrateLinMeshPro m_bonusItemChanceText;
    [SerializeField]
    private PTUIScreenButton m_readyButton;
    [SerializeField]
    private PTUIScreenButton m_deploymentButton;
    [SerializeField]
    private PTUIScreenButton m_backButton;

    [SerializeField]
    private GameObject m_rescanPatrolButton;
    [SerializeField]
    private PTUIDialogDefinition m_rescanPatrolConfirmDialog;

    /// <summary>
    /// Extra height added to the area the description wraps around when a portrait image is shown.
    /// </summary>
    [SerializeField]
    private float m_indentDescriptionTweak;

    /// <summary>
    /// Count of leading unlocked challenges, capped at the holder count; SelectChallenge ignores
    /// any index at or above it.
    /// </summary>
    private int m_numChallenges = 0;
    private float m_spacing = 0;
    /// <summary>
    /// True shows the mission details root and false shows the leaderboard root; UpdateChallenge
    /// and ToggleMode write it.
    /// </summary>
    private bool m_detailsMode;
    /// <summary>
    /// Becomes true once ToggleMode runs; after that UpdateChallenge keeps the current view instead
    /// of choosing one from the best stars.
    /// </summary>
    private bool m_leaderboardButtonUsed = false;

    /// <summary>
    /// Fetched on each Refresh and null before the first one, so UpdateChallenge and
    /// GetLeaderboardPanel rely on Refresh having run.
    /// </summary>
    private LeaderboardPanel m_leaderboardPanelComponent;
    private UINavButton m_leaderboardButtonComponent;

    /// <summary>
    /// Ensure leaderboard button and if logged in with GameSparks/FB.
    /// </summary>
    public void UpdateLeaderboardButtonState()
    {
        // In leaderboard view the button is always interactable; in details mode it follows the
        // back end login flag.
        bool leaderboardButtonInteractable = true;
        if (m_detailsMode)
        {
            leaderboardButtonInteractable = BackEnd.GetInstance().IsGameSparksLoggedIn;
        }

        if (m_leaderboardButtonComponent == null)
        {
            m_leaderboardButtonComponent = m_leaderBoardsButton.GetComponent<UINavButton>();
        }
        // SetInteractable is called only when the state actually changes, and a missing
        // UINavButton leaves the button untouched.
        if (m_leaderboardButtonComponent != null && m_leaderboardButtonComponent.IsInteractable() != leaderboardButtonInteractable)
        {
            m_leaderboardButtonComponent.SetInteractable(leaderboardButtonInteractable);
        }
    }

    /// <summary>
    /// onEnter runs the one-time setup for entering the screen; autoSelectChallenge lets the first
    /// unlocked challenge with zero best stars replace the saved selection.
    /// </summary>
    public void Refresh(bool onEnter = false, bool autoSelectChallenge = false)
    {
        // Fetched before any redraw because UpdateChallenge calls Refresh on this panel.
        m_leaderboardPanelComponent = m_leaderBoardPanel.GetComponent<LeaderboardPanel>();

        if (onEnter == true)
        {
            // Each holder is initialized and renamed after its slot, so slot 2 becomes
            // ObjectiveButton2.
            for (int i = 0; i < m_challengeHolders.Length; ++i)
            {
                m_challengeHolders[i].Init();

                // has deep ties to the tutorial
                m_challengeHolders[i].gameObject.name = "ObjectiveButton" + i;
            }

            // Hidden on entry; only the Patrol branch of UpdateChallenge turns it back on.
            m_rescanPatrolButton.SetActive(false);

            // Clear the leaderboards data (but leave active tab)
            m_leaderboardPanelComponent.Reset();
        }

        Vector2 sizeDelta = m_mainDetailsPanel.sizeDelta;
        // Mathf.Lerp clamps its factor to 0..1, so a modifier of 0 gives the max width and 1 gives
        // the min width; with max 600 and min 400, a modifier of 0.5 gives 500.
        sizeDelta.x = Mathf.Lerp(m_panelWidthMax, m_panelWidthMin, FrontEnd.GetAspectModifier());
        m_mainDetailsPanel.sizeDelta = sizeDelta;

        int missionIndex = UIActions_Missions.GetInstance().GetSelectedMissionIndex();

        GameDataLevel level = GameData.GetInstance().GetLevel(missionIndex);

        m_title.text = level.GetMissionTitle();

        m_numChallenges = 0;
        int challengeIndex = level.GetSelectedChallenge();
        int firstUnlockedIncompleteChallengeIndex = -1;
        // Counts only the unbroken run of unlocked challenges from index 0 and stops at the first
        // locked one, noting the first of them that has no stars. For example, unlocked, unlocked
        // with 0 stars, locked, unlocked gives m_numChallenges 2 and index 1.
        for (int i = 0; i < level.GetChallenges().Count; ++i)
        {
            if (!level.GetChallenge(i).GetUnlocked())
            {
                break;
            }
            if (level.GetChallenge(i).GetBestStars() == 0 && firstUnlockedIncompleteChallengeIndex < 0)
            {
                firstUnlockedIncompleteChallengeIndex = i;
            }
            m_numChallenges++;
        }

        // The saved choice is replaced only when auto-select is requested or nothing was saved
        // (-1), and only if a counted challenge has zero stars; otherwise a -1 becomes 0 below.
        if (autoSelectChallenge || challengeIndex == -1)
        {
            if (firstUnlockedIncompleteChallengeIndex > -1)
            {
                challengeIndex = firstUnlockedIncompleteChallengeIndex;
            }
        }

        if (challengeIndex < 0)
        {
            challengeIndex = 0;
        }
        // Both redraw steps read the selection back from UIActions_Missions, so it must be stored
        // before they run.
        UIActions_Missions.GetInstance().SetSelectedChallengeIndex(challengeIndex);

        //Ensure last selected challenge is saved in case of missions screen restored after quiting out
        level.SetSelectedChallenge(challengeIndex);

        // Keeps the count within the holder array so that SelectChallenge never accepts a slot
        // that has no holder.
        m_numChallenges = Mathf.Min(m_numChallenges, m_challengeHolders.Length);

        UpdateChallengeHolderVisibility();

        UpdateChallenge();

        m_leaderBoardsButtonText.text = GameText.Get("STR_LEADERBOARDS");

        UpdatePanelDisplayMode();

        //if wargear is unlocked
        //unless this is the initial mission and the user has not been through the shield tutorial then we show the ready button, not the loadout *launch* button for mission 2-01
        bool wargearUnlocked = GameData.GetInstance().IsFeatureUnlocked(GameData.FeatureAccess.Wargear);
        if (wargearUnlocked && !GameData.GetInstance().IsFeatureUnlocked(GameData.FeatureAccess.OtherWargearButtons)) //and if it's the first wargear mission screen and the user hasn't done the torch (EquipShield) tutorial yet then we show the READY button
        {
            // The intervention must exist as an Intervention: a null result throws at .Done and
            // any other type throws at the cast.
            Intervention shieldEquipTutorialIntervention = (Intervention)PTInterventionSystem.GetInterventionData().GetIntervention("UJ02EquipShield_06");
            if (!shieldEquipTutorialIntervention.Done)
            {
                int missionIndex1 = UIActions_Missions.GetInstance().GetSelectedMissionIndex();
                string levelID = GameData.GetInstance().GetLevel(missionIndex1).GetID();
                // For every other level ID the deployment button still shows; only these two IDs
                // fall back to the ready button.
                wargearUnlocked = levelID != "RS01" && levelID != "RS01A"; 
            }
        }
        bool backOutFeatureUnlocked = GameData.GetInstance().IsFeatureUnlocked(GameData.FeatureAccess.BackOutOfMissionDetails);
        // The ready and deployment buttons are mutually exclusive. The back button is shown with
        // the deployment button even while back-out is locked, but it can only be used once that
        // feature is unlocked.
        m_readyButton.gameObject.SetActive(!wargearUnlocked);
        m_deploymentButton.gameObject.SetActive(wargearUnlocked);
        m_backButton.gameObject.SetActive(wargearUnlocked || backOutFeatureUnlocked);
        m_backButton.SetInteractable(backOutFeatureUnlocked);

        // In ScrollRect a normalized position of 1 is the top, so the description always opens
        // scrolled to its start.
        m_missionDescriptionScrollRect.verticalNormalizedPosition = 1f;
    }

    public LeaderboardPanel GetLeaderboardPanel()
    {
        return m_leaderboardPanelComponent;
    }

    /// <summary>
    /// Reads the saved selection, so callers must store the challenge index first, and Refresh must
    /// already have fetched the leaderboard panel. Fills the objective text, then the portrait,
    /// star reward and bonus item, and last picks the view.
    /// </summary>
    private void UpdateChallenge()
    {

        int missionIndex = UIActions_Missions.GetInstance().GetSelectedMissionIndex();
        int challengeIndex = UIActions_Missions.GetInstance().GetSelectedChallengeIndex();
        GameDataLevel level = GameData.GetInstance().GetLevel(missionIndex);
        // Indexes the full challenge list, so an index outside it throws.
        GameDataChallenge challenge = level.GetChallenges()[challengeIndex];

        string challengeID = challenge.GetID();
        string upper = challengeID.ToUpper();
        string rewardItemID = null;
        string rewardSourceID = null;
        int starRewardCurrencyOverride = 0;
        // Only a non-patrol challenge whose available currency reward is 0 or less hides the star
        // reward; patrols keep it without an override.
        bool hasStarRewardCurrencyOverride = true;
        string missionDescription = string.Empty;

        // Branches on the ID string here, while the portrait, reward and leaderboard steps below
        // branch on GetChallengeType.
        if (challengeID == "Patrol")
        {
            // A challenge with the Patrol ID is expected to be a GameDataPatrol; otherwise patrol
            // is null and its next use throws.
            GameDataPatrol patrol = challenge as GameDataPatrol;
            m_scorePanels.SetActive(false);

            string threatStringId = patrol.GetThreatString(true);
            m_ObjectiveHeader.text = GameText.Get("STR_PATROL_MISSION");
            m_ObjectiveInfo.text = string.Format(GameText.Get("STR_PATROL_THREAT_LEVEL"), GameText.Get(threatStringId));

            missionDescription = GameText.ReplaceTokens(GameText.Get(level.GetDescription()));
            rewardItemID = "Patrol_Reward";

            m_rescanPatrolButton.SetActive(true);
            // Rescan is shown for every patrol but can only be used after at least one attempt.
            if (patrol.GetAttemptCount() > 0)
            {
                m_rescanPatrolButton.GetComponent<UINavButton>().SetInteractable(true);
            }
            else
            {
                m_rescanPatrolButton.GetComponent<UINavButton>().SetInteractable(false);
            }
        }
        else
        {
            if (challengeID == "Story") {
                missionDescription = GameText.ReplaceTokens(GameText.Get(level.GetDescription()));
                rewardSourceID = challengeID;

                m_ObjectiveHeader.text = GameText.Get("STR_PRIMARY_OBJECTIVE");
                m_ObjectiveInfo.text = GameText.Get(challenge.GetShortDesc());
            } else {
                // For ID x, the keys are built from the uppercased ID: STRL_OBJECTIVE_X_DESC for
                // the description, STRL_OBJECTIVE_X_DESC_SHORT for the info and STRL_OBJECTIVE_X
                // for the header, whose text is also uppercased.
                string objectiveId = "STRL_OBJECTIVE_" + upper;
                objectiveId += "_DESC";
                missionDescription = GameText.Get(objectiveId);
                objectiveId += "_SHORT"; //uses the short description here
                string id = "STRL_OBJECTIVE_" + challenge.GetID().ToUpper();
                string objectiveHeader = GameText.Get(id).ToUpper();
                
                m_ObjectiveHeader.text = objectiveHeader;
                m_ObjectiveInfo.text = GameText.Get(objectiveId);
                rewardSourceID = "Challenge";
            }

            m_scorePanels.SetActive(true);

            // Leaderboard rows are keyed by the level ID and challenge ID joined with an
            // underscore, so level L1 and challenge C2 give L1_C2.
            m_leaderboardPanelComponent.Refresh("LB_Missions", "challengeID", level.GetID() + "_" + challenge.GetID(), LeaderboardView.Default, true);
            rewardItemID = "Mission_StarReward";
            starRewardCurrencyOverride = challenge.GetAvailableCurrencyReward();
            if (starRewardCurrencyOverride <= 0) hasStarRewardCurrencyOverride = false;
        }


        EChallengeType challengeType = challenge.GetChallengeType();
        //hide or show the image and reset the description position based on whether there is an image or not
        if (challengeType == EChallengeType.Story)
        {
            Sprite portraitSprite = null;
            string characterPortraitStringID = level.GetDescriptionCharacter();
            UICharacterPortrait portrait = UICharacterPortraits.GetInstance().FindById(characterPortraitStringID);
            // A missing portrait falls back to the default ID only when the level names no
            // character; an unknown non-empty ID leaves no portrait.
            if (portrait == null)
            {
                //ugh! The first mission has no character description data, so I need to show midael's default character image
                if (characterPortraitStringID == string.Empty)
                {
                    portrait = UICharacterPortraits.GetInstance().FindById("midael");
                }
            }
            
            if(portrait != null)
            {
                portraitSprite = portrait.m_portrait;
                // Puts the speaker name inside a TextMeshPro colour tag, then a newline, ahead of
                // the description.
                missionDescription = string.Format("{0}{1}{2}{3}", "<#FEBD06>", GameText.Get(portrait.m_nameStringID), ":</color>\n", missionDescription);
            }
            if (portraitSprite == null)
            {
                m_missionImage.gameObject.SetActive(false);
                // Zero indent clears any wrap area left over from a previous portrait.
                m_missionDescription.SetIndentUntil(0, 0);
            }
            else
            {
                m_missionImage.sprite = portraitSprite;
                m_missionImage.gameObject.SetActive(true);

                //wrap the text
                RectTransform rectTransform = m_missionImage.gameObject.GetComponent<RectTransform>();
                // The text wraps around the image box plus a 10 unit margin each way, with the
                // tweak added to the height; a 100 by 120 image with a tweak of 5 gives 110 by
                // 135.
                m_missionDescription.SetIndentUntil(rectTransform.sizeDelta.x + 10, rectTransform.sizeDelta.y + 10 + m_indentDescriptionTweak);
            }
            m_missionDescription.gameObject.SetActive(true);
        }
        else
        {
            m_missionImage.gameObject.SetActive(false);
            m_missionDescription.SetIndentUntil(0, 0);
            m_missionDescription.gameObject.SetActive(true);
        }

        m_missionDescription.text = missionDescription;

        if (hasStarRewardCurrencyOverride)
        {
            RewardInstance starReward = null;
            //patrol special case, the reward level is offset for patrols
            if (challengeType == EChallengeType.Patrol)
            {
                GameDataPatrol patrol = challenge as GameDataPatrol;
                // The first patrol uses the player level plus its offset, later patrols use the
                // enemy level plus a separate offset, and other challenge types use the enemy
                // level as it is.
                if (patrol.IsInitialPatrol())
                {
                    int adaption = GameData.GetInstance().GetPlayerData().GetCurrentLevel() + CoreValues.Get().Patrols.InitialPatrolSoftCurrencyRewardLevelOffset;
                    starReward = GameData.GetInstance().GetRewardSystem().GetRewardInstance(rewardItemID, rewardSourceID, adaption, 0, false);
                }
                else
                {
                    int adaption = challenge.GetEnemyLevel() + CoreValues.Get().Patrols.PatrolSoftCurrencyRewardLevelOffset;
                    starReward = GameData.GetInstance().GetRewardSystem().GetRewardInstance(rewardItemID, rewardSourceID, adaption, 0, false);
                }
            }
            else
            {
                starReward = GameData.GetInstance().GetRewardSystem().GetRewardInstance(rewardItemID, rewardSourceID, challenge.GetEnemyLevel(), 0, false);
            }
            // Only non-patrol challenges with a positive currency reward reach this point; patrols
            // keep the value the reward system gives.
            if (starRewardCurrencyOverride > 0)
            {
                starReward.OverrideCurrencyValue(starRewardCurrencyOverride);
            }
            m_rewardDisplay.ShowReward(starReward);
            m_rewardDisplay.gameObject.SetActive(true);

            if (challengeID != "Patrol")
            {
                // The format slot is filled with a TextMeshPro sprite tag followed by a colon.
                m_missionRewardIdentifiedText.text = string.Format(GameText.Get("STR_REWARD_FOR_3STAR"), "<sprite=11>:");
            }
            else
            {
                m_missionRewardIdentifiedText.text = GameText.Get("STR_REWARD_FOR_COMPLETION");
            }
            m_starRewardRoot.gameObject.SetActive(true);
        }
        else { m_starRewardRoot.gameObject.SetActive(false); }

        // Bonus panel visibility follows this inventory hard-limit check; a challenge without a
        // bonus item keeps the panel but hides the item view.
        bool activeBonusData = GameData.GetInstance().GetInventory().UpdateAndCheckLimitStatus(Inventory.LimitStatus.Hard);
        if (activeBonusData)
        {
            m_bonusItemPanel.SetActive(true);

            RewardInstance reward = challenge.GetBonusItem();
            if (reward != null)
            {
                // The drop chance is a fraction, so 0.25 becomes 25 before it is formatted.
                float rewardPercentage = 100 * challenge.GetBonusItemDropChance();
                m_bonusItemDisplay.ShowReward(reward);
                m_bonusItemDisplay.gameObject.SetActive(true);
                string chanceString = GameText.GetChanceString(rewardPercentage);

                // For these five languages the chance text is lowercased before it goes into the
                // sentence.
                switch (PTLanguages.GetCurrentLanguage())
                {
                    case PTLanguage.pt_PT:
                    case PTLanguage.ru_RU:
                    case PTLanguage.pt_BR:
                    case PTLanguage.fr_CA:
                    case PTLanguage.fr_FR:
                    chanceString = chanceString.ToLower();
                        break;
                }
                m_bonusItemChanceText.text = string.Format(GameText.Get("STR_X_CHANCE_TO_ACQUIRE"), chanceString);
            }
            else { m_bonusItemDisplay.gameObject.SetActive(false); }
        }
        else { m_bonusItemPanel.SetActive(false); }

        bool enableLeaderboardButton = GameData.GetInstance().IsFeatureUnlocked(GameData.FeatureAccess.Leaderboards);

        // Patrols have no leaderboard.
        if (challengeType == EChallengeType.Patrol)
        {
            enableLeaderboardButton = false;
        }

        m_leaderBoardsButton.SetActive(enableLeaderboardButton);

        bool highlightLeaderboards;
        // Until the player toggles the view, leaderboards open by default only for a challenge
        // with stars. After a toggle the current view is kept, except that a starless challenge or
        // a disabled button returns to details.
        if (m_leaderboardButtonUsed == false)
        {
            highlightLeaderboards = challenge.GetBestStars() > 0 && enableLeaderboardButton; 
        }
        else
        {
            highlightLeaderboards = !m_detailsMode && enableLeaderboardButton;
            if (challenge.GetBestStars() == 0)
            {
                // Ignore left over highlighting if no longer valid.
                highlightLeaderboards = false;
            }
        }
        // The view is written and applied here, which is why selecting a challenge can switch
        // between details and leaderboards.
        m_detailsMode = !highlightLeaderboards;
        UpdatePanelDisplayMode();

        // Runs last because interactability depends on the final mode.
        UpdateLeaderboardButtonState();
    }
   

    /// <summary>
    /// Indexes at or above m_numChallenges are ignored. Otherwise the index is saved on the level
    /// and in UIActions_Missions before both redraw steps, which read it back.
    /// </summary>
    public void SelectChallenge(int challengeIndex)
    {
        if (challengeIndex < m_numChallenges)
        {
            int missionIndex = UIActions_Missions.GetInstance().GetSelectedMissionIndex();
            GameDataLevel level = GameData.GetInstance().GetLevel(missionIndex);
            level.SetSelectedChallenge(challengeIndex);

            UIActions_Missions.GetInstance().SetSelectedChallengeIndex(challengeIndex);
            
            UpdateChallengeHolderVisibility();
            UpdateChallenge();
        }
    }

    /// <summary>
    /// Marks the toggle as used so that later UpdateChallenge calls keep the chosen view; button
    /// interactability is not updated here.
    /// </summary>
    public void ToggleMode()
    {
        m_detailsMode = !m_detailsMode;
        m_leaderboardButtonUsed = true;
        UpdatePanelDisplayMode();
    }

    /// <summary>
    /// Exactly one of the two roots is active, and the button text names the view it switches to.
    /// </summary>
    private void UpdatePanelDisplayMode()
    {
        m_leaderBoardRoot.SetActive(!m_detailsMode);
        m_missionDetailsRoot.SetActive(m_detailsMode);
        m_leaderBoardsButtonText.text = m_detailsMode ? GameText.Get("STR_LEADERBOARDS") : GameText.Get("STR_MISSION_DETAILS");
    }

    private void UpdateChallengeHolderVisibility()
    {
        int missionIndex = UIActions_Missions.GetInstance().GetSelectedMissionIndex();
        GameDataLevel level = GameData.GetInstance().GetLevel(missionIndex);
        int selectedIndex = UIActions_Missions.GetInstance().GetSelectedChallengeIndex();
        int indexCounter = 0;

        //ensure all challenge Holders inactive
        for (int i = 0; i < m_challengeHolders.Length; ++i)
        { 
            m_challengeHolders[i].gameObject.SetActive(false);
        }

        List<GameDataChallenge> challenges = level.GetChallenges();
        int count = challenges.Count;
        for (int i = 0; i < m_challengeHolders.Length; ++i)
        {
            // Holder slot i is set up only when challenge i exists and is unlocked, and it
            // receives the running count of such challenges as its index; unlocked, locked,
            // unlocked sets up holders 0 and 2 with indexes 0 and 1.
            if (i < count && challenges[i].GetUnlocked())
            {
                m_challengeHolders[i].SetUp(true, indexCounter, level, selectedIndex == indexCounter);
                indexCounter++;
            }
        }
    }

    public void OpenConfirmRescanPatrolDialog()
    {
        // Only hands the confirm dialog definition to UIActions; no rescan happens in this class.
        UIActions.GetInstance().RequestDialog(m_rescanPatrolConfirmDialog);
    }
}
