using System;
using System.Collections.Generic;
using UnityEngine;
using Xunit;

/// <summary>
/// The VIP screen's texts from the main text block: the player's VIP token count, put into its
/// entry, and the level's title and message, opened from Home as the VIP button does.
/// </summary>
[Collection("Engine")]
public class JobsVipTextTests : IDisposable
{
	public JobsVipTextTests()
	{
		GameStart.FreshSave("jobs-vip-text-tests");
	}

	public void Dispose()
	{
		GameStart.Restart();
	}

	[Fact]
	public void TheVipScreenShowsThePlayersTokenCount()
	{
		GameData game = GameStart.NewGame();
		game.GetPlayerData().SetDoneNameEntry();
		game.GetPlayerData().AddVIPTokens(25);
		List<string> errors = GameStart.LoggedErrors();
		GameStart.FrontEnd();

		UIActions.GetInstance().GoToScreen(PTUIScreenManager.VIP_SCREEN_ID);
		Assert.True(EngineLoop.RunUntil(() => GameStart.IsActive(PTUIScreenManager.VIP_SCREEN_ID), 300));

		UIScreen_VIP vip = (UIScreen_VIP)PTUIScreenManager.GetInstance().GetCurrentScreen();
		Assert.Equal("25 VIP tokens collected", GameStart.GetField<DrateLinMeshPro>(vip, "m_collected").text);
		// Level 1 was just reached: its title and the thanks show.
		Assert.Equal("You are VIP level 1", GameStart.GetField<DrateLinMeshPro>(vip, "m_title").text);
		Assert.DoesNotContain("[MISSING!]", GameStart.GetField<DrateLinMeshPro>(vip, "m_message").text);
		Assert.True(errors.Count == 0, string.Join("; ", errors));
	}
}
