using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

/// <summary>
/// The jobs of the app's services and tools, in the scenes of the start's scene table:
/// game services on an offline phone that is never signed in, the pause while an ad has the
/// screen, the reminders set when the player leaves the app, the cloud save check, the rating
/// prompt, the graphics options, the codex that a quest sends the player to, and the dev tools.
/// </summary>
[Collection("Engine")]
public class JobsServicesTests : IDisposable
{
	/// <summary>
	/// Errors and exceptions the game logged (an exception in an Update is logged, not thrown);
	/// from the start of the test, or from the app's start for a test that boots it.
	/// </summary>
	private List<string> m_errors;

	public JobsServicesTests()
	{
		GameStart.FreshSave("jobs-services-tests");
		m_errors = GameStart.LoggedErrors();
	}

	public void Dispose()
	{
		GameStart.Restart();
	}

	/// <summary>
	/// A named knight's game, its prologue done, booted from the first scene to Home.
	/// </summary>
	private UIScreen_Home BootToHome()
	{
		PrologueSave.Write("Sir Test");
		GameStart.Restart();
		m_errors = GameStart.LoggedErrors();
		Assert.True(GameStart.Boot(() => GameStart.IsActive(PTUIScreenManager.HOME_SCREEN_ID), 600));
		return (UIScreen_Home)PTUIScreenManager.GetInstance().GetCurrentScreen();
	}

	/// <summary>
	/// Goes to the screen as a button that names it does, and waits until it has entered.
	/// </summary>
	private static T GoToScreen<T>(string screenName) where T : PTUIScreen
	{
		UIActions.GetInstance().GoToScreen(screenName);
		Assert.True(EngineLoop.RunUntil(() => GameStart.IsActive(screenName), 300), screenName);
		return (T)PTUIScreenManager.GetInstance().GetCurrentScreen();
	}

	/// <summary>
	/// What the ads SDK raises when the ad it shows opens or closes.
	/// </summary>
	private static void RaiseAdEvent(string name)
	{
		((Action)typeof(IronSourceEvents).GetField(name, BindingFlags.Static | BindingFlags.NonPublic).GetValue(null))();
	}

	[Fact]
	public void GameServicesButtonsEndInTheNotSignedInPath()
	{
		UIScreen_Home home = BootToHome();

		// Invite, not logged in to Facebook, on an offline phone: the game says there is no connection.
		home.InviteFBFriends();
		PTUIDefaultDialog dialog = Assert.IsAssignableFrom<PTUIDefaultDialog>(PTUIDialogManager.GetActiveDialog());
		Assert.Same(PTUIDialogManager.GetListedDialogDef("DialogDef_NoConnectionToFacebook"), dialog.m_definition);
		GameStart.Click(dialog.m_buttonA);
		// Achievements, leaderboards and sign-in offline: nothing opens and the player stays signed out.
		UIActions_GameServices.GetInstance().EnterAchievements();
		UIActions_GameServices.GetInstance().EnterLeaderboards();
		UIActions_GameServices.GetInstance().ConfigureGPGSLogin();
		EngineLoop.Step();

		Assert.False(PTUIDialogManager.IsDialogActiveOrQueued());
		Assert.False(PTGPGServicesManager.GetInstance().IsAuthenticated());
		Assert.Empty(m_errors);
	}

	[Fact]
	public void OfferwallOpenedAndClosedPausesAndResumesTheGame()
	{
		BootToHome();
		Camera camera = UnityEngine.Object.FindObjectsOfType<Camera>().First(c => c.enabled);

		RaiseAdEvent("onOfferwallOpenedEvent");
		Assert.Equal(0f, Time.timeScale);
		Assert.False(camera.enabled);
		Assert.Equal(0f, PTMusic.GetMasterVolume());

		RaiseAdEvent("onOfferwallClosedEvent");
		Assert.Equal(1f, Time.timeScale);
		Assert.True(camera.enabled);
		Assert.Equal(GameData.GetInstance().GetSettings().MusicVolume, PTMusic.GetMasterVolume());
		Assert.Empty(m_errors);
	}

	[Fact]
	public void LeavingTheAppAndComingBackSchedulesTheReminders()
	{
		BootToHome();

		EngineLoop.SendApplicationPause(true);
		EngineLoop.SendApplicationPause(false);
		EngineLoop.Run(5);

		// Once each, 48 hours and a week on, with their titles from the main text block.
		IReadOnlyList<UTNotifications.ScheduledNotification> scheduled = UTNotifications.Manager.Instance.Scheduled;
		UTNotifications.ScheduledNotification in48Hours = Assert.Single(scheduled, n => n.Title == GameText.Get("STR_NOTIF_TITLE_48HRS"));
		UTNotifications.ScheduledNotification inAWeek = Assert.Single(scheduled, n => n.Title == GameText.Get("STR_NOTIF_TITLE_ONEWEEK"));
		Assert.InRange(in48Hours.TriggerInSeconds, 2 * 86400 - 60, 2 * 86400);
		Assert.InRange(inAWeek.TriggerInSeconds, 7 * 86400 - 60, 7 * 86400);
		Assert.Empty(m_errors);
	}

	[Fact]
	public void CloudSaveCheckRunsAndFindsNoConflict()
	{
		BootToHome();

		// Not signed in to Google Play: the read asked for opens nothing, and Home's check finds no other save.
		PTCloudSaveManager.GetInstance().RequestCloudSaveRead();
		EngineLoop.Run(5);
		PTCloudSaveManager.CheckConflicts();

		Assert.NotEqual(DateTime.MinValue, PTCloudSaveManager.GetLastCloudRetrieval());
		Assert.False(GameData.GetInstance().GetSaveData().IsConflicted());
		Assert.False(PTCloudSaveManager.NeedsResolveOrResolveInProgress());
		Assert.False(PTUIDialogManager.IsDialogActiveOrQueued());
		Assert.Empty(m_errors);
	}

	[Fact]
	public void RatingDialogsButtonsRateOrDeclineAsPTRatingDoes()
	{
		BootToHome();
		GameDataSettings settings = GameData.GetInstance().GetSettings();
		settings.MissionCompletedCountSinceLastReviewGameDialogPrompted = 3;

		PTRating.ShowRatingDialog();
		PTUIDefaultDialog dialog = (PTUIDefaultDialog)PTUIDialogManager.GetListedDialog("UIDialog_ReviewGame");
		Assert.Same(dialog, PTUIDialogManager.GetActiveDialog());
		GameStart.Click(dialog.m_buttonB);
		Assert.Equal(1, settings.PlayerDeclinedToRateGameCount);
		Assert.Equal(0, settings.MissionCompletedCountSinceLastReviewGameDialogPrompted);
		Assert.False(settings.PlayerDeclinedToRateGameForever);

		PTRating.ShowRatingDialog();
		GameStart.Click(dialog.m_buttonC);
		Assert.True(settings.PlayerDeclinedToRateGameForever);

		PTRating.ShowRatingDialog();
		GameStart.Click(dialog.m_buttonA);
		Assert.True(settings.PlayerHasRatedGameBefore);
		Assert.False(PTUIDialogManager.IsDialogActiveOrQueued());
		Assert.Empty(m_errors);
	}

	[Fact]
	public void GraphicsPanelStepsTheQualityLevelAndKeepsIt()
	{
		BootToHome();
		PerformanceSettingsUI panel = GoToScreen<UIScreen_Settings>("Settings").GetComponentInChildren<PerformanceSettingsUI>();
		EUserVisualQualityLevels before = PerformanceManager.UserQualityLevel;
		bool down = before != EUserVisualQualityLevels.Low;

		GameStart.GetField<PTUIScreenButton>(panel, down ? "Btn_reduceQualityLevel" : "Btn_increaseQualityLevel").onClick.Invoke();
		EUserVisualQualityLevels stepped = before + (down ? -1 : 1);
		Assert.Equal(stepped, PerformanceManager.UserQualityLevel);
		Assert.Equal(GameText.Get("STR_QUALITY_" + stepped.ToString().ToUpper()), GameStart.GetField<DrateLinMeshPro>(panel, "Txt_QualityLevel").text);
		// Leaving the settings saves them; the next start reads the level back.
		GoToScreen<UIScreen_Home>(PTUIScreenManager.HOME_SCREEN_ID);
		GameStart.Restart();

		Assert.Equal((int)stepped, GameData.GetInstance().GetSettings().UserFacingVisQualityLevel);
		Assert.Empty(m_errors);
	}

	[Fact]
	public void LearnCodexQuestOpensTheCodexOnTheUnlockedEntriesAndCompletesOnItsEntry()
	{
		// Past the first campaign mission (the orks' entry opens), at the daily quests' level.
		GameData game = GameStart.NewGame();
		game.GetLevelByID("FD01").GetChallenge("Story").UpdateHighScore(1, 1);
		game.GetLevelByID("RS01").GetChallenge("Story").UpdateHighScore(1, 1);
		game.GetPlayerData().SetDoneNameEntry();
		game.GetPlayerData().SetKnightName("Sir Test");
		game.GetPlayerData().SetCurrentLevel(5);
		GameStart.FrontEnd();
		// The daily slot draws quests until it holds the codex quest.
		QuestSlot daily = game.GetQuestSystem().GetQuestSlots().Find(slot => slot.GetQuestSlotType() == EQuestSlot.Daily);
		for (int i = 0; i < 200 && (daily.GetQuest() == null || daily.GetQuest().GetQuestDefID() != "Q_LEARN_CODEX_ORKS"); i++)
		{
			daily.CreateQuest();
		}
		UIScreen_Quests quests = GoToScreen<UIScreen_Quests>("Quests");

		quests.GetComponentsInChildren<UIQuestPanel>().First(panel => GameStart.GetField<QuestSlot>(panel, "m_slot") == daily).GoToScreen();
		Assert.True(EngineLoop.RunUntil(() => GameStart.IsActive("Codex"), 300));
		UIScreen_Codex codex = (UIScreen_Codex)PTUIScreenManager.GetInstance().GetCurrentScreen();
		List<UICodexEntry> entries = GameStart.GetField<GameObject>(codex, "m_codexEntryParent").GetComponentsInChildren<UICodexEntry>(true).Skip(1).ToList();
		Assert.Equal(new[] { "Knights", "Wargear", "Orks" }, entries.Select(entry => GameStart.GetField<DrateLinMeshPro>(entry, "m_text").text));
		DrateLinMeshPro content = GameStart.GetField<DrateLinMeshPro>(codex, "m_contentText");
		Assert.StartsWith("Towering war machines", content.text);
		Assert.False(daily.GetQuest().IsCompleted());

		codex.EntryPressed(entries[2]);
		Assert.StartsWith("Brutal raiders", content.text);
		Assert.True(daily.GetQuest().IsCompleted());
		Assert.Empty(m_errors);
	}

	[Fact]
	public void DevMenuShowsTheFrameRateAndTouchesAndOpensTheSeededPatrolDialog()
	{
		BootToHome();
		UIScreen_DevMenu devMenu = GoToScreen<UIScreen_DevMenu>("DevMenu");

		devMenu.ToggleShowFPS();
		Assert.True(GameData.GetInstance().ShowFPS);
		Assert.True(SceneUtil.FindChildGameObjectRecursive(GameObject.Find("[Global]"), "Debug_PerformanceCanvas").activeSelf);
		devMenu.ShowTouchesToggle();
		Assert.True(SceneUtil.FindChildGameObjectRecursive(GameObject.Find("[Global]"), "Debug_MultiTouchDisplay").activeSelf);
		devMenu.OpenPatrolSeedTestDialogBtnPressed();

		Assert.IsType<UIDialog_DEVSeededPatrolTest>(PTUIDialogManager.GetActiveDialog());
		Assert.Empty(m_errors);
	}
}
