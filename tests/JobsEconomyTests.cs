using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

/// <summary>
/// Three jobs of the economy, each from the screen handler that starts it down to the player's
/// data: forging an item on the forge screen and collecting it, buying a supply drop crate and
/// opening it on the salvage screen, and buying a pack priced in ore from the consumables shop.
/// The forge and the supply drop run in the front end of the start's scene table, with the art
/// that their code needs from the scenes (LoadJobArt).
/// </summary>
[Collection("Engine")]
public class JobsEconomyTests : IDisposable
{
	private const string k_shopScene = "UIScreenGroup_JobsEconomyShop";
	private const string k_artScene = "JobsEconomyArt";

	/// <summary>
	/// Errors and exceptions the game logged (an exception in an Update is logged, not thrown).
	/// </summary>
	private readonly List<string> m_errors = new List<string>();

	public JobsEconomyTests()
	{
		EngineLoop.Reset();
		Application.logMessageReceived += (message, stackTrace, type) =>
		{
			if (type == LogType.Exception || type == LogType.Error)
			{
				m_errors.Add(message);
			}
		};
		Application.SetPersistentDataPath(Path.Combine(Path.GetTempPath(), "jobs-economy-tests-" + Guid.NewGuid().ToString("N")));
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
		PTUIScreenManager.UnloadScreenGroups(0);
		EngineLoop.Reset();
	}

	private static GameData StartNewGame()
	{
		if (GameData.IsInitialised())
		{
			GameData.GetInstance().ResetToDefaults();
		}
		return GameData.GetInstance();
	}

	private static T AddChild<T>(Transform parent, string name) where T : Component
	{
		GameObject go = new GameObject(name);
		go.transform.SetParent(parent, false);
		return go.AddComponent<T>();
	}

	private static void SetField(object target, string name, object value)
	{
		for (Type t = target.GetType(); ; t = t.BaseType)
		{
			FieldInfo field = t.GetField(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly);
			if (field != null)
			{
				field.SetValue(target, value);
				return;
			}
		}
	}

	private static T GetField<T>(object target, string name)
	{
		for (Type t = target.GetType(); ; t = t.BaseType)
		{
			FieldInfo field = t.GetField(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly);
			if (field != null)
			{
				return (T)field.GetValue(target);
			}
		}
	}

	private static InventoryItem NewHelm()
	{
		InventoryItem helm = new InventoryItem(ItemSlot.Helm, ItemQuality.Common, 1);
		helm.SetSubType(ItemSubType.Helm);
		return helm;
	}

	/// <summary>
	/// A named knight's front end, at Home, from the start's scene table; in its section C group
	/// the screen named "SupplyDrops" is UIScreen_SupplyDrop, whose handlers sell the crates.
	/// </summary>
	private static PTUIScreenManager LoadFrontEnd(GameData game)
	{
		game.GetPlayerData().SetDoneNameEntry();
		game.GetPlayerData().SetKnightName("Sir Test");
		Scenes.Register();
		SceneManager.RegisterScene("UIScreenGroup_FE_SectionC", () =>
		{
			GameObject root = new GameObject("UIScreenGroup_FE_SectionC");
			root.AddComponent<PTUIScreenGroup>();
			UIScreen_SupplyDrop supplyDrops = AddChild<UIScreen_SupplyDrop>(root.transform, "SupplyDrops");
			supplyDrops.ScreenName = "SupplyDrops";
			supplyDrops.gameObject.AddComponent<PTUIIndexBasedSpriteToggler>();
			GameObject toolTips = AddChild<PTTweenAlpha>(supplyDrops.transform, "InterventionToolTips").gameObject;
			toolTips.SetActive(false);
			SetField(supplyDrops, "m_interventionToolTips", toolTips);
		});
		EngineLoop.LoadFirstScene(Global.SCENE_FRONT_END);
		PTUIScreenManager manager = PTUIScreenManager.GetInstance();
		Assert.True(EngineLoop.RunUntil(() => IsActive(manager, "Home"), 300));
		LoadJobArt();
		return manager;
	}

	private static bool IsActive(PTUIScreenManager manager, string screenName)
	{
		PTUIScreen screen = manager.GetCurrentScreen();
		return screen != null && screen.GetName() == screenName && screen.GetState() == PTUIScreenState.Active;
	}

	/// <summary>
	/// The art of the front end's scenes that these jobs' code reads: the haptics; the salvage
	/// screen's crate; the supply drop's four crates with their doors and its camera rig; the item
	/// lists' entries (an image on their buttons, the template among them); the forge pipeline's
	/// six slots, which come with the forge's group when it loads.
	/// </summary>
	private static void LoadJobArt()
	{
		UIScreen_OpenSalvage salvage = UIScreen_OpenSalvage.GetInstance();
		SupplyDrop drop = FrontEnd.GetInstance().GetSupplyDrops();
		SceneManager.RegisterScene(k_artScene, () =>
		{
			new GameObject("Haptics").AddComponent<Haptics>();
			SetField(salvage, "m_cratePrefab", AddChild<AnimatedCrate>(salvage.transform, "CratePrefab").gameObject);
			SupplyDropCrate[] crates = new SupplyDropCrate[4];
			for (int i = 0; i < crates.Length; i++)
			{
				crates[i] = AddChild<SupplyDropCrate>(drop.transform, "Crate" + i);
				foreach (string part in new[] { "m_doorUpper", "m_doorLower", "m_crate", "m_glow" })
				{
					SetField(crates[i], part, AddChild<Animation>(crates[i].transform, part).gameObject);
				}
			}
			SetField(drop, "m_crates", crates);
			SetField(drop, "m_cameraAnimObj", AddChild<Animation>(AddChild<Transform>(drop.transform, "CameraRig"), "CameraAnim").gameObject);
		});
		SceneManager.LoadScene(k_artScene, LoadSceneMode.Additive);
		EngineLoop.Step();
		WireItemLists(salvage);

		SceneManager.sceneLoaded += (scene, mode) =>
		{
			if (scene.name != "UIScreenGroup_Crafting")
			{
				return;
			}
			UIScreen_Crafting crafting = (UIScreen_Crafting)PTUIScreenManager.GetInstance().FindScreenByName("Crafting");
			WireItemLists(crafting);
			Crafting_UnlockedPipeline pipeline = GetField<Crafting_UnlockedPipeline>(crafting, "m_unlockedPipeline");
			CraftingSlot[] slots = new CraftingSlot[GameDataCraftingPipeline.NumSlots];
			SceneManager.RegisterScene(k_artScene, () =>
			{
				for (int i = 0; i < slots.Length; i++)
				{
					slots[i] = AddChild<CraftingSlot>(GetField<GameObject>(pipeline, "m_slotsParent").transform, "Slot" + i);
					slots[i].gameObject.AddComponent<PTUIScreenButton>();
					SetField(slots[i], "m_slotIndex", i);
					SetField(slots[i], "m_parentScreen", crafting);
				}
			});
			SceneManager.LoadScene(k_artScene, LoadSceneMode.Additive);
			SetField(pipeline, "m_slots", slots);
		};
	}

	/// <summary>
	/// An item list's entry template is the first of its entries, under the list's parent.
	/// </summary>
	private static void WireItemLists(Component screen)
	{
		foreach (InventoryItemListEntry entry in screen.GetComponentsInChildren<InventoryItemListEntry>(true))
		{
			entry.MainButton.targetGraphic = entry.MainButton.gameObject.AddComponent<UnityEngine.UI.Image>();
		}
		foreach (InventoryItemList list in screen.GetComponentsInChildren<InventoryItemList>(true))
		{
			GetField<InventoryItemListEntry>(list, "m_itemListEntryTemplate").transform.SetParent(GetField<GameObject>(list, "m_itemListParent").transform, false);
		}
	}

	private static bool SalvageDone(PTUIScreenManager manager)
	{
		UIScreen_OpenSalvage salvage = UIScreen_OpenSalvage.GetInstance();
		return IsActive(manager, "OpenSalvage") && GetField<PTUIScreenButton>(salvage, "m_continueButton").IsInteractable();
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
	/// Opens the supply drops screen with the first crate (bought with ore) unlocked.
	/// </summary>
	private static UIScreen_SupplyDrop EnterSupplyDrops(GameData game, PTUIScreenManager manager)
	{
		foreach (string level in new[] { "FD01", "RS01", "RS02", "RS03" })
		{
			game.GetLevelByID(level).GetChallenge("Story").UpdateHighScore(1000, 1);
		}
		PTUIScreenManager.ActivateScreen("SupplyDrops");
		Assert.True(EngineLoop.RunUntil(() => IsActive(manager, "SupplyDrops"), 120));
		EngineLoop.Run(2);
		return (UIScreen_SupplyDrop)manager.GetCurrentScreen();
	}

	[Fact]
	public void ForgedItemIsCollectedIntoTheInventoryWithItsOreAndIngredientsTaken()
	{
		GameData game = StartNewGame();
		PTUIScreenManager manager = LoadFrontEnd(game);
		GameDataPlayer player = game.GetPlayerData();
		player.AddCurrency(5000, ECurrencyType.Soft);
		InventoryItem[] ingredients = { NewHelm(), NewHelm() };
		game.GetInventory().AddItem(ingredients[0]);
		game.GetInventory().AddItem(ingredients[1]);

		UIScreen_Crafting.SetEntryMode(CraftingScreenMode.Normal);
		UIActions.GetInstance().GoToScreen("Crafting");
		Assert.True(EngineLoop.RunUntil(() => IsActive(manager, "Crafting"), 120));
		UIScreen_Crafting crafting = UIScreen_Crafting.GetInstance();
		Crafting_UnlockedPipeline pipeline = GetField<Crafting_UnlockedPipeline>(crafting, "m_unlockedPipeline");
		crafting.GoToPipeline(0, ItemSubType.Helm);
		// Each helm is dragged from the forge's item list into the pipeline.
		foreach (InventoryItem ingredient in ingredients)
		{
			crafting.PutItemIntoCraftingSlot(Array.Find(crafting.GetComponentsInChildren<InventoryItemListEntry>(), entry => entry.GetItem() == ingredient));
		}
		int cost = GetField<CraftingRecipe.Parameters>(pipeline, "m_craftingParameters").m_softCost;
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
		Assert.True(EngineLoop.RunUntil(() => SalvageDone(manager), 600));
		UIScreen_OpenSalvage.GetInstance().ContinueButtonPressed();
		Assert.True(EngineLoop.RunUntil(() => IsActive(manager, "Crafting"), 120));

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
		GameData game = StartNewGame();
		PTUIScreenManager manager = LoadFrontEnd(game);
		UIScreen_SupplyDrop screen = EnterSupplyDrops(game, manager);
		PremiumCrate crate = SupplyDrop.GetAvailableCrates()[0];
		Assert.Equal(ECurrencyType.Soft, crate.CurrencyType);
		int rewards = CountCrateRewards(game);
		game.GetPlayerData().AddCurrency(crate.PremiumPacks[0].Cost, ECurrencyType.Soft);

		screen.BuyPackX1();
		Assert.True(EngineLoop.RunUntil(() => SalvageDone(manager), 600));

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
		GameData game = StartNewGame();
		PTUIScreenManager manager = LoadFrontEnd(game);
		UIScreen_SupplyDrop screen = EnterSupplyDrops(game, manager);
		PremiumCrate crate = SupplyDrop.GetAvailableCrates()[0];
		int rewards = CountCrateRewards(game);
		game.GetPlayerData().AddCurrency(crate.PremiumPacks[1].Cost, ECurrencyType.Soft);

		screen.BuyPackX3();
		for (int left = 2; left >= 0; left--)
		{
			Assert.True(EngineLoop.RunUntil(() => SalvageDone(manager), 600));
			Assert.Equal(left, FrontEnd.GetInstance().GetSupplyDrops().GetCratesToCollect());
			UIScreen_OpenSalvage.GetInstance().ContinueButtonPressed();
			EngineLoop.Run(2);
		}
		Assert.True(EngineLoop.RunUntil(() => IsActive(manager, "SupplyDrops"), 120));

		Assert.Equal(rewards + 3 * crate.NumberRewards, CountCrateRewards(game));
		Assert.Empty(m_errors);
	}

	[Fact]
	public void CrateRewardIsGrantedOnceHoweverOftenItIsAwardedAndOpened()
	{
		GameData game = StartNewGame();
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
	/// A mission's failure screen with the revive shop it opens, the spend and purchase flows'
	/// dialogs, and Global, which runs the store each frame, with the audio it plays.
	/// </summary>
	private static UIScreen_FailureScreen LoadReviveShop()
	{
		UIScreen_FailureScreen failureScreen = null;
		SceneManager.RegisterScene(k_shopScene, () =>
		{
			Global global = new GameObject("Global").AddComponent<Global>();
			global.m_ScreenFades = AddChild<ScreenFades>(global.transform, "ScreenFades");
			global.m_ScreenFades.m_StandardFadeQuad = AddQuad(global.m_ScreenFades.transform);
			global.m_ScreenFades.m_FE3DFadeQuad = AddQuad(global.m_ScreenFades.transform);
			AddChild<PTAudio>(global.transform, "PTAudio");

			Transform root = new GameObject(k_shopScene).AddComponent<PTUIScreenGroup>().transform;
			failureScreen = AddChild<UIScreen_FailureScreen>(root, "FailureScreen");
			failureScreen.ScreenName = "FailureScreen";
			PTUIDefaultDialog dialog = AddChild<PTUIDefaultDialog>(root, "UIDialog_Default");
			foreach (string text in new[] { "m_title", "m_message", "m_buttonAText", "m_buttonBText", "m_buttonCText" })
			{
				DrateLinStringID stringID = AddChild<TMPro.TextMeshProUGUI>(dialog.transform, text).gameObject.AddComponent<DrateLinStringID>();
				stringID.TextBlock = "TextBlock_Main";
				SetField(dialog, text, stringID);
			}
			dialog.gameObject.SetActive(false);
			AddChild<PTUIDialogDefinition>(root, "DialogDef_SpendCurrency");
			AddChild<UIPurchaseHelper>(root, "UIPurchaseHelper");
			AddChild<UIDialog_InsufficientConsumables>(root, "UIDialog_InsufficientConsumables").gameObject.SetActive(false);
			GameObject insufficientCurrency = new GameObject("UIDialog_InsufficientCurrency");
			insufficientCurrency.transform.SetParent(root, false);
			insufficientCurrency.AddComponent(typeof(GameData).Assembly.GetType("UIDialog_InsufficientCurrency"));
			insufficientCurrency.SetActive(false);
		});
		EngineLoop.LoadFirstScene(k_shopScene);
		return failureScreen;
	}

	private static GameObject AddQuad(Transform parent)
	{
		MeshRenderer quad = AddChild<MeshRenderer>(parent, "Quad");
		quad.sharedMaterial = new Material((Shader)null);
		return quad.gameObject;
	}

	/// <summary>
	/// The shop's first pack: the cheaper of the two that give the consumable.
	/// </summary>
	private static UIShopPanel GetFirstPack()
	{
		return GetField<UIShopPanel>(PTUIDialogManager.GetListedDialog("UIDialog_InsufficientConsumables"), "m_panel01");
	}

	[Fact]
	public void RevivePackPricedInOreIsBoughtTheOreTakenAndTheRevivesGiven()
	{
		GameData game = StartNewGame();
		UIScreen_FailureScreen failureScreen = LoadReviveShop();
		game.GetPlayerData().AddCurrency(2000, ECurrencyType.Soft);
		int revives = game.GetConsumables().Get(EConsumable.Revive).GetCount();

		failureScreen.GoToShop(EConsumable.Revive);
		UIDialog_InsufficientConsumables dialog = (UIDialog_InsufficientConsumables)PTUIDialogManager.GetActiveDialog();
		FB_IAPItem pack = GetFirstPack().GetIAPItem();
		dialog.Purchase(GetFirstPack());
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
		GameData game = StartNewGame();
		UIScreen_FailureScreen failureScreen = LoadReviveShop();
		game.GetPlayerData().AddCurrency(1000, ECurrencyType.Soft);
		int revives = game.GetConsumables().Get(EConsumable.Revive).GetCount();

		failureScreen.GoToShop(EConsumable.Revive);
		UIDialog_InsufficientConsumables dialog = (UIDialog_InsufficientConsumables)PTUIDialogManager.GetActiveDialog();
		Assert.True(GetFirstPack().GetIAPItem().InGameCurrencyCost > 1000);
		dialog.Purchase(GetFirstPack());
		dialog.CloseWithoutMakingPurchase();
		EngineLoop.Run(10);

		Assert.Equal("UIDialog_InsufficientCurrency", PTUIDialogManager.GetActiveDialog().GetType().Name);
		Assert.Equal(1000, game.GetPlayerData().GetCurrency(ECurrencyType.Soft));
		Assert.Equal(revives, game.GetConsumables().Get(EConsumable.Revive).GetCount());
	}
}
