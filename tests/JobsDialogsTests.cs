using System;
using System.Collections.Generic;
using UnityEngine;
using Xunit;

/// <summary>
/// Dialogs as the scene table sets them: their words, and the buttons they show answered through their
/// own clicks.
/// </summary>
[Collection("Engine")]
public class JobsDialogsTests : IDisposable
{
	private readonly List<string> m_errors;

	public JobsDialogsTests()
	{
		GameStart.FreshSave("jobs-dialogs-tests");
		m_errors = GameStart.LoggedErrors();
	}

	public void Dispose()
	{
		GameStart.Restart();
	}

	/// <summary>The open default dialog, once it shows these words and buttons A and B (button C hidden, with its label).</summary>
	private static PTUIDefaultDialog Asks(string title, string buttonA, string buttonB)
	{
		Assert.True(EngineLoop.RunUntil(() => PTUIDialogManager.GetActiveDialog() is PTUIDefaultDialog, 60));
		PTUIDefaultDialog dialog = (PTUIDefaultDialog)PTUIDialogManager.GetActiveDialog();
		Assert.Equal(title, dialog.m_title.TMProObject.text);
		Assert.Equal(buttonA, dialog.m_buttonAText.TMProObject.text);
		Assert.Equal(buttonB, dialog.m_buttonBText.TMProObject.text);
		Assert.True(dialog.m_buttonA.activeSelf && dialog.m_buttonB.activeSelf && !dialog.m_buttonC.activeSelf);
		Assert.False(dialog.m_buttonCText.gameObject.activeInHierarchy);
		return dialog;
	}

	/// <summary>The dialog's button clicked, as the player does.</summary>
	private static void Click(GameObject button)
	{
		GameStart.Click(button);
		EngineLoop.Step();
	}

	/// <summary>The patrol's button pressed on the map, and the purchase of its rescan: the spend's confirmation.</summary>
	private static PTUIDefaultDialog AskToSpend()
	{
		Array.Find(UIScreen_CampaignMap.GetInstance().GetComponentsInChildren<UICampaignMissionButton>(), button => button.GetID() == "PL01").SelectThisMission();
		Assert.True(EngineLoop.RunUntil(() => PTUIDialogManager.GetActiveDialog() is UIDialog_PatrolRescan, 60));
		GameStart.Click(PTUIDialogManager.GetActiveDialog(), "PurchaseButton");
		return Asks("Confirm purchase", "Buy", "Cancel");
	}

	[Fact]
	public void PatrolRescanAsksAndItsSpendConfirmationCancelsOrSpendsGoldAndRecharges()
	{
		GameDataPatrol patrol = JobsPatrolTests.NewPatrolPlayer();
		patrol.IncreaseAttemptCount();
		GameDataPlayer player = GameData.GetInstance().GetPlayerData();
		player.AddCurrency(100, ECurrencyType.Hard);
		JobsPatrolTests.SelectPatrolOnTheMap();
		Assert.True(EngineLoop.RunUntil(() => GameStart.IsActive("MissionDetails"), 300));

		// The patrol tried once is rescanned from its details: asked, then back to the map with the patrol recharging.
		UnityEngine.Object.FindObjectOfType<UIMissionDetails>().transform.Find("RescanPatrolButton").GetComponent<UINavButton>().onClick.Invoke();
		Click(Asks("Rescan patrol", "Rescan", "Cancel").m_buttonA);
		Assert.True(EngineLoop.RunUntil(() => GameStart.IsActive("CampaignMap"), 300));
		Assert.False(patrol.HasRecharged());

		// Its rescan for gold: cancel spends nothing; confirm spends the gold and recharges the patrol.
		PTUIDefaultDialog dialog = AskToSpend();
		Assert.Contains(GameText.GetCurrencyString(ECurrencyType.Hard, CoreValues.Get().Patrols.RechargeCost), dialog.m_message.TMProObject.text);
		Click(dialog.m_buttonB);
		Assert.False(dialog.IsOpen());
		Assert.Equal(100, player.GetCurrency(ECurrencyType.Hard));
		Assert.False(patrol.HasRecharged());
		Click(AskToSpend().m_buttonA);
		Assert.Equal(100 - CoreValues.Get().Patrols.RechargeCost, player.GetCurrency(ECurrencyType.Hard));
		Assert.True(patrol.HasRecharged());
		Assert.Empty(m_errors);
	}
}
