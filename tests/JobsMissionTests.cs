using System;
using System.Collections.Generic;
using UnityEngine;
using Xunit;

/// <summary>
/// Two jobs as the game joins them, in a level of the start's level table: a mission's end
/// (ScoreData, as LevelManager ends the level) paying score, stars, XP, ore and loot into the
/// player's data and unlocking the next level; and quests taking slots in the quest system that the
/// game's update runs, progressing on the events the game raises, completing and paying their reward.
/// </summary>
[Collection("Engine")]
public class JobsMissionTests : IDisposable
{
	public JobsMissionTests()
	{
		GameStart.FreshSave("jobs-mission-tests");
	}

	public void Dispose()
	{
		GameStart.Restart();
	}

	/// <summary>
	/// A new game on the shipped data, with the given levels' story missions completed.
	/// </summary>
	private static GameData StartNewGame(params string[] completedLevels)
	{
		GameData game = GameStart.NewGame();
		foreach (string levelID in completedLevels)
		{
			game.GetLevelByID(levelID).GetChallenge("Story").UpdateHighScore(1000, 1);
		}
		return game;
	}

	/// <summary>
	/// Selects the level's story mission as the mission details screen does and loads the level as
	/// Global does, through the loading screen, from the start's scene and level table, until the
	/// Game has spawned the knight.
	/// </summary>
	private static void StartMission(GameData game, string levelID)
	{
		game.SetSelectedLevelByID(levelID);
		game.SetSelectedChallenge(game.GetSelectedLevel().GetChallenge("Story"));
		Scenes.Register();
		EngineLoop.LoadFirstScene("Global");
		Global.LoadSelectedLevel();
		Assert.True(EngineLoop.RunUntil(() => Game.GetInstance() != null && Game.GetInstance().GetPlayer() != null, 300));
	}

	private static AttackableObject NewEnemy(string scoreDefID)
	{
		AttackableObject enemy = new GameObject(scoreDefID).AddComponent<AttackableObject>();
		enemy.ScoreDefID = scoreDefID;
		return enemy;
	}

	private static void KillEnemy(string scoreDefID)
	{
		AttackableObject enemy = NewEnemy(scoreDefID);
		enemy.OnKilled(new AttackInfo(AttackType.Normal, AttackSource.Player, enemy.GetInitialHP()));
	}

	/// <summary>
	/// Ends a run whose score events added up to the given score (the level's end, through
	/// ScoreData, as LevelManager calls it once the end delay has passed).
	/// </summary>
	private static ScoreDataResults EndRun(int score, bool success)
	{
		ScoreData.GetInstance().OnLevelStarted();
		ScoreData.GetInstance().SetScore(score);
		ScoreData.GetInstance().OnLevelEnded(success);
		return ScoreData.GetInstance().GetResults();
	}

	/// <summary>
	/// The rewards waiting to be opened, opened as the crate screen opens them when it enters.
	/// </summary>
	private static void OpenPendingRewards(GameData game)
	{
		foreach (RewardInstance reward in new List<RewardInstance>(game.GetRewardSystem().GetPendingRewards()))
		{
			game.GetRewardSystem().OpenPendingReward(reward);
		}
	}

	[Fact]
	public void MissionEndPaysScoreStarsXPOreAndLootToThePlayerAndUnlocksTheNextLevel()
	{
		GameData game = StartNewGame("FD01");
		GameDataChallenge story = game.GetLevelByID("RS01").GetChallenge("Story");
		int starOre = story.GetAvailableCurrencyReward();
		StartMission(game, "RS01");

		for (int i = 0; i < 12; i++)
		{
			KillEnemy("OrkBoy");
		}
		// A crate the knight picked up on the way (LootCrate.Collect).
		InventoryItem crate = LootDrops.GetInstance().GenerateItemCrate(new LootDroppable(ItemSlot.Helm, ItemSubType.None, 1.0f), 1, ItemQuality.Reinforced, false);
		ScoreData.GetInstance().AddLootItem(crate);
		ScoreData.GetInstance().OnLevelEnded(true);
		ScoreDataResults results = ScoreData.GetInstance().GetResults();
		GameDataPlayer player = game.GetPlayerData();

		Assert.Equal(12, results.m_numKills);
		Assert.True(results.m_baseScore > 0 && results.m_totalScore > results.m_baseScore);
		Assert.Equal(results.m_totalScore, story.GetBestScore());
		Assert.Equal(3, results.m_stars);
		Assert.Equal(3, story.GetBestStars());
		Assert.True(results.m_xpFromMission > 0 && results.m_xpEarned > results.m_xpFromMission);
		Assert.Equal(results.m_xpEarned, player.GetTotalCumulativeXP());
		Assert.Equal(starOre, results.m_softCurrencyReward);
		Assert.True(results.m_softCurrencySalvaged > 0);
		Assert.Equal(results.m_softCurrencyReward + results.m_softCurrencySalvaged, player.GetCurrency(ECurrencyType.Soft));
		Assert.Equal(0, story.GetAvailableCurrencyReward());
		Assert.Contains(crate, game.GetInventory().GetAllCrates());
		Assert.Equal(results.m_numCrates, game.GetInventory().GetAllCrates().Count);
		Assert.True(GameDataUnlocking.GetLevelUnlocked("RS02"));
	}

	[Fact]
	public void StarsFollowTheScoreThresholdsAndAReplayPaysOnlyForStarsAboveTheBest()
	{
		GameData game = StartNewGame("FD01");
		GameDataChallenge story = game.GetLevelByID("RS01").GetChallenge("Story");
		int allStarsOre = story.GetAvailableCurrencyReward();
		StartMission(game, "RS01");

		ScoreDataResults oneStar = EndRun(500, true);
		ScoreDataResults twoStars = EndRun(1500, true);
		ScoreDataResults threeStars = EndRun(3000, true);
		ScoreDataResults again = EndRun(3000, true);

		Assert.True(oneStar.m_totalScore < story.GetTwoStarScore());
		Assert.True(twoStars.m_totalScore > story.GetTwoStarScore() && twoStars.m_totalScore < story.GetThreeStarScore());
		Assert.True(threeStars.m_totalScore > story.GetThreeStarScore());
		Assert.Equal(new[] { 1, 2, 3, 3 }, new[] { oneStar.m_stars, twoStars.m_stars, threeStars.m_stars, again.m_stars });
		Assert.Equal(new[] { 1, 1, 1, 0 }, new[] { oneStar.m_newStars, twoStars.m_newStars, threeStars.m_newStars, again.m_newStars });
		Assert.Equal(allStarsOre, oneStar.m_softCurrencyReward + twoStars.m_softCurrencyReward + threeStars.m_softCurrencyReward);
		Assert.True(oneStar.m_softCurrencyReward > 0 && twoStars.m_softCurrencyReward > oneStar.m_softCurrencyReward);
		Assert.Equal(0, again.m_softCurrencyReward);
		Assert.Equal(0, again.m_xpFromMission);
		Assert.True(again.m_softCurrencySalvaged > 0);
		Assert.False(again.m_newHighScore);
	}

	[Fact]
	public void FailedMissionKeepsItsLootOutOfTheInventoryAndEarnsNoStarsXPOrUnlock()
	{
		GameData game = StartNewGame("FD01");
		StartMission(game, "RS01");
		KillEnemy("OrkBoy");
		InventoryItem crate = LootDrops.GetInstance().GenerateItemCrate(new LootDroppable(ItemSlot.Helm, ItemSubType.None, 1.0f), 1, ItemQuality.Reinforced, false);
		ScoreData.GetInstance().AddLootItem(crate);

		ScoreData.GetInstance().OnLevelEnded(false);
		ScoreDataResults results = ScoreData.GetInstance().GetResults();

		Assert.Equal(1, results.m_numKills);
		Assert.Equal(0, results.m_stars);
		Assert.Equal(0, game.GetLevelByID("RS01").GetChallenge("Story").GetBestStars());
		Assert.Equal(0, game.GetPlayerData().GetTotalCumulativeXP());
		// The loot stays with the results, for a restart from the last checkpoint.
		Assert.Contains(crate, results.m_loot);
		Assert.Empty(game.GetInventory().GetAllCrates());
		Assert.False(GameDataUnlocking.GetLevelUnlocked("RS02"));
	}

	[Fact]
	public void ProgressQuestCompletesWhenItsMissionIsWonAndPaysItsRewardOnce()
	{
		GameData game = StartNewGame("FD01", "RS01");
		StartMission(game, "RS02");
		// The Game's update runs the quest system, which fills the unlocked slots.
		EngineLoop.Step();
		QuestSlot progress = game.GetQuestSystem().GetQuestSlots().Find(slot => slot.GetQuestSlotType() == EQuestSlot.Progress);
		Assert.Equal("Q_PROGRESS_RS02", progress.GetQuest().GetQuestDefID());
		Assert.False(progress.IsCompleted());
		RewardInstanceDataCurrency reward = (RewardInstanceDataCurrency)progress.GetReward().GetInstanceData();
		int hardBefore = game.GetPlayerData().GetCurrency(ECurrencyType.Hard);

		ScoreData.GetInstance().OnLevelEnded(true);
		EngineLoop.Step();
		Assert.True(progress.IsCompleted());

		// The quest panel's Collect button, then the crate screen that opens what it awarded; a
		// second press has nothing left to pay.
		progress.CollectReward();
		OpenPendingRewards(game);
		progress.CollectReward();
		OpenPendingRewards(game);
		EngineLoop.Step();

		Assert.Equal(ECurrencyType.Hard, reward.m_curType);
		Assert.Equal(hardBefore + reward.m_count, game.GetPlayerData().GetCurrency(ECurrencyType.Hard));
		Assert.Equal("Q_PROGRESS_RS03", progress.GetQuest().GetQuestDefID());
		Assert.False(progress.IsCompleted());
	}

	[Fact]
	public void WonProgressQuestNotYetCollectedIsStillThereCompletedAfterSaveAndLoad()
	{
		GameData game = StartNewGame("FD01", "RS01");
		StartMission(game, "RS02");
		EngineLoop.Step();
		QuestSlot progress = game.GetQuestSystem().GetQuestSlots().Find(slot => slot.GetQuestSlotType() == EQuestSlot.Progress);
		ScoreData.GetInstance().OnLevelEnded(true);
		EngineLoop.Step();
		Assert.True(progress.IsCompleted());

		// The player leaves before collecting and comes back: the quest's mission is unlocked and playable.
		game.SaveGameNow();
		EngineLoop.Step();
		game.LoadGame();
		EngineLoop.Step();

		Assert.Equal("Q_PROGRESS_RS02", progress.GetQuest().GetQuestDefID());
		Assert.True(progress.IsCompleted());
	}

	[Fact]
	public void KillQuestCountsOnlyKillsOfItsFactionUntilItsTarget()
	{
		GameData game = StartNewGame("FD01", "RS01");
		QuestTypeBase quest = game.GetQuestSystem().GetQuestDef("Q_KILL_ORKS").Instantiate(EQuestSlot.Daily);
		AttackInfo shot = new AttackInfo(AttackType.Normal, AttackSource.Player, 1.0f);

		for (int i = 0; i < quest.GetTargetCount() - 1; i++)
		{
			quest.HandleQuestEvent(EQuestEvent.Kill, NewEnemy("OrkBoy"), shot);
		}
		quest.HandleQuestEvent(EQuestEvent.Kill, NewEnemy("ChaosMarine"), shot);
		quest.HandleQuestEvent(EQuestEvent.Kill, QuestTypeKill.EType.Vehicle, null);
		Assert.False(quest.IsCompleted());

		quest.HandleQuestEvent(EQuestEvent.Kill, NewEnemy("OrkNob"), shot);
		Assert.True(quest.IsCompleted());
	}
}
