using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using GameSparks.Api.Responses;
using GameSparks.Core;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

/// <summary>
/// The front end's screens and their parts, driven as the game drives them: every front
/// end screen that ScreenGroups registers, entered by name in the front end that the start's scene
/// table builds (those that show what the game's server sent, on its answers); the daily reward that DailyRewards offers over Home, claimed
/// a day after another, and a claim that fails leaves the day to claim; each VIP benefit's details; the wargear item comparison; and the knight's name entry.
/// </summary>
[Collection("Engine")]
public class FrontEndTests : IDisposable
{
	private const string k_groupScene = "UIScreenGroup_FrontEndTest";

	public FrontEndTests()
	{
		GameStart.FreshSave("frontend-tests");
	}

	public void Dispose()
	{
		GameStart.Restart();
	}

	private static T LoadSceneWith<T>() where T : Component
	{
		SceneManager.RegisterScene(k_groupScene, typeof(T));
		EngineLoop.LoadFirstScene(k_groupScene);
		return UnityEngine.Object.FindObjectOfType<T>();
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
	/// What the game's server sent while the device was online (tests/Data/ServerAnswers.json, each answer under the event
	/// key of the request it answers): the events on now, three multiplayer opponents and another knight's profile, each
	/// handed to the GameSparks handler of its request as the server's reply is.
	/// </summary>
	internal static void ReceiveServerAnswers(GameData game)
	{
		Dictionary<string, object> answers = ServerAnswers();
		foreach (Dictionary<string, object> opponent in (List<object>)ScriptData(answers, "GetMultiplayerOpponentList")["OpponentList"])
		{
			opponent["knightState"] = RivalKnight(game, "Sir " + opponent["playerID"], Convert.ToInt32(opponent["KnightLevel"]));
		}
		ScriptData(answers, "RequestKnightProfile")["knightState"] = RivalKnight(game, "Sir Kay", 4);

		// The game's session with its server, which the server's settings turned on (now offline: nothing more comes).
		GSManager.Init(null, null, null, null, null, null);
		Answer("OnGetAllPeriodicChallenges", "m_onAllAvailablePeriodicChallengesReceived", answers["GetAllPeriodicChallenges"],
			Delegate.CreateDelegate(typeof(Action<List<GSData>>), game.GetPeriodicChallengeCollection(), "OnAllAvailablePeriodicChallengesReceived"));
		Answer("OnMultiplayerOppenentListReceived", "m_onMultiplayerOpponentListReceived", answers["GetMultiplayerOpponentList"],
			Delegate.CreateDelegate(typeof(Action<List<MultiplayerOpponentData>>), game.GetMultiplayerData(), "OnOpponentListReceived"));
		// The screen that asked for the profile hands it on to the profile screen.
		Answer("OnKnightProfileReceived", "m_onProfileRecievedCallback", answers["RequestKnightProfile"], (Action<KnightProfile>)UIScreen_KnightProfile.SetKnightProfile);
	}

	/// <summary>The server's answers (tests/Data/ServerAnswers.json), by the event key of the request each answers.</summary>
	internal static Dictionary<string, object> ServerAnswers([CallerFilePath] string here = null)
	{
		return (Dictionary<string, object>)DeltaDNA.MiniJSON.Json.Deserialize(File.ReadAllText(Path.Combine(Path.GetDirectoryName(here), "Data", "ServerAnswers.json")));
	}

	private static Dictionary<string, object> ScriptData(Dictionary<string, object> answers, string eventKey)
	{
		return (Dictionary<string, object>)((Dictionary<string, object>)answers[eventKey])["scriptData"];
	}

	/// <summary>A rival's knight as the rival's game sends it to the server: here the player's knight under another name.</summary>
	private static string RivalKnight(GameData game, string name, int level)
	{
		KnightState knight = new KnightState();
		knight.CopyFrom(game.GetMainKnightState());
		knight.KnightName = name;
		knight.Level = level;
		return knight.SerialiseAsBase64EncodedXML();
	}

	/// <summary>The server's answer to the request whose reply goes to this callback, given to the request's handler.</summary>
	internal static void Answer(string handler, string callbackField, object answer, Delegate callback)
	{
		GSManager gameSparks = GSManager.GetInstance();
		typeof(GSManager).GetField(callbackField, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(gameSparks, callback);
		LogEventResponse response = new LogEventResponse();
		typeof(GSTypedResponse).GetMethod("SetData", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(response, new object[] { new GSData((Dictionary<string, object>)answer) });
		typeof(GSManager).GetMethod(handler, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).Invoke(gameSparks, new object[] { response });
	}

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
		ReceiveServerAnswers(game);

		List<string> screens = GetRegisteredFrontEndScreens();
		Assert.Contains("Wargear", screens);
		foreach (string screenName in screens)
		{
			// An event's details open on the event pressed among those on now, mission details on the mission chosen on
			// the campaign map, the crate screen on a crate won.
			if (screenName == "EventDetails")
			{
				PTUIScreenManager.ActivateScreen("EventsOverview");
				Assert.True(EngineLoop.RunUntil(() => GameStart.IsActive("EventsOverview"), 300));
				GameStart.GetField<List<EventOverviewPanel>>(manager.GetCurrentScreen(), "m_eventPanels")[0].OnPressed();
			}
			else if (screenName == "MissionDetails")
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
			// The event's screens show the event the server sent (offline, as here, they then go back home at once).
			if (screenName == "EventDetails" || screenName == "EventRewards")
			{
				Assert.Equal("DAILY TRIAL", GameStart.GetField<DrateLinMeshPro>(manager.GetCurrentScreen(), screenName == "EventDetails" ? "m_eventTitle" : "m_title").text);
			}
			// A screen with nothing to show (no sale, deal or store offer offline) goes back where it came from.
			Assert.True(EngineLoop.RunUntil(() => manager.GetCurrentScreen().GetState() == PTUIScreenState.Active, 300), screenName + " did not settle");
			Assert.True(errors.Count == 0, screenName + ": " + string.Join("; ", errors));

			if (screenName == "ViewKnight")
			{
				KnightProfileBasicInfo info = manager.GetCurrentScreen().GetComponentInChildren<KnightProfileBasicInfo>();
				Assert.Equal("Sir Gareth", GameStart.GetField<DrateLinMeshPro>(info, "m_knightName").text);
				Assert.Equal(game.GetPlayerData().GetCurrentLevel().ToString(), GameStart.GetField<DrateLinMeshPro>(info, "m_level").text);
			}
			else if (screenName == "KnightProfile")
			{
				// Another knight's: the account's name, the knight's level and the record from the server.
				KnightProfileBasicInfo info = GameStart.GetField<KnightProfileBasicInfo>(manager.GetCurrentScreen(), "m_strangerInfo");
				Assert.Equal("Kay", GameStart.GetField<DrateLinMeshPro>(info, "m_knightName").text);
				Assert.Equal("4", GameStart.GetField<DrateLinMeshPro>(info, "m_level").text);
				KnightProfileStatsPanel stats = GameStart.GetField<KnightProfileStatsPanel>(manager.GetCurrentScreen(), "m_statsPanel");
				Assert.StartsWith("4 / 6\n", GameStart.GetField<DrateLinMeshPro>(stats, "m_recordValues").text);
			}
			else if (screenName == "Multiplayer_SelectOpponent")
			{
				// The opponents the server found, the most rank points to win first.
				MultiplayerOpponentDataView[] opponents = GameStart.GetField<MultiplayerOpponentDataView[]>(manager.GetCurrentScreen(), "m_opponentViews");
				Assert.Equal(new[] { "Sir Lamorak", "Sir Kay", "Sir Bors" }, opponents.Select(view => GameStart.GetField<DrateLinMeshPro>(view, "m_displayNameField").text));
			}
		}
	}

	[Fact]
	public void TodaysDailyRewardIsClaimedOnHomeAndADayLaterTheNext()
	{
		GameData game = NewDailyRewardsPlayer();
		GameDataPlayer player = game.GetPlayerData();
		List<string> errors = GameStart.LoggedErrors();
		GameStart.FrontEnd();

		// Day 1: valour medals; day 2: the patrol reward's 150 ore.
		GameObject crateScene = GameStart.GetField<GameObject>(UIScreen_OpenSalvage.GetInstance(), "m_crateSceneRoot");
		ClaimDailyReward("1", () => player.GetCurrency(ECurrencyType.ValourMedal) == 5 && crateScene.activeSelf);
		Assert.Equal(1, player.DR_GetLastRewardIndex_Reg());
		// The salvage screen, left for Home, put its 3D crate scene away.
		Assert.False(crateScene.activeSelf);
		// A day later the player comes back to Home.
		DailyRewards.GetInstance().DEV_AdditionalHours = 24;
		UIActions.GetInstance().GoToScreen("Quests");
		Assert.True(EngineLoop.RunUntil(() => GameStart.IsActive("Quests"), 300));
		PTUIScreenManager.GoBackToPreviousScreen(PTUIScreenActivate.Normal);
		ClaimDailyReward("2", () => player.GetCurrency(ECurrencyType.Soft) == 150);
		Assert.Equal(2, player.DR_GetLastRewardIndex_Reg());
		Assert.True(errors.Count == 0, string.Join("; ", errors));
	}

	[Fact]
	public void ADailyRewardClaimThatFailsLeavesTheDayToClaim()
	{
		GameData game = NewDailyRewardsPlayer();
		GameDataPlayer player = game.GetPlayerData();
		GameStart.FrontEnd();

		// Day 1 is offered; the claim call answers with a failure.
		Assert.True(EngineLoop.RunUntil(() => GameStart.IsActive("Home") && PTUIDialogManager.GetActiveDialog() is UIDialog_DailyRewards, 300));
		typeof(PTDailyRewardsManager).GetField("DEV_ServerSuccessOfflineRewards", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(DailyRewards.GetInstance(), false);
		GameStart.Click(PTUIDialogManager.GetActiveDialog(), "ClaimButton");
		Assert.True(EngineLoop.RunUntil(() => !GameStart.GetField<bool>(DailyRewards.GetInstance(), "m_waitingForClaimResponse"), 300));

		// No reward was given, so the day is not counted as claimed.
		Assert.Equal(0, player.GetCurrency(ECurrencyType.ValourMedal));
		Assert.Equal(-1, player.DR_GetLastRewardIndex_Reg());
	}

	/// <summary>A new game past the campaign's second mission, with which daily rewards open.</summary>
	private static GameData NewDailyRewardsPlayer()
	{
		GameData game = GameStart.NewGame();
		game.GetLevelByID("FD01").GetChallenge("Story").UpdateHighScore(1, 1);
		game.GetLevelByID("RS01").GetChallenge("Story").UpdateHighScore(1, 1);
		GameDataUnlocking.UpdateChapterAndLevelUnlocking();
		game.GetPlayerData().SetDoneNameEntry();
		return game;
	}

	/// <summary>The daily reward dialog that DailyRewards opens over Home, claimed, its reward opened on the salvage screen and back Home.</summary>
	private static void ClaimDailyReward(string day, Func<bool> rewarded)
	{
		Assert.True(EngineLoop.RunUntil(() => GameStart.IsActive("Home") && PTUIDialogManager.GetActiveDialog() is UIDialog_DailyRewards, 300));
		UIDialog_DailyRewards dialog = (UIDialog_DailyRewards)PTUIDialogManager.GetActiveDialog();
		Assert.Equal(day, GameStart.GetField<DrateLinMeshPro>(dialog, "m_dayText").text);
		Assert.True(GameStart.GetField<UIRewardView>(dialog, "m_todaysReward").gameObject.activeSelf);
		GameStart.Click(dialog, "ClaimButton");
		Assert.True(EngineLoop.RunUntil(() => GameStart.IsActive("OpenSalvage") && !PTUIDialogManager.IsDialogActiveOrQueued(), 600));
		Assert.True(rewarded());
		UIScreen_OpenSalvage.GetInstance().ContinueButtonPressed();
		Assert.True(EngineLoop.RunUntil(() => GameStart.IsActive("Home"), 300));
	}

	/// <summary>The front end of the start's scene table for the game in memory, gone from Home to the screen as its button goes.</summary>
	private static T GoFromHome<T>(string screenName) where T : PTUIScreen
	{
		GameStart.FrontEnd();
		UIActions.GetInstance().GoToScreen(screenName);
		Assert.True(EngineLoop.RunUntil(() => GameStart.IsActive(screenName), 300));
		return (T)PTUIScreenManager.GetInstance().GetCurrentScreen();
	}

	[Fact]
	public void EachVIPBenefitsDetailsAreShownFromTheVIPScreen()
	{
		GameData game = GameStart.NewGame();
		game.GetPlayerData().SetDoneNameEntry();
		List<string> errors = GameStart.LoggedErrors();
		UIScreen_VIP vip = GoFromHome<UIScreen_VIP>("VIP");

		// The six benefits of the VIP screen's lists: loot, currency, repair, crafting, patrols, special.
		for (int benefit = 0; benefit < 6; benefit++)
		{
			vip.ShowBenefitDetailsDialog(benefit);
			Assert.True(EngineLoop.RunUntil(() => PTUIDialogManager.GetActiveDialog() is UIDialog_VIPBenefit, 60));
			UIDialog_VIPBenefit dialog = (UIDialog_VIPBenefit)PTUIDialogManager.GetActiveDialog();
			string details = GameStart.GetField<DrateLinMeshPro>(dialog, "m_descriptionText").text;
			Assert.Equal(GameText.Get("STR_VIP_BENEFIT_DESC_" + (benefit + 1)), details);
			Assert.NotEqual("[MISSING!]", details);
			Assert.Same(GameStart.GetField<Sprite[]>(dialog, "m_sprites")[benefit], GameStart.GetField<UnityEngine.UI.Image>(dialog, "m_icon").sprite);
			GameStart.Click(dialog, "CloseButton");
			Assert.True(EngineLoop.RunUntil(() => !PTUIDialogManager.IsDialogActiveOrQueued(), 60));
		}
		Assert.True(errors.Count == 0, string.Join("; ", errors));
	}

	[Fact]
	public void TheShopPageListsItsCategoriesAndLeadsToAPackPage()
	{
		GameData game = GameStart.NewGame();
		game.GetPlayerData().SetDoneNameEntry();
		List<string> errors = GameStart.LoggedErrors();
		UIScreen_Shop shop = GoFromHome<UIScreen_Shop>(PTUIScreenManager.SHOP_SCREEN_ID);

		// The supply drops (not yet open) and five kinds of pack. Offline the store lists no products, so only the packs
		// bought with gold, the boosts, are on sale.
		UIShopCategory[] categories = shop.GetComponentsInChildren<UIShopCategory>();
		Assert.Equal(6, categories.Length);
		Assert.True(categories[0].IsSupplyDrops);
		UIShopCategory boosts = Assert.Single(categories, category => category.CategoryIsActive);
		Assert.Equal(FB_IAPItem.IAPType.Boost, boosts.CompoundItemFilter);

		boosts.GetComponent<PTUIScreenButton>().onClick.Invoke();
		Assert.True(EngineLoop.RunUntil(() => GameStart.IsActive(PTUIScreenManager.SHOP_DETAILS_SCREEN_ID), 300));
		UIShopPanel[] packs = PTUIScreenManager.GetInstance().GetCurrentScreen().GetComponentsInChildren<UIShopPanel>();
		List<FB_IAPItem> onSale = game.IAPCollection.GetCurrentAvailableIAPList(FB_IAPItem.IAPType.Boost);
		Assert.Equal(10, packs.Length);
		Assert.Equal(onSale.Select(pack => GameText.Get(pack.PackName)), packs.Select(pack => GameStart.GetField<DrateLinMeshPro>(pack, "m_nameText").text));
		Assert.True(errors.Count == 0, string.Join("; ", errors));
	}

	[Fact]
	public void AnOfferedDealIsShownOnTheDealScreenWithALastChanceOnLeaving()
	{
		GameStart.NewGame().GetPlayerData().SetDoneNameEntry();
		List<string> errors = GameStart.LoggedErrors();
		// The shop's deal offered a last time, as the game offers a deal whose time is up.
		UIScreen_Deal.SetLastChanceDeal((FB_IAPItem)PTIAPs.GetInstance().GetItem("pack_deal_vigil"));
		UIScreen_Deal screen = GoFromHome<UIScreen_Deal>("Deal");
		Assert.Equal("Last chance to buy", GameStart.GetField<DrateLinMeshPro>(screen, "m_title").text);
		Assert.Equal(GameText.GetCurrencyString(ECurrencyType.Hard, 100), GameStart.GetField<DrateLinMeshPro>(screen, "m_currency").text);
		Assert.Equal("1 <#a56cff>MASTERWORK </color>ITEM", GameStart.GetField<DrateLinMeshPro>(screen, "m_itemsCount").text);
		Assert.Single(GameStart.GetField<GameObject[]>(screen, "m_itemIcons"));

		screen.ExitDealScreen();
		Assert.True(EngineLoop.RunUntil(() => PTUIDialogManager.GetActiveDialog() is UIDialog_LastChanceDeal, 60));
		// The pack's helm, drawn on a copy of the item template (offline the store gives no title or price).
		Assert.Single(GameStart.GetField<GameObject[]>(PTUIDialogManager.GetActiveDialog(), "m_itemIcons"));
		Assert.True(errors.Count == 0, string.Join("; ", errors));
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
		Assert.True(GameStart.GetField<GameObject>(nameInput, "m_blankNameMessage").activeSelf);

		Assert.True(nameInput.SubmitName("  Sir Gareth "));
		Assert.Equal("Sir Gareth", player.GetKnightName());
		Assert.Equal("Sir Gareth", GameStart.GetField<DrateLinMeshPro>(nameInput, "m_nameText").text);
		Assert.False(GameStart.GetField<GameObject>(nameInput, "m_blankNameMessage").activeSelf);
	}
}
