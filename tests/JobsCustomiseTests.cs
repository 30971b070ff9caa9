using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// The knight's customisation, in the scenes of the start's scene table: the Customise screen's tabs (an emblem, the
/// trim, a pattern and a layout chosen; the premium liveries offered; a priced trim shown locked, with its price
/// asked when unlocked; Randomise), and the event livery that the game awards once multiplayer opens, accepted
/// and unlocked.
/// </summary>
[Collection("Engine")]
public class JobsCustomiseTests : IDisposable
{
	private readonly List<string> m_errors;

	public JobsCustomiseTests()
	{
		GameStart.FreshSave("jobs-customise-tests");
		m_errors = GameStart.LoggedErrors();
	}

	public void Dispose()
	{
		GameStart.Restart();
	}

	/// <summary>The screen's tab begun as its tab button does, and the entry at this index of the tab's list pressed.</summary>
	private static void Press(UIScreen_Customisation screen, int tab, string list, int index)
	{
		screen.OnTabSelected(tab);
		GameObject entries = GameStart.GetField<GameObject>(GameStart.GetField<MonoBehaviour>(screen, list), "m_list");
		entries.transform.GetChild(index).GetComponent<UINavButton>().onClick.Invoke();
	}

	[Fact]
	public void CustomiseScreenPaintsTheKnightOffersLiveriesShowsUnlockPathsAndRandomises()
	{
		GameData game = GameStart.NewGame();
		game.GetPlayerData().SetDoneNameEntry();
		game.GetPlayerData().SetKnightName("Sir Test");
		GameStart.FrontEnd();
		UIActions.GetInstance().GoToScreen("Customise");
		Assert.True(EngineLoop.RunUntil(() => GameStart.IsActive("Customise"), 300));
		UIScreen_Customisation screen = UIScreen_Customisation.GetInstance();
		KnightState knight = game.GetActiveKnightState();

		// Emblems, trims, detail colours, patterns and layouts list the unlocked ones first.
		Press(screen, 2, "m_emblemList", 1);
		Assert.Equal("E2", knight.CurrentEmblem);
		Assert.Equal("runefang_steel", knight.CurrentTrimColor);
		Press(screen, 1, "m_trimColorList", 0);
		Assert.Equal("retributor_gold", knight.CurrentTrimColor);
		Press(screen, 3, "m_detailColorList", 1);
		Assert.True(knight.IsSecondaryColorAssigned());
		Press(screen, 4, "m_detailPatternList", 1);
		Assert.Equal("PT2", knight.CurrentPattern);
		Press(screen, 5, "m_detailLayoutList", 2);
		Assert.Equal("PL3", knight.CurrentPatternLayout);

		// A priced trim is shown locked, the unlock button in Finished's place; pressed, it asks for its price.
		Press(screen, 1, "m_trimColorList", 3);
		Assert.Equal(UnlockState.CurrencyLocked, GameStart.GetField<CustomisationLockedSelection>(screen, "m_LockedSelection").m_state);
		Assert.True(screen.m_unlockButton.gameObject.activeSelf && !screen.m_finishedButton.gameObject.activeSelf);
		screen.FinishedButtonPressed();
		Assert.True(EngineLoop.RunUntil(() => PTUIDialogManager.GetActiveDialog() != null, 60));
		Assert.Equal("UIDialog_InsufficientCurrency", PTUIDialogManager.GetActiveDialog().name);
		GameStart.Click(PTUIDialogManager.GetActiveDialog(), "CloseButton");
		Assert.False(game.GetUnlockDefs().IsDefUnlocked("color_trim_dark_bronze"));

		// Leaving the tab takes back the locked trim. The liveries: the customisable one and the premium ones.
		screen.ToggleLiveriesButtonPressed();
		Assert.Equal("retributor_gold", knight.CurrentTrimColor);
		List<WargearLiveryData> liveries = GameStart.GetField<List<WargearLiveryData>>(screen.m_liveryList, "m_liveries");
		Assert.Equal(new[] { "LP1", "LP44", "LP45", "LP47", "LP7", "custom001" }, liveries.Select(livery => livery.m_id).OrderBy(id => id, StringComparer.Ordinal));
		screen.m_liveryList.OnItemSelected(screen.m_liveryList.GeLivEntryIndexByID("LP7"));
		Assert.Equal("LP7", knight.CurrentSpecialLivery);
		screen.ToggleLiveriesButtonPressed();

		screen.RandomizeKnight();
		Assert.True(EngineLoop.RunUntil(() => PTUIDialogManager.GetActiveDialog() is PTUIDefaultDialog, 60));
		GameStart.Click(((PTUIDefaultDialog)PTUIDialogManager.GetActiveDialog()).m_buttonA);
		Assert.NotEqual("dark_bronze", knight.CurrentTrimColor);
		screen.FinishedButtonPressed();
		Assert.Equal(knight.CurrentEmblem, game.GetMainKnightState().CurrentEmblem);
		Assert.True(m_errors.Count == 0, string.Join("; ", m_errors));
	}

	[Fact]
	public void EventLiveryAwardedOnceMultiplayerOpensIsAcceptedAndUnlockedWithTheEventEmblem()
	{
		// Multiplayer opens with HB02; Home then awards the event livery.
		GameData game = GameStart.NewGame();
		foreach (string level in new[] { "FD01", "RS01", "RS02", "RS03", "HB01", "HB02" })
		{
			game.GetLevelByID(level).GetChallenge("Story").UpdateHighScore(1, 1);
		}
		game.GetPlayerData().SetDoneNameEntry();
		game.GetPlayerData().SetKnightName("Sir Test");
		GameStart.FrontEnd();
		Assert.True(EngineLoop.RunUntil(() => PTUIDialogManager.GetActiveDialog() is UIDialog_GenericRewardsPending, 300));
		// The anniversary's emblem, which the server's event gives (offline here), awarded alongside.
		game.GetRewardSystem().CreateRewardInstance("GS_Emblem58", string.Empty, 0).Award(ItemCrateType.Bonus);
		GameStart.Click(PTUIDialogManager.GetActiveDialog(), "AcceptButton");
		PTUIScreenButton openCrates = GameStart.GetField<PTUIScreenButton>(UIScreen_OpenSalvage.GetInstance(), "m_continueButton");
		Assert.True(EngineLoop.RunUntil(() => GameStart.IsActive("OpenSalvage") && openCrates.IsInteractable(), 600));
		UIScreen_OpenSalvage.GetInstance().ContinueButtonPressed();
		Assert.True(EngineLoop.RunUntil(() => GameStart.IsActive("Home"), 300));

		Assert.True(game.GetUnlockDefs().IsDefUnlocked("premiumlivery_45"));
		Assert.True(game.GetUnlockDefs().IsDefUnlocked("emblem_58"));
		Assert.True(m_errors.Count == 0, string.Join("; ", m_errors));
	}
}
