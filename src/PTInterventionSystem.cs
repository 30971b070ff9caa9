using System.Collections.Generic;

/// <summary>
/// Runs the tutorial interventions. At each trigger point a screen reaches (see
/// PTUIInterventionTriggerPoint) the first intervention, in data order, that is not done, names
/// that screen and point and whose trigger conditions hold, starts: its action runs and it becomes
/// the current intervention until it is ended or cleared; only one runs at a time. A started
/// intervention completes when its completion screen and point are reached with its completion
/// conditions holding.
/// </summary>
public static class PTInterventionSystem
{
	public delegate bool CheckIntervention(string data);
	public delegate void DoIntervention(string actionData, PTUIIInterventionData data, bool alreadyTriggered);

	private static PTModuleLog s_log = PTModuleLog.Create("InterventionSystem");

	private static PTUIIInterventionData s_data = null;
	private static PTUIIIntervention s_current = null;
	private static string s_triggeringScreen = string.Empty;
	private static List<PTUIIIntervention> s_awaitingCompletion = new List<PTUIIIntervention>();
	private static bool s_clearArrowOnNextScreenTransition = false;

	public static void Init(PTUIIInterventionData data)
	{
		s_data = data;
		for (int i = 0; i < s_data.GetInterventionCount(); i++)
		{
			s_data.GetIntervention(i).SetUpCheckAndActionFunctions();
		}
		ClearState();
	}

	public static PTUIIInterventionData GetInterventionData()
	{
		return s_data;
	}

	/// <summary>
	/// The screen whose trigger started the current intervention.
	/// </summary>
	public static string GetTriggeringScreen()
	{
		return s_triggeringScreen;
	}

	public static void CheckTriggers(string strScreen, PTUIInterventionTriggerPoint eTriggerPoint)
	{
		bool didActivateTutorialIntervention;
		CheckTriggers(strScreen, eTriggerPoint, out didActivateTutorialIntervention);
	}

	/// <summary>
	/// didActivateTutorialIntervention is true when the intervention started makes its own screen
	/// change, so the caller's change should not go ahead.
	/// </summary>
	public static void CheckTriggers(string strScreen, PTUIInterventionTriggerPoint eTriggerPoint, out bool didActivateTutorialIntervention)
	{
		didActivateTutorialIntervention = false;
		if (s_data == null || s_current != null)
		{
			return;
		}

		int iCount = s_data.GetInterventionCount();
		for (int i = 0; i < iCount; i++)
		{
			PTUIIIntervention intervention = s_data.GetIntervention(i);
			if (intervention.IsCompleted() ||
				intervention.GetTriggerPoint() != eTriggerPoint ||
				intervention.GetTriggerScreen() != strScreen ||
				!intervention.CheckTriggerConditions())
			{
				continue;
			}

			// Set before the action runs: the action may clear it, or change screen, which checks
			// the triggers again and must find this one running.
			s_current = intervention;
			s_triggeringScreen = strScreen;
			if (!s_awaitingCompletion.Contains(intervention))
			{
				s_awaitingCompletion.Add(intervention);
			}

			if (intervention.TriggerActionNow(s_data))
			{
				didActivateTutorialIntervention = intervention.InterruptsScreenTransition();
				return;
			}

			s_awaitingCompletion.Remove(intervention);
			s_current = null;
		}
	}

	/// <summary>
	/// Completes the started interventions whose completion point is reached on strScreen. Moving
	/// on from strPreviousScreen also reaches that screen's ScreenExit point.
	/// </summary>
	public static void CheckCompletion(string strScreen, PTUIInterventionTriggerPoint eTriggerPoint, string strPreviousScreen)
	{
		if (s_data == null)
		{
			return;
		}

		List<PTUIIIntervention> started = new List<PTUIIIntervention>(s_awaitingCompletion);
		for (int i = 0; i < started.Count; i++)
		{
			PTUIIIntervention intervention = started[i];
			if (intervention.IsCompleted())
			{
				s_awaitingCompletion.Remove(intervention);
				continue;
			}

			bool bReached = (intervention.GetCompletionPoint() == eTriggerPoint && intervention.GetCompletionScreen() == strScreen) ||
				(intervention.GetCompletionPoint() == PTUIInterventionTriggerPoint.ScreenExit &&
				 !string.IsNullOrEmpty(strPreviousScreen) && intervention.GetCompletionScreen() == strPreviousScreen);

			if (bReached && intervention.CheckCompletionConditions())
			{
				intervention.TriggerCompletion();
				s_awaitingCompletion.Remove(intervention);
				if (intervention == s_current)
				{
					s_current = null;
				}
			}
		}
	}

	/// <summary>
	/// Re-checks completions, then triggers, at the Refresh point of the current screen, after
	/// something the conditions depend on has changed.
	/// </summary>
	public static void Refresh()
	{
		PTUIScreen currentScreen = PTUIScreenManager.GetInstance().GetCurrentScreen();
		string strScreen = (currentScreen != null) ? currentScreen.ScreenName : string.Empty;
		CheckCompletion(strScreen, PTUIInterventionTriggerPoint.Refresh, string.Empty);
		CheckTriggers(strScreen, PTUIInterventionTriggerPoint.Refresh);
	}

	/// <summary>
	/// Ends the current intervention at a screen change, taking down an arrow marked to go then.
	/// </summary>
	public static void EndIntervention()
	{
		if (s_clearArrowOnNextScreenTransition)
		{
			s_clearArrowOnNextScreenTransition = false;
			TutorialCallOut.CloseCurrent();
		}
		s_current = null;
	}

	/// <summary>
	/// Lets the next intervention start; what the current one put on screen stays.
	/// </summary>
	public static void ClearIntervention()
	{
		s_current = null;
	}

	public static void ClearArrowOnNextScreenTransition()
	{
		s_clearArrowOnNextScreenTransition = true;
	}

	/// <summary>
	/// Marks every intervention not done and forgets the started ones.
	/// </summary>
	public static void ResetToInitialState()
	{
		s_data.Reset();
		ClearState();
	}

	public static void Log(string strMessage)
	{
		s_log.Write(strMessage);
	}

	private static void ClearState()
	{
		s_current = null;
		s_triggeringScreen = string.Empty;
		s_awaitingCompletion.Clear();
		s_clearArrowOnNextScreenTransition = false;
	}
}
