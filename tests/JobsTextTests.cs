using System;
using System.Collections.Generic;
using UnityEngine;
using Xunit;

/// <summary>
/// The game's English text as the screens show it: the Wargear screen's total gear score.
/// </summary>
[Collection("Engine")]
public class JobsTextTests : IDisposable
{
	private readonly List<string> m_errors;

	public JobsTextTests()
	{
		GameStart.FreshSave("jobs-text-tests");
		m_errors = GameStart.LoggedErrors();
	}

	public void Dispose()
	{
		GameStart.Restart();
	}

	[Fact]
	public void WargearShowsTheKnightsTotalGearScore()
	{
		GameData game = GameStart.NewGame();
		game.GetPlayerData().SetDoneNameEntry();
		game.GetPlayerData().SetKnightName("Sir Test");
		GameStart.FrontEnd();

		UIActions.GetInstance().GoToScreen("Wargear");
		Assert.True(EngineLoop.RunUntil(() => GameStart.IsActive("Wargear"), 120));

		string label = GameStart.GetField<DrateLinMeshPro>(UIScreen_Wargear.GetInstance(), "m_overallGearScoreText").text;
		Assert.EndsWith("<sprite=8>" + game.GetPlayerData().GetGearScore(), label);
		Assert.DoesNotContain("[MISSING!]", label);
		Assert.Empty(m_errors);
	}

	/// <summary>
	/// An item effect's text takes its value, and a timed effect's text its duration as well
	/// (a second argument only timed effects pass).
	/// </summary>
	[Fact]
	public void ItemEffectsShowTheirValueAndTimedOnesTheirDuration()
	{
		GameStart.NewGame();
		foreach (ItemEffect effect in ItemEffects.GetInstance().m_effects)
		{
			string text = ItemEffects.GetInstance().GetFormattedEffectString(effect.GetEffectType(), 2500f);
			Assert.Contains("25%", text);
			Assert.Equal(effect.GetDuration() > 0, text.Contains(effect.GetDuration() + " seconds"));
		}
	}

	/// <summary>
	/// A text block unregistered but still loaded is registered again by the next lookup, which finds its text.
	/// </summary>
	[Fact]
	public void ABlockUnregisteredButStillLoadedGivesItsTextOnTheNextLookup()
	{
		GameStart.NewGame();
		DrateLin.UnregisterBlock("TextBlock_Main");
		GameText.Initialise();
		DrateLin.UnregisterBlock("TextBlock_Main");

		Assert.Equal("OK", DrateLin.Get("TextBlock_Main", "STR_OK"));
	}
}
