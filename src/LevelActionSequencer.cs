/*
 * Runs a list of level actions one at a time. Begin moves the state from Waiting to Processing and
 * takes the actions. Update processes only the head action each frame and removes it when
 * InternalProcess returns true, until the list is empty and the state becomes Finished. With the
 * KeyEvent trigger, Start subscribes to a key event, and its first delivery calls Begin and
 * unsubscribes.
 */
using System.Collections.Generic;
using UnityEngine;

public class LevelActionSequencer : MonoBehaviour
{
	protected enum EState
	{
		Waiting,
		Processing,
		Finished
	};
	
	private const float k_fHandleSize = 0.75f;
	private const float k_fHandleSpacing = 0.35f;

	[SerializeField]
	protected LevelActionList m_LevelActionList;

	public SequencerTrigger m_Trigger;

	public string 	Notes;

	protected EState	m_eState;

	private bool		m_bKeyEventSubscribed = false;
	public string		m_KeyEventListenerID = string.Empty;
	public string		m_KeyEventID = string.Empty;

	protected bool 		m_IsDone = true;

	private List<LevelAction> m_ProcessingActions = new List<LevelAction>();

	private string m_KeyEventSubscriptionRef = string.Empty;
	private static int s_iKeyEventSubID = 0;

	public virtual void Start()
	{
		if (m_Trigger == SequencerTrigger.KeyEvent)
		{
			SubscribeToKeyEvent();
		}
	}

	public bool IsProcessing
	{
		get
		{
			return m_eState == EState.Processing;
		}
	}

	public bool IsFinished
	{
		get
		{
			return m_eState == EState.Finished;
		}
	}


	public virtual void Begin ()
	{
		// Acts only from Waiting, so a running or finished sequencer does not restart.
		if (m_eState == EState.Waiting)
		{
			m_eState = EState.Processing;
			
			m_IsDone = false;
			
			m_ProcessingActions.Clear();
			m_ProcessingActions = m_LevelActionList.GetLevelActions();
		}
	}


	public virtual void Update()
	{
		if (m_eState == EState.Processing)
		{
			m_IsDone = false;
			
			// Only the head action is processed.
			if (m_ProcessingActions.Count > 0)
			{
				LevelAction action = m_ProcessingActions[0];
				if (action.InternalProcess(Time.deltaTime))
				{
					m_ProcessingActions.Remove(action);
				}
			}
			
			// An empty action list finishes on the first processing frame.
			if (m_ProcessingActions.Count <= 0)
			{
				m_IsDone = true;
				m_eState = EState.Finished;
			}
		}
		
	}


	public List<LevelAction> GetLevelActions()
	{
		if (m_LevelActionList == null)
		{
			// Created on demand, so callers get a list even when none was assigned.
			m_LevelActionList = new LevelActionList();
		}
		
		return m_LevelActionList.GetLevelActions();
	}




	public void OnKeyEvent(object target, string param = "")
	{
		if (m_Trigger == SequencerTrigger.KeyEvent)
		{
			Begin ();

			UnsubscribeFromKeyEvent();
		}
	}

	private void UnsubscribeFromKeyEvent()
	{
		if (m_bKeyEventSubscribed)
		{
			KeyEventManager.GetInstance().GetListenerByID(m_KeyEventListenerID).MarkUnsubscribe(m_KeyEventID, m_KeyEventSubscriptionRef, m_KeyEventListenerID);
			m_bKeyEventSubscribed = false;
		}
	}

	private void SubscribeToKeyEvent()
	{
		if (!m_bKeyEventSubscribed)
		{
			KeyEventSub sub;
			sub = new KeyEventSub_Cue();
			sub.SetEventID(m_KeyEventID);

			// A static counter makes each reference distinct within the run, e.g.
			// LevelActionSequencer[KE0], then LevelActionSequencer[KE1].
			m_KeyEventSubscriptionRef = string.Format("LevelActionSequencer[KE{0}]", s_iKeyEventSubID++);
			KeyEventManager.GetInstance().GetListenerByID(m_KeyEventListenerID).Subscribe(sub, OnKeyEvent, OnKeyEvent, ref m_KeyEventSubscriptionRef);

			m_bKeyEventSubscribed = true;
		}
	}

}
