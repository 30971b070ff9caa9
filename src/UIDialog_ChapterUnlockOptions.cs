/*
 * Shows a dialog for a locked chapter, listing what the player still lacks and offering a
 * navigation button and a gold skip. Setup stores the chapter, gold cost and purchase callback,
 * and it must run before Open, because Open reads those values to build every text. Open compares
 * owned patrol medals and campaign stars against the chapter's needs, picks a requirements mode,
 * and stores a matching navigation action for the mission finder button. The skip button starts a
 * hard-currency spend that reports to the stored callback. Cancel, skip and mission finder each
 * close the dialog, and Close drops the callback.
 */
using System;
using UnityEngine;




public class UIDialog_ChapterUnlockOptions : PTUIDialogBase
{
	[SerializeField] private DrateLinMeshPro m_titleText;
	[SerializeField] private DrateLinMeshPro m_requirementsText;
	[SerializeField] private DrateLinMeshPro m_takeMeButtonText;
	[SerializeField] private DrateLinMeshPro m_skipMessageText;
	[SerializeField] private DrateLinMeshPro m_skipButtonText;


	private const string c_titleSIDFormat = "STR_CHAPTER_{0}";
	private const string c_takeMeToPatrolsSID = "STR_ADVISOR_GO_TO_PATROLS";
	private const string c_takeMeToCampaignSID = "STR_ADVISOR_GO_TO_CHAPTER";
	private const string c_requirementsSID_Patrols = "STR_UNLOCK_CHAPTER_GATE_REQ_PATONLY";
	private const string c_requirementsSID_Stars = "STR_UNLOCK_CHAPTER_GATE_REQ_CAMPONLY";
	private const string c_requirementsSID_Both = "STR_UNLOCK_CHAPTER_GATE_REQ_BOTH";
	private const string c_goldSkipMessageSID = "STR_UNLOCK_CHAPTER_GATE_ORPAYGOLD";
	private const string c_unlockSID = "STR_UNLOCK";


	/// <summary>
	/// Stays -1 until Setup runs, and Open formats it into string IDs.
	/// </summary>
	private int m_chapterID = -1;
	private int m_goldCost; 
	private UIPurchaseHelper.PurchaseFlowCompletedFunc m_purchaseHandler;
	/// <summary>
	/// Set in Open from the requirements mode and left null in the None case, so the mission finder
	/// button then only closes the dialog.
	/// </summary>
	private System.Action TakeMeThereAction;

	private enum RequirementsMode
	{
		PatrolMedals,
		CampaignStars,
		Both,
		None
	}



	public void Setup(int chapterID, int goldCost, UIPurchaseHelper.PurchaseFlowCompletedFunc purchaseHandler)
	{
		m_chapterID = chapterID;
		m_goldCost = goldCost;
		m_purchaseHandler = purchaseHandler;
	}

	
	public void OnPressedCancel() 
	{
		Close();
	}

	public void OnPressedMissionFinder() 
	{
		if(TakeMeThereAction != null)
		{
			TakeMeThereAction();
		}

		Close();
	}

	public void OnPressedSkipButton() 
	{
		if(m_purchaseHandler != null)
		{
			// The literal "{0}" argument leaves a {0} placeholder in the formatted text after the
			// chapter name is inserted, so the text passed to SpendCurrency still has that slot
			// open.
			string itemInfo = string.Format(GameText.Get("STR_UNLOCKITEMFORCURRENCY"), GameText.Get("STR_CHAPTER_" + m_chapterID), "{0}");
			UIActions.GetInstance().SpendCurrency(itemInfo: itemInfo, UseShardProvisioning: true, currency: ECurrencyType.Hard, cost: m_goldCost, purchaseSuccessHandler: m_purchaseHandler);
		}

		Close();
	}

	private void Awake()
	{
		
	}


    public override void Open()
    {
		base.Open();

		//Setup Title Text
        m_titleText.text = GameText.Get(string.Format(c_titleSIDFormat, m_chapterID));

		//Setup Requirements Message Text
		RequirementsMode reqMode = GetCurentReqMode();
		string reqText;
		string goToText; 
		switch (reqMode)
		{
			case RequirementsMode.PatrolMedals:
				reqText = string.Format(GameText.Get(c_requirementsSID_Patrols), PatrolMedalDeficit);
				goToText = GameText.Get(c_takeMeToPatrolsSID);
				TakeMeThereAction = TakePlayerToPatrols;
				break;

			case RequirementsMode.CampaignStars:
				reqText = string.Format(GameText.Get(c_requirementsSID_Stars), CampaignStarDeficit);
				goToText = GameText.Get(c_takeMeToCampaignSID);
				TakeMeThereAction = TakePlayerToCampaignMap;
				break;

			// The star deficit fills the first format slot and the medal deficit fills the second,
			// while the button still routes to patrols.
			case RequirementsMode.Both:
				reqText =string.Format(GameText.Get(c_requirementsSID_Both), CampaignStarDeficit, PatrolMedalDeficit);
				goToText = GameText.Get(c_takeMeToPatrolsSID);
				TakeMeThereAction = TakePlayerToPatrols;
				break;

			default: //RequirementsMode.None
				reqText = "Oops, there are no requirements to display!";
				goToText = "--";
				TakeMeThereAction = null;
				break;

		}
		m_requirementsText.text = reqText;
		m_takeMeButtonText.text = goToText;

		//Setup Skip Message
		string skipText = string.Format(GameText.Get(c_goldSkipMessageSID), m_goldCost);
		m_skipMessageText.text = skipText;

		//Setup Skip Button Text
		string btnText = GameText.Get(c_unlockSID) + " " + GameText.GetCurrencyString(ECurrencyType.Hard, m_goldCost);
		m_skipButtonText.text = btnText;
    }

    public override void Close()
    {
		// Clearing the callback makes any later skip press on this instance do nothing until Setup
		// supplies a new one.
		m_purchaseHandler = null;

		base.Close();
    }
	
	//
	// Data Helpers
	//

	private int PatrolMedalsOwned
	{
		get 
		{
			return GameData.GetInstance().GetPlayerData().GetNumPatrolMedals();
		}
	}

	private int TotalMedalsNeeded
	{
		get
		{
			return GameDataUnlocking.GetPatrolMedalsRequiredForChapter(m_chapterID);
		}
	}

	/// <summary>
	/// This goes negative when the player has more than needed: 10 required and 12 owned gives -2,
	/// which GetCurentReqMode treats as met.
	/// </summary>
	private int PatrolMedalDeficit
	{
		get{ return TotalMedalsNeeded - PatrolMedalsOwned; }
	}

	private int CampaignStarsOwned
	{
		get
		{
			return GameDataUnlocking.GetCurrentTotalStars();
		}
	}

	private int TotalStarsNeeded
	{
		get
		{
			return GameDataUnlocking.GetStarsRequiredForChapter(m_chapterID);
		}
	}

	private int CampaignStarDeficit
	{
		get { return TotalStarsNeeded - CampaignStarsOwned; }
	}

	private RequirementsMode GetCurentReqMode()
	{
		int patrolDeficit = PatrolMedalDeficit;
		int starDeficit = CampaignStarDeficit;

		// Only a positive deficit counts as unmet. Needing 10 medals with 7 owned gives 3, and
		// with no star deficit the mode is PatrolMedals.
		bool needsPatrolMedals = patrolDeficit > 0;
		bool needsCampaignStars = starDeficit > 0;

		if(needsPatrolMedals && needsCampaignStars)
		{
			return RequirementsMode.Both;
		}
		if(needsPatrolMedals)
		{
			return RequirementsMode.PatrolMedals;
		}
		if(needsCampaignStars)
		{
			return RequirementsMode.CampaignStars;
		}

		return RequirementsMode.None;
	}

	//
	// Navigation Helpers
	//

	private void TakePlayerToPatrols()
	{
		UIScreen_CampaignMap.GetInstance().TogglePatrols();
	}

	private void TakePlayerToCampaignMap()
	{
		GameData gd = GameData.GetInstance();

		int recomendedMission = -1; 
		// This first tries a mission with an unplayed objective, then the general suggestion. If
		// both return -1, it goes to the previous chapter.
		recomendedMission = gd.SuggestMissionWithUnplayedObjective();
		if(recomendedMission == -1)
		{
			recomendedMission = gd.SuggestMission(false, true);
		}

		if(recomendedMission != -1)
		{
			UIScreen_CampaignMap.GoToMissionDetails(recomendedMission);
		}
		else
		{
			UIScreen_CampaignMap.GetInstance().GoToPrevChapter();
		}
	}
}
