/*
 * Front-end screen where the player picks a multiplayer opponent, looks at the chosen knight on a
 * lift and deploys into the multiplayer periodic challenge. BeginEnter shows a loading state and
 * requests the opponent list. The static CALLBACK_OnOpponentListReceived passes the result to the
 * live screen through s_instance, which fills the opponent views and selects entry 1. Choosing an
 * opponent freezes selection and drives the lift animator. Its animation events swap the shown
 * knight while the lift is closed and unfreeze selection once it opens. Rescans are paid with hard
 * currency or a rewarded video, and both routes end in the same refetch.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections.Generic;
using System.Collections;

public class UIScreen_Multiplayer_SelectOpponent : UIFrontEndScreen
{
	#region - Variables -

	/// <summary>
	/// Passed as the forced challenge name on deploy until the player has finished the multiplayer
	/// tutorial.
	/// </summary>
	private const string c_tutorialChallengeName = "V1_Tutorial";

	[SerializeField]
	private MultiplayerOpponentDataView[] m_opponentViews;

	int m_selectedOpponentIndex = 1; //Don't select index 0 because is the tutorial "opponent"

	[SerializeField]
	private GameObject m_OpponentListLoadedElementsRoot;

	[SerializeField]
	private GameObject m_OpponentListLoadingElementsRoot;

	[SerializeField]
	private DrateLinMeshPro m_OpponentListError;

	[SerializeField]
	private DrateLinMeshPro m_rescanBtnText;

	/// <summary>
	/// Reloaded from multiplayer data on each BeginEnter, so this starting value is only shown if
	/// that step is skipped.
	/// </summary>
	int m_rescanOpponentsCost = 20;

	[SerializeField]
	private UINavButton m_deployButton;

	[SerializeField]
	private UINavButton m_wargearButton;

	[SerializeField]
	private PTAutocroppedImage m_bannerImage = null;

	[SerializeField]
	private DrateLinMeshPro m_eventTitle = null;

	[SerializeField]
	private DrateLinMeshPro m_eventSubTitle = null;

	[SerializeField]
	private Image m_eventIcon = null;

	[SerializeField]
	private GameObject m_helpButtonGlow = null;

	[SerializeField]
	private PTTweenerExtended m_helpButtonTweener = null;

	[SerializeField]
	private DrateLinMeshPro m_playerWargearScore = null;

	[SerializeField]
	private DrateLinMeshPro m_playerName = null;

	[SerializeField]
	private DrateLinMeshPro m_playerLevel = null;

	[SerializeField]
	private Image m_playerRankIcon = null;

	[SerializeField]
	private DrateLinMeshPro m_playerPoints = null;

	[SerializeField]
	private MultiplayerPVPStatsDataView m_playerStatsInfo = null;

	[SerializeField]
	private GameObject m_rescanForGoldBtn;

	[SerializeField]
	private GameObject m_rescanWithVideoAd = null;

	[SerializeField]
	private UINavButton[] m_navButtonsInScreen;

	[SerializeField]
	private GameObject m_helpBtnRoot;

	[SerializeField]
	private GameObject m_advertRescanIcon;

	[SerializeField]
	private GameObject m_pvpWargearAlertRoot;

	/// <summary>
	/// Looked up by the ID "Multiplayer" on each BeginEnter; the header, deploy label and deploy
	/// flow all read from it.
	/// </summary>
	GameDataPeriodicChallengeBase m_multiplayerPeriodicChallenge;

	/// <summary>
	/// Knight shown on the lift, and applied to the scene when the lift reports it is closed. It
	/// comes either from the opponent data itself or from a downloaded profile.
	/// </summary>
	KnightState m_selectedOpponentKnightState;

	public delegate void OnMultiplayerOpponentDataReceivedCallback();
	public OnMultiplayerOpponentDataReceivedCallback OnDataReceived = null;


	[SerializeField]
	private DrateLinMeshPro m_matchHistoryDebugText;

	//For development override -1 is 'random' challenge override 
	private int m_devChallengeIndexOverride = -1;

	[SerializeField]
	private GameObject m_overrideChallengeRoot = null;
	[SerializeField]
	private DrateLinMeshPro m_overrideChallengeName = null;

	/// <summary>
	/// Set on every BeginEnter so the static list callback can reach the live screen; it is
	/// cleared on BeginExit, so it never points at a screen that has left.
	/// </summary>
	private static UIScreen_Multiplayer_SelectOpponent s_instance = null;

	/// <summary>
	/// Reset on each BeginEnter so the first knight shown plays the intro animation instead of the
	/// switch animation.
	/// </summary>
	private bool m_knightInitialIntroDone = false;
	private Animator m_liftAnimator = null;

	//whether the rescan happened with Advert, or with Gold 
	bool m_ScannedWithAdvert = true;
	#endregion

	#region - Methods -


	/// <summary>
	/// Static so a list request started by an earlier visit can still finish safely. The result
	/// goes only to the screen held in s_instance, and nothing happens while in game or when there
	/// is no FrontEnd. A null or empty list is passed on first, so the screen shows its searching
	/// message. The request is then retried with the list cleared, but only while one of the named
	/// multiplayer-related screens is current.
	/// </summary>
	private static void CALLBACK_OnOpponentListReceived(List<MultiplayerOpponentData> opponentDataListReceived)
	{
		bool mustContinue = (!Global.IsInGame()) && FrontEnd.GetInstance() != null;

		if ( !mustContinue)
		{
			return;
		}

		if (s_instance != null)
		{
			s_instance.SetupOpponentsUI(opponentDataListReceived);
		}

		if (opponentDataListReceived == null || opponentDataListReceived.Count == 0)
		{

			//Retry the request if we are in any multiplayer screen

			if (PTUIScreenManager.GetInstance().GetCurrentScreen() != null)
			{
				string currentScreenName = PTUIScreenManager.GetInstance().GetCurrentScreen().ScreenName;
				bool mustretry = false;

				switch (currentScreenName)
				{
				case "Multiplayer_SelectOpponent":
				case "EventDetails":
				case "SupplyRun":
				case "EventRewards":
				case "Wargear":
					mustretry = true;
					break;
				default:
					mustretry = false;
					break;
				}

				if (mustretry)
				{
					GameData.GetInstance().GetMultiplayerData().FetchOpponentList(CALLBACK_OnOpponentListReceived, clearExistingList: true);
				}
			}
		}
	}

	/// <summary>
	/// Resets the screen for a new visit. It registers itself as s_instance before requesting the
	/// list, so the callback has a target, and shows the loading root with deploy disabled. It also
	/// fills the player and season header.
	/// </summary>
	public override void BeginEnter()
	{
		base.BeginEnter();

		s_instance = this;

		m_knightInitialIntroDone = false;
		m_liftAnimator = FrontEnd.GetInstance().GetNPCKnightLiftAnimator();

		ToggleInteractibilityAllBtns(true);

		m_multiplayerPeriodicChallenge = GameData.GetInstance().GetPeriodicChallengeCollection().GetPCByID("Multiplayer");

		//Visuals
		m_OpponentListLoadedElementsRoot.SetActive(false);
		m_OpponentListLoadingElementsRoot.SetActive(true);
		m_OpponentListError.gameObject.SetActive(false);

		m_deployButton.SetInteractable(false);
		m_deployButton.SetHighlighted(false); // Will highlight again in "SetupOpponentsUI" method

		// Returns through CALLBACK_OnOpponentListReceived, which may arrive after Enter has run;
		// the loaded visuals and deploy button are turned on only there.
		GameData.GetInstance().GetMultiplayerData().FetchOpponentList(CALLBACK_OnOpponentListReceived);

		UpdatePlayerPVPStatsSpreadInfo();

		m_rescanOpponentsCost = GameData.GetInstance().GetMultiplayerData().GetRescanOpponentsCost();
		m_rescanBtnText.text = string.Format(GameText.Get("STR_RESCAN_OPPONENT_LIST_COST"), GameText.GetCurrencyString(ECurrencyType.Hard, m_rescanOpponentsCost));

		// Clears every selection mark, then marks the remembered index, which is 1 at first or the
		// one kept from the previous visit.
		for (int i = 0; i < m_opponentViews.Length; i++)
		{
			m_opponentViews[i].ToggleSelection(false);
		}

		m_opponentViews[m_selectedOpponentIndex].ToggleSelection(true);

		//Developer Stuff 

		m_matchHistoryDebugText.gameObject.SetActive(false);
		m_overrideChallengeRoot.gameObject.SetActive(false);

		GameDataPlayer player = GameData.GetInstance().GetPlayerData();
		m_playerWargearScore.text = "<sprite=8>" + player.GetPlayerKnightGearScore();
		m_playerLevel.text = player.GetCurrentLevel().ToString();
		m_playerName.text = player.GetKnightName();
		m_playerPoints.text = m_multiplayerPeriodicChallenge.m_playerScore.ToString();

		// A rank tier of -1 falls back to the number of reward tiers, and the icon index is tier
		// minus one. For example, with 5 tiers a tier of -1 becomes 5 and shows icon 4.
		int tier = m_multiplayerPeriodicChallenge.m_rankTier;
		if (tier == -1)
		{
			tier = m_multiplayerPeriodicChallenge.GetChallengeData().m_ChallengeRewards.Tiers.Count;
		}
		m_playerRankIcon.sprite = UIIcons.GetInstance().GetMultiplayerRankIcon(tier - 1);

		ChapterArtResource chapterArtResource = UIChapterArt.GetInstance().GetChapterArtResource_ForPerChallenge(m_multiplayerPeriodicChallenge.GetEnvironment());

		if (chapterArtResource != null)
		{
			m_bannerImage.LoadAndAssignResource(chapterArtResource.ResourceName, chapterArtResource.AtlasMode, chapterArtResource.ImageAlignV_PeriodicChallenge);
		}

		m_eventTitle.text = m_multiplayerPeriodicChallenge.GetFormattedEventName();
		m_eventSubTitle.text = string.Format(GameText.Get("STR_MP_SEASON_X"), m_multiplayerPeriodicChallenge.ChallengeIndex);
		m_eventIcon.sprite = UIEventIcons.GetInstance().GetSpriteFromRef(m_multiplayerPeriodicChallenge.GetChallengeData().m_ChallengeDef.ChallengeImage);

		RefreshRescanBtnAvailable();
		RefreshHelpButton();
	}

	/// <summary>
	/// Hooks the lift animator's finished events to OnLiftAnimationEvent and freezes selection.
	/// Selection is unfrozen only when the lift reports it is open.
	/// </summary>
	public override void Enter()
	{
		base.Enter();

		//Warning all logic regarding enabling this is done on "SetupOpponentsUI"

		bool alertPotent = GameData.GetInstance().GetInventory().CheckForPotentUnequippedPVPItems();
		m_pvpWargearAlertRoot.SetActive(alertPotent);
		m_wargearButton.SetHighlighted(alertPotent);

		PTAnimationFinishedEvent finishedEvent = m_liftAnimator.GetComponent<PTAnimationFinishedEvent>();
		finishedEvent.SetFinishedCallback(new Action<int>(OnLiftAnimationEvent), false);

		FreezeKnightSelection(true);
	}

	/// <summary>
	/// Drops the static reference only if it still points at this screen, then freezes input and
	/// sends the knight out on the lift.
	/// </summary>
	public override void BeginExit(PTUIScreenActivate eScreenActivate)
	{
		base.BeginExit(eScreenActivate);

		if (s_instance == this)
		{
			s_instance = null;
		}

		FreezeKnightSelection(true);

		m_liftAnimator.SetTrigger("OutroKnight");
	}

	/// <summary>
	/// Ignores the request during exit transitions, for the index already selected, for an index
	/// out of range, for a missing view, for a view that is not selectable and for a view with no
	/// data. Otherwise it moves the selection mark. If the opponent data carries a knight state,
	/// that state is used straight away; if not, the opponent's profile is downloaded. The new
	/// index is stored only after these checks pass.
	/// </summary>
	public void SelectOpponent(int opponentIndex)
	{
		if (GetState() == PTUIScreenState.ExitPending ||
			GetState() == PTUIScreenState.FadingOut)
		{
			//To avoid issues of trying to change the knight/opponent during a fade or going trasition to the gameplay 
			return;
		}

		if (opponentIndex == m_selectedOpponentIndex)
		{
			return;
		}

		if (m_opponentViews == null)
		{
			return;
		}

		if (opponentIndex >= m_opponentViews.Length)
		{
			return;
		}

		if (null == m_opponentViews[opponentIndex])
		{
			return;
		}

		if (m_opponentViews[opponentIndex].GetSelectable() == false)
		{
			return;
		}

		MultiplayerOpponentDataView opponentDataView = m_opponentViews[opponentIndex];

		if (null == opponentDataView)
		{
			return;
		}
		else if (opponentDataView.GetOpponentData() == null)
		{
			return;
		}

		for (int i = 0; i < m_opponentViews.Length; i++)
		{
			m_opponentViews[i].ToggleSelection(false);
		}

		opponentDataView.ToggleSelection(true);
		MultiplayerOpponentData opponentData = opponentDataView.GetOpponentData();
		KnightState ks = opponentData.GetOpponentKnightState();

		// An equipped special livery is applied to the state before it is handed to the lift, so
		// the knight shows it.
		if (ks != null)
		{
			m_selectedOpponentKnightState = ks;
			if (m_selectedOpponentKnightState.HasSpecialLiveryEquipped())
			{
				m_selectedOpponentKnightState.ApplySpecialLivery(m_selectedOpponentKnightState.GetEquippedSpecialLivery().m_id);
			}

			TriggerLiftSwitchPlusKnightStateUpdate(ks);
		}
		else
		{
			RequestOpponentKnight(opponentData.GSPlayerID);
		}

		m_selectedOpponentIndex = opponentIndex;

	}

	/// <summary>
	/// Expects the list to hold at least one entry for each opponent view, since view i reads entry
	/// i. After filling the views it resets the index to -1, so that SelectOpponent(1) is not
	/// turned away as an unchanged selection.
	/// </summary>
	private void SetupOpponentsUI(List<MultiplayerOpponentData> opponentDataListReceived)
	{
		if (opponentDataListReceived != null && opponentDataListReceived.Count > 0)
		{
			for (int i = 0; i < m_opponentViews.Length; i++)
			{
				m_opponentViews[i].Setup(opponentDataListReceived[i]);
			}

			m_selectedOpponentIndex = -1;

			SelectOpponent(1);

			// Input stays frozen after the selection; OnLiftIsOpen unfreezes it when the lift
			// animation finishes.
			FreezeKnightSelection(true);

			//Visuals

			m_OpponentListLoadedElementsRoot.SetActive(true);
			m_OpponentListLoadingElementsRoot.SetActive(false);
			m_OpponentListError.gameObject.SetActive(false);

			m_deployButton.SetInteractable(true);
			// The highlight is turned on from the start, but not toggled on from script --> In case fetching the list of opponents is slow we
			// want it to be highlighted as long as the player spends while seeing the loading screen
			if (GameData.GetInstance().GetStatTracker().GetValue("MultiplayerBattlesEntered") < 3)
			{
				m_deployButton.SetHighlighted(true);
			}

			// A replay cost of 0 shows the plain deploy label, and any other cost is formatted
			// into the pay-to-deploy label.
			if (m_multiplayerPeriodicChallenge.GetReplayCost() == 0)
			{
				m_deployButton.m_textLabel.text = GameText.Get("STR_DEPLOY");
			}
			else
			{
				m_deployButton.m_textLabel.text = string.Format(GameText.Get("STR_DAILY_PAY_TO_DEPLOY"), m_multiplayerPeriodicChallenge.GetReplayCost());
			}
		}
		else
		{
			// Empty or missing list: shows the searching message and blocks deploy, while the
			// callback handles any retry.
			m_OpponentListLoadedElementsRoot.SetActive(false);
			m_OpponentListLoadingElementsRoot.SetActive(false);
			m_OpponentListError.gameObject.SetActive(true);

			string searchingText = string.Empty;
			searchingText += GameText.Get("STR_SEARCHING_FOR_OPPONENTS");

			m_OpponentListError.text = searchingText;

			m_deployButton.SetInteractable(false);
			m_deployButton.m_textLabel.text = GameText.Get("STR_LOADING");
		}
	}

	/// <summary>
	/// Shows the loading root while the profile downloads. The downloaded profile is cleared first
	/// so the callback reads only this request's result.
	/// </summary>
	public void RequestOpponentKnight(string gsPlayerID)
	{
		m_OpponentListLoadedElementsRoot.SetActive(false);
		m_OpponentListLoadingElementsRoot.SetActive(true);

		BackEnd.GetInstance().ClearDownloadedKnightProfile();
		BackEnd.GetInstance().RequestKnightProfile(gsPlayerID, OnRequestedKnightProfileReceived);
	}

	/// <summary>
	/// On failure the knight on the lift stays unchanged, but the loading visuals are always
	/// swapped back.
	/// </summary>
	void OnRequestedKnightProfileReceived(bool successfull)
	{
		if (successfull)
		{
			m_selectedOpponentKnightState = BackEnd.GetInstance().GetDownloadedKnightProfile().GetKnightState();
			if (m_selectedOpponentKnightState.HasSpecialLiveryEquipped())
			{
				m_selectedOpponentKnightState.ApplySpecialLivery(m_selectedOpponentKnightState.GetEquippedSpecialLivery().m_id);
			}
			TriggerLiftSwitchPlusKnightStateUpdate(m_selectedOpponentKnightState);
		}


		m_OpponentListLoadedElementsRoot.SetActive(true);
		m_OpponentListLoadingElementsRoot.SetActive(false);
	}

	/// <summary>
	/// Called on lift event 1, or straight away for the first knight. It puts the stored knight
	/// state into the scene. If the screen is leaving, or is inactive and the next screen is
	/// another one, the NPC knight objects are turned off so they do not remain in the front end.
	/// </summary>
	public void OnLiftIsClosed()
	{
		SetupOpponentKnight(m_selectedOpponentKnightState);

		PTUIScreenState screenState = GetState();

		if (screenState == PTUIScreenState.ExitPending ||
			screenState == PTUIScreenState.FadingOut ||
			(screenState == PTUIScreenState.Inactive && PTUIScreenManager.GetInstance().GetNextScreen().GetName() != GetName()))
		{
			FrontEnd.GetInstance().DisableAllNPCKnightGameObjects();
		}
	}

	/// <summary>
	/// Event index 1 means the lift has closed and index 2 means it has opened; any other index is
	/// ignored.
	/// </summary>
	public void OnLiftAnimationEvent(int eventIndex)
	{
		switch (eventIndex)
		{
		case 1:
			OnLiftIsClosed();
			break;
		case 2:
			OnLiftIsOpen();
			break;
		default:
			break;
		}
	}

	public void OnLiftIsOpen()
	{
		FreezeKnightSelection(false);
	}

	/// <summary>
	/// Turns the opponent views and all screen buttons on or off together, so the player cannot
	/// pick again or leave while the lift is moving.
	/// </summary>
	public void FreezeKnightSelection(bool freeze)
	{
		if (m_opponentViews != null)
		{
			foreach (MultiplayerOpponentDataView mopv in m_opponentViews)
			{
				if (null != mopv)
				{
					mopv.ToggleSelectable(!freeze);
				}
			}
		}

		ToggleInteractibilityAllBtns(!freeze);
	}

	/// <summary>
	/// Does nothing for a null state. It sets up the front-end knight location, fetches the
	/// unreflected and reflected meshes and initialises the opponent wargear manager with both.
	/// </summary>
	public void SetupOpponentKnight(KnightState npc_ks)
	{
		if (npc_ks == null)
		{
			return;
		}

		//IMPORTANT: Check if this screen is active before touching the FrontEnd. This screen got destroyed, its too late
		if (null == this)
		{
			return;
		}

		FrontEnd.GetInstance().SetupKnight(FEKnightLocation.Multiplayer);

		GameObject knightGo = FrontEnd.GetInstance().GetKnightGameObject(npc_ks.KnightMesh, ReflectionState.Unreflected, NPCType.NPCKnight);
		GameObject refKnightGo = FrontEnd.GetInstance().GetKnightGameObject(npc_ks.KnightMesh, ReflectionState.Reflected, NPCType.NPCKnight);

		FrontEnd.GetInstance().EnableCorrectNPCKnightGameObjects(npc_ks.KnightMesh);
		WargearManagers.Get(KnightInstance.Opponent).Init(npc_ks, knightGo, refKnightGo, true);
		WargearManagers.Get(KnightInstance.Opponent).SetKnightState(npc_ks);
	}

	/// <summary>
	/// Marks the rescan as paid with gold before spending. OnPaidForRescanSuccessful runs only if
	/// the currency spend succeeds, and it reads this flag to record the right analytics.
	/// </summary>
	public void ReScanOpponentsListWithGold()
	{
		m_ScannedWithAdvert = false;
		UIActions.GetInstance().SpendCurrency(
			"STR_RESCAN_DIALOG_BODY",
			true,
			ECurrencyType.Hard,
			m_rescanOpponentsCost,
			OnPaidForRescanSuccessful);
	}

	/// <summary>
	/// Shared end of both rescan routes, and does nothing while in game. The advert route records a
	/// zero-cost soft-currency transaction and counts one more video rescan. The gold route records
	/// the hard-currency cost. Both then refetch a cleared opponent list and refresh the video
	/// button, since the count that allows it may have changed.
	/// </summary>
	private void OnPaidForRescanSuccessful()
	{
		if (!Global.IsInGame())
		{
			PTDeltaDNATransaction currencyPurchase = null;

			if (m_ScannedWithAdvert)
			{
				currencyPurchase = AnalyticsHelper.CreatePurchaseTransaction(
					"MP Rescan Opponents", 
					"Advert", 
					ECurrencyType.Soft, 
					0, 
					null);

				//Increment the amount of rescans available left 
				GameData.GetInstance().GetMultiplayerData().IncreaseAmountOfVideoAdRescansDone();
			}
			else
			{
				currencyPurchase = AnalyticsHelper.CreatePurchaseTransaction(
					"MP Rescan Opponents", 
					"Gold", 
					ECurrencyType.Hard, 
					m_rescanOpponentsCost, 
					null);
			}

			Analytics.GetCastedInstance().RecordEvent_Transaction(currencyPurchase);

			m_OpponentListLoadedElementsRoot.SetActive(false);
			m_OpponentListLoadingElementsRoot.SetActive(true);

			GameData.GetInstance().GetMultiplayerData().FetchOpponentList(
				CALLBACK_OnOpponentListReceived,
				clearExistingList: true);

			// Refresh availability of rescanning with the video ad.
			RefreshRescanBtnAvailable();
		}
	}

	/// <summary>
	/// Disables all buttons before the coroutine starts, so the deploy cannot be triggered twice
	/// during its two-second wait.
	/// </summary>
	public void OnDeployBtnPressed()
	{
		GameData.GetInstance().SetJustPlayedMultiplayer();

		ToggleInteractibilityAllBtns(false);

		StartCoroutine(DeployBtnPressedCoroutine());
	}

	/// <summary>
	/// Starts the challenge, forcing the tutorial challenge for players who have not finished it.
	/// If the challenge becomes active, it plays the stances, waits two seconds and then re-reads
	/// the selected opponent before committing it and leaving the front end. If the challenge does
	/// not become active, the coroutine ends and the buttons stay as OnDeployBtnPressed left them.
	/// </summary>
	IEnumerator DeployBtnPressedCoroutine()
	{
		if (m_multiplayerPeriodicChallenge != null)
		{
			string forceChallengeName = string.Empty;

			//If the player hasn't done a match, we need to deploy without intermediate resources checking
			if (!GameData.GetInstance().GetTutorials().PlayerHasCompletedMultiplayerTutorial)
			{
				forceChallengeName = c_tutorialChallengeName;
			}
			GameData.GetInstance().BeginPeriodicChallenge(m_multiplayerPeriodicChallenge, forceChallengeName, m_devChallengeIndexOverride);

			//The challenge doesn't require extra resouces
			if (GameData.GetInstance().IsPeriodicChallengeActive())
			{
				MultiplayerOpponentData opponentData = m_opponentViews[m_selectedOpponentIndex].GetOpponentData();

				if (opponentData != null)
				{
					WargearManagers.Get(KnightInstance.Player).SetStanceAnim(4);
					WargearManagers.Get(KnightInstance.Opponent).SetStanceAnim(3);

					yield return new WaitForSeconds(2.0f);

					opponentData = m_opponentViews[m_selectedOpponentIndex].GetOpponentData();
					GameData.GetInstance().GetMultiplayerData().SetCurrentOpponent(opponentData);

					WargearManagers.Get(KnightInstance.Opponent).SetKnightState(opponentData.GetOpponentKnightState());

					ReportAnalyticsMatchStartedWithOpponentDifficulty(opponentData, m_selectedOpponentIndex, m_multiplayerPeriodicChallenge.ChallengeIndex);

					FrontEnd.GetInstance().ExitFE();
				}

			}
			else //This challenge needs extra resources, inner flow will, or will not succeed in spending those resources
			{
				yield break;
			}
		}
	}

	/// <summary>
	/// Development helper that steps the challenge override up. -1 means random, and other values
	/// are clamped to the level's challenge list. For example, with 4 challenges, pressing next at
	/// index 3 gives 4, which is clamped back to 3.
	/// </summary>
	public void OnPressNextGameplayChallengeBtn()
	{
		m_devChallengeIndexOverride++;

		if (m_devChallengeIndexOverride < -1)
		{
			m_devChallengeIndexOverride = -1;
		}

		if (m_devChallengeIndexOverride == -1)
		{
			m_overrideChallengeName.text = "Gameplay Override:\n" + "Random";
		}
		else
		{
			string mpSceneID = GameData.GetInstance().GetSceneIDForPeriodicChallengeType(m_multiplayerPeriodicChallenge);
			GameDataLevel mpLevel = GameData.GetInstance().GetLevelByID(mpSceneID);
			List<GameDataChallenge> mpChalenges = mpLevel.GetChallenges();

			m_devChallengeIndexOverride = Mathf.Clamp(m_devChallengeIndexOverride, 0, mpChalenges.Count - 1);

			m_overrideChallengeName.text = "Gameplay Override:\n" + mpChalenges[m_devChallengeIndexOverride].GetID();
		}
	}

	/// <summary>
	/// Steps the override down, stopping at -1, which is random. For example, pressing previous at
	/// index 0 gives -1 and shows "Random".
	/// </summary>
	public void OnPressPreviousGameplayChallengeBtn()
	{
		m_devChallengeIndexOverride--;

		if (m_devChallengeIndexOverride < -1)
		{
			m_devChallengeIndexOverride = -1;
		}

		if (m_devChallengeIndexOverride == -1)
		{
			m_overrideChallengeName.text = "Gameplay Override:\n" + "Random";
		}
		else
		{
			string mpSceneID = GameData.GetInstance().GetSceneIDForPeriodicChallengeType(m_multiplayerPeriodicChallenge);
			GameDataLevel mpLevel = GameData.GetInstance().GetLevelByID(mpSceneID);
			List<GameDataChallenge> mpChalenges = mpLevel.GetChallenges();

			m_devChallengeIndexOverride = Mathf.Clamp(m_devChallengeIndexOverride, 0, mpChalenges.Count - 1);

			m_overrideChallengeName.text = "Gameplay Override:\n" + mpChalenges[m_devChallengeIndexOverride].GetID();
		}
	}

	/// <summary>
	/// Freezes selection first. The first knight of a visit is placed at once through
	/// OnLiftIsClosed and then plays the intro. Later knights only trigger the switch animation,
	/// and its close event places the new knight while the lift is shut.
	/// </summary>
	private void TriggerLiftSwitchPlusKnightStateUpdate(KnightState ks)
	{
		FreezeKnightSelection(true);

		if (!m_knightInitialIntroDone)
		{
			//Mimics the debug patrol that opens automatically
			OnLiftIsClosed();

			//INTRO KNIGHT STATE UPDATING
			if (m_liftAnimator != null)
			{
				m_liftAnimator.SetTrigger("IntroKnight");
			}

			m_knightInitialIntroDone = true;

			if (FrontEnd.GetInstance() != null && ks != null)
			{
				FrontEnd.GetInstance().EnableCorrectNPCKnightGameObjects(ks.KnightMesh);
			}
		}
		else if (m_liftAnimator != null)
		{
			//INTRO KNIGHT UPDATE ANIMATION
			m_liftAnimator.SetTrigger("SwitchKnight");
		}
	}

	public void GoToWargearScreen()
	{
		UIActions.GetInstance().SetWargearScreenMode(WargearScreenMode.Multiplayer);
		UIActions.GetInstance().GoToScreen("Wargear");
		FrontEnd.GetInstance().ChangeCamera("FEScreen_Wargear_Multiplayer", false);
	}

	void UpdatePlayerPVPStatsSpreadInfo()
	{
		m_playerStatsInfo.UpdateStatsBars(GameData.GetInstance().GetMainKnightState());
	}

	/// <summary>
	/// The gold rescan button is always shown, while the video button needs both an available
	/// advert and an allowed rescan count.
	/// </summary>
	void RefreshRescanBtnAvailable()
	{
		bool rescansWithVideoAvailable = IsRescanWithAdvertAvailable();

		m_rescanForGoldBtn.gameObject.SetActive(true);
		m_rescanWithVideoAd.gameObject.SetActive(rescansWithVideoAvailable);
	}

	/// <summary>
	/// The glow and tweener play until the player has opened the long advice popup, which sets
	/// HasSeenMultiplayerAdviceLong.
	/// </summary>
	void RefreshHelpButton()
	{
		bool hasBeenInformed = !GameData.GetInstance().GetPlayerData().HasSeenMultiplayerAdviceLong;
		m_helpButtonGlow.SetActive(hasBeenInformed);

		if (hasBeenInformed)
		{
			m_helpButtonTweener.Play(true);
		}
		else
		{
			m_helpButtonTweener.Reset();
		}
	}

	bool IsRescanWithAdvertAvailable()
	{
		bool isAdvertAvailable = PTAdvertisingRewardedVideo.IsVideoAdvertAvailable();
		bool isRescanAllowed = GameData.GetInstance().GetMultiplayerData().IsVideoAdRescanAllowed();

		return (isAdvertAvailable && isRescanAllowed);

	}

	public void RescanWithVideoAd()
	{
		Analytics.GetCastedInstance().RecordEvent_AdVideoStarted("Multiplayer_SelectOpponent_AdvertRescan");

		PTAdvertisingRewardedVideo.DisplayVideoAdvert(FinishedWatchingAd, ClosedVideoAd);
	}

	/// <summary>
	/// The rescan is granted only when the ad allows the reward; the finished event is recorded
	/// either way.
	/// </summary>
	private void FinishedWatchingAd(bool isAllowReward)
	{
		if (isAllowReward)
		{
			m_ScannedWithAdvert = true;
			OnPaidForRescanSuccessful();
		}

		Analytics.GetCastedInstance().RecordEvent_AdVideoFinished("Multiplayer_SelectOpponent_AdvertRescan", isAllowReward);
	}

	/// <summary>
	/// Records an unrewarded finish only when the stats tracker says the advert did not finish,
	/// which avoids a second record after FinishedWatchingAd.
	/// </summary>
	private void ClosedVideoAd()
	{
		// The player did NOT reach the end of the advert (they probably went to the not-getting-the-reward 'are you sure?' screen)
		if (!Analytics.GetCastedInstance().GetStatsTracker().IsVideoAdvertFinished())
		{
			Analytics.GetCastedInstance().RecordEvent_AdVideoFinished("Multiplayer_SelectOpponent_AdvertRescan", false);
		}
	}

	public void ShowFullAdvicePopup()
	{
		GameData.GetInstance().GetPlayerData().HasSeenMultiplayerAdviceLong = true;

		PTUIDialogBase dialog = PTUIDialogManager.GetListedDialog("UIDialog_MultiplayerTips_Long");
		PTUIDialogManager.QueueDialog(dialog, PTUIDialogManager.BackgroundMode.Blur);

		RefreshHelpButton();
	}

	/// <summary>
	/// Besides the nav buttons, this also switches the currency bar buttons and hides or shows the
	/// help root and the advert rescan icon.
	/// </summary>
	void ToggleInteractibilityAllBtns(bool toggle)
	{
		foreach (UINavButton navButton in m_navButtonsInScreen)
		{
			navButton.SetInteractable(toggle);
		}

		UICurrencyBar.GetInstance().SetButtonsEnabled(toggle);

		if (null != m_helpBtnRoot)
		{
			m_helpBtnRoot.SetActive(toggle);
		}

		if (null != m_advertRescanIcon)
		{
			m_advertRescanIcon.SetActive(toggle);
		}
	}

	void ReportAnalyticsMatchStartedWithOpponentDifficulty(MultiplayerOpponentData opponentData, int opponentIndexInList, int seasonIndex)
	{
		if (opponentData != null)
		{
			MultiplayerOpponentData.EDifficulty difficulty = opponentData.Difficulty;

			Analytics.GetCastedInstance().ReportMultiplayerMatchStarted(difficulty.ToString(), opponentIndexInList.ToString(), seasonIndex.ToString());
		}

	}

	/// <summary>
	/// Opens the local player's own profile, using the back end user ID, but only while the current
	/// selection is selectable, meaning the lift is not moving.
	/// </summary>
	public void OnTapOnPlayerKnight()
	{
		if (m_opponentViews[m_selectedOpponentIndex].GetSelectable())
		{
			BackEnd.GetInstance().ClearDownloadedKnightProfile();
			BackEnd.GetInstance().RequestKnightProfile(BackEnd.GetInstance().GameSparksUserID, OnOpponentKnightProfileDownloaded);
		}
	}

	public void OnTapOnOpponentKnight()
	{
		if (m_opponentViews[m_selectedOpponentIndex].GetSelectable())
		{
			string gsOpponentID = m_opponentViews[m_selectedOpponentIndex].GetOpponentData().GSPlayerID;

			BackEnd.GetInstance().ClearDownloadedKnightProfile();
			BackEnd.GetInstance().RequestKnightProfile(gsOpponentID, OnOpponentKnightProfileDownloaded);
		}
	}

	void OnOpponentKnightProfileDownloaded(bool success)
	{
		if (success)
		{
			KnightProfile kp = BackEnd.GetInstance().GetDownloadedKnightProfile();
			GoToKnightDetailScreen(kp);
		}
	}

	void GoToKnightDetailScreen(KnightProfile kp)
	{
		UIScreen_KnightProfile.SetKnightProfile(kp);
		UIActions.GetInstance().GoToScreen("KnightProfile");
	}

	#endregion
}
