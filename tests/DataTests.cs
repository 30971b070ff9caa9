/*
 * Cross-checks the shipped data files: each test starts a new game on a fresh save, then follows
 * every name that one file gives for another's content and asserts that it resolves. Campaign
 * chapters, feature and subtype unlocks, quests and crates are checked against the levels. Reward
 * sets are checked against what code and data request, and item IDs against the generator's weapon
 * templates and named items. Assert messages carry the failing ID, so a bad entry can be found in
 * the data.
 */
using System;
using System.Collections.Generic;
using Xunit;

/// <summary>
/// The shipped data files of src/Resources, loaded by GameData as the boot loads them. Where one
/// file names what another holds (a level, a reward set and source, a weapon template or a named
/// item), a wrong name breaks a job without an error, so each such name is looked up here.
/// </summary>
[Collection("Engine")]
public class DataTests : IDisposable
{
	public DataTests()
	{
		GameStart.FreshSave("data-tests");
	}

	public void Dispose()
	{
		GameStart.Restart();
	}

	[Fact]
	public void CampaignAndTheDataThatUnlocksByLevelNameOnlyLevelsThatExist()
	{
		GameData game = GameStart.NewGame();

		// FD01's Story challenge must be the prologue, and chapter 0 must hold FD01.
		GameDataChallenge prologue = game.GetLevelByID("FD01").GetChallenge("Story");
		Assert.Equal(SpecialMissionType.Prologue, prologue.GetSpecialMissionType());
		Assert.True(game.GetChapter(0).ContainsLevel("FD01"));
		// The patrols chapter is checked together with the campaign chapters; a negative index
		// fails, with a message naming the chapter and the level ID.
		List<GameDataChapter> chapters = new List<GameDataChapter>() { game.GetPatrols() };
		for (int i = 0; i < game.GetNumChapters(); i++)
		{
			chapters.Add(game.GetChapter(i));
		}
		foreach (GameDataChapter chapter in chapters)
		{
			for (int i = 0; i < chapter.GetNumLevels(); i++)
			{
				Assert.True(chapter.GetLevelIndex(i) >= 0, chapter.GetID() + " names " + chapter.GetLevelID(i));
			}
		}
		// The first patrol level's first challenge must load as a GameDataPatrol.
		Assert.IsType<GameDataPatrol>(game.GetLevel(game.GetPatrols().GetLevelIndex(0)).GetChallenge(0));
		// Every FeatureAccess value below NumOf, and every ItemSubType below Count, needs an
		// unlock point of zero or more.
		for (int i = 0; i < (int)GameData.FeatureAccess.NumOf; i++)
		{
			Assert.True(game.GetFeatureUnlockAt((GameData.FeatureAccess)i) >= 0, ((GameData.FeatureAccess)i).ToString());
		}
		for (int i = 0; i < (int)ItemSubType.Count; i++)
		{
			Assert.True(game.GetItemSubTypeUnlocked((ItemSubType)i) >= 0, ((ItemSubType)i).ToString());
		}
		Assert.NotEqual("[MISSING!]", game.GetRandomLoadingTip());
		foreach (QuestTypeBase quest in QuestsData.Get().QuestDefs)
		{
			string unlockAt = quest.Settings.UnlockAt;
			// An empty UnlockAt means no level gate; otherwise it, and a mission quest's
			// MissionID, must name a loaded level.
			Assert.True(string.IsNullOrEmpty(unlockAt) || game.GetLevelByID(unlockAt) != null, quest.GetQuestDefID());
			QuestTypeMission mission = quest as QuestTypeMission;
			Assert.True(mission == null || string.IsNullOrEmpty(mission.MissionID) || game.GetLevelByID(mission.MissionID) != null, quest.GetQuestDefID());
		}
		foreach (PremiumCrate crate in SupplyDropsData.Get().PremiumCrates)
		{
			Assert.NotNull(game.GetLevelByID(crate.UnlockAt));
		}
	}

	[Fact]
	public void RewardSetsThatTheCodeAndTheDataAskForHoldTheirRewards()
	{
		GameData game = GameStart.NewGame();
		RewardSystem rewards = game.GetRewardSystem();

		// Pairs of reward set ID and source, each queried with level 1; an empty string stands for
		// a set queried with no named source.
		string[,] named =
		{
			{ "Mission_StarReward", "Story" }, { "Mission_StarReward", "Challenge" },
			{ "Mission_RepeatableReward", "Story" }, { "Mission_RepeatableReward", "Challenge" },
			{ "Patrol_Reward", "Patrol" }, { "PatrolsRandom", "" }, { "LevelUpGold", "Default" },
			{ "Quest_Daily", "" }, { "Quest_Weekly", "" }, { "Quest_VIP", "" },
			{ "SupplyRunRandom", "" }, { "Free_Valor_Medals", "" }, { "VideoAdvertRewards", "FreeSoftCurrency" },
			{ "OfferwallRewards", "FreeHardCurrency" }, { "GS_PremiumLivery45", "" }, { "GS_Emblem58", "" },
		};
		for (int i = 0; i < named.GetLength(0); i++)
		{
			Assert.True(rewards.GetRewardInstance(named[i, 0], named[i, 1], 1, 0, 0) != null, named[i, 0] + "/" + named[i, 1]);
		}
		// SupplyRunFixed is queried with a null source and the last argument at 0, 1, 2 and 3.
		for (int i = 0; i < 4; i++)
		{
			Assert.NotNull(rewards.GetRewardInstance("SupplyRunFixed", null, 1, 0, i));
		}
		foreach (QuestTypeBase quest in QuestsData.Get().QuestDefs)
		{
			// Only quests with SlotProgress need a Quest_Progress reward under their RewardID.
			Assert.True(!quest.Settings.SlotProgress || rewards.GetRewardInstance("Quest_Progress", quest.RewardID, 1, 0, 0) != null, quest.GetQuestDefID());
		}
		foreach (PremiumCrate crate in SupplyDropsData.Get().PremiumCrates)
		{
			Assert.NotNull(rewards.GetRewardSet(crate.GuaranteedItemsRewardSetID));
			Assert.True(crate.PremiumPacks.Count >= 2);
			foreach (PremiumCrateRewardTemplate template in crate.RewardTemplates)
			{
				// Each template lists one tier fewer than the crate's NumberRewards; for example,
				// 4 rewards need 3 tiers, each of which must resolve in the random items set.
				Assert.Equal(crate.NumberRewards - 1, template.ItemTiers.Count);
				foreach (string tier in template.ItemTiers)
				{
					Assert.NotNull(rewards.GetRewardInstance(crate.RandomItemsRewardSetID, tier, 1, 0, 0));
				}
			}
		}
		// Starts at chapter 1, so chapter 0 with the prologue is skipped; every other story
		// mission must offer some currency.
		for (int i = 1; i < game.GetNumChapters(); i++)
		{
			for (int j = 0; j < game.GetChapter(i).GetNumLevels(); j++)
			{
				Assert.True(game.GetLevel(game.GetChapter(i).GetLevelIndex(j)).GetChallenge("Story").GetAvailableCurrencyReward() > 0);
			}
		}
	}

	[Fact]
	public void EveryWeaponAndNamedItemThatTheDataNamesCanBeMade()
	{
		GameData game = GameStart.NewGame();
		ItemGenerator generator = game.GetItemGenerator();

		for (int i = 0; i < (int)ItemSubType.Count; i++)
		{
			WargearItemDef def = WargearDatabase.GetInstance().GetItemDef((ItemSubType)i);
			// Each weapon or shield subtype must be offered by the generator for its slot.
			if (InventoryItem.SlotIsWeapon(def.slot) || def.slot == ItemSlot.Shield)
			{
				Assert.Contains((ItemSubType)i, generator.GetWeaponSubtypes(def.slot));
			}
		}
		foreach (RewardSet set in game.GetRewardSystem().GetAllRewardSets().Values)
		{
			foreach (RewardDef def in set.GetAllRewardDef())
			{
				// Only item rewards carry an ID to check; other kinds give an empty string and
				// pass.
				string id = def is RewardDefItem ? def.GetID() : string.Empty;
				Assert.True(id == string.Empty || generator.DoesWeaponTemplateExist(id) || generator.DoesNamedItemExist(id), id);
			}
		}
		// Items inside IAP packs must all be named items.
		foreach (FB_IAPItem pack in game.IAPCollection.GetCurrentIAPList())
		{
			foreach (FB_IAPItem.IAPInventoryItem item in pack.Items)
			{
				Assert.True(generator.DoesNamedItemExist(item.ID), item.ID);
			}
		}
	}
}
