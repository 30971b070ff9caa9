using System;
using System.Collections.Generic;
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
		game.InterventionsDisabled = true; // the tutorial's popups, which a player this far on has seen, kept out of the way
		return game;
	}

	/// <summary>
	/// From Home, the campaign map (on the level's chapter, as a screen that picks the mission opens it), the level's
	/// button, then its details screen's ready button: the level loads and opens on the pre-mission screen.
	/// </summary>
	private static void Launch(string levelID)
	{
		GameStart.FrontEnd();
		UIScreen_CampaignMap.SelectMissionBeforeEnter(levelID, false);
		PTUIScreenManager.ActivateScreen("CampaignMap");
		Assert.True(EngineLoop.RunUntil(() => GameStart.IsActive("CampaignMap"), 300));
		Array.Find(UIScreen_CampaignMap.GetInstance().GetComponentsInChildren<UICampaignMissionButton>(), button => button.GetID() == levelID).SelectThisMission();
		Assert.True(EngineLoop.RunUntil(() => GameStart.IsActive("MissionDetails"), 300));
		UIActions_Missions.GetInstance().EnterMission();
		WaitForPreMission();
	}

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

	/// <summary>From the map through PreMission into play, with the enemies the knight kills on its way.</summary>
	private static void Play(string levelID, string enemy, int kills)
	{
		Launch(levelID);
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
	internal static void WaitForScreen(string screenName)
	{
		PTUIScreenButton openCrates = GameStart.GetField<PTUIScreenButton>(UIScreen_OpenSalvage.GetInstance(), "m_continueButton");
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

	[Fact]
	public void AKnightKilledPastACheckpointWithLootCollectedIsToldToReviveToRecoverIt()
	{
		NewPlayer();
		List<string> errors = GameStart.LoggedErrors();

		Play("RS01", "OrkBoy", 1);
		Assert.True(EngineLoop.RunUntil(() => ScoreData.GetInstance().HasValidCheckpoint(), 600));
		// A crate the knight picked up on the way (LootCrate.Collect).
		ScoreData.GetInstance().AddLootItem(LootDrops.GetInstance().GenerateItemCrate(new LootDroppable(ItemSlot.Helm, ItemSubType.None, 1.0f), 1, ItemQuality.Reinforced, false));
		Game.GetInstance().GetPlayer().Kill(AttackType.Normal, AttackSource.Enemy);
		WaitForScreen("FailureScreen");

		UIScreen_FailureScreen screen = (UIScreen_FailureScreen)PTUIScreenManager.GetInstance().GetCurrentScreen();
		Assert.True(screen.m_lostLootPanel.activeSelf);
		Assert.Equal(GameText.Get("STR_REVIVETORECOVER"), GameStart.GetField<List<string>>(screen.m_reviveInfoTextCycler, "m_strings")[0]);
		Assert.Empty(errors);
	}

	[Fact]
	public void AReviveBoughtFromItsPreMissionPanelIsSwitchedOnUsedInTheMissionAndTakenFromTheStock()
	{
		GameData game = NewPlayer("RS01", "RS02", "RS03");
		game.GetPlayerData().AddCurrency(5000, ECurrencyType.Soft);
		GameDataConsumable revives = game.GetConsumables().Get(EConsumable.Revive);
		List<string> errors = GameStart.LoggedErrors();
		Launch("HB01");
		UIConsumablePanel panel = UIScreen_PreMission.GetInstance().m_ConsumablePanels[(int)EConsumable.Revive];
		Assert.True(revives.IsToggledOn());

		// The panel's button opens the packs of revives; the first is bought with ore.
		panel.m_button.onClick.Invoke();
		UIDialog_InsufficientConsumables shop = (UIDialog_InsufficientConsumables)PTUIDialogManager.GetActiveDialog();
		UIShopPanel firstPack = GameStart.GetField<UIShopPanel>(shop, "m_panel01");
		FB_IAPItem pack = firstPack.GetIAPItem();
		GameStart.Click(firstPack, "BuyButton");
		EngineLoop.Run(10);
		GameStart.Click(shop, "CloseButton");
		int stock = 1 + pack.Revives;
		Assert.Equal(stock, revives.GetCount());
		Assert.Equal(stock.ToString(), panel.m_counter.text);
		Assert.Equal(5000 - pack.InGameCurrencyCost, game.GetPlayerData().GetCurrency(ECurrencyType.Soft));

		ContinueIntoPlay();
		Assert.True(game.GetConsumables().IsCurrentlyActive(EConsumable.Revive));
		Assert.Equal(stock - 1, revives.GetCount());
		Assert.False(game.GetConsumables().IsCurrentlyActive(EConsumable.BoostXP));
		Assert.Empty(errors);
	}

	[Fact]
	public void AKnightBelowTheMinimumIntegrityGetsTheRepairDialogRefusedWhenShortRepairedForGoldThenTheMissionStarts()
	{
		GameDataPlayer player = NewPlayer("RS01", "RS02", "RS03").GetPlayerData();
		List<string> errors = GameStart.LoggedErrors();
		Play("HB01", "ChaosMarine", 0);
		WaitForScreen("ResultsScreen");
		UIScreen_ResultsScreen results = (UIScreen_ResultsScreen)PTUIScreenManager.GetInstance().GetCurrentScreen();
		Assert.True(EngineLoop.RunUntil(() => results.m_continueButton.IsInteractable(), 600));
		// Missions lost with no health left wore the knight down to nothing.
		for (int i = 0; i < 4; i++)
		{
			player.ReduceStructuralIntegrity(0.0f);
		}
		Assert.False(player.IsStructuralIntegrityAboveMinimumAllowed());
		int cost = player.GetRepairCost();
		int gold = player.GetCurrency(ECurrencyType.Hard);
		Assert.Equal(100 * CoreValues.Get().StrInt.RCPPP, cost);
		Assert.True(gold < cost);

		results.RestartButtonPressed();
		UIDialog_RepairKnight repair = Assert.IsType<UIDialog_RepairKnight>(PTUIDialogManager.GetActiveDialog());
		Assert.Equal(GameText.GetCurrencyString(ECurrencyType.Hard, cost), GameStart.GetField<DrateLinMeshPro>(repair, "m_costText").text);
		GameStart.Click(repair, "RepairButton");
		EngineLoop.Run(10);
		PTUIDialogBase insufficient = PTUIDialogManager.GetActiveDialog();
		Assert.Equal("UIDialog_InsufficientCurrency", insufficient.GetType().Name);
		GameStart.Click(insufficient, "CloseButton");
		EngineLoop.Run(10);
		Assert.False(player.IsStructuralIntegrityAboveMinimumAllowed());
		Assert.Equal(Game.EState.Results, Game.GetInstance().GetState());

		// With the gold (as a pack bought in the shop gives it), the repair is confirmed and the mission restarts.
		player.AddCurrency(cost, ECurrencyType.Hard);
		results.RestartButtonPressed();
		GameStart.Click(Assert.IsType<UIDialog_RepairKnight>(PTUIDialogManager.GetActiveDialog()), "RepairButton");
		EngineLoop.Run(10);
		GameStart.Click(Assert.IsType<PTUIDefaultDialog>(PTUIDialogManager.GetActiveDialog()).m_buttonA);
		Assert.Equal(1.0f, player.GetStructuralIntegrity());
		Assert.Equal(gold, player.GetCurrency(ECurrencyType.Hard));
		WaitForPreMission();
		Assert.Equal("HB01", GameData.GetInstance().GetSelectedLevel().GetID());
		Assert.Empty(errors);
	}

	[Fact]
	public void TheCurrencyBarsIntegrityMeterOpensTheRepairDialogWhichRepairsTheKnightForGoldAtAnyIntegrity()
	{
		GameDataPlayer player = NewPlayer("RS01", "RS02", "RS03").GetPlayerData();
		player.ReduceStructuralIntegrity(0.0f);
		player.AddCurrency(100, ECurrencyType.Hard);
		List<string> errors = GameStart.LoggedErrors();
		GameStart.FrontEnd();
		int cost = player.GetRepairCost();
		Assert.True(player.IsStructuralIntegrityAboveMinimumAllowed() && cost > CoreValues.Get().StrInt.RCMin);

		UICurrencyBar.GetInstance().m_IntegrityButton.onClick.Invoke();
		GameStart.Click(Assert.IsType<UIDialog_RepairKnight>(PTUIDialogManager.GetActiveDialog()), "RepairButton");
		EngineLoop.Run(10);
		GameStart.Click(Assert.IsType<PTUIDefaultDialog>(PTUIDialogManager.GetActiveDialog()).m_buttonA);

		Assert.Equal(1.0f, player.GetStructuralIntegrity());
		Assert.Equal(100 - cost, player.GetCurrency(ECurrencyType.Hard));
		Assert.Empty(errors);
	}
}
