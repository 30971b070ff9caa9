/*
 * Builds small UI scenes in code and drives them frame by frame to check screen changes, dialogs,
 * notices and interventions. Each test registers a builder for one scene name, loads it with
 * EngineLoop.LoadFirstScene, and then advances frames with Step, Run or RunUntil while asserting
 * state. The managers are reached through static calls, so Dispose unloads the screen groups and
 * resets the loop before the next test runs. LoadTwoScreens fills m_first and m_second only when
 * its scene loads. The intervention tests swap the system's data and put the previous data back in
 * a finally block.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using Xunit;

/// <summary>
/// The UI framework, driven as the game drives it: screen groups loaded as scenes,
/// PTUIScreenManager moving between screens by name, PTUIDialogManager showing dialog definitions,
/// PTUINotificationManager showing notices, and PTInterventionSystem starting and ending
/// interventions at screen changes.
/// </summary>
[Collection("Engine")]
public class UiFrameworkTests : IDisposable
{
	/// <summary>
	/// This name is used both for the registered scene and for its root object, which NewGroup
	/// creates.
	/// </summary>
	private const string k_groupScene = "UIScreenGroup_UiTest";

	/// <summary>
	/// Records each lifecycle call in order. Enter and Exit still run the base behaviour, while
	/// BeginEnter and BeginExit only record.
	/// </summary>
	public class RecordingScreen : PTUIScreen
	{
		public List<string> Calls = new List<string>();

		public override void BeginEnter() { Calls.Add("BeginEnter"); }
		public override void Enter() { base.Enter(); Calls.Add("Enter"); }
		public override void BeginExit(PTUIScreenActivate eScreenActivate) { Calls.Add("BeginExit"); }
		public override void Exit() { base.Exit(); Calls.Add("Exit"); }
	}

	/// <summary>
	/// Counts expiries so a test can wait for a given number of them with RunUntil.
	/// </summary>
	public class RecordingNotification : UINotificationSimple
	{
		public int Expiries;

		public override void OnExpiry() { Expiries++; }
	}

	/// <summary>
	/// These stay null until the scene built by LoadTwoScreens loads.
	/// </summary>
	private RecordingScreen m_first;
	private RecordingScreen m_second;

	public UiFrameworkTests()
	{
		EngineLoop.Reset();
		// Loads the game text that the dialog test's string IDs resolve through, for example
		// STR_OK to "OK".
		GameText.Initialise();
	}

	public void Dispose()
	{
		// Frees the loaded groups' screens from the manager's lists before their objects go.
		PTUIScreenManager.UnloadScreenGroups(0);
		// Resetting after the unload clears the loop's state for the next test's constructor.
		EngineLoop.Reset();
	}

	[Fact]
	public void ScreenActivatedByNameEntersAndBecomesActiveWhileThePreviousOneExits()
	{
		LoadTwoScreens();
		PTUIScreenManager manager = PTUIScreenManager.GetInstance();
		Assert.Same(m_second, manager.FindScreenByName("UiTest_Second"));
		// A loaded screen stays inactive until something activates it by name.
		Assert.False(m_second.gameObject.activeSelf);

		PTUIScreenManager.ActivateScreen("UiTest_First", PTUIScreenActivate.Normal);
		// RunUntil caps the wait at 60 frames, and the assertion fails if the screen is not Active
		// by then.
		Assert.True(EngineLoop.RunUntil(() => m_first.GetState() == PTUIScreenState.Active, 60));

		PTUIScreenManager.ActivateScreen("UiTest_Second", PTUIScreenActivate.Normal);
		EngineLoop.Step();
		// The next screen is told first, then the current one starts fading out.
		Assert.Equal(new[] { "BeginEnter" }, m_second.Calls);
		// After a single step the new screen has had only BeginEnter, and the old one is still
		// fading.
		Assert.Equal(PTUIScreenState.FadingOut, m_first.GetState());
		Assert.True(EngineLoop.RunUntil(() => m_second.GetState() == PTUIScreenState.Active, 60));

		Assert.Same(m_second, manager.GetCurrentScreen());
		Assert.Equal(new[] { "BeginEnter", "Enter" }, m_second.Calls);
		// Only the second screen carries a CanvasGroup, so its alpha of 1 shows that the fade-in
		// finished.
		Assert.Equal(1f, m_second.GetComponent<CanvasGroup>().alpha);
		Assert.Equal(1f, m_second.GetFadeValue());
		// There is no BeginEnter here: the first screen was activated while no screen was current,
		// and it recorded only Enter.
		Assert.Equal(new[] { "Enter", "BeginExit", "Exit" }, m_first.Calls);
		Assert.Equal(PTUIScreenState.Inactive, m_first.GetState());
		Assert.False(m_first.gameObject.activeSelf);
		// The back screen remembers where the change came from.
		Assert.Equal("UiTest_First", manager.GetBackScreen(m_second));
	}

	[Fact]
	public void SkippingTheFadeOutLetsTheNextScreenInOnTheFollowingFrame()
	{
		LoadTwoScreens();
		PTUIScreenManager.ActivateScreen("UiTest_First", PTUIScreenActivate.Normal);
		Assert.True(EngineLoop.RunUntil(() => m_first.GetState() == PTUIScreenState.Active, 60));

		PTUIScreenManager.ActivateScreen("UiTest_Second", PTUIScreenActivate.SkipFadeOut);
		// Two frames suffice: the first screen is already Inactive, but the second is still fading
		// in.
		EngineLoop.Run(2);

		Assert.Equal(PTUIScreenState.Inactive, m_first.GetState());
		Assert.Same(m_second, PTUIScreenManager.GetInstance().GetCurrentScreen());
		Assert.Equal(PTUIScreenState.FadingIn, m_second.GetState());
	}

	[Fact]
	public void DialogQueuedFromADefinitionShowsItsTextAndItsButtonRunsTheCallback()
	{
		PTUIDefaultDialog dialog = null;
		PTUIScreenButton buttonA = null;
		// The builder wires PushButtonA by hand and hides the dialog, which stays hidden until a
		// definition is queued.
		SceneManager.RegisterScene(k_groupScene, () =>
		{
			Transform root = NewGroup();
			dialog = AddChild<PTUIDefaultDialog>(root, "UIDialog_Default");
			dialog.m_title = AddText(dialog.transform, "Title");
			dialog.m_message = AddText(dialog.transform, "Message");
			dialog.m_buttonAText = AddText(dialog.transform, "ButtonAText");
			buttonA = AddChild<PTUIScreenButton>(dialog.transform, "ButtonA");
			dialog.m_buttonA = buttonA.gameObject;
			buttonA.onClick.AddListener(dialog.PushButtonA);
			dialog.gameObject.SetActive(false);

			PTUIDialogDefinition definition = AddChild<PTUIDialogDefinition>(root, "DialogDef_UiTest");
			// These fields are private, so they are set through reflection.
			SetField(definition, "m_titleStringID", "STR_LOADING");
			SetField(definition, "m_buttonAStringID", "STR_OK");
		});
		EngineLoop.LoadFirstScene(k_groupScene);
		Assert.True(PTUIDialogManager.IsReady());

		int answers = 0;
		UnityEvent onButtonA = new UnityEvent();
		onButtonA.AddListener(() => answers++);
		PTUIDialogDefinition listed = PTUIDialogManager.GetListedDialogDef("DialogDef_UiTest");
		listed.SetOnButtonAEvent(onButtonA);
		// The expected message starts with a space: no message string ID is set, so only the space
		// and the extended text remain.
		listed.SetExtendedMessage("Five remain.");
		PTUIDialogManager.QueueDialog(listed, PTUIDialogManager.BackgroundMode.Blur);

		Assert.Same(dialog, PTUIDialogManager.GetActiveDialog());
		Assert.True(dialog.gameObject.activeSelf);
		Assert.Equal("Loading...", dialog.m_title.TMProObject.text);
		Assert.Equal(" Five remain.", dialog.m_message.TMProObject.text);
		Assert.True(buttonA.gameObject.activeSelf);
		Assert.Equal("OK", dialog.m_buttonAText.TMProObject.text);

		// A single press fires the callback once, records ButtonA as the result, hides the dialog
		// and leaves nothing queued.
		buttonA.Press();

		Assert.Equal(1, answers);
		Assert.Equal((int)PTUIDefaultDialog.Result.ButtonA, dialog.GetResult());
		Assert.False(dialog.gameObject.activeSelf);
		Assert.False(PTUIDialogManager.IsDialogActiveOrQueued());
	}

	[Fact]
	public void DialogsQueuedTogetherShowOneAtATimeAndADelayIsWaitedOut()
	{
		PTUIDialogBase first = null;
		PTUIDialogBase second = null;
		SceneManager.RegisterScene(k_groupScene, () =>
		{
			Transform root = NewGroup();
			first = AddChild<PTUIDialogBase>(root, "UIDialog_First");
			second = AddChild<PTUIDialogBase>(root, "UIDialog_Second");
			first.gameObject.SetActive(false);
			second.gameObject.SetActive(false);
		});
		EngineLoop.LoadFirstScene(k_groupScene);

		// The first dialog is queued through its listed name, the second directly with a solid
		// background and a 0.5 delay.
		PTUIDialogManager.QueueDialog(PTUIDialogManager.GetListedDialog("UIDialog_First"));
		PTUIDialogManager.QueueDialog(second, PTUIDialogManager.BackgroundMode.Solid, 0.5f);
		EngineLoop.Run(30);
		Assert.True(first.IsOpen());
		Assert.False(second.IsOpen());
		// Only one dialog opens at a time, so the second waits in the queue while the first is
		// open.
		Assert.True(PTUIDialogManager.IsDialogQueued());

		first.Close();
		EngineLoop.Run(5);
		// The delay counts only once the first dialog has closed.
		Assert.False(second.IsOpen());
		Assert.Null(PTUIDialogManager.GetActiveDialog());
		Assert.True(PTUIDialogManager.IsDialogActiveOrQueued());

		// Once the delay runs out, the queued dialog opens and becomes the active one.
		Assert.True(EngineLoop.RunUntil(() => second.IsOpen(), 30));
		Assert.Same(second, PTUIDialogManager.GetActiveDialog());
		Assert.False(PTUIDialogManager.IsDialogQueued());
	}

	[Fact]
	public void QueuedNotificationShowsThenExpiresAndTheNextOneFollows()
	{
		RecordingNotification notice = null;
		SceneManager.RegisterScene(k_groupScene, () =>
		{
			Transform root = NewGroup();
			notice = AddChild<RecordingNotification>(root, "UISimpleNotification");
			notice.m_duration = 1f;
			notice.gameObject.SetActive(false);
		});
		// The notification manager initialises only when a scene containing a notice loads.
		Assert.False(PTUINotificationManager.IsInitialised());
		EngineLoop.LoadFirstScene(k_groupScene);
		Assert.True(PTUINotificationManager.IsInitialised());

		UINotificationSimple listed = (UINotificationSimple)PTUINotificationManager.GetListedNotification("UISimpleNotification");
		listed.SetTitle("Reward");
		PTUINotificationManager.QueueEntry(new PTUINotificationData(listed));
		// The same listed notice is queued twice: the first entry shows at once and the second
		// waits, so the queue count is 1.
		PTUINotificationManager.QueueEntry(new PTUINotificationData(listed));

		Assert.True(notice.gameObject.activeSelf);
		Assert.True(PTUINotificationManager.IsNotificationActive());
		Assert.Equal(1, PTUINotificationManager.GetQueuedNotificationCount());

		// Fifteen frames fall short of the one-unit m_duration, so the notice has not expired yet.
		EngineLoop.Run(15);
		Assert.Equal(0, notice.Expiries);

		Assert.True(EngineLoop.RunUntil(() => notice.Expiries == 1, 30));
		// The second entry shows straight away in the same notice.
		Assert.True(notice.gameObject.activeSelf);
		Assert.Equal(0, PTUINotificationManager.GetQueuedNotificationCount());

		Assert.True(EngineLoop.RunUntil(() => notice.Expiries == 2, 45));
		// After the second expiry the queue is empty, so the notice hides and nothing is active.
		Assert.False(notice.gameObject.activeSelf);
		Assert.False(PTUINotificationManager.IsNotificationActive());
	}

	[Fact]
	public void InterventionWhoseTriggerHoldsJumpsToItsScreenAndEndsThere()
	{
		LoadTwoScreens();
		// This intervention triggers on entering UiTest_First, jumps to UiTest_Second and
		// completes when UiTest_Second is entered.
		Intervention intervention = ReadIntervention(1001, "UiTest_First", "ScreenEntry", "JumpToScreen", "UiTest_Second", "UiTest_Second", "ScreenEntered");
		InterventionData data = NewInterventionData(intervention);
		// The previously loaded data is kept so that the finally block can put it back.
		PTUIIInterventionData previous = PTInterventionSystem.GetInterventionData();
		try
		{
			PTInterventionSystem.Init(data);

			PTUIScreenManager.ActivateScreen("UiTest_First", PTUIScreenActivate.Normal);
			EngineLoop.Step();
			// One step is enough for the entry trigger to fire, but completion waits for the jump
			// target.
			Assert.True(intervention.PreviouslyShownThisSession);
			Assert.Equal("UiTest_First", PTInterventionSystem.GetTriggeringScreen());
			Assert.False(intervention.IsCompleted());

			Assert.True(EngineLoop.RunUntil(() => m_second.GetState() == PTUIScreenState.Active, 90));
			Assert.True(intervention.IsCompleted());
			// The first screen still runs its full cycle because the trigger fired only after it
			// was entered.
			Assert.Equal(new[] { "Enter", "BeginExit", "Exit" }, m_first.Calls);
			Assert.Equal("UiTest_First", PTUIScreenManager.GetInstance().GetBackScreen(m_second));
		}
		finally
		{
			RestoreInterventions(previous);
		}
	}

	[Fact]
	public void InterventionThatJumpsOnAScreensActivationReplacesThatScreenChange()
	{
		LoadTwoScreens();
		// With the trigger set to ScreenActivation, the jump happens instead of UiTest_First ever
		// being entered. The "Never" completion point keeps the intervention incomplete.
		Intervention intervention = ReadIntervention(1002, "UiTest_First", "ScreenActivation", "JumpToScreen", "UiTest_Second", "UiTest_Second", "Never");
		InterventionData data = NewInterventionData(intervention);
		PTUIIInterventionData previous = PTInterventionSystem.GetInterventionData();
		try
		{
			PTInterventionSystem.Init(data);

			PTUIScreenManager.ActivateScreen("UiTest_First", PTUIScreenActivate.Normal);

			Assert.True(EngineLoop.RunUntil(() => m_second.GetState() == PTUIScreenState.Active, 60));
			// No calls at all: the first screen was never entered or exited.
			Assert.Empty(m_first.Calls);
			Assert.False(intervention.IsCompleted());
		}
		finally
		{
			RestoreInterventions(previous);
		}
	}

	/// <summary>
	/// Only the second screen gets a CanvasGroup, which the alpha assertion reads.
	/// </summary>
	private void LoadTwoScreens()
	{
		SceneManager.RegisterScene(k_groupScene, () =>
		{
			Transform root = NewGroup();
			m_first = AddChild<RecordingScreen>(root, "First");
			m_first.ScreenName = "UiTest_First";
			m_second = AddChild<RecordingScreen>(root, "Second");
			m_second.ScreenName = "UiTest_Second";
			m_second.gameObject.AddComponent<CanvasGroup>();
		});
		EngineLoop.LoadFirstScene(k_groupScene);
	}

	/// <summary>
	/// The root carries PTUIScreenGroup, and the tests' screens, dialogs, definitions and notices
	/// are built as its children.
	/// </summary>
	private static Transform NewGroup()
	{
		GameObject root = new GameObject(k_groupScene);
		root.AddComponent<PTUIScreenGroup>();
		return root.transform;
	}

	private static T AddChild<T>(Transform parent, string name) where T : Component
	{
		GameObject go = new GameObject(name);
		// Passing false keeps the child's local transform instead of preserving its world
		// position.
		go.transform.SetParent(parent, false);
		return go.AddComponent<T>();
	}

	/// <summary>
	/// Pairs a TextMeshPro label with a DrateLinStringID reading from TextBlock_Main. The dialog
	/// writes through TMProObject, and the tests read the text back from there.
	/// </summary>
	private static DrateLinStringID AddText(Transform parent, string name)
	{
		TextMeshProUGUI text = AddChild<TextMeshProUGUI>(parent, name);
		DrateLinStringID stringID = text.gameObject.AddComponent<DrateLinStringID>();
		stringID.TextBlock = "TextBlock_Main";
		stringID.TMProObject = text;
		return stringID;
	}

	private static void SetField(object target, string field, object value)
	{
		// Only private instance fields are found. A missing name makes GetField return null, so
		// the SetValue call throws NullReferenceException.
		target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(target, value);
	}

	/// <summary>
	/// Builds intervention XML and reads it with the cached "Intervention" serializer. Both
	/// condition sets use a single Check_Always trigger with All, so only the screen and When
	/// values decide when it starts and ends.
	/// </summary>
	private static Intervention ReadIntervention(int saveID, string triggerScreen, string triggerPoint, string action, string actionData, string completionScreen, string completionPoint)
	{
		string xml =
			"<Intervention><SaveID>" + saveID + "</SaveID>" +
			"<TriggerConditions><Screen>" + triggerScreen + "</Screen><When>" + triggerPoint + "</When><AnyOrAll>All</AnyOrAll>" +
			"<Triggers><InterventionTrigger><TriggerType>Check_Always</TriggerType></InterventionTrigger></Triggers></TriggerConditions>" +
			"<ActionType>" + action + "</ActionType><ActionData>" + actionData + "</ActionData>" +
			"<CompletionConditions><Screen>" + completionScreen + "</Screen><When>" + completionPoint + "</When><AnyOrAll>All</AnyOrAll>" +
			"<Triggers><InterventionTrigger><TriggerType>Check_Always</TriggerType></InterventionTrigger></Triggers></CompletionConditions>" +
			"</Intervention>";
		using (StringReader reader = new StringReader(xml))
		{
			return (Intervention)PTSerializerCache.GetSerializer("Intervention").Deserialize(reader);
		}
	}

	private static InterventionData NewInterventionData(Intervention intervention)
	{
		InterventionData data = new InterventionData();
		data.InterventionList = new List<Intervention> { intervention };
		// The story-scene and popup lists are set to empty lists, so this data carries only the
		// one intervention.
		data.StorySceneList = new List<StoryScene>();
		data.PopupList = new List<InterventionPopup>();
		return data;
	}

	/// <summary>
	/// Puts back the interventions GameData loaded, so a test's intervention runs in no other test.
	/// </summary>
	private static void RestoreInterventions(PTUIIInterventionData previous)
	{
		PTInterventionSystem.Init(previous);
	}
}
