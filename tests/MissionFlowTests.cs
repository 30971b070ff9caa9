using System;
using System.Collections.Generic;
using UnityEngine;
using Xunit;

/// <summary>
/// Missions from the campaign map to their end, from the start's scene and level table: the mission details'
/// launch, the pre-mission screen that the level opens on, and the play that its continue starts.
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
			game.GetLevelByID(levelID).GetChallenge("Story").UpdateHighScore(1, 1);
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

	[Fact]
	public void ACampaignMissionLaunchedFromItsDetailsOpensOnPreMissionAndItsContinueStartsPlay()
	{
		NewPlayer();
		List<string> errors = GameStart.LoggedErrors();
		OpenMissionDetails("RS01");

		// The details screen's ready button.
		UIActions_Missions.GetInstance().EnterMission();
		WaitForPreMission();
		Assert.Equal(0.0f, Time.timeScale);
		ContinueIntoPlay();

		Assert.Equal("RS01", GameData.GetInstance().GetSelectedLevel().GetID());
		Assert.Equal(1.0f, Time.timeScale);
		Assert.Empty(errors);
	}
}
