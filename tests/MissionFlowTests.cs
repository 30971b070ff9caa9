using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using Xunit;

/// <summary>
/// Missions from the campaign map to their end, from the start's scene and level table: the mission details'
/// launch, the pre-mission screen that the level opens on, the play that its continue starts, and the screens that
/// the mission's end brings up (level-up, results, failure).
/// </summary>
[Collection("Engine")]
public class MissionFlowTests : IDisposable
{
	public MissionFlowTests()
	{
		GameStart.FreshSave("mission-flow-tests");
	}

	public void Dispose()
	{
		GameStart.Restart();
	}

	/// <summary>A player past the prologue, with a named knight and the given levels' story missions completed.</summary>
	private static GameData NewPlayer(params string[] completedLevels)
	{
		GameData game = GameStart.NewGame();
		game.GetLevelByID("FD01").GetChallenge("Story").UpdateHighScore(1, 1);
		foreach (string levelID in completedLevels)
		{
			game.GetLevelByID(levelID).GetChallenge("Story").UpdateHighScore(1, 3);
		}
		game.GetPlayerData().SetDoneNameEntry();
		game.GetPlayerData().SetKnightName("Sir Gareth");
		return game;
	}

	/// <summary>From Home, the campaign map's button of the level, then its details screen.</summary>
	private static void OpenMissionDetails(string levelID)
	{
		GameStart.FrontEnd();
		PTUIScreenManager.ActivateScreen("CampaignMap");
		Assert.True(EngineLoop.RunUntil(() => GameStart.IsActive("CampaignMap"), 300));
		Array.Find(UIScreen_CampaignMap.GetInstance().GetComponentsInChildren<UICampaignMissionButton>(), button => button.GetID() == levelID).SelectThisMission();
		Assert.True(EngineLoop.RunUntil(() => GameStart.IsActive("MissionDetails"), 300));
	}

	/// <summary>The level loads and opens on the pre-mission screen.</summary>
	private static void WaitForPreMission()
	{
		Assert.True(EngineLoop.RunUntil(() => Game.GetInstance() != null && Game.GetInstance().GetState() == Game.EState.PreMission && GameStart.IsActive("PreMission"), 600));
	}

	/// <summary>The continue button of the loading screen's content, which the pre-mission screen shows; play starts.</summary>
	private static void ContinueIntoPlay()
	{
		LoadingScreen.GetInstance().GetContent().ContinueButtonPressed();
		Assert.True(EngineLoop.RunUntil(() => Game.GetInstance().GetState() == Game.EState.Active, 300));
	}

	/// <summary>From the details' ready button through PreMission into play, with the enemies the knight kills on its way.</summary>
	private static void Play(string levelID, string enemy, int kills)
	{
		OpenMissionDetails(levelID);
		UIActions_Missions.GetInstance().EnterMission();
		WaitForPreMission();
		ContinueIntoPlay();
		for (int i = 0; i < kills; i++)
		{
			AttackableObject killed = new GameObject(enemy).AddComponent<AttackableObject>();
			killed.ScoreDefID = enemy;
			killed.OnKilled(new AttackInfo(AttackType.Normal, AttackSource.Player, killed.GetInitialHP()));
		}
	}

	/// <summary>
	/// The mission's end brings up this screen, after the crate screen when the mission won crates and the level-up
	/// screen when it levelled the knight up, each led on by its continue button.
	/// </summary>
	private static void WaitForScreen(string screenName)
	{
		PTUIScreenButton openCrates = GetField<PTUIScreenButton>(UIScreen_OpenSalvage.GetInstance(), "m_continueButton");
		while (!GameStart.IsActive(screenName))
		{
			Assert.True(EngineLoop.RunUntil(() => GameStart.IsActive(screenName) || (GameStart.IsActive("OpenSalvage") && openCrates.IsInteractable())
				|| (GameStart.IsActive("LevelUp") && UIScreen_LevelUp.GetInstance().m_continueButton.IsInteractable()), 3000));
			if (GameStart.IsActive("OpenSalvage"))
			{
				UIScreen_OpenSalvage.GetInstance().ContinueButtonPressed();
			}
			else if (GameStart.IsActive("LevelUp") && screenName != "LevelUp")
			{
				UIScreen_LevelUp.GetInstance().ContinueButtonPressed();
			}
			EngineLoop.Step();
		}
	}

	private static T GetField<T>(object target, string field)
	{
		return (T)target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(target);
	}

	[Theory]
	[InlineData("RS01", "OrkBoy")]
	[InlineData("HB01", "ChaosMarine", "RS01", "RS02", "RS03")]
	public void ACampaignMissionPlayedThroughPreMissionEndsOnResultsShowingItsScoreStarsXPAndOre(string levelID, string enemy, params string[] completed)
	{
		NewPlayer(completed);
		List<string> errors = GameStart.LoggedErrors();

		Play(levelID, enemy, 12);
		Assert.Equal(1.0f, Time.timeScale);
		// The knight walks its spline to the end, which ends the level a success.
		WaitForScreen("ResultsScreen");
		UIScreen_ResultsScreen screen = (UIScreen_ResultsScreen)PTUIScreenManager.GetInstance().GetCurrentScreen();
		Assert.True(EngineLoop.RunUntil(() => screen.m_continueButton.IsInteractable(), 600));

		ScoreDataResults results = ScoreData.GetInstance().GetResults();
		Assert.Equal(levelID, GameData.GetInstance().GetSelectedLevel().GetID());
		Assert.Equal(12, results.m_numKills);
		Assert.True(results.m_totalScore > 0 && results.m_stars > 0 && results.m_xpEarned > 0 && results.m_softCurrencyReward > 0);
		Assert.Equal(string.Format("12 / {0}", 12 + results.m_numMisses), screen.m_killsTweener.m_ScoreValue.text);
		Assert.Equal(string.Format("{0:n0}", results.m_totalScore), screen.m_totalScoreTweener.m_ScoreValue.text);
		Assert.Equal(results.m_stars, Array.FindAll(screen.m_medalTweener.m_medals, medal => medal.m_skull.gameObject.activeSelf).Length);
		Assert.Equal(string.Format(GameText.Get("STR_XPVALUE"), results.m_xpEarned), screen.m_totalXPTweener.m_ScoreValue.text);
		int ore = results.m_softCurrencyReward + results.m_softCurrencySalvaged;
		Assert.Equal(GameText.GetCurrencyString(ECurrencyType.Soft, ore), screen.m_totalOreTweener.m_ScoreValue.text);
		Assert.Equal(ore, GameData.GetInstance().GetPlayerData().GetCurrency(ECurrencyType.Soft));
		Assert.Empty(errors);
	}

	[Fact]
	public void AnXPGainPastALevelShowsLevelUpWithItsGoldThenTheResults()
	{
		GameDataPlayer player = NewPlayer().GetPlayerData();
		player.AddXPAndCheckForLevelUp(player.GetXPInLevel(1) - 1);
		List<string> errors = GameStart.LoggedErrors();

		Play("RS01", "OrkBoy", 1);
		WaitForScreen("LevelUp");
		UIScreen_LevelUp levelUp = UIScreen_LevelUp.GetInstance();
		Assert.True(EngineLoop.RunUntil(() => levelUp.m_continueButton.IsInteractable(), 600));
		Assert.Equal(2, player.GetCurrentLevel());
		Assert.Equal(0, player.GetCurrency(ECurrencyType.Hard));
		levelUp.ContinueButtonPressed();

		WaitForScreen("ResultsScreen");
		Assert.True(ScoreData.GetInstance().GetResults().m_levelledUp);
		Assert.True(player.GetCurrency(ECurrencyType.Hard) > 0);
		Assert.Empty(errors);
	}

	[Fact]
	public void AKnightKilledInAMissionShowsTheFailureScreen()
	{
		NewPlayer();
		List<string> errors = GameStart.LoggedErrors();

		Play("RS01", "OrkBoy", 1);
		Game.GetInstance().GetPlayer().Kill(AttackType.Normal, AttackSource.Enemy);
		WaitForScreen("FailureScreen");

		Assert.Equal(LevelOutcome.Failure, Game.GetInstance().GetLevelManager().GetLevelOutcome());
		Assert.Equal(0, ScoreData.GetInstance().GetResults().m_stars);
		Assert.Equal(0, GameData.GetInstance().GetLevelByID("RS01").GetChallenge("Story").GetBestStars());
		Assert.Empty(errors);
	}
}
