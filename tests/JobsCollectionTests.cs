using System;
using System.Collections.Generic;
using UnityEngine;
using Xunit;

/// <summary>
/// The collection event of the supply drops, in the scenes of the start's scene table: its card on Home's carousel, which
/// opens its dialog with the instructions, the tokens that gold drops bought on the SupplyDrops screen award, and its
/// reward claimed once all are collected.
/// </summary>
[Collection("Engine")]
public class JobsCollectionTests : IDisposable
{
	private readonly List<string> m_errors;

	public JobsCollectionTests()
	{
		GameStart.FreshSave("jobs-collection-tests");
		m_errors = GameStart.LoggedErrors();
	}

	public void Dispose()
	{
		GameStart.Restart();
	}

	[Fact]
	public void StyrixTokensFromGoldSupplyDropsCompleteTheCollectionWhoseClaimUnlocksTheLivery()
	{
		GameData game = GameStart.NewGame();
		game.GetPlayerData().SetDoneNameEntry();
		game.GetPlayerData().SetKnightName("Sir Test");
		// A player who has bought a first supply drop, to whom Home recommends the collection.
		game.GetPlayerData().SetPurchasedFirstPremiumCrate(true);
		GameStart.FrontEnd();

		// Home's carousel comes round to the collection's card; its button opens the dialog, which shows its
		// instructions with the total to collect.
		RecommendedQuestorisKnight card = UIScreen_Home.GetInstance().GetComponentsInChildren<RecommendedQuestorisKnight>(true)[0];
		Assert.True(EngineLoop.RunUntil(() => card.gameObject.activeInHierarchy, 1500));
		card.transform.Find("Button").GetComponent<UINavButton>().onClick.Invoke();
		Assert.True(EngineLoop.RunUntil(() => PTUIDialogManager.GetActiveDialog() is UIDialog_CollectionCampaign, 60));
		UIDialog_CollectionCampaign dialog = (UIDialog_CollectionCampaign)PTUIDialogManager.GetActiveDialog();
		Assert.Equal("UIDialog_CollectionEvent_Styrix", dialog.name);
		// The gold crate, Superior, opens with the second chapter, after the first chapter's missions.
		foreach (string level in new[] { "FD01", "RS01", "RS02", "RS03" })
		{
			game.GetLevelByID(level).GetChallenge("Story").UpdateHighScore(1000, 1);
		}
		GameDataUnlocking.UnlockChapter(2);
		GameDataSimpleCollectionsManager collections = game.GetSimpleCollectionsData();
		Assert.Equal(string.Format(GameText.Get("STR_COLLECTION_STYRIX_INSTRUCTIONS"), 12), GameStart.GetField<DrateLinMeshPro>(dialog, "m_instructionsText").text);
		Assert.Contains("12", GameStart.GetField<DrateLinMeshPro>(dialog, "m_instructionsText").text);

		// Its button to the supply drops; there, gold drops are bought until their tokens complete the collection.
		GameStart.Click(GameStart.GetField<GameObject>(dialog, "m_supplyDropButton"));
		PTCollectableCampaign campaign = collections.CurrentCollectableCampaign(GameDataSimpleCollectionsManager.SimpleCampaignType.QuestorisKnight_S);
		for (int drops = 0; collections.HasCollectables(GameDataSimpleCollectionsManager.SimpleCampaignType.QuestorisKnight_S); drops++)
		{
			Assert.True(drops < 200, "tokens after 200 drops: " + campaign.CurrentCollected);
			UIScreen_SupplyDrop screen = (UIScreen_SupplyDrop)PTUIScreenManager.GetInstance().FindScreenByName("SupplyDrops");
			PTUIScreenButton buyButton = GameStart.GetField<PTUIScreenButton>(screen, "m_cratesX1Button");
			Assert.True(EngineLoop.RunUntil(() => GameStart.IsActive("SupplyDrops") && buyButton.IsInteractable(), 300));
			PremiumCrate crate = SupplyDrop.GetAvailableCrates()[1];
			Assert.Equal(ItemQuality.Superior, crate.ItemQuality);
			game.GetPlayerData().AddCurrency(crate.PremiumPacks[0].Cost, ECurrencyType.Hard);
			screen.BuyPackX1();
			// The spend of gold is confirmed.
			Assert.True(EngineLoop.RunUntil(() => PTUIDialogManager.GetActiveDialog() is PTUIDefaultDialog, 60));
			((PTUIDefaultDialog)PTUIDialogManager.GetActiveDialog()).m_buttonA.GetComponent<UINavButton>().onClick.Invoke();
			PTUIScreenButton continueButton = GameStart.GetField<PTUIScreenButton>(UIScreen_OpenSalvage.GetInstance(), "m_continueButton");
			Assert.True(EngineLoop.RunUntil(() => GameStart.IsActive("OpenSalvage") && continueButton.IsInteractable(), 600));
			UIScreen_OpenSalvage.GetInstance().ContinueButtonPressed();
			// The items won are scrapped, so that the inventory stays under the drops' cap.
			game.GetInventory().GetAllItems().FindAll(item => !item.IsEquipped()).ForEach(game.GetInventory().RemoveItem);
		}

		// Back on the drops, the dialog offers the reward; its claim button unlocks the livery and opens Customise.
		Assert.True(EngineLoop.RunUntil(() => PTUIDialogManager.GetActiveDialog() == dialog, 300));
		Assert.True(campaign.IsComplete);
		Assert.True(GameStart.GetField<GameObject>(dialog, "m_equipNowButton").activeSelf);
		GameStart.Click(GameStart.GetField<GameObject>(dialog, "m_equipNowButton"));
		Assert.True(EngineLoop.RunUntil(() => GameStart.IsActive("Customise"), 300));
		Assert.True(game.GetUnlockDefs().IsDefUnlocked("premiumlivery_47"));
		Assert.True(campaign.Rewarded);
		Assert.True(m_errors.Count == 0, string.Join("; ", m_errors));
	}
}
