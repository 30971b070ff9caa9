using UnityEngine;

/// <summary>
/// A level objective. It starts at once, or when its start key event fires, and succeeds when its
/// complete key event fires or KillCount units with UnitID are killed. A protect objective
/// instead fails when such a unit is killed and succeeds if the level ends first. A failure with a
/// FailureMessageID fails the level.
/// </summary>
public class Objective : MonoBehaviour
{
	public string ID = string.Empty;
	public string GoalTextID = string.Empty;
	public EHUDObjectiveLayout Layout = EHUDObjectiveLayout.None;

	public string UnitID = string.Empty;
	public int KillCount = 0;
	public bool Protect = false;

	public string KeyEventListenerID = string.Empty;
	public string StartKeyEventID = string.Empty;
	public string CompleteKeyEventID = string.Empty;

	public string FailureMessageID = string.Empty;

	private EObjectiveState m_eState = EObjectiveState.Idle;
	private int m_iKills = 0;
	private HUDObjective m_HUDObjective = null;
	private string m_KeyEventRefID = string.Empty;

	void Awake()
	{
		ObjectiveManager.GetInstance().AddObjective(this);
	}

	void Start()
	{
		if (StartKeyEventID == string.Empty)
		{
			Activate();
		}
		else
		{
			SubscribeToKeyEvent(StartKeyEventID, OnStartKeyEvent);
		}
	}

	public bool IsIdle()
	{
		return m_eState == EObjectiveState.Idle;
	}

	public EObjectiveState GetState()
	{
		return m_eState;
	}

	/// <summary>
	/// Null when there is no goal to show.
	/// </summary>
	public string GetGoalString()
	{
		return (GoalTextID == string.Empty) ? null : GameText.Get(GoalTextID);
	}

	/// <summary>
	/// Kills so far against the kills needed, e.g. "3/5"; null for objectives that count nothing.
	/// </summary>
	public string GetProgressString()
	{
		return (KillCount > 0) ? string.Format("{0}/{1}", m_iKills, KillCount) : null;
	}

	public int GetKills()
	{
		return m_iKills;
	}

	public void OnAttackableObjectEvent(EObjectiveAttackableEvent eEvent, AttackableObject attackable)
	{
		if (m_eState != EObjectiveState.Active || eEvent != EObjectiveAttackableEvent.AttackableKilled || UnitID == string.Empty || attackable.UnitID != UnitID)
		{
			return;
		}

		if (Protect)
		{
			SetState(EObjectiveState.Failure);
			return;
		}

		m_iKills++;
		RefreshHUD();
		if (KillCount > 0 && m_iKills >= KillCount)
		{
			SetState(EObjectiveState.Success);
		}
	}

	/// <summary>
	/// The level has ended or the player died: an objective still running is decided now.
	/// </summary>
	public void OnEnded(bool bLevelFinished)
	{
		if (m_eState == EObjectiveState.Active)
		{
			SetState((bLevelFinished && Protect) ? EObjectiveState.Success : EObjectiveState.Failure);
		}
	}

	/// <summary>
	/// Puts back the state saved at a checkpoint, without the level callbacks of a change.
	/// </summary>
	public void Restore(EObjectiveState eState, int iKills)
	{
		m_iKills = iKills;
		if (eState == EObjectiveState.Active && m_eState == EObjectiveState.Idle)
		{
			Activate();
		}
		else if (eState != EObjectiveState.Idle)
		{
			m_eState = eState;
		}
		RefreshHUD();
	}

	public void OnStartKeyEvent(object target, string param)
	{
		if (m_eState == EObjectiveState.Idle)
		{
			Activate();
		}
	}

	public void OnCompleteKeyEvent(object target, string param)
	{
		if (m_eState == EObjectiveState.Active)
		{
			SetState(EObjectiveState.Success);
		}
	}

	private void Activate()
	{
		m_eState = EObjectiveState.Active;

		if (Layout != EHUDObjectiveLayout.None && Game.GetInstance() != null && Game.GetInstance().GetHUD() != null)
		{
			m_HUDObjective = Game.GetInstance().GetHUD().AddObjective(Layout);
			HUDObjectiveKillCount killCount = m_HUDObjective as HUDObjectiveKillCount;
			if (killCount != null)
			{
				killCount.Init(GoalTextID);
			}
			RefreshHUD();
		}

		if (CompleteKeyEventID != string.Empty)
		{
			SubscribeToKeyEvent(CompleteKeyEventID, OnCompleteKeyEvent);
		}
	}

	private void SetState(EObjectiveState eState)
	{
		m_eState = eState;

		if (m_HUDObjective != null)
		{
			m_HUDObjective.Deactivate(eState == EObjectiveState.Success);
			m_HUDObjective = null;
		}

		if (eState == EObjectiveState.Failure && FailureMessageID != string.Empty && Game.GetInstance() != null)
		{
			Game.GetInstance().GetLevelManager().ObjectiveFailed(FailureMessageID);
		}
	}

	private void RefreshHUD()
	{
		HUDObjectiveKillCount killCount = m_HUDObjective as HUDObjectiveKillCount;
		if (killCount != null)
		{
			killCount.Refresh(GetProgressString());
		}
	}

	private void SubscribeToKeyEvent(string eventID, KeyEventListener.OnNotify onNotify)
	{
		KeyEventListener listener = KeyEventManager.GetInstance().GetListenerByID(KeyEventListenerID);
		if (listener != null)
		{
			KeyEventSub_Cue sub = new KeyEventSub_Cue();
			sub.SetEventID(eventID);
			listener.Subscribe(sub, onNotify, onNotify, ref m_KeyEventRefID);
		}
	}
}
