using System;
using System.Collections.Generic;
using UnityEngine;
using Xunit;

/// <summary>
/// Jobs of the economy, each from the screen handler that starts it down to the player's data:
/// forging an item on the forge screen and collecting it, upgrading one there, buying a supply
/// drop crate (with ore or hard currency) and opening it on the salvage screen, buying a pack
/// priced in ore from the consumables shop, equipping and scrapping wargear, the inventory cap's
/// warning, and sending a supply run. Each runs in the scenes of the start's scene table.
/// </summary>
[Collection("Engine")]
public class JobsEconomyTests : IDisposable
{
	/// <summary>
	/// Errors and exceptions the game logged (an exception in an Update is logged, not thrown).
	/// </summary>
	private readonly List<string> m_errors;

	public JobsEconomyTests()
	{
		GameStart.FreshSave("jobs-economy-tests");
		m_errors = GameStart.LoggedErrors();
	}

	public void Dispose()
	{
		// Dialogs left open or queued are closed, so that the next test's dialogs show.
		for (int i = 0; i < 30 && PTUIDialogManager.IsDialogActiveOrQueued(); i++)
		{
			if (PTUIDialogManager.GetActiveDialog() != null)
			{
				PTUIDialogManager.GetActiveDialog().Close();
			}
			EngineLoop.Step();
		}
		GameStart.Restart();
	}

	private static InventoryItem NewHelm(ItemQuality quality = ItemQuality.Common)
	{
		InventoryItem helm = new InventoryItem(ItemSlot.Helm, quality, 1);
		helm.SetSubType(ItemSubType.Helm);
		return helm;
	}

	/// <summary>
	/// A named knight's front end, at Home.
	/// </summary>
	private static void LoadFrontEnd(GameData game)
	{
		game.GetPlayerData().SetDoneNameEntry();
		game.GetPlayerData().SetKnightName("Sir Test");
		GameStart.FrontEnd();
	}

	private static bool SalvageDone()
	{
		UIScreen_OpenSalvage salvage = UIScreen_OpenSalvage.GetInstance();
		return GameStart.IsActive("OpenSalvage") && GameStart.GetField<PTUIScreenButton>(salvage, "m_continueButton").IsInteractable();
	}

	/// <summary>
	/// The rewards the player holds of those a supply drop crate gives: items, ore (150 a time at
	/// level 1) and revives.
	/// </summary>
	private static int CountCrateRewards(GameData game)
	{
		return game.GetInventory().GetAllItems().Count + game.GetPlayerData().GetCurrency(ECurrencyType.Soft) / 150
			+ game.GetConsumables().Get(EConsumable.Revive).GetCount();
	}

	/// <summary>
	/// The campaign's missions played in order, up to and including the last one named.
	/// </summary>
	private static void PlayTo(GameData game, string last)
	{
		string[] levels = { "FD01", "RS01", "RS02", "RS03", "HB01" };
		for (int i = 0; i <= Array.IndexOf(levels, last); i++)
		{
			game.GetLevelByID(levels[i]).GetChallenge("Story").UpdateHighScore(1000, 1);
		}
	}

	/// <summary>
	/// Opens the supply drops screen with the first crate (bought with ore) unlocked.
	/// </summary>
	private static UIScreen_SupplyDrop EnterSupplyDrops(GameData game)
	{
		PlayTo(game, "RS03");
		PTUIScreenManager.ActivateScreen("SupplyDrops");
		Assert.True(EngineLoop.RunUntil(() => GameStart.IsActive("SupplyDrops"), 120));
		EngineLoop.Run(2);
		return (UIScreen_SupplyDrop)PTUIScreenManager.GetInstance().GetCurrentScreen();
	}

	[Fact]
	public void ForgedItemIsCollectedIntoTheInventoryWithItsOreAndIngredientsTaken()
	{
		GameData game = GameStart.NewGame();
		LoadFrontEnd(game);
		GameDataPlayer player = game.GetPlayerData();
		player.AddCurrency(5000, ECurrencyType.Soft);
		InventoryItem[] ingredients = { NewHelm(), NewHelm() };
		game.GetInventory().AddItem(ingredients[0]);
		game.GetInventory().AddItem(ingredients[1]);

		UIScreen_Crafting.SetEntryMode(CraftingScreenMode.Normal);
		UIActions.GetInstance().GoToScreen("Crafting");
		Assert.True(EngineLoop.RunUntil(() => GameStart.IsActive("Crafting"), 120));
		UIScreen_Crafting crafting = UIScreen_Crafting.GetInstance();
		Crafting_UnlockedPipeline pipeline = GameStart.GetField<Crafting_UnlockedPipeline>(crafting, "m_unlockedPipeline");
		crafting.GoToPipeline(0, ItemSubType.Helm);
		// Each helm is dragged from the forge's item list into the pipeline.
		foreach (InventoryItem ingredient in ingredients)
		{
			crafting.PutItemIntoCraftingSlot(Array.Find(crafting.GetComponentsInChildren<InventoryItemListEntry>(), entry => entry.GetItem() == ingredient));
		}
		int cost = GameStart.GetField<CraftingRecipe.Parameters>(pipeline, "m_craftingParameters").m_softCost;
		pipeline.BeginCrafting(false);
		EngineLoop.Step();

		Assert.Equal(5000 - cost, player.GetCurrency(ECurrencyType.Soft));
		Assert.DoesNotContain(ingredients[0], game.GetInventory().GetAllItems());
		Assert.DoesNotContain(ingredients[1], game.GetInventory().GetAllItems());
		Assert.True(game.GetCraftingData().GetPipelineIsInProgress(0));

		// The player leaves the game for the forging time and comes back.
		int seconds = game.GetCraftingData().GetPipelineTimeRemainingInSeconds(0);
		game.SaveGameNow();
		EngineLoop.Step();
		PTCloudSaveKeyValueStore save = game.GetSaveData();
		save.SetDateTime("Crafting.Pipeline0.m_lastUpdate", save.GetDateTime("Crafting.Pipeline0.m_lastUpdate", DateTime.MinValue).AddSeconds(-seconds - 1));
		save.Save(false);
		game.LoadGame();
		EngineLoop.Step();
		Assert.True(game.GetCraftingData().GetPipelineCompleted(0));
		List<InventoryItem> items = new List<InventoryItem>(game.GetInventory().GetAllItems());

		pipeline.CollectItem(false);
		Assert.True(EngineLoop.RunUntil(() => SalvageDone(), 600));
		UIScreen_OpenSalvage.GetInstance().ContinueButtonPressed();
		Assert.True(EngineLoop.RunUntil(() => GameStart.IsActive("Crafting"), 120));

		InventoryItem forged = Assert.Single(game.GetInventory().GetAllItems().FindAll(item => !items.Contains(item)));
		Assert.Equal(ItemSubType.Helm, forged.GetSubType());
		Assert.False(forged.IsCrate());
		Assert.Equal(0, game.GetCraftingData().GetFirstFreePipeline());
		Assert.Equal(5000 - cost, player.GetCurrency(ECurrencyType.Soft));
		Assert.Empty(m_errors);
	}

	[Fact]
	public void SupplyDropCrateBoughtWithOreOpensIntoThePlayersItemsAndOre()
	{
		GameData game = GameStart.NewGame();
		LoadFrontEnd(game);
		UIScreen_SupplyDrop screen = EnterSupplyDrops(game);
		PremiumCrate crate = SupplyDrop.GetAvailableCrates()[0];
		Assert.Equal(ECurrencyType.Soft, crate.CurrencyType);
		int rewards = CountCrateRewards(game);
		game.GetPlayerData().AddCurrency(crate.PremiumPacks[0].Cost, ECurrencyType.Soft);

		screen.BuyPackX1();
		Assert.True(EngineLoop.RunUntil(() => SalvageDone(), 600));

		// The price is gone, and each reward is in the player's data: an item out of its crate,
		// ore or a revive.
		Assert.Equal(rewards + crate.NumberRewards, CountCrateRewards(game));
		Assert.Equal(0, game.GetInventory().GetNumCrates());
		Assert.Equal(0, game.GetRewardSystem().GetNumPendingRewards());
		Assert.Equal(0, FrontEnd.GetInstance().GetSupplyDrops().GetCratesToCollect());
		Assert.Empty(m_errors);
	}

	[Fact]
	public void ThreeCratePackGivesOneCrateEachTimeThePlayerComesBackToTheDrops()
	{
		GameData game = GameStart.NewGame();
		LoadFrontEnd(game);
		UIScreen_SupplyDrop screen = EnterSupplyDrops(game);
		PremiumCrate crate = SupplyDrop.GetAvailableCrates()[0];
		int rewards = CountCrateRewards(game);
		game.GetPlayerData().AddCurrency(crate.PremiumPacks[1].Cost, ECurrencyType.Soft);

		screen.BuyPackX3();
		for (int left = 2; left >= 0; left--)
		{
			Assert.True(EngineLoop.RunUntil(() => SalvageDone(), 600));
			Assert.Equal(left, FrontEnd.GetInstance().GetSupplyDrops().GetCratesToCollect());
			UIScreen_OpenSalvage.GetInstance().ContinueButtonPressed();
			EngineLoop.Run(2);
		}
		Assert.True(EngineLoop.RunUntil(() => GameStart.IsActive("SupplyDrops"), 120));

		Assert.Equal(rewards + 3 * crate.NumberRewards, CountCrateRewards(game));
		Assert.Empty(m_errors);
	}

	[Fact]
	public void CrateRewardIsGrantedOnceHoweverOftenItIsAwardedAndOpened()
	{
		GameData game = GameStart.NewGame();
		RewardSystem rewards = game.GetRewardSystem();
		// The supply drop's ore reward.
		RewardInstance ore = rewards.GetRewardInstance("SupplyDrop_Random", "Tier1", 1, 0, 1);
		int count = ((RewardInstanceDataCurrency)ore.GetInstanceData()).m_count;

		ore.Award(ItemCrateType.Bonus);
		ore.Award(ItemCrateType.Bonus);
		Assert.Equal(1, rewards.GetNumPendingRewards());
		rewards.OpenPendingReward(ore);
		rewards.OpenPendingReward(ore);

		Assert.Equal(count, game.GetPlayerData().GetCurrency(ECurrencyType.Soft));
		Assert.Equal(0, rewards.GetNumPendingRewards());
	}

	/// <summary>
	/// Global, which runs the store each frame, and the screen groups that a mission loads: the
	/// failure screen with the revive shop it opens, and the spend and purchase flows' dialogs.
	/// </summary>
	private static UIScreen_FailureScreen LoadReviveShop()
	{
		GameData.GetInstance().GetPlayerData().SetDoneNameEntry(); // a player in a mission has named the knight
		Scenes.Register();
		EngineLoop.LoadFirstScene("Global");
		PTUIScreenManager.LoadScreenGroups(PTUIScreenManager.UIScreenLayers.Menus);
		EngineLoop.Step();
		return (UIScreen_FailureScreen)PTUIScreenManager.GetInstance().FindScreenByName("FailureScreen");
	}

	/// <summary>
	/// The shop's first pack: the cheaper of the two that give the consumable.
	/// </summary>
	private static UIShopPanel GetFirstPack()
	{
		return GameStart.GetField<UIShopPanel>(PTUIDialogManager.GetListedDialog("UIDialog_InsufficientConsumables"), "m_panel01");
	}

	[Fact]
	public void RevivePackPricedInOreIsBoughtTheOreTakenAndTheRevivesGiven()
	{
		GameData game = GameStart.NewGame();
		UIScreen_FailureScreen failureScreen = LoadReviveShop();
		game.GetPlayerData().AddCurrency(2000, ECurrencyType.Soft);
		int revives = game.GetConsumables().Get(EConsumable.Revive).GetCount();

		failureScreen.GoToShop(EConsumable.Revive);
		UIDialog_InsufficientConsumables dialog = (UIDialog_InsufficientConsumables)PTUIDialogManager.GetActiveDialog();
		FB_IAPItem pack = GetFirstPack().GetIAPItem();
		GameStart.Click(dialog, "Panel01/BuyButton");
		EngineLoop.Run(10);

		Assert.True(pack.InGamePurchase);
		Assert.Equal(ECurrencyType.Soft, pack.InGameCurrencyCostType);
		Assert.Equal(2000 - pack.InGameCurrencyCost, game.GetPlayerData().GetCurrency(ECurrencyType.Soft));
		Assert.Equal(revives + pack.Revives, game.GetConsumables().Get(EConsumable.Revive).GetCount());
		Assert.Empty(m_errors);
	}

	[Fact]
	public void PackIsRefusedWhenThePlayerIsShortOfItsCurrency()
	{
		GameData game = GameStart.NewGame();
		UIScreen_FailureScreen failureScreen = LoadReviveShop();
		game.GetPlayerData().AddCurrency(1000, ECurrencyType.Soft);
		int revives = game.GetConsumables().Get(EConsumable.Revive).GetCount();

		failureScreen.GoToShop(EConsumable.Revive);
		UIDialog_InsufficientConsumables dialog = (UIDialog_InsufficientConsumables)PTUIDialogManager.GetActiveDialog();
		Assert.True(GetFirstPack().GetIAPItem().InGameCurrencyCost > 1000);
		GameStart.Click(dialog, "Panel01/BuyButton");
		GameStart.Click(dialog, "CloseButton");
		EngineLoop.Run(10);

		Assert.Equal("UIDialog_InsufficientCurrency", PTUIDialogManager.GetActiveDialog().GetType().Name);
		Assert.Equal(1000, game.GetPlayerData().GetCurrency(ECurrencyType.Soft));
		Assert.Equal(revives, game.GetConsumables().Get(EConsumable.Revive).GetCount());
	}

	/// <summary>
	/// The inventory list's entry that shows the item.
	/// </summary>
	private static InventoryItemListEntry EntryOf(Component screen, InventoryItem item)
	{
		return Array.Find(screen.GetComponentsInChildren<InventoryItemListEntry>(), entry => entry.GetItem() == item);
	}

	[Fact]
	public void WargearItemsAreComparedAndEquippedAndOneScrappedForOre()
	{
		GameData game = GameStart.NewGame();
		PlayTo(game, "RS03");
		LoadFrontEnd(game);
		InventoryItem[] helms = { NewHelm(), NewHelm(), NewHelm() };
		Array.ForEach(helms, helm => game.GetInventory().AddItem(helm));
		UIActions.GetInstance().GoToScreen("Wargear");
		Assert.True(EngineLoop.RunUntil(() => GameStart.IsActive("Wargear"), 120));
		UIScreen_Wargear wargear = UIScreen_Wargear.GetInstance();

		wargear.OnSlotButtonPressed(ItemSlot.Helm);
		for (int i = 0; i < 2; i++)
		{
			EntryOf(wargear, helms[i]).OnPressed();
			Assert.Equal(helms[i], GameStart.GetField<WargearItemInfoPanel>(wargear, "ComparisonItemPanel").GetShownItem());
			wargear.UI_EquipButtonPressed();
			EngineLoop.Run(60);
			Assert.True(helms[i].IsEquipped());
		}
		int ore = game.GetPlayerData().GetCurrency(ECurrencyType.Soft);
		EntryOf(wargear, helms[2]).OnScrapStarted();
		EntryOf(wargear, helms[2]).OnScrap();
		EngineLoop.Run(60);

		Assert.DoesNotContain(helms[2], game.GetInventory().GetAllItems());
		Assert.True(game.GetPlayerData().GetCurrency(ECurrencyType.Soft) > ore);
		Assert.Equal(GameText.GetCurrencyString(ECurrencyType.Soft, game.GetPlayerData().GetCurrency(ECurrencyType.Soft)),
			UICurrencyBar.GetInstance().m_softCurrencyValue.text);
		Assert.Empty(m_errors);
	}

	[Fact]
	public void InventoryCapWarningIsShownInsteadOfTheSupplyRunAtTheCapAndScrapsTheWorstItems()
	{
		GameData game = GameStart.NewGame();
		PlayTo(game, "RS03");
		LoadFrontEnd(game);
		while (game.GetInventory().GetLimitStatus() < Inventory.LimitStatus.AtCap)
		{
			game.GetInventory().AddItem(NewHelm());
		}

		// Home's supply run button.
		UIActions.GetInstance().GoToScreenWithInventoryLimitCheck("SupplyRun");
		EngineLoop.Run(10);

		PTUIDefaultDialog dialog = Assert.IsType<PTUIDefaultDialog>(PTUIDialogManager.GetActiveDialog());
		Assert.Equal("DialogDef_InventoryCap_AtCap", dialog.m_definition.name);
		Assert.True(GameStart.IsActive(PTUIScreenManager.HOME_SCREEN_ID));

		// Its scrap button scraps the worst items until the inventory is back under its first limit.
		GameStart.Click(dialog.m_buttonA);
		Assert.Equal(Inventory.LimitStatus.OK, game.GetInventory().GetLimitStatus());
		Assert.Empty(m_errors);
	}

	/// <summary>
	/// The forge's upgrades page, a helm in the player's inventory selected on it.
	/// </summary>
	private static Crafting_UpgradesArea SelectForUpgrade(GameData game, InventoryItem helm)
	{
		PlayTo(game, "HB01");
		LoadFrontEnd(game);
		// The day's reward, offered at Home, is left for later.
		EngineLoop.Run(10);
		GameStart.Click(Assert.IsType<UIDialog_DailyRewards>(PTUIDialogManager.GetActiveDialog()), "CloseButton");
		game.GetInventory().AddItem(helm);
		UIScreen_Crafting.SetEntryMode(CraftingScreenMode.Upgrading);
		UIActions.GetInstance().GoToScreen("Crafting");
		Assert.True(EngineLoop.RunUntil(() => GameStart.IsActive("Crafting"), 120));
		EntryOf(UIScreen_Crafting.GetInstance(), helm).OnPressed();
		return GameStart.GetField<Crafting_UpgradesArea>(UIScreen_Crafting.GetInstance(), "m_upgradesArea");
	}

	[Fact]
	public void ItemIsUpgradedAtTheForgeForTheOreItsButtonShows()
	{
		GameData game = GameStart.NewGame();
		InventoryItem helm = NewHelm(ItemQuality.Reinforced);
		Crafting_UpgradesArea upgrades = SelectForUpgrade(game, helm);
		int cost = helm.CalcUpgradeCost();
		game.GetPlayerData().AddCurrency(cost, ECurrencyType.Soft);
		Assert.Contains(GameText.GetCurrencyString(ECurrencyType.Soft, cost), GameStart.GetField<DrateLinMeshPro>(upgrades, "m_upgradeButtonText").text);

		upgrades.UpgradeItem();
		EngineLoop.Run(300);

		Assert.Equal(1, helm.GetNumUpgrades());
		Assert.Equal(0, game.GetPlayerData().GetCurrency(ECurrencyType.Soft));
		Assert.Equal("Upgraded", GameStart.GetField<object>(upgrades, "m_state").ToString());
		Assert.Empty(m_errors);
	}

	[Fact]
	public void UpgradeIsRefusedWhenThePlayerIsShortOfOre()
	{
		GameData game = GameStart.NewGame();
		InventoryItem helm = NewHelm(ItemQuality.Reinforced);
		Crafting_UpgradesArea upgrades = SelectForUpgrade(game, helm);
		game.GetPlayerData().AddCurrency(helm.CalcUpgradeCost() - 1, ECurrencyType.Soft);

		upgrades.UpgradeItem();
		EngineLoop.Run(10);

		Assert.Equal("UIDialog_InsufficientCurrency", PTUIDialogManager.GetActiveDialog().GetType().Name);
		Assert.Equal(0, helm.GetNumUpgrades());
		Assert.Equal(helm.CalcUpgradeCost() - 1, game.GetPlayerData().GetCurrency(ECurrencyType.Soft));
		Assert.Empty(m_errors);
	}

	[Fact]
	public void HardCurrencyCrateIsBoughtOnceChapterTwoIsOpenAndOpensIntoItsRewards()
	{
		GameData game = GameStart.NewGame();
		LoadFrontEnd(game);
		GameDataUnlocking.UnlockChapter(2);
		UIScreen_SupplyDrop screen = EnterSupplyDrops(game);
		// Browsing starts on the last crate offered, the one priced in hard currency.
		PremiumCrate crate = SupplyDrop.GetAvailableCrates()[1];
		Assert.Equal(ECurrencyType.Hard, crate.CurrencyType);
		int rewards = CountCrateRewards(game);
		game.GetPlayerData().AddCurrency(crate.PremiumPacks[0].Cost, ECurrencyType.Hard);

		screen.BuyPackX1();
		EngineLoop.Run(10);
		// The spend of hard currency is confirmed.
		GameStart.Click(Assert.IsType<PTUIDefaultDialog>(PTUIDialogManager.GetActiveDialog()).m_buttonA);
		Assert.True(EngineLoop.RunUntil(() => SalvageDone(), 600));

		Assert.Equal(0, game.GetPlayerData().GetCurrency(ECurrencyType.Hard));
		Assert.Equal(rewards + crate.NumberRewards, CountCrateRewards(game));
		Assert.Equal(0, game.GetInventory().GetNumCrates());
		Assert.Empty(m_errors);
	}

	[Fact]
	public void SupplyRunTeamIsSentAndComesBackWithItsReward()
	{
		GameData game = GameStart.NewGame();
		PlayTo(game, "RS03");
		LoadFrontEnd(game);
		int items = game.GetInventory().GetAllItems().Count;
		// Home's supply run button.
		UIActions.GetInstance().GoToScreenWithInventoryLimitCheck("SupplyRun");
		Assert.True(EngineLoop.RunUntil(() => GameStart.IsActive("SupplyRun"), 120));

		UIScreen_SupplyRun.GetInstance().SendFreeSalvageTeam();
		Assert.True(EngineLoop.RunUntil(() => SalvageDone(), 600));
		UIScreen_OpenSalvage.GetInstance().ContinueButtonPressed();
		Assert.True(EngineLoop.RunUntil(() => GameStart.IsActive("SupplyRun"), 120));

		Assert.Equal(items + 1, game.GetInventory().GetAllItems().Count);
		Assert.Equal(0, game.GetRewardSystem().GetNumPendingRewards());
		Assert.False(SupplyRun.IsFreeSalvageAvailable());
		Assert.Empty(m_errors);
	}
}
