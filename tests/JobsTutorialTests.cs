/*
 * Each test starts from a fresh save, builds the progress its step needs (an unnamed prologue
 * save, cleared story levels or items in the inventory), opens the front end or boots the app,
 * then drives the screens directly and runs frames until the story popup appears. PopupWords and
 * ClosePopup are used as a pair for each step: the first waits for the popup and reads its words,
 * the second presses its close button and waits until no dialog is active. Expected words come
 * from the main text block, so the tests follow the text data rather than literal English. Dispose
 * restarts the engine so the next test in the Engine collection starts over.
 */
using System;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// The tutorial's steps from the intervention data, in the start's scene table: the first-run popup over name entry,
/// which holds the name's field back until it is closed; the campaign map's intros, objectives then patrols; the
/// Wargear screen's equip steps, the shield's and then the gatling's, each once the item is equipped.
/// </summary>
[Collection("Engine")]
public class JobsTutorialTests : IDisposable
{
	/// <summary>
	/// Errors the game logged from the fresh save onward; every test ends by asserting there are
	/// none.
	/// </summary>
	private readonly List<string> m_errors;

	public JobsTutorialTests()
	{
		GameStart.FreshSave("jobs-tutorial-tests");
		m_errors = GameStart.LoggedErrors();
	}

	public void Dispose()
	{
		GameStart.Restart();
	}

	/// <summary>Runs frames until the story popup is open, and returns the words it shows.</summary>
	private static string PopupWords()
	{
		Assert.True(EngineLoop.RunUntil(() => PTUIDialogManager.GetActiveDialog() is UIDialog_StoryPopup, 300));
		// Only the first TextMeshProUGUI under the dialog is read, so this relies on the popup's
		// words being its first text component.
		return PTUIDialogManager.GetActiveDialog().GetComponentInChildren<TextMeshProUGUI>().text;
	}

	/// <summary>The popup's button, then frames until it has gone.</summary>
	private static void ClosePopup()
	{
		PTUIDialogManager.GetActiveDialog().transform.Find("CloseButton").GetComponent<Button>().onClick.Invoke();
		// Returning only once no dialog is active means a later PopupWords call waits for a new
		// popup instead of reading this one again.
		Assert.True(EngineLoop.RunUntil(() => !PTUIDialogManager.IsDialogActive(), 300));
	}

	[Fact]
	public void AfterThePrologueTheFirstRunPopupOpensOverNameEntryAndOnceClosedTheNameCanBeEntered()
	{
		// A prologue save with no knight name, which is why the boot below stops on EnterName.
		PrologueSave.Write(null);
		GameStart.Restart();
		Assert.True(GameStart.Boot(() => GameStart.IsActive("EnterName"), 600));
		UIScreen_EnterName enterName = UnityEngine.Object.FindObjectOfType<UIScreen_EnterName>();
		GameObject hidden = enterName.transform.Find("HiddenElements").gameObject;

		Assert.Equal(DrateLin.Get("TextBlock_Main", "STR_TUT_UJ01WELCOME_01", false), PopupWords());
		Assert.False(hidden.activeSelf);
		ClosePopup();
		// One frame after closing lets the name entry's hidden elements be shown before they are
		// checked.
		EngineLoop.Step();

		Assert.True(hidden.activeSelf);
		Assert.True(hidden.GetComponentInChildren<KnightNameInput>().SubmitName("Sir Gareth"));
		Assert.Equal("Sir Gareth", GameData.GetInstance().GetPlayerData().GetKnightName());
		Assert.Empty(m_errors);
	}

	[Fact]
	public void TheMapShowsTheObjectivesIntroThenThePatrolsIntroOnceTheyUnlock()
	{
		GameData game = GameStart.NewGame();
		// Clearing these four story levels opens the patrols, which the next assertion confirms
		// before the map is shown.
		foreach (string levelID in new[] { "FD01", "RS01", "RS02", "RS03" })
		{
			game.GetLevelByID(levelID).GetChallenge("Story").UpdateHighScore(1000, 3);
		}
		game.GetPlayerData().SetDoneNameEntry();
		GameDataUnlocking.UpdateChapterAndLevelUnlocking();
		Assert.True(game.IsFeatureUnlocked(GameData.FeatureAccess.Patrols));
		GameStart.FrontEnd();

		PTUIScreenManager.ActivateScreen("CampaignMap");
		Assert.Equal(DrateLin.Get("TextBlock_Main", "STR_TUT_UJ05OBJECTIVES_01", false), PopupWords());
		ClosePopup();
		// Next time on the map, the patrols: the intro, then, turned to the patrols, what they are.
		PTUIScreenManager.ActivateScreen("Home");
		Assert.True(EngineLoop.RunUntil(() => GameStart.IsActive("Home"), 300));
		PTUIScreenManager.ActivateScreen("CampaignMap");
		Assert.Equal(DrateLin.Get("TextBlock_Main", "STR_TUT_UJ06PATROLS_01", false), PopupWords());
		ClosePopup();
		UIScreen_CampaignMap.GetInstance().TogglePatrols();
		Assert.Equal(DrateLin.Get("TextBlock_Main", "STR_TUT_UJ06PATROLS_02", false), PopupWords());

		// Checks that each step shown was also recorded as completed in the intervention data, not
		// just displayed.
		PTUIIInterventionData data = PTInterventionSystem.GetInterventionData();
		Assert.All(new[] { "UJ05Objectives_01", "UJ06Patrols_01", "UJ06Patrols_02" }, step => Assert.True(data.GetIntervention(step).IsCompleted()));
		Assert.Empty(m_errors);
	}

	[Fact]
	public void EquippingTheShieldAndThenTheGatlingOnWargearEachShowsItsStep()
	{
		GameData game = GameStart.NewGame();
		foreach (string levelID in new[] { "FD01", "RS01" })
		{
			// Only the first two levels are cleared here, fewer than the patrols need.
			game.GetLevelByID(levelID).GetChallenge("Story").UpdateHighScore(1000, 1);
		}
		game.GetPlayerData().SetDoneNameEntry();
		InventoryItem shield = new InventoryItem(ItemSlot.Shield, ItemQuality.Superior, 3);
		shield.SetSubType(ItemSubType.Shield);
		InventoryItem gatling = new InventoryItem(ItemSlot.Weapon_Cannon, ItemQuality.Superior, 3);
		gatling.SetSubType(ItemSubType.GatlingCannon);
		game.GetInventory().AddItem(shield);
		game.GetInventory().AddItem(gatling);
		GameStart.FrontEnd();
		// The daily rewards dialog is closed first, so the active dialog checked on Wargear can
		// only be a tutorial one.
		Assert.True(EngineLoop.RunUntil(() => PTUIDialogManager.GetActiveDialog() is UIDialog_DailyRewards, 300));
		GameStart.Click(PTUIDialogManager.GetActiveDialog(), "CloseButton");
		UIActions.GetInstance().GoToScreen("Wargear");
		Assert.True(EngineLoop.RunUntil(() => GameStart.IsActive("Wargear"), 120));
		UIScreen_Wargear wargear = UIScreen_Wargear.GetInstance();

		foreach (InventoryItem item in new[] { shield, gatling })
		{
			wargear.OnSlotButtonPressed(item.GetSlot());
			Array.Find(wargear.GetComponentsInChildren<InventoryItemListEntry>(), entry => entry.GetItem() == item).OnPressed();
			// Selecting the item opens nothing; its step appears only after the equip button.
			Assert.Null(PTUIDialogManager.GetActiveDialog());
			wargear.UI_EquipButtonPressed();
			Assert.Equal(DrateLin.Get("TextBlock_Main", item == shield ? "STR_TUT_UJ02EQUIPSHIELD_06" : "STR_TUT_UJ02AEQUIPGATLING_03", false), PopupWords());
			ClosePopup();
		}
		Assert.True(PTInterventionSystem.GetInterventionData().GetIntervention("UJ02AEquipGatling_03").IsCompleted());
		Assert.Empty(m_errors);
	}

	[Fact]
	public void AWeaponTutorialAskedForATargetThatHasGoneLeavesTheMissionPausable()
	{
		// Boots until a mission is running with its player spawned and no level still loading.
		Assert.True(GameStart.Boot(() => Game.GetInstance() != null && Game.GetInstance().GetPlayer() != null && !Game.IsLevelLoading, 600));

		// Asks for a weapon tutorial aimed at a target name that no object in the mission has.
		TutorialScreenManager.GetInstance().ShowTutorialScreen(TutorialScreen.DefaultWeapon, "DespawnedTarget");
		EngineLoop.Run(5);
		// Pausing the app must still move the game into Paused after that request.
		EngineLoop.SendApplicationPause(true);

		Assert.Equal(Game.EState.Paused, Game.GetInstance().GetState());
		Assert.Empty(m_errors);
	}
}
