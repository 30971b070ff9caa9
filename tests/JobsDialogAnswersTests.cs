/*
 * Drives the Customise screen's randomise and cancel handlers, each of which opens a default
 * dialog before acting. Confirm waits for that dialog, checks its title's string ID and that only
 * buttons A and B show, then clicks A. Each test starts from a fresh save, and Dispose restarts
 * the game.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Xunit;

/// <summary>
/// A dialog definition whose answer runs the screen's own handler, answered through the button the dialog shows:
/// Customise's randomise and its cancel with changes.
/// </summary>
[Collection("Engine")]
public class JobsDialogAnswersTests : IDisposable
{
	/// <summary>
	/// Errors the game logged, which the test expects to be empty at its end.
	/// </summary>
	private readonly List<string> m_errors;

	public JobsDialogAnswersTests()
	{
		GameStart.FreshSave("jobs-dialog-answers-tests");
		m_errors = GameStart.LoggedErrors();
	}

	public void Dispose()
	{
		GameStart.Restart();
	}

	/// <summary>The dialog that asks, with its title, and its confirm button clicked.</summary>
	private static void Confirm(string title)
	{
		Assert.True(EngineLoop.RunUntil(() => PTUIDialogManager.GetActiveDialog() is PTUIDefaultDialog, 60));
		PTUIDefaultDialog dialog = (PTUIDefaultDialog)PTUIDialogManager.GetActiveDialog();
		Assert.Equal(title, dialog.m_title.StringID);
		Assert.True(dialog.m_buttonA.activeSelf && dialog.m_buttonB.activeSelf && !dialog.m_buttonC.activeSelf);
		GameStart.Click(dialog.m_buttonA);
	}

	[Fact]
	public void CustomiseRandomiseAndCancelWithChangesAskAndTheirConfirmButtonsRandomiseAndRevert()
	{
		GameData game = GameStart.NewGame();
		game.GetPlayerData().SetDoneNameEntry();
		GameStart.FrontEnd();
		UIActions.GetInstance().GoToScreen("Customise");
		Assert.True(EngineLoop.RunUntil(() => GameStart.IsActive("Customise"), 300));
		UIScreen_Customisation screen = UIScreen_Customisation.GetInstance();
		KnightState knight = game.GetActiveKnightState();

		// A copy of the knight taken before randomising, so the change can be detected afterwards.
		KnightState before = new KnightState();
		before.CopyFrom(knight);
		screen.RandomizeKnight();
		// RandomizeKnight only opens the dialog; the knight stays unchanged until its confirm
		// button is clicked.
		Assert.True(knight.IsCustomisationEqualTo(before));
		Confirm("STR_CUSTOMISE_RANDOMISE_TITLE");
		Assert.False(knight.IsCustomisationEqualTo(before));

		// After the randomise there are unsaved changes, so cancelling asks first; confirming
		// reverts the active knight to the main knight and returns Home.
		screen.CancelButtonPressed();
		Confirm("STR_CUSTOMISE_CANCEL_TITLE");
		Assert.True(knight.IsCustomisationEqualTo(game.GetMainKnightState()));
		Assert.True(EngineLoop.RunUntil(() => GameStart.IsActive("Home"), 300));
		Assert.True(m_errors.Count == 0, string.Join("; ", m_errors));
	}
}
