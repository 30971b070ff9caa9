using System;
using System.Collections.Generic;
using UnityEngine;
using Xunit;

/// <summary>
/// Patrols from the campaign map, in the start's scene and level table: a patrol chosen on the map's patrol chapter,
/// generated from its seed out of the patrol level's sections, played through them to its results and rewards; and
/// the rescan that a recharging patrol offers instead.
/// </summary>
[Collection("Engine")]
public class JobsPatrolTests : IDisposable
{
	private readonly List<string> m_errors;

	public JobsPatrolTests()
	{
		GameStart.FreshSave("jobs-patrol-tests");
		m_errors = GameStart.LoggedErrors();
	}

	public void Dispose()
	{
		GameStart.Restart();
	}

	/// <summary>
	/// A named knight who has cleared the first chapter, which opens the second and with it the patrols; the first
	/// patrol as the game holds it.
	/// </summary>
	internal static GameDataPatrol NewPatrolPlayer()
	{
		GameData game = GameStart.NewGame();
		foreach (string levelID in new[] { "FD01", "RS01", "RS02", "RS03" })
		{
			game.GetLevelByID(levelID).GetChallenge("Story").UpdateHighScore(1000, 3);
		}
		game.GetPlayerData().SetDoneNameEntry();
		game.GetPlayerData().SetKnightName("Sir Gareth");
		game.InterventionsDisabled = true; // the tutorial's popups, which a player this far on has seen, kept out of the way
		GameDataUnlocking.UpdateChapterAndLevelUnlocking();
		return (GameDataPatrol)game.GetLevelByID("PL01").GetChallenge(0);
	}

	/// <summary>From Home, the campaign map turned to its patrols, and the press of the first patrol's button.</summary>
	internal static void SelectPatrolOnTheMap()
	{
		GameStart.FrontEnd();
		PTUIScreenManager.ActivateScreen("CampaignMap");
		Assert.True(EngineLoop.RunUntil(() => GameStart.IsActive("CampaignMap"), 300));
		UIScreen_CampaignMap.GetInstance().TogglePatrols();
		EngineLoop.Step();
		Array.Find(UIScreen_CampaignMap.GetInstance().GetComponentsInChildren<UICampaignMissionButton>(), button => button.GetID() == "PL01").SelectThisMission();
	}

	[Fact]
	public void PatrolChosenOnTheMapIsBuiltFromItsSeedPlayedThroughItsSectionsAndPaysItsRewards()
	{
		GameDataPatrol patrol = NewPatrolPlayer();
		GameDataPlayer player = GameData.GetInstance().GetPlayerData();
		SelectPatrolOnTheMap();
		Assert.True(EngineLoop.RunUntil(() => GameStart.IsActive("MissionDetails"), 300));
		// Not tried yet: nothing to rescan.
		UINavButton rescan = UnityEngine.Object.FindObjectOfType<UIMissionDetails>().transform.Find("RescanPatrolButton").GetComponent<UINavButton>();
		Assert.True(rescan.gameObject.activeSelf);
		Assert.False(rescan.IsInteractable());

		// The details screen's ready button, then the pre-mission screen's continue.
		UIActions_Missions.GetInstance().EnterMission();
		Assert.True(EngineLoop.RunUntil(() => Game.GetInstance() != null && GameStart.IsActive("PreMission"), 600));
		PatrolManager patrolMgr = PatrolManager.GetInstance();
		Assert.Equal(patrol.GetSeed(), patrolMgr.Seed);
		Assert.Equal(1, patrol.GetAttemptCount());
		LoadingScreen.GetInstance().GetContent().ContinueButtonPressed();

		// The start section, one or two middle ones as the seed drew them, the end; each spline going on from the last.
		List<GameSpline> splines = patrolMgr.GetGameSplines();
		Assert.InRange(splines.Count, 3, 4);
		string env = GameData.GetInstance().GetSelectedLevel().GetEnvScene();
		Assert.Equal(env + "_Start_Spline", splines[0].name);
		Assert.Equal(env + "_End_Spline", splines[splines.Count - 1].name);
		for (int i = 1; i < splines.Count; i++)
		{
			Assert.Equal(splines[i - 1].SampleAtDistance(splines[i - 1].GetTotalLength()).vPos, splines[i].SampleAtPoint(0).vPos);
		}
		Assert.True(EngineLoop.RunUntil(() => Game.GetInstance().GetPlayer().GetSpline() == splines[splines.Count - 1], 1500));
		Assert.True(EngineLoop.RunUntil(() => Game.GetInstance().GetState() == Game.EState.Results, 1500));
		ScoreDataResults results = ScoreData.GetInstance().GetResults();

		// The results screen in its patrol layout (after the crates the patrol won, if any), its sequence played through.
		MissionFlowTests.WaitForScreen("ResultsScreen");
		UIScreen_ResultsScreen screen = (UIScreen_ResultsScreen)PTUIScreenManager.GetInstance().GetCurrentScreen();
		Assert.True(EngineLoop.RunUntil(() => screen.m_continueButton.IsInteractable(), 600));
		Assert.True(screen.m_patrolMedalPanel.activeSelf && !screen.m_missionMedalPanel.activeSelf);
		int ore = results.m_softCurrencyReward + results.m_softCurrencySalvaged;
		Assert.Equal(GameText.GetCurrencyString(ECurrencyType.Soft, ore), screen.m_totalOreTweener.m_ScoreValue.text);
		Assert.Equal(1, player.GetNumPatrolMedals());
		Assert.True(results.m_softCurrencyReward > 0 && results.m_xpFromMission > 0);
		Assert.Equal(ore, player.GetCurrency(ECurrencyType.Soft));
		Assert.Equal(results.m_xpEarned, player.GetTotalCumulativeXP());
		// Passed: the patrol recharges before the next one.
		Assert.False(patrol.HasRecharged());
		Assert.Empty(m_errors);
	}

	/// <summary>A patrol that was passed or rescanned and is recharging, pressed on the map: the rescan dialog.</summary>
	private static UIDialog_PatrolRescan OpenRescanDialog(GameDataPatrol patrol)
	{
		patrol.ForceRescan();
		SelectPatrolOnTheMap();
		Assert.True(EngineLoop.RunUntil(() => PTUIDialogManager.GetActiveDialog() is UIDialog_PatrolRescan, 60));
		return (UIDialog_PatrolRescan)PTUIDialogManager.GetActiveDialog();
	}

	[Fact]
	public void RechargingPatrolOffersARescanThatSpendsHardCurrencyAndRechargesIt()
	{
		GameDataPatrol patrol = NewPatrolPlayer();
		GameDataPlayer player = GameData.GetInstance().GetPlayerData();
		player.AddCurrency(100, ECurrencyType.Hard);
		int cost = CoreValues.Get().Patrols.RechargeCost;
		UIDialog_PatrolRescan dialog = OpenRescanDialog(patrol);

		// Its buy button, then the spend's confirmation.
		GameStart.Click(dialog, "PurchaseButton");
		Assert.True(EngineLoop.RunUntil(() => PTUIDialogManager.GetActiveDialog() is PTUIDefaultDialog, 60));
		GameStart.Click(((PTUIDefaultDialog)PTUIDialogManager.GetActiveDialog()).m_buttonA);
		EngineLoop.Step();

		Assert.True(patrol.HasRecharged());
		Assert.Equal(100 - cost, player.GetCurrency(ECurrencyType.Hard));
		Assert.Empty(m_errors);
	}

	[Fact]
	public void RescanShortOfHardCurrencyOffersPacksAndLeavesThePatrolRecharging()
	{
		GameDataPatrol patrol = NewPatrolPlayer();
		GameStart.Click(OpenRescanDialog(patrol), "PurchaseButton");

		Assert.True(EngineLoop.RunUntil(() => PTUIDialogManager.GetActiveDialog() != null && PTUIDialogManager.GetActiveDialog().name == "UIDialog_InsufficientCurrency", 60));
		// Closed without buying.
		GameStart.Click(PTUIDialogManager.GetActiveDialog(), "CloseButton");
		Assert.True(EngineLoop.RunUntil(() => !PTUIDialogManager.IsDialogActiveOrQueued(), 60));
		Assert.False(patrol.HasRecharged());
		Assert.Empty(m_errors);
	}
}
