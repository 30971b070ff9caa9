using System;
using System.Collections.Generic;
using UnityEngine;
using Xunit;

/// <summary>
/// The prologue's mission as a new player meets it: from the first scene (the host's scene and level table) through
/// the boot into the level, where the Game spawns the knight from its prefab, brings up the HUD and the level runs:
/// the knight walks its spline and the level actions of the control points it passes take effect.
/// </summary>
[Collection("Engine")]
public class MissionTests : IDisposable
{
	private const int k_maxBootFrames = 600;

	/// <summary>About 13 s of play: at a walk the knight passes the spline's second control point, 20 m on.</summary>
	private const int k_playFrames = 400;

	public MissionTests()
	{
		GameStart.FreshSave("mission-tests");
	}

	public void Dispose()
	{
		GameStart.Restart();
	}

	[Fact]
	public void OnAFreshSaveThePrologueStartsAndTheKnightWalksItsSplineThroughACheckpoint()
	{
		List<string> errors = GameStart.LoggedErrors();
		Assert.True(GameStart.Boot(() => Game.GetInstance() != null && Game.GetInstance().GetPlayer() != null, k_maxBootFrames));

		Game game = Game.GetInstance();
		Player player = game.GetPlayer();
		GameSpline spline = UnityEngine.Object.FindObjectOfType<GameplayRoot>().StartGameSpline;
		Assert.True(GameData.GetInstance().IsPrologueActive());
		Assert.Equal(Game.EState.Active, game.GetState());
		Assert.Equal("[Player]", player.name);
		Assert.Same(spline, player.GetSpline());
		Assert.True(game.GetHUD().gameObject.activeInHierarchy);
		Assert.False(ScoreData.GetInstance().HasValidCheckpoint());
		Vector3 start = player.transform.position;

		EngineLoop.Run(k_playFrames);

		Assert.Equal(Game.EState.Active, game.GetState());
		Assert.True(player.GetSplineTracker().GetDistance() > 20.0f);
		Assert.True(Vector3.Distance(start, player.transform.position) > 20.0f);
		Assert.Equal(1, player.GetFurthestSplinePointPassed());
		Assert.True(ScoreData.GetInstance().HasValidCheckpoint());
		Assert.Equal(spline.name, ScoreData.GetInstance().GetCheckpointSplineName());
		Assert.Empty(errors);
	}
}
