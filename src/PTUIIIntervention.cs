/*
 * Interface for one intervention. It tells a caller when the intervention fires: a trigger point,
 * a screen name and conditions to check. It also says what action runs and when the intervention
 * counts as complete. SetUpCheckAndActionFunctions runs first, to prepare the checks and actions.
 * TriggerActionNow receives the full intervention data, so an action can find other interventions.
 */
using UnityEngine;

/// <summary>
/// Any intervention implements this interface
/// </summary>
public interface PTUIIIntervention
{
	void SetUpCheckAndActionFunctions();
	bool IsCompleted();
	bool InterruptsScreenTransition();
    PTUIInterventionTriggerPoint GetTriggerPoint();
    string GetTriggerScreen();
    bool CheckTriggerConditions();
    bool TriggerActionNow(PTUIIInterventionData data);
    /// <summary>
    /// Completion is reported separately from triggering, through its own point, screen and
    /// conditions, so an intervention can end on a different screen from the one where it fired.
    /// </summary>
    PTUIInterventionTriggerPoint GetCompletionPoint();
    string GetCompletionScreen();
    bool CheckCompletionConditions();
    void TriggerCompletion();
    string GetUniqueIdentifier();
    InterventionActionType GetActionType();
    string DebugName();
}
