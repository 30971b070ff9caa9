using UnityEngine;

[System.Serializable]
public class LevelAction_Wait : LevelAction
{
	/// <summary>
	/// Shared across all instances so each subscription gets a distinct reference string, such as
	/// "LevelAction_Wait[KE0]" and then "LevelAction_Wait[KE1]".
	/// </summary>
	private static int s_iKeyEventSubID = 0;
	public ELevelAction_WaitCondition Condition;
	public float Duration = 0;

	public string KeyEventListenerID = string.Empty;
	public string KeyEventID = string.Empty;

	private float m_fTimer = 0;
	private bool m_bKeyEventSubscribed = false;
	private bool m_bKeyEventFired = false;
	private string m_KeyEventSubscriptionRef = string.Empty;

	public LevelAction_Wait()
	{

	}

	/// <summary>
	/// Returns true to let the action continue. In KeyEvent mode, that needs a living player, idle
	/// weapon control and an event that has already fired. The first false result subscribes
	/// lazily. Otherwise time accumulates, so with a Duration of 2 and steps of 0.5 the fourth call
	/// returns true.
	/// </summary>
	protected override bool Process(float fTimeStep)
	{
		if(Condition == ELevelAction_WaitCondition.KeyEvent)
		{
			bool bDoContinue = true;
			if(Game.GetInstance().GetPlayer().IsDead())
			{
				bDoContinue = false;
			}
			else if(PlayerWeaponControl.GetInstance().State != WeaponControlState.Idle)
			{
				bDoContinue = false;
			}
			else
			{
				bDoContinue = m_bKeyEventFired;
			}
			if(!bDoContinue && !m_bKeyEventSubscribed)
			{
				SubscribeToKeyEvent();
			}
			return bDoContinue;
		}
		else
		{
			m_fTimer += fTimeStep;
			return m_fTimer >= Duration;
		}
	}

	/// <summary>
	/// Drops any live subscription and clears the fired flag, so a rerun must see a new event.
	/// </summary>
	protected override void Reset()
	{
		base.Reset();
		m_fTimer = 0;
		if(m_bKeyEventSubscribed)
		{
			UnsubscribeFromKeyEvent();
		}
		m_bKeyEventSubscribed = false;
		m_bKeyEventFired = false;
	}

	/// <summary>
	/// Passed as both callbacks to Subscribe. The fired flag stays set until Reset.
	/// </summary>
	public void OnKeyEvent(object target, string param = "")
	{
		m_bKeyEventFired = true;
		UnsubscribeFromKeyEvent();
	}

	void UnsubscribeFromKeyEvent()
	{
		if(m_bKeyEventSubscribed)
		{
			KeyEventManager.GetInstance().GetListenerByID(KeyEventListenerID).MarkUnsubscribe(KeyEventID, m_KeyEventSubscriptionRef, KeyEventListenerID);
			m_bKeyEventSubscribed = false;
		}
	}

	void SubscribeToKeyEvent()
	{
		if(!m_bKeyEventSubscribed)
		{
			KeyEventSub newSub = new KeyEventSub_Cue();
			newSub.SetEventID(KeyEventID);
			m_KeyEventSubscriptionRef = string.Format("LevelAction_Wait[KE{0}]", s_iKeyEventSubID++);
			// The reference is passed by ref, and Unsubscribe reuses whatever value is stored
			// afterwards.
			KeyEventManager.GetInstance().GetListenerByID(KeyEventListenerID).Subscribe(newSub, OnKeyEvent, OnKeyEvent, ref m_KeyEventSubscriptionRef);
			m_bKeyEventSubscribed = true;
		}
	}
	//EDITOR
	public override string GetEditorName()
	{
		return "Wait";
	}
}
