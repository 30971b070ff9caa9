using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

/// <summary>
/// The front end's screens and their parts (issue 9), driven as the game drives them: every front
/// end screen that ScreenGroups registers, entered by name in the front end that the start's scene
/// table builds; the daily reward dialog that DailyRewards opens over Home; the wargear item
/// comparison; and the knight's name entry.
/// </summary>
[Collection("Engine")]
public class FrontEndTests : IDisposable
{
	private const string k_groupScene = "UIScreenGroup_FrontEndTest";

	public FrontEndTests()
	{
		GameStart.FreshSave("frontend-tests");
		// Dialogs queued by an earlier test (their objects now gone) would hold up the ones here.
		((System.Collections.IList)typeof(PTUIDialogManager).GetField("s_queue", BindingFlags.Static | BindingFlags.NonPublic).GetValue(null)).Clear();
	}

	public void Dispose()
	{
		GameStart.Restart();
	}

	private static T AddChild<T>(Transform parent, string name) where T : Component
	{
		GameObject go = new GameObject(name);
		go.transform.SetParent(parent, false);
		return go.AddComponent<T>();
	}

	private static T LoadSceneWith<T>() where T : Component
	{
		SceneManager.RegisterScene(k_groupScene, typeof(T));
		EngineLoop.LoadFirstScene(k_groupScene);
		return UnityEngine.Object.FindObjectOfType<T>();
	}

	private static void SetField(object target, Type owner, string field, object value)
	{
		owner.GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(target, value);
	}

	private static T GetField<T>(object target, string field)
	{
		return (T)target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(target);
	}

	/// <summary>
	/// The screen names that ScreenGroups registers for the front end: every group but the
	/// in-game ones (on the Menus layer only).
	/// </summary>
	private static List<string> GetRegisteredFrontEndScreens()
	{
		PTUIScreenManager.CreateInstanceIfRequired();
		List<string> screens = new List<string>();
		FieldInfo groupsField = typeof(PTUIScreenManager).GetField("s_ScreenGroups", BindingFlags.Static | BindingFlags.NonPublic);
		foreach (object group in (System.Collections.IEnumerable)groupsField.GetValue(null))
		{
			string[] names = (string[])group.GetType().GetField("astrScreens").GetValue(group);
			int usage = (int)group.GetType().GetField("iUsageFlags").GetValue(group);
			if (names != null && usage != PTUIScreenManager.UIScreenLayers.Menus)
			{
				screens.AddRange(names);
			}
		}
		return screens;
	}

	/// <summary>
	/// The screens that show what the game's server sent (an event, another knight's profile): offline, as here,
	/// the player has none and no way leads there.
	/// </summary>
	private static readonly string[] s_serverFedScreens = { "EventDetails", "EventRewards", "Multiplayer_SelectOpponent", "KnightProfile" };

	[Fact]
	public void EveryFrontEndScreenEntersByNameFilledFromThePlayersData()
	{
		// A player past the prologue, with a named knight.
		GameData game = GameStart.NewGame();
		game.GetLevelByID("FD01").GetChallenge("Story").UpdateHighScore(1, 1);
		game.GetPlayerData().SetDoneNameEntry();
		game.GetPlayerData().SetKnightName("Sir Gareth");
		List<string> errors = GameStart.LoggedErrors();
		PTUIScreenManager manager = GameStart.FrontEnd();

		List<string> screens = GetRegisteredFrontEndScreens();
		Assert.Contains("Wargear", screens);
		foreach (string screenName in screens)
		{
			if (Array.IndexOf(s_serverFedScreens, screenName) >= 0)
			{
				continue;
			}
			// Mission details open on the mission chosen on the campaign map, the crate screen on a crate won.
			if (screenName == "MissionDetails")
			{
				UIScreen_CampaignMap.GetInstance().GetComponentInChildren<UICampaignMissionButton>().SelectThisMission();
			}
			else if (screenName == "OpenSalvage")
			{
				InventoryItem helm = new InventoryItem(ItemSlot.Helm, ItemQuality.Common, 1);
				helm.SetSubType(ItemSubType.Helm);
				game.GetInventory().AddGeneratedItemAsCrate(helm, ItemCrateType.Armor);
				Assert.True(UIScreen_OpenSalvage.GetInstance().EnterSalvageScreen());
			}
			else
			{
				// The supply drops open from the shop once the first crate is unlocked, two missions on.
				if (screenName == "SupplyDrops")
				{
					game.GetLevelByID("RS01").GetChallenge("Story").UpdateHighScore(1, 1);
					game.GetLevelByID("RS02").GetChallenge("Story").UpdateHighScore(1, 1);
					Assert.True(SupplyDrop.IsSupplyDropAvailable());
				}
				PTUIScreenManager.ActivateScreen(screenName);
			}
			Assert.True(EngineLoop.RunUntil(() => manager.GetCurrentScreen() != null && manager.GetCurrentScreen().GetName() == screenName, 300),
				screenName + " did not become the current screen");
			// A screen with nothing to show (no event, sale, deal or store offer offline) goes back where it came from.
			Assert.True(EngineLoop.RunUntil(() => manager.GetCurrentScreen().GetState() == PTUIScreenState.Active, 300), screenName + " did not settle");
			Assert.True(errors.Count == 0, screenName + ": " + string.Join("; ", errors));

			if (screenName == "ViewKnight")
			{
				KnightProfileBasicInfo info = manager.GetCurrentScreen().GetComponentInChildren<KnightProfileBasicInfo>();
				Assert.Equal("Sir Gareth", GetField<DrateLinMeshPro>(info, "m_knightName").text);
				Assert.Equal(game.GetPlayerData().GetCurrentLevel().ToString(), GetField<DrateLinMeshPro>(info, "m_level").text);
			}
		}
	}

	[Fact]
	public void DailyRewardsDialogShowsTodaysRewardOnHome()
	{
		GameData game = GameStart.NewGame();
		// Daily rewards open with the campaign's second mission.
		game.GetLevelByID("FD01").GetChallenge("Story").UpdateHighScore(1, 1);
		game.GetLevelByID("RS01").GetChallenge("Story").UpdateHighScore(1, 1);
		GameDataUnlocking.UpdateChapterAndLevelUnlocking();
		Assert.True(game.IsFeatureUnlocked(GameData.FeatureAccess.DailyRewards));
		// Yesterday's reward was taken; the next query is due.
		game.GetPlayerData().DR_SetLastRewardIndex_Reg(1);

		UIDialog_DailyRewards dialog = null;
		DailyRewards dailyRewards = null;
		SceneManager.RegisterScene(k_groupScene, () =>
		{
			GameObject root = new GameObject(k_groupScene);
			root.AddComponent<PTUIScreenGroup>();
			AddChild<PTUIScreen>(root.transform, "Home").ScreenName = "Home";
			dialog = AddChild<UIDialog_DailyRewards>(root.transform, "UIDialog_DailyRewards");
			dialog.gameObject.SetActive(false);

			dailyRewards = new GameObject("DailyRewards").AddComponent<DailyRewards>();
			List<PTDailyRewardsList.DailyRewardInfo> days = new List<PTDailyRewardsList.DailyRewardInfo>
			{
				new PTDailyRewardsList.DailyRewardInfo() { RewardID = "Free_Valor_Medals" },
				new PTDailyRewardsList.DailyRewardInfo() { RewardID = "Patrol_Reward" },
			};
			SetField(dailyRewards, typeof(PTDailyRewardsManager), "m_starterWeekRewardsList", new PTDailyRewardsList(days));
		});
		EngineLoop.LoadFirstScene(k_groupScene);
		PTUIScreenManager.ActivateScreen("Home", PTUIScreenActivate.SkipFadeIn);
		Assert.True(EngineLoop.RunUntil(() => PTUIScreenManager.GetInstance().GetCurrentScreen()?.GetState() == PTUIScreenState.Active, 30));

		dailyRewards.OnHitTriggerPoint();
		Assert.True(EngineLoop.RunUntil(() => PTUIDialogManager.GetActiveDialog() == dialog, 30));

		Assert.True(dialog.IsPopulated);
		Assert.Equal("2", GetField<DrateLinMeshPro>(dialog, "m_dayText").text);
		UIRewardView todaysReward = GetField<UIRewardView>(dialog, "m_todaysReward");
		Assert.True(todaysReward.gameObject.activeSelf);
		Assert.True(todaysReward.m_currencyGroup.activeSelf);
		// Day 2's reward: the patrol reward's 150 ore.
		Assert.Contains("150", todaysReward.m_currencyText.text);
		Assert.True(GetField<PTUIScreenButton>(dialog, "m_claimButton").interactable);
	}

	[Fact]
	public void ItemComparisonGivesTheStatDifferences()
	{
		GameStart.NewGame();
		ItemComparison comparison = LoadSceneWith<ItemComparison>();
		InventoryItem selected = new InventoryItem(ItemSlot.Helm, ItemQuality.Common, 3);
		selected.SetSubType(ItemSubType.Helm);
		selected.GetStats().m_fStrength = 15;
		selected.GetStats().m_fToughness = 4;
		InventoryItem equipped = new InventoryItem(ItemSlot.Helm, ItemQuality.Common, 3);
		equipped.SetSubType(ItemSubType.Helm);
		equipped.GetStats().m_fStrength = 10;
		equipped.GetStats().m_fToughness = 7;

		comparison.Compare(selected, equipped);

		// Type, gear score and quality, then the stats either item has.
		string[] differences = comparison.m_differences.text.Split('\n');
		Assert.Equal(5, differences.Length);
		Assert.Equal(new[] { "", "", "" }, new[] { differences[0], differences[1], differences[2] });
		Assert.EndsWith("+5</color>", differences[3]);
		Assert.EndsWith("-3</color>", differences[4]);
		Assert.NotEqual(differences[3].Substring(0, differences[3].IndexOf('>')), differences[4].Substring(0, differences[4].IndexOf('>')));
	}

	[Fact]
	public void NameEntryRefusesABlankNameAndKeepsAGoodOne()
	{
		GameDataPlayer player = GameStart.NewGame().GetPlayerData();
		KnightNameInput nameInput = LoadSceneWith<KnightNameInput>();
		string defaultName = player.GetKnightName();

		Assert.False(nameInput.SubmitName("   "));
		Assert.Equal(defaultName, player.GetKnightName());
		Assert.True(GetField<GameObject>(nameInput, "m_blankNameMessage").activeSelf);

		Assert.True(nameInput.SubmitName("  Sir Gareth "));
		Assert.Equal("Sir Gareth", player.GetKnightName());
		Assert.Equal("Sir Gareth", GetField<DrateLinMeshPro>(nameInput, "m_nameText").text);
		Assert.False(GetField<GameObject>(nameInput, "m_blankNameMessage").activeSelf);
	}
}
