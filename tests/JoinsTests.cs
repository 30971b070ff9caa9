/*
 * Tests of four unrelated behaviours, each on a fresh save that Dispose restores: an intervention
 * read from XML whose trigger compares the player's level with its data, which scene groups the
 * Content layer loads, a fill image tweened from empty to full, and save data reading unset keys.
 * Only the intervention test needs a game, which StartNewGame builds from cached server data.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// The joins: names that data, callers and declarations now share.
/// </summary>
[Collection("Engine")]
public class JoinsTests : IDisposable
{
	public JoinsTests()
	{
		GameStart.FreshSave("joins-tests");
	}

	public void Dispose()
	{
		GameStart.Restart();
	}

	[Fact]
	public void InterventionTriggerNamedInDataChecksThePlayersLevel()
	{
		string xml =
			"<Intervention><ActionType>PopupMessage</ActionType>" +
			"<TriggerConditions><AnyOrAll>All</AnyOrAll><Triggers><InterventionTrigger>" +
			"<TriggerType>PlayerLessThanRequiredLevel</TriggerType><Data>{0}</Data>" +
			"</InterventionTrigger></Triggers></TriggerConditions></Intervention>";

		StartNewGame();
		// With int.MaxValue as the required level the player is below it and the trigger holds;
		// with 0 it does not.
		Intervention belowLevel = ReadIntervention(string.Format(xml, int.MaxValue));
		Intervention levelZero = ReadIntervention(string.Format(xml, 0));
		belowLevel.SetUpCheckAndActionFunctions();

		Assert.Equal(InterventionActionType.PopupMessage, belowLevel.GetActionType());
		Assert.True(belowLevel.CheckTriggerConditions());
		Assert.False(levelZero.CheckTriggerConditions());
	}

	[Fact]
	public void FrontEndUsageLoadsContentAndOverlayGroupsButNoMissionMenus()
	{
		List<string> loaded = new List<string>();
		// Records every scene loaded from here on, so the assertions can see which groups the
		// Content layer asked for.
		SceneManager.sceneLoaded += (scene, mode) => loaded.Add(scene.name);

		PTUIScreenManager.LoadScreenGroups(PTUIScreenManager.UIScreenLayers.Content);
		// One engine step is given for the loads to report before the checks.
		EngineLoop.Step();

		Assert.Contains("UIScreenGroup_FE_Core", loaded);
		Assert.Contains("UIScreenGroup_Shop", loaded);
		Assert.Contains("UIScreenGroup_Dialogs", loaded);
		Assert.DoesNotContain("UIScreenGroup_HUD", loaded);
		Assert.DoesNotContain("UIScreenGroup_Settings", loaded);
	}

	[Fact]
	public void UpgradeProgressBarGlidesFromEmptyToFull()
	{
		GameObject go = new GameObject("UpgradeProgressBar");
		Image image = go.AddComponent<Image>();
		PTTweenFillImage bar = go.AddComponent<PTTweenFillImage>();
		// A manual start keeps the tween from running until Play is called below.
		bar.startType = PTTweenerExtended.BeginType.Manual;
		bar.duration = 0.5f;

		bar.Reset();
		bar.Play(glide: true);
		PTUITweener tween = bar;

		// Sixty frames comfortably cover the 0.5 s duration set above.
		Assert.True(EngineLoop.RunUntil(() => tween.GetTweenValue() >= 1f, 60));
		Assert.False(tween.IsTweening());
		Assert.Equal(1f, image.fillAmount);
	}

	[Fact]
	public void SaveDataReadsKeysNeverSavedAsZeroAndFalse()
	{
		RenleRen saveData = new RenleRen("JoinsTests.dat");
		saveData.SetInt("Patrol.InitialPatrolSetupCount", 3);

		Assert.Equal(3, saveData.GetInt("Patrol.InitialPatrolSetupCount"));
		// Neither key was ever set on this file, so both read back as their defaults.
		Assert.Equal(0, saveData.GetInt("SaveVersion"));
		Assert.False(saveData.GetBool("HaveBeenInFrontEnd"));
	}

	/// <summary>
	/// A fresh game on a one-mission campaign with no patrols, which the local server file cache provides.
	/// </summary>
	static void StartNewGame()
	{
		// The cache is filled before NewGame so the game loads this XML: chapter CH0 with level
		// FD01, plus an empty patrol chapter.
		ServerFileLocalCacheManager.Create();
		ServerFileLocalCacheManager.P_cInstance.SaveFileToLocalCache("GameData", new MemoryStream(Encoding.UTF8.GetBytes(
			"<GameData><Chapter ID='CH0' Available='1'><Level ID='FD01'/></Chapter><Chapter ID='PATROLS' Available='1' Patrol='1'/>" +
			"<Level ID='FD01' Enabled='1'><Challenge ID='Story' Type='Story'/></Level></GameData>")));
		GameStart.NewGame();
	}

	static Intervention ReadIntervention(string xml)
	{
		using (StringReader reader = new StringReader(xml))
		{
			return (Intervention)PTSerializerCache.GetSerializer("Intervention").Deserialize(reader);
		}
	}
}
