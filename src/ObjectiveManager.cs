using System.Collections.Generic;

/// <summary>
/// Holds the objectives of the current level and passes attackable events on to them. Their
/// states are saved at each checkpoint and put back when the level restarts from it.
/// </summary>
public class ObjectiveManager
{
	private class CheckpointState
	{
		public EObjectiveState m_eState;
		public int m_iKills;
	}

	private static ObjectiveManager s_Instance = null;

	private List<Objective> m_Objectives = new List<Objective>();

	private Dictionary<string, CheckpointState> m_CheckpointStates = new Dictionary<string, CheckpointState>();

	public static ObjectiveManager GetInstance()
	{
		if (s_Instance == null)
		{
			s_Instance = new ObjectiveManager();
		}
		return s_Instance;
	}

	public void AddObjective(Objective objective)
	{
		if (!m_Objectives.Contains(objective))
		{
			m_Objectives.Add(objective);
		}
	}

	public int GetNumObjectives()
	{
		return m_Objectives.Count;
	}

	public Objective GetObjective(int iIndex)
	{
		return m_Objectives[iIndex];
	}

	public Objective FindObjective(string objectiveID)
	{
		return m_Objectives.Find(o => o.ID == objectiveID);
	}

	/// <summary>
	/// Drops the level's objectives. The checkpoint states survive only for a restart from the
	/// checkpoint.
	/// </summary>
	public void Reset(bool bRestartingFromCheckpoint)
	{
		m_Objectives.Clear();
		if (!bRestartingFromCheckpoint)
		{
			m_CheckpointStates.Clear();
		}
	}

	public void OnAttackableObjectEvent(EObjectiveAttackableEvent eEvent, AttackableObject attackable, float fValue)
	{
		foreach (Objective objective in m_Objectives.ToArray())
		{
			objective.OnAttackableObjectEvent(eEvent, attackable);
		}
	}

	public void OnPlayerDead()
	{
		foreach (Objective objective in m_Objectives.ToArray())
		{
			objective.OnEnded(false);
		}
	}

	public void OnLevelFinished()
	{
		foreach (Objective objective in m_Objectives.ToArray())
		{
			objective.OnEnded(true);
		}
	}

	public void OnCheckpointReached()
	{
		m_CheckpointStates.Clear();
		foreach (Objective objective in m_Objectives)
		{
			CheckpointState state = new CheckpointState();
			state.m_eState = objective.GetState();
			state.m_iKills = objective.GetKills();
			m_CheckpointStates[objective.ID] = state;
		}
	}

	public void OnRestartFromCheckpoint()
	{
		foreach (Objective objective in m_Objectives)
		{
			CheckpointState state;
			if (m_CheckpointStates.TryGetValue(objective.ID, out state))
			{
				objective.Restore(state.m_eState, state.m_iKills);
			}
		}
	}

	/// <summary>
	/// A revive continues the level, so no objective may come back from the checkpoint already
	/// failed.
	/// </summary>
	public void ApplyReviveBodgeToAll()
	{
		foreach (CheckpointState state in m_CheckpointStates.Values)
		{
			if (state.m_eState == EObjectiveState.Failure)
			{
				state.m_eState = EObjectiveState.Active;
			}
		}
	}
}
