/// <summary>
/// Fires once the objective with ObjectiveID has succeeded.
/// </summary>
[System.Serializable]
public class KeyEvent_ObjectiveCompleted : KeyEvent
{
	public string ObjectiveID = string.Empty;

	protected override bool InternalProcess()
	{
		Objective objective = ObjectiveManager.GetInstance().FindObjective(ObjectiveID);
		return objective != null && objective.GetState() == EObjectiveState.Success;
	}
}
