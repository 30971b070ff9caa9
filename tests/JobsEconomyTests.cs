using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

[Collection("Engine")]
public class JobsEconomyTests : IDisposable
{
	private const string k_scene = "UIScreenGroup_JobsEconomyTest";

	public JobsEconomyTests()
	{
		EngineLoop.Reset();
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

	private static Transform NewGroup()
	{
		GameObject root = new GameObject(k_scene);
		root.AddComponent<PTUIScreenGroup>();
		return root.transform;
	}

	/// <summary>
	/// The plain dialog with its texts on the main text block, as the dialogs scene holds it.
	/// </summary>
	private static PTUIDefaultDialog AddDefaultDialog(Transform root)
	{
		PTUIDefaultDialog dialog = AddChild<PTUIDefaultDialog>(root, "UIDialog_Default");
		foreach (FieldInfo field in typeof(PTUIDefaultDialog).GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
		{
			if (field.FieldType == typeof(DrateLinStringID))
			{
				DrateLinStringID text = AddChild<TMPro.TextMeshProUGUI>(dialog.transform, field.Name).gameObject.AddComponent<DrateLinStringID>();
				text.TextBlock = "TextBlock_Main";
				field.SetValue(dialog, text);
			}
		}
		dialog.gameObject.SetActive(false);
		return dialog;
	}

	/// <summary>
	/// The Global scene's object (which runs the store each frame) with its fades and audio.
	/// </summary>
	private static void AddGlobal()
	{
		Global global = new GameObject("Global").AddComponent<Global>();
		global.m_ScreenFades = AddChild<ScreenFades>(global.transform, "ScreenFades");
		global.m_ScreenFades.m_StandardFadeQuad = AddQuad(global.m_ScreenFades.transform);
		global.m_ScreenFades.m_FE3DFadeQuad = AddQuad(global.m_ScreenFades.transform);
		AddChild<PTAudio>(global.transform, "PTAudio");
	}

	private static GameObject AddQuad(Transform parent)
	{
		MeshRenderer quad = AddChild<MeshRenderer>(parent, "Quad");
		quad.sharedMaterial = new Material((Shader)null);
		return quad.gameObject;
	}

	private static List<string> s_errors = new List<string>();

	private static void CatchErrors()
	{
		s_errors.Clear();
		Application.logMessageReceived += (message, stackTrace, type) =>
		{
			if (type == LogType.Exception || type == LogType.Error)
			{
				s_errors.Add(message + "\n" + stackTrace);
			}
		};
	}

	/// <summary>
	/// The failure screen's revive shop as a mission shows it: the screen, the consumables dialog
	/// it opens, the spend and purchase flows' dialogs, and Global, which runs the store.
	/// </summary>
	private static UIScreen_FailureScreen LoadReviveShop()
	{
		UIScreen_FailureScreen failureScreen = null;
		SceneManager.RegisterScene(k_scene, () =>
		{
			AddGlobal();
			Transform root = NewGroup();
			failureScreen = AddChild<UIScreen_FailureScreen>(root, "FailureScreen");
			failureScreen.ScreenName = "FailureScreen";
			AddDefaultDialog(root);
			AddChild<PTUIDialogDefinition>(root, "DialogDef_SpendCurrency");
			AddChild<UIPurchaseHelper>(root, "UIPurchaseHelper");
			AddChild<UIDialog_InsufficientConsumables>(root, "UIDialog_InsufficientConsumables").gameObject.SetActive(false);
			GameObject insufficientCurrency = new GameObject("UIDialog_InsufficientCurrency");
			insufficientCurrency.transform.SetParent(root, false);
			insufficientCurrency.AddComponent(typeof(GameData).Assembly.GetType("UIDialog_InsufficientCurrency"));
			insufficientCurrency.SetActive(false);
		});
		EngineLoop.LoadFirstScene(k_scene);
		return failureScreen;
	}

	/// <summary>
	/// The dialog's first pack: the cheaper of the two that give the consumable.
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

	/// <summary>
	/// Points every field of the given type on the components under root at value, as the scene
	/// file wires the screen's parts back to it.
	/// </summary>
	private static void WireAll(Component root, Type fieldType, object value)
	{
		foreach (MonoBehaviour mb in root.GetComponentsInChildren<MonoBehaviour>(true))
		{
			for (Type t = mb.GetType(); t != null && t != typeof(MonoBehaviour); t = t.BaseType)
			{
				foreach (FieldInfo field in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (field.FieldType == fieldType && !ReferenceEquals(mb, value))
					{
						field.SetValue(mb, value);
					}
				}
			}
		}
	}

	private static void SetField(object target, string name, object value)
	{
		for (Type t = target.GetType(); t != null; t = t.BaseType)
		{
			FieldInfo field = t.GetField(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly);
			if (field != null)
			{
				field.SetValue(target, value);
				return;
			}
		}
		throw new ArgumentException(name);
	}

	private static T GetField<T>(object target, string name)
	{
		for (Type t = target.GetType(); t != null; t = t.BaseType)
		{
			FieldInfo field = t.GetField(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly);
			if (field != null)
			{
				return (T)field.GetValue(target);
			}
		}
		throw new ArgumentException(name);
	}

	[Fact]
	public void CraftExplore()
	{
		GameData game = StartNewGame();
		game.GetPlayerData().SetDoneNameEntry();
		game.GetPlayerData().SetKnightName("Sir Test");
		CatchErrors();
		Scenes.Register();
		EngineLoop.LoadFirstScene(Global.SCENE_FRONT_END);
		PTUIScreenManager manager = PTUIScreenManager.GetInstance();
		Assert.True(EngineLoop.RunUntil(() => manager.GetCurrentScreen() != null && manager.GetCurrentScreen().GetState() == PTUIScreenState.Active, 300));
		Assert.True(s_errors.Count == 0, string.Join("\n----\n", s_errors));

		GameDataPlayer player = game.GetPlayerData();
		player.AddCurrency(5000, ECurrencyType.Soft);
		InventoryItem helmA = new InventoryItem(ItemSlot.Helm, ItemQuality.Common, 1);
		helmA.SetSubType(ItemSubType.Helm);
		InventoryItem helmB = new InventoryItem(ItemSlot.Helm, ItemQuality.Common, 1);
		helmB.SetSubType(ItemSubType.Helm);
		game.GetInventory().AddItem(helmA);
		game.GetInventory().AddItem(helmB);

		PTUIScreenManager.ActivateScreen("Crafting");
		Assert.True(EngineLoop.RunUntil(() => manager.GetCurrentScreen() is UIScreen_Crafting && manager.GetCurrentScreen().GetState() == PTUIScreenState.Active, 120), string.Join("\n----\n", s_errors));
		UIScreen_Crafting crafting = (UIScreen_Crafting)manager.GetCurrentScreen();
		Crafting_UnlockedPipeline pipeline = GetField<Crafting_UnlockedPipeline>(crafting, "m_unlockedPipeline");
		Assert.True(s_errors.Count == 0, string.Join("\n----\n", s_errors));
		crafting.GoToPipeline(0, ItemSubType.Helm);
		pipeline.PutItemInNextAvailableCraftingSlot(helmA);
		pipeline.PutItemInNextAvailableCraftingSlot(helmB);
		crafting.RefreshAll();
		pipeline.BeginCrafting(false);
		EngineLoop.Run(3);
		Assert.True(s_errors.Count == 0, string.Join("\n----\n", s_errors));
		Assert.True(game.GetCraftingData().GetPipelineIsInProgress(0));
		Assert.True(player.GetCurrency(ECurrencyType.Soft) < 5000);
	}

	[Fact]
	public void CraftDataExplore()
	{
		GameData game = StartNewGame();
		InventoryItem helmA = new InventoryItem(ItemSlot.Helm, ItemQuality.Common, 1);
		helmA.SetSubType(ItemSubType.Helm);
		InventoryItem helmB = new InventoryItem(ItemSlot.Helm, ItemQuality.Common, 1);
		helmB.SetSubType(ItemSubType.Helm);
		List<InventoryItem> items = new List<InventoryItem> { helmA, helmB };
		CraftingRecipe recipe = CraftingRecipe.FindBest(items);
		recipe.ParseIngredients(items);
		CraftingRecipe.Parameters p = recipe.CalculateParams(ItemSubType.Helm, 0);
		Console.WriteLine("lvl " + p.m_level + " q " + p.m_quality + " soft " + p.m_softCost + " hard " + p.m_hardCost + " t " + p.m_timeInSeconds + " crit " + p.m_chanceOfCriticalCraft);
		InventoryItem made = CraftingRecipe.CreateItem(p);
		Console.WriteLine("made " + made.GetSlot() + " " + made.GetSubType() + " " + made.GetQuality() + " " + made.GetLevel());
		game.GetCraftingData().SetCurrentlySelectedPipeline(0);
		Console.WriteLine("unlocked0 " + game.GetCraftingData().IsPipelineUnlocked(0) + " level " + game.GetCraftingData().GetCraftingLevel());
		for (int i = 0; i < 6; i++) Console.WriteLine("slot " + i + " avail " + game.GetCraftingData().IsSlotAvailable(0, i));
	}

	[Fact]
	public void CrateDataExplore()
	{
		GameData game = StartNewGame();
		SupplyDrop drop = new GameObject("SupplyDrop").AddComponent<SupplyDrop>();
		PremiumCrate crate = SupplyDropsData.Get().PremiumCrates[0];
		for (int n = 0; n < 5; n++)
		{
			drop.AwardRewards(crate, 0, false);
		}
		foreach (InventoryItem c in game.GetInventory().GetAllCrates())
		{
			InventoryItem item = game.GetInventory().CreateItemFromCrate(c);
			Console.WriteLine("item " + item.GetSlot() + " " + item.GetSubType() + " " + item.GetQuality() + " L" + item.GetLevel() + " crate " + item.IsCrate());
		}
		foreach (RewardInstance r in new List<RewardInstance>(game.GetRewardSystem().GetPendingRewards()))
		{
			Console.WriteLine("reward " + r.GetRewardDef().GetType().Name + " " + r.GetInstanceData().GetType().Name);
			game.GetRewardSystem().OpenPendingReward(r);
		}
		Console.WriteLine("soft " + game.GetPlayerData().GetCurrency(ECurrencyType.Soft) + " revives " + game.GetConsumables().Get(EConsumable.Revive).GetCount());
	}

	/// <summary>
	/// A child with an Animation, the clips of which the art holds.
	/// </summary>
	private static GameObject Animated(Transform parent, string name)
	{
		return AddChild<Animation>(parent, name).gameObject;
	}

	[Fact]
	public void CrateExplore()
	{
		GameData game = StartNewGame();
		game.GetPlayerData().SetDoneNameEntry();
		game.GetPlayerData().SetKnightName("Sir Test");
		CatchErrors();
		Scenes.Register();
		SceneManager.RegisterScene("UIScreenGroup_FE_SectionC", () =>
		{
			Transform root = NewGroup();
			UIScreen_SupplyDrop supplyDrops = AddChild<UIScreen_SupplyDrop>(root, "SupplyDrops");
			supplyDrops.ScreenName = "SupplyDrops";
			supplyDrops.gameObject.AddComponent<PTUIIndexBasedSpriteToggler>();
			PTTweenAlpha toolTips = AddChild<PTTweenAlpha>(supplyDrops.transform, "InterventionToolTips");
			toolTips.gameObject.SetActive(false);
			SetField(supplyDrops, "m_interventionToolTips", toolTips.gameObject);
		});
		EngineLoop.LoadFirstScene(Global.SCENE_FRONT_END);
		PTUIScreenManager manager = PTUIScreenManager.GetInstance();
		Assert.True(EngineLoop.RunUntil(() => manager.GetCurrentScreen() != null && manager.GetCurrentScreen().GetState() == PTUIScreenState.Active, 300));
		Assert.True(s_errors.Count == 0, string.Join("\n----\n", s_errors));

		// The supply drop's art: its four crates with their doors, the camera rig and its parent.
		SupplyDrop drop = FrontEnd.GetInstance().GetSupplyDrops();
		SupplyDropCrate[] crates = new SupplyDropCrate[4];
		for (int i = 0; i < crates.Length; i++)
		{
			crates[i] = AddChild<SupplyDropCrate>(drop.transform, "Crate" + i);
			SetField(crates[i], "m_doorUpper", Animated(crates[i].transform, "DoorUpper"));
			SetField(crates[i], "m_doorLower", Animated(crates[i].transform, "DoorLower"));
			SetField(crates[i], "m_crate", Animated(crates[i].transform, "Crate"));
			SetField(crates[i], "m_glow", Animated(crates[i].transform, "Glow"));
		}
		SetField(drop, "m_crates", crates);
		SetField(drop, "m_cameraAnimObj", Animated(new GameObject("CameraRig").transform, "CameraAnim"));
		UIScreen_OpenSalvage salvage = UIScreen_OpenSalvage.GetInstance();
		GameObject cratePrefab = new GameObject("CratePrefab");
		cratePrefab.transform.SetParent(salvage.transform, false);
		AnimatedCrate animatedCrate = cratePrefab.AddComponent<AnimatedCrate>();
		SetField(animatedCrate, "m_variations", new AnimatedCrateVariation[0]);
		SetField(animatedCrate, "m_contentsIcon", AddChild<UnityEngine.UI.Image>(cratePrefab.transform, "ContentsIcon"));
		SetField(salvage, "m_cratePrefab", cratePrefab);
		new GameObject("Haptics").AddComponent<Haptics>();
		PTUIScreenButton entryButton = GetField<InventoryItemListEntry>(salvage, "m_itemListEntryTemplate").MainButton;
		entryButton.targetGraphic = entryButton.gameObject.AddComponent<UnityEngine.UI.Image>();

		foreach (string level in new[] { "FD01", "RS01", "RS02", "RS03" })
		{
			game.GetLevelByID(level).GetChallenge("Story").UpdateHighScore(1000, 1);
		}
		game.GetPlayerData().AddCurrency(5000, ECurrencyType.Soft);
		int items0 = game.GetInventory().GetAllItems().Count;

		PTUIScreenManager.ActivateScreen("SupplyDrops");
		Assert.True(EngineLoop.RunUntil(() => manager.GetCurrentScreen() is UIScreen_SupplyDrop && manager.GetCurrentScreen().GetState() == PTUIScreenState.Active, 120), string.Join("\n----\n", s_errors));
		UIScreen_SupplyDrop screen = (UIScreen_SupplyDrop)manager.GetCurrentScreen();
		EngineLoop.Run(5);
		screen.BuyPackX3();
		for (int n = 0; n < 3; n++)
		{
			Assert.True(EngineLoop.RunUntil(() => manager.GetCurrentScreen() == salvage && GetField<PTUIScreenButton>(salvage, "m_continueButton").IsInteractable(), 600), n + string.Join("\n----\n", s_errors));
			Console.WriteLine("soft " + game.GetPlayerData().GetCurrency(ECurrencyType.Soft) + " items " + (game.GetInventory().GetAllItems().Count - items0) + " crates " + game.GetInventory().GetNumCrates() + " pending " + game.GetRewardSystem().GetNumPendingRewards() + " tocollect " + game.GetPlayerData().GetSupplyDropCratesToCollect());
			salvage.ContinueButtonPressed();
			Assert.True(EngineLoop.RunUntil(() => manager.GetCurrentScreen() == screen && screen.GetState() == PTUIScreenState.Active, 120), string.Join("\n----\n", s_errors));
			Console.WriteLine("back on " + manager.GetCurrentScreen().GetName());
		}
		EngineLoop.Run(60);
		Assert.True(s_errors.Count == 0, string.Join("\n----\n", s_errors));
		Console.WriteLine("final screen " + manager.GetCurrentScreen().GetName() + " " + game.GetPlayerData().GetSupplyDropCratesToCollect());
	}
}
