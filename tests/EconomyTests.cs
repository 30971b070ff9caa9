/*
 * Exercises the player's economy through GameData on a small campaign. StartNewGame stores
 * k_gameDataXml in the local server file cache under "GameData" before calling NewGame, so the
 * chapters, levels and star gate used below are the ones that XML describes. The constructor gives
 * each test a fresh save and Dispose restarts the game, so no test sees another's progress. Where
 * the game finishes work on a later frame (the local save, the settings download), the tests step
 * the engine loop before asserting. The daily rewards test builds its list directly and needs no
 * game.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using UnityEngine;
using Xunit;

/// <summary>
/// The player's data and the economy: currencies, wargear, campaign unlocking, the save
/// game, the server settings and the daily rewards list, through GameData as the game joins them.
/// </summary>
[Collection("Engine")]
public class EconomyTests : IDisposable
{
	/// <summary>
	/// A prologue chapter, a first chapter of two missions (the first with an extra objective), a
	/// second chapter behind a 50 star gate, and no patrols.
	/// </summary>
	private const string k_gameDataXml =
		"<GameData>" +
		"<Chapter ID='CH0' Available='1'><Level ID='FD01'/></Chapter>" +
		"<Chapter ID='CH1' Available='1'><Level ID='RS01'/><Level ID='RS02'/></Chapter>" +
		"<Chapter ID='CH2' Available='1' MedalsRequired='50'><Level ID='HB01'/></Chapter>" +
		"<Chapter ID='PATROLS' Available='1' Patrol='1'/>" +
		"<Level ID='FD01' Enabled='1'><Challenge ID='Story' Type='Story'/></Level>" +
		"<Level ID='RS01' Enabled='1'><Challenge ID='Story' Type='Story'/><Challenge ID='Objective' Type='Challenge'/></Level>" +
		"<Level ID='RS02' Enabled='1'><Challenge ID='Story' Type='Story'/></Level>" +
		"<Level ID='HB01' Enabled='1'><Challenge ID='Story' Type='Story'/></Level>" +
		"</GameData>";

	public EconomyTests()
	{
		GameStart.FreshSave("economy-tests");
	}

	public void Dispose()
	{
		GameStart.Restart();
	}

	/// <summary>
	/// A fresh game on the test campaign, which the local server file cache provides.
	/// </summary>
	private static GameData StartNewGame()
	{
		// Create is called before P_cInstance is used.
		ServerFileLocalCacheManager.Create();
		ServerFileLocalCacheManager.P_cInstance.SaveFileToLocalCache("GameData", new MemoryStream(Encoding.UTF8.GetBytes(k_gameDataXml)));
		return GameStart.NewGame();
	}

	private static InventoryItem NewHelm(ItemQuality quality, int level)
	{
		// The subtype is set apart from the slot; the constructor takes only slot, quality and
		// level.
		InventoryItem helm = new InventoryItem(ItemSlot.Helm, quality, level);
		helm.SetSubType(ItemSubType.Helm);
		return helm;
	}

	private static void CompleteStory(GameData game, string levelID)
	{
		// One high score on the first challenge (Story in every level of the XML) counts as
		// completion; three such completions later give 3 stars.
		game.GetLevelByID(levelID).GetChallenge(0).UpdateHighScore(1000, 1);
	}

	[Fact]
	public void CurrencyIsAddedAndSpentButNotWhenThePlayerIsShort()
	{
		GameDataPlayer player = StartNewGame().GetPlayerData();

		player.AddCurrency(100, ECurrencyType.Soft);
		// 100 soft minus 60 leaves 40, so the next spend of 50 fails and leaves the balance at 40.
		bool spent = player.SubtractCurrency(60, ECurrencyType.Soft);
		bool overspent = player.SubtractCurrency(50, ECurrencyType.Soft);

		Assert.True(spent);
		Assert.False(overspent);
		Assert.Equal(40, player.GetCurrency(ECurrencyType.Soft));
		Assert.Equal(0, player.GetCurrency(ECurrencyType.Hard));
	}

	[Fact]
	public void ItemIsAddedEquippedInPlaceOfTheWornOneAndScrappedForOre()
	{
		GameData game = StartNewGame();
		Inventory inventory = game.GetInventory();
		InventoryItem oldHelm = NewHelm(ItemQuality.Common, 5);
		InventoryItem newHelm = NewHelm(ItemQuality.Superior, 10);
		inventory.AddItem(oldHelm);
		inventory.AddItem(newHelm);

		inventory.EquipItem(oldHelm);
		// The score is taken after the first equip so that the later difference comes from the
		// helm swap alone.
		int gearScoreWithOldHelm = game.GetPlayerData().GetGearScore();
		inventory.EquipItem(newHelm);

		Assert.Same(newHelm, inventory.GetEquippedItem(ItemSlot.Helm));
		Assert.False(oldHelm.IsEquipped());
		Assert.Same(newHelm, game.GetMainKnightState().GetEquippedItem(ItemSlot.Helm));
		// The player's gear score moves by exactly the difference between the two helms' own
		// scores.
		Assert.Equal(newHelm.CalcGearScore() - oldHelm.CalcGearScore(), game.GetPlayerData().GetGearScore() - gearScoreWithOldHelm);

		// Starts at Count so the asserts show that the call wrote Soft through the ref.
		ECurrencyType currency = ECurrencyType.Count;
		int ore = game.ScrapItemForCurrency(oldHelm, ref currency);

		Assert.Equal(ECurrencyType.Soft, currency);
		// Soft started at 0, so the balance equals the ore the call returned.
		Assert.Equal(ore, game.GetPlayerData().GetCurrency(ECurrencyType.Soft));
		Assert.DoesNotContain(oldHelm, inventory.GetAllItems());
		Assert.Contains(newHelm, inventory.GetAllItems());
	}

	[Fact]
	public void CompletingALevelUnlocksTheNextOneAndThePrologueTheFirstChapter()
	{
		GameData game = StartNewGame();
		bool newlyUnlocked = false;
		// Chapter 0 is unlocked from the start; the newlyUnlocked flag is not checked.
		Assert.True(GameDataUnlocking.GetChapterUnlocked(0, ref newlyUnlocked));
		Assert.False(game.IsPrologueDone());

		CompleteStory(game, "FD01");

		Assert.True(game.IsPrologueDone());
		Assert.True(GameDataUnlocking.GetLevelUnlocked("RS01"));
		Assert.False(GameDataUnlocking.GetLevelUnlocked("RS02"));
		// RS01's Objective challenge (index 1) stays locked until RS01's Story is completed.
		Assert.False(game.GetLevelByID("RS01").GetChallenge(1).GetUnlocked());

		CompleteStory(game, "RS01");

		Assert.True(GameDataUnlocking.GetLevelUnlocked("RS02"));
		Assert.True(game.GetLevelByID("RS01").GetChallenge(1).GetUnlocked());
	}

	[Fact]
	public void ChapterGateStaysShutUntilItsStarsAreEarnedOrBought()
	{
		GameData game = StartNewGame();
		CompleteStory(game, "FD01");
		CompleteStory(game, "RS01");
		CompleteStory(game, "RS02");

		Assert.True(GameDataUnlocking.GetAllChapterLevelsCompleted(1));
		// CH2 is index 2; 3 stars against its MedalsRequired of 50 keep it shut, with a positive
		// currency price to open it.
		Assert.Equal(2, GameDataUnlocking.GetNextLockedChapter());
		Assert.False(GameDataUnlocking.GetLevelUnlocked("HB01"));
		int stars = GameDataUnlocking.GetCurrentTotalStars();
		Assert.Equal(3, stars);
		Assert.True(GameDataUnlocking.GetCurrencyRequiredForChapter(2) > 0);

		// Unlocking by hand opens the chapter without the stars, taking the unlocked count to 3
		// (CH0, CH1 and CH2).
		GameDataUnlocking.UnlockChapter(2);

		Assert.True(GameDataUnlocking.GetLevelUnlocked("HB01"));
		Assert.Equal(3, GameDataUnlocking.GetNumChaptersUnlocked());
	}

	[Fact]
	public void PlayersProgressAndWargearSurviveSaveAndLoad()
	{
		GameData game = StartNewGame();
		GameDataPlayer player = game.GetPlayerData();
		player.AddCurrency(250, ECurrencyType.Hard);
		player.SetKnightName("Sir Test");
		// 600 XP ends at level 2 with 100 XP left over, as the asserts below check.
		bool levelledUp = player.AddXPAndCheckForLevelUp(600);
		InventoryItem helm = NewHelm(ItemQuality.Masterwork, 12);
		game.GetInventory().AddItem(helm);
		game.GetInventory().EquipItem(helm);
		CompleteStory(game, "FD01");
		// Once the prologue is done the save also goes to the cloud, and the local file is written
		// on the next frame of the game's update object.
		new GameObject("Update").AddComponent<PTGameUpdate>();
		game.SaveGameNow();
		EngineLoop.Step();

		// These changes are made only in memory after the save, so LoadGame restoring the earlier
		// values shows that the save was written.
		player.AddCurrency(1000, ECurrencyType.Hard);
		player.SetKnightName("Someone Else");
		game.GetInventory().RemoveItem(helm);
		game.LoadGame();

		Assert.True(levelledUp);
		Assert.Equal(250, game.GetPlayerData().GetCurrency(ECurrencyType.Hard));
		Assert.Equal("Sir Test", game.GetPlayerData().GetKnightName());
		Assert.Equal(2, game.GetPlayerData().GetCurrentLevel());
		Assert.Equal(100, game.GetPlayerData().GetCurrentXP());
		InventoryItem loadedHelm = game.GetInventory().GetEquippedItem(ItemSlot.Helm);
		Assert.Equal(ItemQuality.Masterwork, loadedHelm.GetQuality());
		Assert.Equal(12, loadedHelm.GetLevel());
		Assert.True(GameDataUnlocking.GetLevelUnlocked("RS01"));
	}

	[Fact]
	public void CurrencyEditedInTheSaveMakesThePlayerACurrencyCheater()
	{
		GameData game = StartNewGame();
		game.GetPlayerData().AddCurrency(10, ECurrencyType.Hard);
		game.SaveGameNow();
		int severity;
		Assert.False(CheatDetectionUtil.GetInstance().IsPlayerAHardCurrencyCheater(out severity));

		// Writes the save key directly, bypassing AddCurrency; after Save and LoadGame the hard
		// check flags the player with severity 1, while soft, untouched, still passes.
		game.GetSaveData().SetInt("Player.Currency.Hard", 99999);
		game.GetSaveData().Save(false);
		game.LoadGame();

		Assert.True(CheatDetectionUtil.GetInstance().IsPlayerAHardCurrencyCheater(out severity));
		Assert.Equal(1, severity);
		Assert.False(CheatDetectionUtil.GetInstance().IsPlayerASoftCurrencyCheater(out severity));
	}

	[Fact]
	public void InventoryLimitChecksPassOnlyBelowTheirLimit()
	{
		Inventory inventory = StartNewGame().GetInventory();
		// Adds level 1 common helms until there are 160 items; at that count the status is Hard,
		// so the check fails for Hard and passes for SuperHard.
		while (inventory.GetAllItems().Count < 160)
		{
			inventory.AddItem(NewHelm(ItemQuality.Common, 1));
		}

		Assert.Equal(Inventory.LimitStatus.Hard, inventory.GetLimitStatus());
		Assert.False(inventory.UpdateAndCheckLimitStatus(Inventory.LimitStatus.Hard));
		Assert.True(inventory.UpdateAndCheckLimitStatus(Inventory.LimitStatus.SuperHard));
	}

	[Fact]
	public void ServerSettingsKeepTheCachedValuesWhenTheDownloadFails()
	{
		// A cached settings file, each value under "d"; its three-part version reads back as four
		// parts.
		PTFile.Save("serversettings.dat", "{\"DailyRewards.Enabled\":{\"d\":true},\"ServerSettings.Version\":{\"d\":\"2.0.0\"}}");
		List<bool> usedCached = new List<bool>();
		// The callback records the cached flag of each call; a single true means one call, served
		// from the cache.
		ServerSettingsInterface.Init(false, (isFirst, cached) => usedCached.Add(cached));

		ServerSettingsInterface.GetInstance().DownloadSettings();
		// Three frames are run to let the download finish one way or the other.
		EngineLoop.Run(3);

		Assert.Equal(new List<bool> { true }, usedCached);
		Assert.True(ServerSettingsInterface.GetInstance().GetBool("DailyRewards.Enabled", false));
		Assert.Equal("2.0.0.0", ServerSettingsInterface.GetInstance().GetServerSettingsVersionLocal().ToString());
	}

	[Fact]
	public void ServerSettingsFallBackToTheShippedDefaultsWithNoCache()
	{
		// No cache file and no callback: the shipped defaults still give valid settings, a
		// one-hour refresh and daily rewards off.
		ServerSettingsInterface.Init(false);
		ServerSettingsInterface.GetInstance().DownloadSettings();
		EngineLoop.Run(3);

		Assert.True(ServerSettingsInterface.GetInstance().HasValidSettings());
		Assert.Equal(TimeSpan.FromHours(1), ServerSettingsInterface.GetInstance().GetTimeSpan("ServerSettings.RefreshTimeSpan", TimeSpan.Zero));
		Assert.False(ServerSettingsInterface.GetInstance().GetBool("DailyRewards.Enabled", false));
	}

	[Fact]
	public void AContainerSavedWithNoResourcesAndCachedFromTheServerLoadsAndTheGameStarts()
	{
		// An empty container is saved to a file, and its bytes are put into the cache as
		// CodexData.
		string saved = PTFile.GetSavePath("EmptyCodexData.xml");
		new PTXmlResourceContainer().Save(saved);
		ServerFileLocalCacheManager.Create();
		ServerFileLocalCacheManager.P_cInstance.SaveFileToLocalCache("CodexData", new MemoryStream(File.ReadAllBytes(saved)));

		GameStart.NewGame();

		// The data loaded on past the cached container.
		Assert.NotNull(AdvertisingData.Get());
	}

	[Fact]
	public void DailyRewardListGivesTodaysRewardAndWrapsAroundItsCycle()
	{
		List<PTDailyRewardsList.DailyRewardInfo> rewards = new List<PTDailyRewardsList.DailyRewardInfo>
		{
			new PTDailyRewardsList.DailyRewardInfo() { RewardID = "Day1", VIPRewardID = "VIP1" },
			new PTDailyRewardsList.DailyRewardInfo() { RewardID = "Day2", VIPRewardID = "VIP2", IsSpecial = true },
			new PTDailyRewardsList.DailyRewardInfo() { RewardID = "Day3", VIPRewardID = "VIP3" },
		};
		// IndexOfCurrentReward counts from 1: an index of 2 gives the second entry, Day2. Past
		// rewards stop at the first entry, so asking for 5 gives only Day1; future rewards wrap
		// around, so Day3 is followed by Day1.
		DailyRewardResponse response = new DailyRewardResponse() { IndexOfCurrentReward = 2, RewardsList = new PTDailyRewardsList(rewards) };

		Assert.Equal("Day2", response.GetTodaysReward().RewardID);
		Assert.Equal("VIP2", response.GetTodaysVIPRewardID());
		Assert.Equal(new[] { "Day1" }, response.GetPastRewards(5).ConvertAll(x => x.RewardID));
		Assert.Equal(new[] { "Day3", "Day1" }, response.GetFutureRewards(2).ConvertAll(x => x.RewardID));
	}
}
