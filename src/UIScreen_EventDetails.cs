/*
 * Shows the details screen for the active periodic challenge and lets the player enter it. Enter
 * loads the challenge data, sets up the front-end knight, shows either the multiplayer objects or
 * the normal-event objects, wires the dev token buttons and calls Refresh. Refresh works out the
 * event state and rebuilds the page list, then calls DisplayPage. DisplayPage fills either the
 * info page or the leaderboard page for one history entry, and ends with RefreshButtons, which
 * sets the deploy, ad and multiplayer buttons from the state and the authentication status.
 * Process runs every frame: it tracks authentication changes, updates the countdown, grants the
 * free Valor medals once and re-initialises the tier bar when the rank tier changes. Enter must
 * run before Refresh, DisplayPage or Process, because they all read the challenge data that Enter
 * stores.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections.Generic;

/// <summary>
/// UI screen for the Periodic Challenge home screen.
/// Allows player to see info and choose whether to take part.
/// </summary>
public class UIScreen_EventDetails : UIFrontEndScreen
{
	[SerializeField] private DrateLinMeshPro m_eventTitle;
	[SerializeField] private DrateLinMeshPro m_eventSubTitle;
	[SerializeField] private PTAutocroppedImage m_bannerImage;
	[SerializeField] private Image m_eventIcon;

    [SerializeField] private PeriodicChallengeRewardTierBar m_tierBar;
    [SerializeField] private PTUITweener m_tierBarTweener;

    [SerializeField] private DrateLinMeshPro m_pageTitle;
	 [SerializeField] private DrateLinMeshPro m_pageInfo;
	[SerializeField] private PageNavigationDots m_pageNavDots;
	[SerializeField] private GameObject m_leaderboardPanel;
	[SerializeField] private DrateLinMeshPro m_playOrPayToReplayText;
	[SerializeField] private GameObject m_preChallengeRightPanel;
	[SerializeField] private GameObject m_postChallengeRightPanel;
	[SerializeField] private DrateLinMeshPro m_eventDescText;
    [SerializeField] private PeriodicChallengeRewardTier m_prePeriodicChallengeRunTopRankRewardCarousel;
    [SerializeField] private UIAdButton m_videoAdButton;
    [SerializeField] private UINavButton m_deployButton;
	[SerializeField] private UINavButton m_rewardsButton;
	[SerializeField] private Material m_greyscaleMaterial;

	[SerializeField] private DrateLinMeshPro m_topPlayerWinText;
	[SerializeField] private DrateLinMeshPro m_enemyLevelText;
	[SerializeField] private Image m_enemyLevelGlow;
	[SerializeField] private DrateLinMeshPro m_loadoutHeaderText;
	[SerializeField] private UIRewardView m_topTierReward1;
	[SerializeField] private UIRewardView m_topTierReward2;
	[SerializeField] private PeriodicChallengeLoadoutItem[] m_loadoutItems;
	[SerializeField] private Color[] m_enemyLevelTextColors;

    [SerializeField] private GameObject[] m_normalEventsEnabledObjects;
    [SerializeField] private GameObject[] m_multiplayerEnabledObjects;
    [SerializeField] private UINavButton m_multiplayerValourMedalButton;
    [SerializeField] private UINavButton m_multiplayerSelectOpponentBtn;
    [SerializeField] private DrateLinMeshPro m_multiplayerSelectOpponentBtnText;
    [SerializeField] private MultiplayerPVPStatsDataView m_knightStatsView;

    [SerializeField] private GameObject m_tokens_valorTooltip_root;
    [SerializeField] private DrateLinMeshPro m_tokens_valorTooltip_text;
    [SerializeField] private PTTweenerExtended m_tokens_valorTooltip_tweener;
    [SerializeField] private GameObject m_tokens_extraMsg_root;
    [SerializeField] private DrateLinMeshPro m_tokens_extraMsg_text;
    [SerializeField] private PTCollectableCounter m_tokens_counterWidget;

    [SerializeField] private GameObject m_DEV_tokensRoot;
    [SerializeField] private UINavButton m_DEV_tokenAddButton;
    [SerializeField] private UINavButton m_DEV_tokenResetSeasonButton;
    [SerializeField] private UINavButton m_DEV_tokenResetOverallButton;

    /// <summary>
    /// Static, so the selected page carries over between visits; Refresh clamps it into range and
    /// ChangePage wraps it at both ends.
    /// </summary>
    private static int s_currentPage = 0;
	/// <summary>
	/// One page per history entry, plus one more for the info page when the event is enterable.
	/// </summary>
	private int m_numPages;
	/// <summary>
	/// Stays -1 when there is no info page, so no real page index ever matches it.
	/// </summary>
	private int m_infoPageIndex;
	/// <summary>
	/// Index of the newest history entry; the running challenge is shown on this page.
	/// </summary>
	private int m_latestChallengePageIndex;
	private bool m_infoPageEnabled;
	/// <summary>
	/// Set only by Update_GSDependantLabels. It starts false, so OnPlayButtonPressed ignores
	/// presses until authentication has been seen.
	/// </summary>
	private bool m_playButtonInteractionEnabled;

    /// <summary>
    /// Last rank tier seen by Process. Starting at -1 means the first positive tier always counts
    /// as a change.
    /// </summary>
    private int m_rankShownInTier = -1;

    /// <summary>
    /// Static copy of m_isMultiplayer, set on every Enter and read through IsInMultiplayerMode.
    /// </summary>
    static bool s_isMultiplayer = false;

    /// <summary>
    /// Refresh tests the states in a fixed order and each later match overrides an earlier one, so
    /// LockedByRequirements beats ProcessingRewards, which beats Enterable.
    /// </summary>
    private enum EventState
	{
		Enterable,
		Inactive,
		ProcessingRewards,
		LockedByRequirements
	}

	/// <summary>
	/// Refresh compares this with the newly computed state; any difference forces a full rebuild
	/// even when force is false.
	/// </summary>
	private EventState m_eventState = EventState.Inactive;
	private GameDataPeriodicChallengeBase m_periodicChallengeData;
	/// <summary>
	/// Cached authentication status; Update_GSDependantLabels refreshes the buttons only when the
	/// live status differs from this value.
	/// </summary>
	private bool m_gsAuthenticated;
	private string m_localisedEndsIn;
	/// <summary>
	/// Countdown format cached in DisplayPage and filled in every frame by UpdatePageTitles.
	/// </summary>
	private string m_localisedEndsMsg;
	/// <summary>
	/// While false, Process plays the knight's chest animation once the screen is active, then sets
	/// it to true.
	/// </summary>
	private bool m_playedKnightAnim;
	private bool m_needToRefreshLeaderboard;
    bool m_isMultiplayer;

    /// <summary>
    /// One-shot flag: it lets the collection intro show even if no Valor chest has been claimed,
    /// and Enter clears it when the intro dialog is queued.
    /// </summary>
    static bool s_forceShowCollectionIntro;

    public static bool IsInMultiplayerMode { get { return s_isMultiplayer; } }

    public static void ForceShowCollectionIntro()
    {
        s_forceShowCollectionIntro = true;
    }

    #region UIFrontEndScreen

    public override void Enter()
	{
		base.Enter();

		// Every other method reads this field, which is why Enter has to run first.
		m_periodicChallengeData = GameData.GetInstance().GetActivePeriodicChallenge();
        m_periodicChallengeData.RequestRankRefresh();

        // Coming back from the rewards screen skips the knight setup and the intro animation, and
        // keeps the current page instead of jumping to the default one.
        bool hasComeFromEventRewardsScreen = (PTUIScreenManager.GetInstance().GetPreviousScreenName() == "EventRewards");

        if (!hasComeFromEventRewardsScreen)
        {
			// Puts the knight at the event location using the challenge's knight state; clearing
			// the flag lets Process play the one-off animation.
			FrontEnd.GetInstance().SetupKnight(FEKnightLocation.EventKnight, m_periodicChallengeData.GetKnightState());
			m_playedKnightAnim = false;
        }
        else
        {
            m_playedKnightAnim = true;
        }

        m_isMultiplayer = (m_periodicChallengeData.GetSpecialType() == PeriodicChallengeSpecialType.Multiplayer);
        s_isMultiplayer = m_isMultiplayer;

        // Normal-event objects are shown only outside multiplayer, and multiplayer objects only
        // inside it.
        foreach(var go in m_normalEventsEnabledObjects)
            go.SetActive(!m_isMultiplayer);
        foreach(var go in m_multiplayerEnabledObjects)
            go.SetActive(m_isMultiplayer);

        if(m_isMultiplayer)
        {
            // force off for this screen, doesn't look good
            FrontEnd.GetInstance().DisableAllNPCKnightGameObjects();  

            // Unlocks any shop items whose multiplayer battle count has been reached before the
            // screen is shown.
            CheckUnlockMultiplayerIAPs();

            // get start for the free Valor medal
            GameDataMultiplayer igd = GameData.GetInstance().GetMultiplayerData();

            SetCameraRotationAllowed(true);

            // The medal button stays disabled until the crate data arrives; Process turns it back
            // on once the data is available.
            if (!igd.IsValourCrateDataAvailable())
            {
                m_multiplayerValourMedalButton.SetInteractable(false);
                igd.RefreshValourCrateData();
            }

            m_knightStatsView.UpdateStatsBars(GameData.GetInstance().GetMainKnightState());

            // Lets the multiplayer data rebuild the opponent list when the player's level has
            // moved too far from it.
            igd.RegenOpponentListIfLevelTooDifferent();


            // Chaos Knight token collection kick-off
            if (igd.HasActiveCollectableCampaign)
            {
                // kick this off for anyone in the Multiplayer world who has a PVP battle set ready to go
                if(GameData.GetInstance().GetPlayerData().HasClaimedAValorChest || s_forceShowCollectionIntro)
                {
                    // there's a collectables campaign
                    var campaign = igd.CurrentCollectableCampaign;
                    // Only a campaign that has not been introduced queues the dialog. It is marked
                    // as introduced first, so later visits skip the dialog.
                    if(!campaign.Introduced)
                    {
                        // mark the campaign as introduced in any case
                        campaign.Introduced = true;
                        s_forceShowCollectionIntro = false;

                        PTAudio.GetInstance().Play2D("UI_Continue");
                        var dlg = (UIDialog_CollectionCampaign) PTUIDialogManager.GetListedDialog("UIDialog_CollectionEvent_ChaosKnight");

                        dlg.SetupAndQueueDialog(campaign.Reference, "premiumlivery_44");
                    }
                }
            }

            // Arriving from the shop pack details would otherwise make Back return to the shop.
            if(PTUIScreenManager.GetInstance().GetPreviousScreenName().Equals("ShopPackDetails"))
            {
                // we got here from the shop, so hard-reconfigure the 'Back' button so it doesn't just return to the shop and instead returns to home.
                PTUIScreenManager.GetInstance().SetBackScreen("EventDetails", "Home");
            }
        }
        else
        {
            SetCameraRotationAllowed(false);
        }


        // DEV ONLY
        m_DEV_tokenAddButton.onClick.RemoveListener(DEV_AddToken);
        // The listeners are removed before being added, so calling Enter many times leaves only
        // one copy of each handler on each button.
        m_DEV_tokenResetSeasonButton.onClick.RemoveListener(DEV_ResetSeason);
        m_DEV_tokenResetOverallButton.onClick.RemoveListener(DEV_ResetOverall);
        m_DEV_tokenAddButton.onClick.AddListener(DEV_AddToken);
        m_DEV_tokenResetSeasonButton.onClick.AddListener(DEV_ResetSeason);
        m_DEV_tokenResetOverallButton.onClick.AddListener(DEV_ResetOverall);

        // Must run after m_isMultiplayer is set, because the token UI is shown only in
        // multiplayer.
        RefreshTokensUI();


        // Passing force as true rebuilds the screen whatever the state; the default page is chosen
        // only when not returning from rewards.
        Refresh(true, !hasComeFromEventRewardsScreen);
	}

    /// <summary>
    /// Goes through the current shop item list and unlocks any item that is locked and not
    /// purchased once the MultiplayerBattlesEntered stat reaches its threshold.
    /// </summary>
    private void CheckUnlockMultiplayerIAPs()
    {
        FreebladeIAPs ibc = GameData.GetInstance().IAPCollection;
        var iaps = ibc.GetCurrentIAPList();

        for (int i = 0,cnt=iaps.Count; i < cnt; i++)
        {
            FB_IAPItem iap = iaps[i];

            bool playerPurchaseStatus = PTIAPs.GetInstance().APurchaseHasBeenMade();
            // Skips items meant for new customers when the player has bought something before, and
            // items meant for existing customers when the player has not.
            if ((iap.NewCustomer && playerPurchaseStatus) || (iap.ExistingCustomer && !playerPurchaseStatus))
                continue;

            if(iap.HasBeenPurchased() || !iap.IsLocked())
                continue;

            // An empty threshold means there is no battle-count unlock, and text that is not a
            // number fails TryParse and is skipped. For example, a threshold of "5" unlocks at 5
            // battles but not at 4.
            if (!string.IsNullOrEmpty(iap.UnlockAtMPCount))
            {
                int numTimesCompleted = (int)(GameData.GetInstance().GetStatTracker().GetValue("MultiplayerBattlesEntered"));
                int target;
                if (int.TryParse(iap.UnlockAtMPCount, out target) && numTimesCompleted >= target)
                    iap.Unlock();
            }
            
        }
    }

	public override void BeginExit(PTUIScreenActivate eScreenActivate)
	{
        // Plays the tier bar tweener with false as the screen starts to exit; Process plays it
        // with true when the tier changes.
        m_tierBarTweener.Play(false);
    }

	public override void Exit()
	{
		base.Exit();

		// A null next screen counts as an ordinary destination, so the knight and the currency bar
		// are reset.
		PTUIScreen state = PTUIScreenManager.GetInstance().GetNextScreen();
        bool nextScreenIsEventRewards = ((state != null) && (state.ScreenName == "EventRewards"));
        bool nextScreenIsMultiplayerSelectOpponent = ((state != null) && (state.ScreenName == "Multiplayer_SelectOpponent"));
        bool nextScreenIsSupplyRun = ((state != null) && (state.ScreenName == "SupplyRun"));

        // don't reset if advancing to event rewards
        if (!nextScreenIsEventRewards && !nextScreenIsMultiplayerSelectOpponent && !nextScreenIsSupplyRun)
        {
            FrontEnd.GetInstance().SetupKnight(FEKnightLocation.Default);
            UICurrencyBar.GetInstance().SetButtonsEnabled(true);
		}        
    }

	public void BackBtnPressed()
	{
        // Presses are ignored while the screen is entering or leaving.
        if(GetState() == PTUIScreenState.Active)
        {
		    UIActions.GetInstance().GoToPreviousScreen();
        }
    }

    #endregion

    /// <summary>
    /// Rebuilds the screen when force is true or when the event state has changed; otherwise it
    /// does nothing. gotoDefaultPage picks the starting page; otherwise the stored page is kept and
    /// clamped.
    /// </summary>
    public void Refresh(bool force, bool gotoDefaultPage)
    {
        bool needsRefreshing = force;

        EventState newState = EventState.Inactive;
        if (m_periodicChallengeData.IsChallengeEnterable())
            newState = EventState.Enterable;
       
        if (m_periodicChallengeData.isProcessingRewards())
            newState = EventState.ProcessingRewards;

        // For example, a challenge that is enterable but whose requirements the player does not
        // meet ends up LockedByRequirements.
        if (m_periodicChallengeData.DoesPlayerMeetRequirements() == false)
            newState = EventState.LockedByRequirements;

        if (m_eventState != newState)
        {
            m_eventState = newState;
            needsRefreshing = true;
        }

		// Refresh the whole screen if the event state has changed
        if (needsRefreshing)
		{
			// The info page exists only while the event can be entered.
			m_infoPageEnabled = (m_eventState == EventState.Enterable);

			// History entries take pages 0 to Count-1 in order, and the info page is added last.
			// For example, 3 entries in an enterable event give 4 pages, latest challenge index 2
			// and info index 3.
			m_numPages = m_periodicChallengeData.GetChallengeData().m_ChallengeState.History.Count;
			m_infoPageIndex = -1;
			m_latestChallengePageIndex = m_numPages - 1;

			if (m_infoPageEnabled)
			{
				m_numPages++;
				m_infoPageIndex = m_numPages - 1;
			}

			// Show the info/intro page by default if the player has never attempted this event before
			if (gotoDefaultPage)
			{
				// A player with no attempts lands on the info page; anyone else lands on the
				// latest challenge page.
				if (m_periodicChallengeData.AttemptCount == 0 && m_infoPageEnabled)
					s_currentPage = m_infoPageIndex;
				else
					// Initial page is always the last page (where they do challenges)
					s_currentPage = m_latestChallengePageIndex;
			}
            // Clamping handles a stored page left over from an earlier visit that had more pages.
            s_currentPage = Mathf.Clamp(s_currentPage, 0, m_numPages - 1);

            m_eventTitle.text = m_periodicChallengeData.GetFormattedEventName();

            // The subtitle follows the state; an enterable multiplayer event shows its season
            // number from ChallengeIndex, and other enterable events show the number or date for
            // the current leaderboard.
            if (m_eventState == EventState.ProcessingRewards)
                m_eventSubTitle.text = GameText.Get("STR_PROCESSING_REWARDS");
            else if (m_eventState == EventState.Inactive)
                m_eventSubTitle.text = GameText.Get("STR_EVENT_HAS_ENDED");
            else if (m_eventState == EventState.LockedByRequirements)
                m_eventSubTitle.text = GameText.Get("STR_EVENT_LOCKED_EITHER");
            else if(m_periodicChallengeData.GetSpecialType() == PeriodicChallengeSpecialType.Multiplayer)
                m_eventSubTitle.text = string.Format(GameText.Get("STR_MP_SEASON_X"), m_periodicChallengeData.ChallengeIndex);
            else
                m_eventSubTitle.text = m_periodicChallengeData.GetFormattedChallengeNumberOrDateString(m_periodicChallengeData.GetChallengeData().m_ChallengeState.LeaderboardID);

			m_eventIcon.sprite = UIEventIcons.GetInstance().GetSpriteFromRef(m_periodicChallengeData.GetChallengeData().m_ChallengeDef.ChallengeImage);

            // get challenge art (at the moment it's a background in the FE scene)
            var challengeArt = UIChapterArt.GetInstance().GetChapterArtResource_ForPerChallenge(m_periodicChallengeData.GetChallengeData().m_ChallengeState.Environment);
            // The banner is reloaded only when art exists for the environment; otherwise it keeps
            // whatever texture it already had.
            if (challengeArt != null)
            {
                // texture!
                m_bannerImage.LoadAndAssignResource(challengeArt.ResourceName, challengeArt.AtlasMode, challengeArt.ImageAlignV_PeriodicChallenge);
            }


            bool isEnterable = (m_eventState == EventState.Enterable);
            // Events that are not enterable get the greyscale material; setting null puts back the
            // graphic's default material.
            m_bannerImage.material = !isEnterable ? m_greyscaleMaterial : null;

            DisplayPage(s_currentPage);
        }
	}

	/// <summary>
	/// Both callers pass s_currentPage, and the body reads the static field directly for the
	/// page-type checks and the history lookup.
	/// </summary>
	private void DisplayPage(int page)
	{
		m_pageNavDots.Refresh(page, m_numPages);

		bool isInfoPage = (s_currentPage == m_infoPageIndex);

		// Make sure we refresh the up-to-date leaderboard when switching to a new page
        m_needToRefreshLeaderboard = true;
		// Reset on every page switch so the previous page's leaderboard is cleared before the new
		// one is requested.
		m_leaderboardPanel.GetComponent<LeaderboardPanel>().Reset();

        // Events that use a special knight instead of the player's knight turn off the currency
        // bar buttons.
        if(!m_periodicChallengeData.GetChallengeData().m_ChallengeKnight.UsePlayerKnight)
        {
            UICurrencyBar.GetInstance().SetButtonsEnabled(false);
        }
        else
        {
            UICurrencyBar.GetInstance().SetButtonsEnabled(true);
            
        }

		// Cached here so UpdatePageTitles can format the countdown every frame without looking up
		// the text again.
		m_localisedEndsIn = GameText.Get("STR_DATETIME_HMS");
		m_localisedEndsMsg = GameText.Get("STR_EVENT_ENDS_IN");

		// Info-page (how to play)
        if (isInfoPage)
		{
			m_preChallengeRightPanel.SetActive(true);
			m_postChallengeRightPanel.SetActive(false);
            
			string eventDescription = m_periodicChallengeData.GetFormattedEventDescription();
			m_eventDescText.text = eventDescription;

            // The special-knight labels replace both the level text and the loadout header.
            bool isCustomKnightEvent = !m_periodicChallengeData.GetChallengeData().m_ChallengeKnight.UsePlayerKnight;

            int enemyLevel = m_periodicChallengeData.GetChallengeData().m_ChallengeKnight.Level;

            if (isCustomKnightEvent)
            {
                m_enemyLevelText.text = GameText.Get("STR_EVENT_SPECIAL_KNIGHT");
                m_loadoutHeaderText.text = GameText.Get("STR_EVENT_SPECIAL_LOADOUT");
            }
            else
            {
                m_enemyLevelText.text = string.Format(GameText.Get("STR_EVENT_ENEMY_LEVEL"), enemyLevel);
                m_loadoutHeaderText.text = GameText.Get("STR_EVENT_YOUR_LOADOUT");
            }

            // The level text still uses the challenge knight's level for its colour, even when the
            // label says special knight.
            SetEnemyLevelColor(enemyLevel, m_periodicChallengeData.GetKnightState().Level);

            // Text about what the top players win, from reward tier 0.
            m_topPlayerWinText.text = m_periodicChallengeData.GetChallengeData().m_ChallengeRewards.GetTopPlayersString(PeriodicChallengeRewards.StringType.TopNPlayersWin, 0);

            // Both reward views start hidden and are shown only when a reward is found for their
            // slot.
            m_topTierReward1.gameObject.SetActive(false);
            m_topTierReward2.gameObject.SetActive(false);


            if(!m_isMultiplayer)
            {
                // Get 2 rewards for the info page.
                PeriodicChallengeRewards bonusData = m_periodicChallengeData.GetChallengeData().m_ChallengeRewards;
                // Only the first two rewards in tier 0 have a view. Later entries are still looked
                // up, but nothing shows them, and an entry with no reward instances leaves its
                // view hidden.
                for (int k = 0; k < bonusData.Rewards[0].Count; k++)
                {
                    // The challenge seed is passed so the lookup and the displayed reward use the
                    // same seed.
                    List<RewardInstance> riList = ServerRewardManager.GetInstance().GetRewardInstanceForRewardID(bonusData.Rewards[0][k], m_periodicChallengeData.Seed);
                    if (riList.Count > 0)
                    {
                        UIRewardView view = null;

                        if (k == 0) view = m_topTierReward1;
                        if (k == 1) view = m_topTierReward2;

                        if (view != null)
                        {
                            view.ShowReward(riList[0], (uint?)m_periodicChallengeData.Seed);
                            view.gameObject.SetActive(true);
                        }
                    }
                }

                // Checks every time this screen is opened to ensure that the loadout and stats are correct in the case of GSRTMP action such as a loadout change.
                KnightState knightState = m_periodicChallengeData.GetKnightState();

                // Fixed slot order is cannon, carapace, gun, melee, so m_loadoutItems needs at
                // least four entries.
                m_loadoutItems[0].Show(knightState.GetEquippedItem(ItemSlot.Weapon_Cannon));
                m_loadoutItems[1].Show(knightState.GetEquippedItem(ItemSlot.Weapon_Carapace));
                m_loadoutItems[2].Show(knightState.GetEquippedItem(ItemSlot.Weapon_Gun));
                m_loadoutItems[3].Show(knightState.GetEquippedItem(ItemSlot.Weapon_Melee));


                m_pageTitle.text = GameText.Get("STR_EVENT_ACTIVE");
			}
            else
            {
                m_pageTitle.text = GameText.Get("STR_ACTIVE_SEASON");
            }
		}
		// Leaderboard-page (results of previous challenges)
		else
		{
			m_preChallengeRightPanel.SetActive(false);
			m_postChallengeRightPanel.SetActive(true);

			// The history id is expected as three parts separated by periods. For example
			// "ab.12.cd" gives first 2 and second 5, so type "ab", id Substring(3, 2) = "12" and
			// code "cd". Anything after the second period, including more periods, goes into the
			// code.
			string cId = m_periodicChallengeData.GetChallengeData().m_ChallengeState.History[s_currentPage];

			// convert the challenge id into the various separate id's needed for less risky usage by the web service used by the leaderboard
			int firstPeriodPos = cId.IndexOf(".");
			int secondPeriodPos = cId.IndexOf(".",firstPeriodPos + 1);
			
			string periodicChallengeEventType = cId.Substring( 0, firstPeriodPos );
			string periodicChallengeEventId = cId.Substring( firstPeriodPos + 1, secondPeriodPos - (firstPeriodPos + 1) );
			string periodicChallengeEventCode = cId.Substring( secondPeriodPos + 1 );

			m_leaderboardPanel.GetComponent<LeaderboardPanel>().Refresh(
								periodicChallengeEventType,
								periodicChallengeEventId,
								periodicChallengeEventCode,
				LeaderboardView.Default, true);

			// The latest page of an enterable event is the running challenge; its m_pageInfo is
			// filled every frame by UpdatePageTitles instead of here.
			bool isLatestChallengePage = (s_currentPage == m_latestChallengePageIndex);

			if (isLatestChallengePage && (m_eventState == EventState.Enterable))
            {
                if (m_periodicChallengeData.GetSpecialType() == PeriodicChallengeSpecialType.Multiplayer)
                    m_pageTitle.text = GameText.Get("STR_ACTIVE_SEASON");
                else
                    m_pageTitle.text = GameText.Get("STR_EVENT_ACTIVE");
            }
			else
            {
                if (m_periodicChallengeData.GetSpecialType() == PeriodicChallengeSpecialType.Multiplayer)
                    m_pageTitle.text = GameText.Get("STR_PREV_SEASON");
                else
                    m_pageTitle.text = GameText.Get("STR_EVENT_PREVRESULTS");
				// Older results show the number or date of their own history entry.
				m_pageInfo.text = m_periodicChallengeData.GetFormattedChallengeNumberOrDateString(cId, false);
			}
		}

		// Runs on every page switch, so the buttons always match the current state.
		RefreshButtons();
	}

	/// <summary>
	/// Picks a colour index from how far the knight is below the enemy: 0 if at or above, 1 if
	/// within 3 below, 2 if within 6 below, otherwise 3. For example, enemy 20 and knight 15 gives
	/// index 2, so m_enemyLevelTextColors needs four entries.
	/// </summary>
	private void SetEnemyLevelColor(int enemyLevel, int knightLevel)
	{
		int diff = 3;

		if (knightLevel >= enemyLevel - 6)
			diff = 2;
		if (knightLevel >= enemyLevel - 3)
			diff = 1;
		if (knightLevel >= enemyLevel)
			diff = 0;

		Color col = m_enemyLevelTextColors[diff];

		m_enemyLevelText.color = col;
		// The glow uses the same colour at half brightness in RGB, with alpha left unchanged.
		col.r *= 0.5f;
		col.g *= 0.5f;
		col.b *= 0.5f;
		m_enemyLevelGlow.color = col;
	}

	/// <summary>
	/// Called every frame from Process. It writes the uppercased countdown only on pages for the
	/// running challenge, and other pages keep the text DisplayPage gave them.
	/// </summary>
	private void UpdatePageTitles()
	{
		// Update title subtitles based on the current event state
		if ((s_currentPage == m_infoPageIndex) || (s_currentPage == m_latestChallengePageIndex && m_eventState == EventState.Enterable))
		{
			m_pageInfo.text = string.Format(m_localisedEndsMsg, m_periodicChallengeData.GetFormattedTimeRemaining()).ToUpper();
		}
	}

	private void RefreshButtons()
	{
		bool isEnterable = (m_eventState == EventState.Enterable);

        // Highlights are cleared first so that only the branch for the current state sets them
        // again.
        m_multiplayerSelectOpponentBtn.SetHighlighted(false);
        m_multiplayerValourMedalButton.SetHighlighted(false);

        if (isEnterable)
        {
            // A free replay shows the plain deploy text; otherwise the localised pay-to-deploy
            // text includes the cost.
            string msg = (m_periodicChallengeData.GetReplayCost() == 0) ? GameText.Get("STR_DEPLOY") : String.Format(GameText.Get("STR_DAILY_PAY_TO_DEPLOY"), m_periodicChallengeData.GetReplayCost());
            m_playOrPayToReplayText.text = msg;

            bool isMultiplayer = (m_periodicChallengeData.GetSpecialType() == PeriodicChallengeSpecialType.Multiplayer);

            if(!isMultiplayer)
            {
                m_videoAdButton.SetText(GameText.Get("STR_DEPLOY"));

                // The ad button appears only after at least one hard-currency attempt, when the
                // challenge still allows an ad attempt and a rewarded video is ready.
                if (m_periodicChallengeData.HardCurrencyAttemptCount >= 1 &&
                    m_periodicChallengeData.IsAdvertAttemptAvailable() == true &&
                    PTAdvertisingRewardedVideo.IsVideoAdvertAvailable())
                {
                    m_videoAdButton.gameObject.SetActive(true);
                    m_videoAdButton.SetAdActive(true);
                }
                else
                {
                    m_videoAdButton.gameObject.SetActive(false);
                }
            }
            else
            {
                bool isDoingValorTutorial = WargearTutorialsChecker.IsValorChestTutorialActive;

                // While not authenticated, opponent selection is disabled and labelled as
                // disconnected.
                if(!m_gsAuthenticated)
                {
                    m_multiplayerSelectOpponentBtnText.text = GameText.Get("STR_DISCONNECTED");
                    m_multiplayerSelectOpponentBtn.SetInteractable(false);
                }
                else
                {
                    m_multiplayerSelectOpponentBtnText.text = GameText.Get("STR_MP_SELECT_OPPONENT");
                    m_multiplayerSelectOpponentBtn.SetInteractable(!isDoingValorTutorial);

                    // The select-opponent button is highlighted while fewer than 3 battles have
                    // been entered (0, 1 or 2). During the Valor tutorial the medal button is
                    // highlighted instead.
                    int numBattlesEntered = (int)(GameData.GetInstance().GetStatTracker().GetValue("MultiplayerBattlesEntered"));
                    bool isOpponentsHintRequired = numBattlesEntered < 3;

                    bool isOpponentTutorialHintRequired = isOpponentsHintRequired && !(isDoingValorTutorial);
                    m_multiplayerSelectOpponentBtn.SetHighlighted(isOpponentTutorialHintRequired && !isDoingValorTutorial);


                    m_multiplayerValourMedalButton.SetHighlighted(isDoingValorTutorial);
                }
            }

            // Being disconnected overrides the deploy text set above and disables deploying.
            if(!m_gsAuthenticated)
            {
                m_playOrPayToReplayText.text = GameText.Get("STR_DISCONNECTED");
                m_deployButton.SetInteractable(false);
            }
            else
            {
                m_deployButton.SetInteractable(true);
            }

            m_rewardsButton.SetInteractable(true);
        }
        else
        {
            // When the event is not enterable, deploy, rewards and opponent selection are all
            // disabled, and the opponent button shows a loading label.
            m_videoAdButton.gameObject.SetActive(false);
            m_playOrPayToReplayText.text = GameText.Get("STR_DEPLOY");
            m_deployButton.SetInteractable(false);
            m_rewardsButton.SetInteractable(false);

            m_multiplayerSelectOpponentBtnText.text = GameText.Get("STR_LOADING");
            m_multiplayerSelectOpponentBtn.SetInteractable(false);
        }
    }

	public override void Process(float fTimeStep)
	{
		base.Process(fTimeStep);

		// Picks up authentication changes before the countdown and the other per-frame checks run.
		Update_GSDependantLabels();

		UpdatePageTitles();

		// Losing the back-end login sends the player home, but the rest of Process still runs this
		// frame.
		if (!BackEnd.GetInstance().IsGameSparksLoggedIn)
		{
			FrontEnd.GetInstance().ChangeCamera("FEScreen_Home", true);
			UIActions.GetInstance().GoBackToScreen("Home");
		}

		// Make the knight animate a little, just when 1st loaded.
		if (m_playedKnightAnim == false && m_eScreenState == PTUIScreenState.Active)
		{
			// Plays once per Enter, unless the player came back from the rewards screen.
			WargearManagers.Get(KnightInstance.Player).PlayEquippedAnim(ItemSlot.Chest);
			m_playedKnightAnim = true;
		}

		if (m_eScreenState == PTUIScreenState.Active)
		{
			// If it's the active screen we want to continuously check for newly downloaded player avatars
			LeaderboardPanel leaderboard = m_leaderboardPanel.GetComponent<LeaderboardPanel>();
			// Polled while the screen is active so that avatars downloaded after the page was
			// shown still appear.
			leaderboard.ProcessKnightProfileRequests();
		}

        if(m_isMultiplayer)
        {
            // Missing multiplayer challenge data sends the player home and returns early, skipping
            // the medal and tier updates.
            if(GameData.GetInstance().GetMultiplayerData().HasPeriodicChallengeData() == false)
            {
                // something went wrong!
                UIActions.GetInstance().GoBackToScreen("Home");
                return;
            }

            // Re-enables the medal button that Enter disabled while the crate data was loading.
            if (!m_multiplayerValourMedalButton.IsInteractable() &&
                GameData.GetInstance().GetMultiplayerData().IsValourCrateDataAvailable())
            {
                m_multiplayerValourMedalButton.SetInteractable(true);
            }
        }

        // Award the player with a Valor medal for free if they've never been given one.
        // Presents a screen with the notification. We check for the User not being able to swipe on Home, in which
        // case it's presented as a tutorial dialog is showing.
        if (m_isMultiplayer && 
            IdleOnCurrentScreen && 
            !GameData.GetInstance().GetPlayerData().HasReceivedFreeValorMedals &&
            GameData.GetInstance().GetTutorials().PlayerHasCompletedMultiplayerTutorial == true
            )
        {
            // The flag is set before awarding so the medals are granted only once, even on the
            // next frame.
            GameData.GetInstance().GetPlayerData().HasReceivedFreeValorMedals = true;
            GiveFreeValorMedalsNow();
        }

        // 'nearly regular' tier bar update
        int rankTier = m_periodicChallengeData.GetLBRankTier();
        bool forceRefresh = (rankTier > 0 && rankTier != m_rankShownInTier);
        m_rankShownInTier = rankTier;

        if (forceRefresh)
        {
            m_tierBarTweener.Play(forceRefresh);
            m_tierBar.Init(m_periodicChallengeData, true);
        }
    }

    #region UI Button Action Methods
    /// <summary>
    /// Wraps to the other end instead of using modulo: with 4 pages, -1 from page 0 gives 3, and +2
    /// from page 3 also gives 0.
    /// </summary>
    public void ChangePage(int ofs)
	{
		s_currentPage += ofs;
		// Loop around left and right ends of the pages
		if (s_currentPage < 0)
			s_currentPage = m_numPages - 1;
		if (s_currentPage >= m_numPages)
			s_currentPage = 0;

		DisplayPage(s_currentPage);
	}

    /// <summary>
    /// Ignored unless the screen is active, no screen is loading and authentication has enabled
    /// play. Enterability is checked again at the moment of the press.
    /// </summary>
    public void OnPlayButtonPressed()
	{
        if (GetState() == PTUIScreenState.Active)
        {
            if (PTUIScreenManager.GetInstance().IsLoadingNextScreen() == true)
                return;

            // No interactive - processing internal flow
            if (!m_playButtonInteractionEnabled)
                return;

            if (m_periodicChallengeData.IsChallengeEnterable())
            {
                // A free replay starts at once; a paid one waits for the purchase to be
                // acknowledged, and dontDeductCurrency leaves the balance unchanged here.
                if (m_periodicChallengeData.GetReplayCost() == 0)
                {
                    StartEvent();
                }
                else
                {
                    // don't set currency buttons to disabled as it actually looks worse on the background and still needs to be functional at this point
                    UIActions.GetInstance().SpendCurrency("STR_DAILY_CHALLENGE_PAYTOREPLAY_DESC",
                                                           true,
                                                           m_periodicChallengeData.GetReplayCost(),
                                                           0,
                                                           0,
                                                           null,
                                                           new UIActions.SpendCurrencyOptions() { purchaseAcknowledgedFunc = PurchaseAcknowledged, dontDeductCurrency = true});
                }
            }
        }
    }

    private void PurchaseAcknowledged()
    {
        print("PurchaseAcknowledged");
        // Runs once SpendCurrency acknowledges the paid replay.
        StartEvent();
    }

    /// <summary>
    /// The front end is exited only if BeginPeriodicChallenge actually made a challenge active;
    /// otherwise the player stays on this screen.
    /// </summary>
    public void StartEvent()
    {
        GameData.GetInstance().BeginPeriodicChallenge(m_periodicChallengeData);

        if (GameData.GetInstance().IsPeriodicChallengeActive())
        {
            // Exit out of FE and into BE
            FrontEnd.GetInstance().ExitFE();
        }
    }
	#endregion

	/// <summary>
	/// Reacts only to a change in authentication, enabling or disabling play and refreshing the
	/// buttons once for each change.
	/// </summary>
	private void Update_GSDependantLabels()
	{
		if (GSManager.GetInstance().IsAuthenticated() == false && m_gsAuthenticated == true)
		{
			m_playButtonInteractionEnabled = false;
			m_gsAuthenticated = false;

			RefreshButtons();
		}
		else if (GSManager.GetInstance().IsAuthenticated() == true && m_gsAuthenticated == false)
		{
			m_gsAuthenticated = true;
			m_playButtonInteractionEnabled = true;

			RefreshButtons();
		}
    }
    public void DisplayRewards()
    {
        UIActions.GetInstance().GoToScreen("EventRewards");
    }

    public void DisplayAdvertDialog()
    {
        WatchAdForFreeAttempt();
    }

    /// <summary>
    /// Records the ad start with the leaderboard id, or an empty id when there is no challenge
    /// data, then shows the video with completion and close callbacks.
    /// </summary>
    private void WatchAdForFreeAttempt()
    {
        // record event and watch video
        Analytics.GetCastedInstance().RecordEvent_AdVideoStarted("DailyChallengeHome_FreeAttempt", m_periodicChallengeData != null ? m_periodicChallengeData.LeaderboardID : string.Empty);
        PTAdvertisingRewardedVideo.DisplayVideoAdvert(FinishedWatchingAd, ClosedVideoAd);
    }

    /// <summary>
    /// Nothing happens when the reward is not allowed. Otherwise the ad attempt is recorded
    /// straight away, and the queued dialog's Continue button starts the event.
    /// </summary>
    private void FinishedWatchingAd(bool isAllowReward)
    {
        // reward player and record that they claimed reward
        if (isAllowReward)
        {
            UIDialog_AdReward dialog = (UIDialog_AdReward)PTUIDialogManager.GetListedDialog("UIDialog_AdReward");
            PTUIDialogManager.QueueDialog(dialog, PTUIDialogManager.BackgroundMode.Blur, 0.0f);
            dialog.SetMessage(GameText.Get("STR_WATCH_VIDEO_COMPLETION_EVENT"));
            dialog.SetOnContinuePressed(StartEvent);

            m_periodicChallengeData.SetWatchedAdvertForAttempt();
        }
    }

    /// <summary>
    /// Logs the video as not finished only when the stats tracker reports it did not finish.
    /// </summary>
    private void ClosedVideoAd()
    {
        if (!Analytics.GetCastedInstance().GetStatsTracker().IsVideoAdvertFinished())
        {
            // record event
            Analytics.GetCastedInstance().RecordEvent_AdVideoFinished("DailyChallengeHome_FreeAttempt", false, m_periodicChallengeData != null ? m_periodicChallengeData.LeaderboardID : string.Empty);
        }
    }

    public void MultiplayerGoToSelectOpponentScreen()
    {
        UIActions.GetInstance().GoToScreen("Multiplayer_SelectOpponent");
    }

    public void GiveFreeValorMedalsNow()
    {
        // Builds the reward for the player's current level, awards it as a bonus crate, then opens
        // the salvage screen to show it.
        RewardInstance ri = GameData.GetInstance().GetRewardSystem().GetRewardInstance("Free_Valor_Medals", string.Empty, GameData.GetInstance().GetPlayerData().GetCurrentLevel());
        ri.Award(ItemCrateType.Bonus);
        UIScreen_OpenSalvage.GetInstance().EnterSalvageScreen(null, null, null);
    }

    // COLLECTABLES

    private void RefreshTokensUI()
    {
        // Everything starts hidden, and the dev token root is always switched off here. Only a
        // multiplayer campaign that has been introduced and not yet rewarded clears
        // shouldHideRoot.
        bool shouldHideRoot = true;
        m_DEV_tokensRoot.SetActive(false);
        if(m_isMultiplayer)
        {
            GameDataMultiplayer gdmp = GameData.GetInstance().GetMultiplayerData();
            if (gdmp.HasCollectables && gdmp.CurrentCollectableCampaign != null)
            {
                var campaign = gdmp.CurrentCollectableCampaign;

                if (campaign != null && campaign.Introduced)
                {
                    string campaignReference = gdmp.CurrentCollectableCampaign.Reference;
                    // The counter widget is set up for the campaign and given the campaign dialog
                    // as its handler.
                    m_tokens_counterWidget.Setup(campaignReference, GameDataMultiplayer.ShowMultiplayerCollectionCampaignDialog);

                    if (!gdmp.CurrentCollectableCampaign.Rewarded)
                    {
                        bool justIntroduced = !campaign.Introduced;
                        bool completed = campaign.IsComplete;
                        bool rewarded = campaign.Rewarded;

                        shouldHideRoot = false;

                        // A completed campaign still waiting to be claimed shows the counter and
                        // opens the reminder dialog every time this method runs.
                        if (completed)
                        {
                            if (rewarded)
                            {
                                // hide main components - claimed final reward
                                m_tokens_counterWidget.SetActive(false);
                                m_tokens_extraMsg_root.SetActive(false);
                                m_tokens_valorTooltip_root.SetActive(false);
                            }
                            else
                            {
                                // rewards are set to manually claimed at this time - could choose to to
                                // set the last token to award the reward immediately or hook into another button call and award right away

                                // show final reward
                                m_tokens_counterWidget.SetActive(true);
                                m_tokens_counterWidget.Refresh();
                                m_tokens_extraMsg_root.SetActive(false);
                                m_tokens_valorTooltip_root.SetActive(false);

                                // pop a dialog reminding the player to collect their final reward
                                GameDataMultiplayer.ShowMultiplayerCollectionCampaignDialog(campaign.Reference);
                            }
                        }
                        else
                        {
                            // show counter
                            m_tokens_counterWidget.SetActive(true);

                            // The token name key is built from the uppercased token reference with
                            // a _PL suffix.
                            string tokenName = GameText.Get("STR_COLLECTABLE_TOKEN_" + campaign.TokenReference.ToUpper() + "_PL");

                            if (justIntroduced)
                            {
                                m_tokens_extraMsg_root.SetActive(false);

                                m_tokens_valorTooltip_root.SetActive(true);
                                m_tokens_valorTooltip_text.text = string.Format(GameText.Get("STR_MP_CHAOS_COLLECTION_INTRO"), tokenName);
                                m_tokens_valorTooltip_tweener.Play(true);
                            }
                            else if (gdmp.TokensRemainingThisSeason > 0)
                            {
                                // The tooltip shows how many tokens are left this season; when
                                // none are left, the extra message replaces it.
                                m_tokens_valorTooltip_root.SetActive(true);
                                m_tokens_valorTooltip_text.text = string.Format(GameText.Get("STR_MP_CHAOS_COLLECTION_X_LEFT"), gdmp.TokensRemainingThisSeason, tokenName);
                                m_tokens_valorTooltip_tweener.Play(true);

                                m_tokens_extraMsg_root.SetActive(false);
                            }
                            else
                            {
                                m_tokens_valorTooltip_root.SetActive(false);


                                m_tokens_extraMsg_root.SetActive(true);
                                m_tokens_extraMsg_text.text = string.Format(GameText.Get("STR_MP_CHAOS_COLLECTION_NONE_LEFT"), tokenName);
                            }
                        }
                    }
                }
            }
        }

        // Also hides a counter or tooltip left over from an earlier campaign or from
        // single-player.
        if (shouldHideRoot)
        {
            m_tokens_extraMsg_root.SetActive(false);
            m_tokens_valorTooltip_root.SetActive(false);
            m_tokens_counterWidget.SetActive(false);
        }
    }

    private void DEV_AddToken()
    {
        GameDataMultiplayer igd = GameData.GetInstance().GetMultiplayerData();
        // Adds one token only while tokens remain this season, and marks the campaign as
        // introduced so the counter shows.
        if (igd.HasCollectables && igd.TokensRemainingThisSeason > 0)
        {
            PTCollectablesManager.Instance.OnCollectTokens(PTCollectablesManager.KnownTokenTypes.ChaosKnight.ToString(), 1);
            igd.CurrentCollectableCampaign.Introduced = true;
        }

        RefreshTokensUI();
    }

    private void DEV_ResetSeason()
    {
        GameDataMultiplayer igd = GameData.GetInstance().GetMultiplayerData();
        // Resets this season's collection, then redraws the token UI.
        if (igd.HasCollectables)
        {
            igd.DEV_ResetPerSeasonCollection();
        }

        RefreshTokensUI();
    }

    private void DEV_ResetOverall()
    {
        GameDataMultiplayer igd = GameData.GetInstance().GetMultiplayerData();
        // Resets the whole collection event, then redraws the token UI.
        if (igd.HasCollectables)
        {
            igd.DEV_ResetEntireCollectionEvent();
        }

        RefreshTokensUI();
    }
}
