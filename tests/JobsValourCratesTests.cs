using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// The multiplayer event's valour crates, from Home of the start's front end with the server's replies handed to the
/// game's own handlers: the event details' valour medal button chooses them, a crate bought with valour medals (none
/// while the medals fall short) is opened with its rewards, the Chaos Knight token listed among them counts toward
/// the collection, and the completed collection's livery is claimed on its dialog.
/// </summary>
[Collection("Engine")]
public class JobsValourCratesTests : IDisposable
{
	public JobsValourCratesTests()
	{
		GameStart.FreshSave("jobs-valour-crates-tests");
	}

	public void Dispose()
	{
		// The crate screen's mode is kept in a static, which a new start of the app would find at its default.
		UIScreen_SupplyRun.SetMode(SingleCrateScreen.SupplyRun);
		GameStart.Restart();
	}

	[Fact]
	public void ValourCratesBoughtWithMedalsGiveChaosKnightTokensWhoseCollectionUnlocksItsLivery()
	{
		// A player past the campaign (multiplayer opens with HB02) with the livery awarded then and today's daily reward
		// claimed, who has claimed a valour crate in an earlier season.
		GameData game = GameStart.NewGame();
		foreach (string level in new[] { "FD01", "RS01", "RS02", "RS03", "HB01", "HB02" })
		{
			game.GetLevelByID(level).GetChallenge("Story").UpdateHighScore(1, 1);
		}
		GameDataPlayer player = game.GetPlayerData();
		player.SetDoneNameEntry();
		game.GetUnlockDefs().GetUnlockDef("premiumlivery_45").MarkAsUnlocked();
		player.DR_SetLastRewardIndex_Reg(1);
		player.DR_SetNextQueryTimeInSeconds(int.MaxValue);
		player.HasClaimedAValorChest = true;
		List<string> errors = GameStart.LoggedErrors();
		GameStart.FrontEnd();
		FrontEndTests.ReceiveServerAnswers(game);
		GameDataMultiplayer multiplayer = game.GetMultiplayerData();
		FrontEndTests.Answer("OnValourCrateDataReceived", "m_onReceivedValourCrateData", FrontEndTests.ServerAnswers()["GetValourCrateData"],
			(Action<ValourCrateData>)multiplayer.SetupValourCrateData);

		// The event's details introduce the token collection, and their valour medal button, enabled by the crates' data,
		// chooses the valour crates. Offline, the details go back Home at once (before a click is let through), so the
		// crate screen that the click chose is entered by name from Home, once the collection's intro is closed with its OK.
		((UIScreen_Home)PTUIScreenManager.GetInstance().GetCurrentScreen()).OnMultiplayerBtnPressed();
		Assert.True(EngineLoop.RunUntil(() => PTUIScreenManager.GetInstance().GetCurrentScreen().GetName() == "EventDetails", 300));
		UINavButton medalButton = GameStart.GetField<UINavButton>(PTUIScreenManager.GetInstance().GetCurrentScreen(), "m_multiplayerValourMedalButton");
		Assert.True(medalButton.IsInteractable());
		medalButton.onClick.Invoke();
		Assert.Equal(SingleCrateScreen.ValourCrates, UIScreen_SupplyRun.GetCurrentMode());
		Assert.True(EngineLoop.RunUntil(() => GameStart.IsActive("Home") && PTUIDialogManager.GetActiveDialog() is UIDialog_CollectionCampaign, 600));
		UIDialog_CollectionCampaign collection = (UIDialog_CollectionCampaign)PTUIDialogManager.GetActiveDialog();
		GameStart.Click(GameStart.GetField<GameObject>(collection, "m_backButtonInfoPanel"));
		PTUIScreenManager.ActivateScreen(PTUIScreenManager.SALVAGE_RUN_SCREEN_ID);
		Assert.True(EngineLoop.RunUntil(() => GameStart.IsActive("SupplyRun") && !PTUIDialogManager.IsDialogActiveOrQueued(), 300));

		// The season's three crate rewards are listed, the token entry with them.
		UIScreen_SupplyRun crates = (UIScreen_SupplyRun)PTUIScreenManager.GetInstance().GetCurrentScreen();
		UISupplyRunReward[] entries = GameStart.GetField<UISupplyRunReward[]>(crates, "m_uiRewardEntries");
		Assert.Equal(4, entries.Count(entry => entry.gameObject.activeSelf));
		Assert.Single(entries, entry => entry.RewardInstance.GetInstanceData() is RewardInstanceDataCollectableToken);
		PTCollectableCampaign tokens = multiplayer.CurrentCollectableCampaign;
		Assert.Equal(0, tokens.CurrentCollected);

		// Short of medals, nothing is bought.
		Func<UINavButton> buyOne = () => GameStart.GetField<UINavButton[]>(PTUIScreenManager.GetInstance().GetCurrentScreen(), "m_valourCratePurchaseBtns")[1];
		Assert.Equal(0, player.GetCurrency(ECurrencyType.ValourMedal));
		buyOne().Press();
		EngineLoop.Run(2);
		Assert.True(GameStart.IsActive("SupplyRun"));
		Assert.Equal(0, game.GetRewardSystem().GetNumPendingRewards());

		// With the medals, crates are bought one at a time until a token comes (the crates hold four other rewards).
		player.AddCurrency(50, ECurrencyType.ValourMedal);
		for (int bought = 1; tokens.CurrentCollected == 0; bought++)
		{
			Assert.True(bought <= 5);
			buyOne().Press();
			Assert.Equal(50 - 10 * bought, player.GetCurrency(ECurrencyType.ValourMedal));
			// The carrier brings the crate in, and the crate screen opens it.
			FrontEnd.GetInstance().GetValourCrateBringingAnim().GetComponent<PTAnimationFinishedEvent>().AnimationFinished(0);
			PTUIScreenButton openCrates = GameStart.GetField<PTUIScreenButton>(UIScreen_OpenSalvage.GetInstance(), "m_continueButton");
			Assert.True(EngineLoop.RunUntil(() => GameStart.IsActive("OpenSalvage") && openCrates.IsInteractable(), 600));
			Assert.Equal(0, game.GetRewardSystem().GetNumPendingRewards() + game.GetInventory().GetNumCrates());
			UIScreen_OpenSalvage.GetInstance().ContinueButtonPressed();
			Assert.True(EngineLoop.RunUntil(() => GameStart.IsActive("SupplyRun") && buyOne().IsInteractable(), 300));
		}
		Assert.Equal(1, tokens.CurrentCollected);
		Assert.Equal(1, multiplayer.TokensCollectedThisSeason);

		// The rest of the collection, as later seasons' crates give it; the screen's token counter shows the collection,
		// whose livery is claimed (and put on) with the dialog's button.
		PTCollectablesManager.Instance.OnCollectTokens(PTCollectablesManager.KnownTokenTypes.ChaosKnight.ToString(), tokens.TotalCollectables - 1);
		GameStart.GetField<Button>(GameStart.GetField<PTCollectableCounter>(PTUIScreenManager.GetInstance().GetCurrentScreen(), "m_tokensCounter"), "m_button").onClick.Invoke();
		Assert.True(EngineLoop.RunUntil(() => PTUIDialogManager.GetActiveDialog() == collection, 300));
		GameStart.Click(GameStart.GetField<GameObject>(collection, "m_equipNowButton"));

		Assert.True(tokens.Rewarded);
		Assert.True(game.GetUnlockDefs().IsDefUnlocked(GameDataMultiplayer.k_unlockedLiveryName));
		// Customise opens on the livery, put on the knight.
		Assert.True(EngineLoop.RunUntil(() => GameStart.IsActive("Customise") && game.GetActiveKnightState().CurrentSpecialLivery == "LP44", 300));
		Assert.True(errors.Count == 0, string.Join("; ", errors));
	}
}
