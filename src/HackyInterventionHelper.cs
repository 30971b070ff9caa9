/// <summary>
/// Tells the recommended activities whether one of the campaign map interventions is still to
/// play: not done, and its trigger conditions hold now.
/// </summary>
public static class HackyInterventionHelper
{
	/// <summary>
	/// Action data (popup names) of the map intros in the intervention data.
	/// </summary>
	private const string k_patrolsMapIntro = "UJ06Patrols_01";
	private const string k_objectivesMapIntro = "UJ05Objectives_01";

	public static bool IsChapterGateInterventionPending()
	{
		PTUIIInterventionData data = PTInterventionSystem.GetInterventionData();
		for (int i = 0; i < data.GetInterventionCount(); i++)
		{
			PTUIIIntervention intervention = data.GetIntervention(i);
			if (intervention.GetActionType() == InterventionActionType.GoToNextLockedChapterGate && IsPending(intervention))
			{
				return true;
			}
		}
		return false;
	}

	public static bool IsObjectivesMapInterventionPending()
	{
		return IsPending(PTInterventionSystem.GetInterventionData().GetIntervention(k_objectivesMapIntro));
	}

	public static bool IsPatrolsMapInterventionPending()
	{
		return IsPending(PTInterventionSystem.GetInterventionData().GetIntervention(k_patrolsMapIntro));
	}

	private static bool IsPending(PTUIIIntervention intervention)
	{
		return intervention != null && !intervention.IsCompleted() && intervention.CheckTriggerConditions();
	}
}
