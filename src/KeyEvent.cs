/*
 * Base key event with Ready, Processing and Done states. Reset runs the InternalReset hook, then
 * sets Ready. Process runs the InternalProcess hook: true sets Done, false sets Processing.
 */
using UnityEngine;

public class KeyEvent
{
	public enum State
	{
		Invalid = 0,
		Ready,
		Processing,
		Done
	}
	public State m_State;

	public string m_RefID = string.Empty;
	
	public KeyEvent()
	{
		Reset();
	}
	
	public virtual string GetDebugString()
	{
		return string.Empty;
	}
	
	public virtual string GetEditorName()
	{
		return "!ERROR!";
	}

	public string GetID()
	{
		return m_RefID;
	}
	
	public void Reset()
	{
		InternalReset();

		m_State = State.Ready;
	}
	
	protected virtual void InternalReset()
	{
	}
	
	public bool Process()
	{
		bool bRes = InternalProcess();

		m_State = bRes ? State.Done : State.Processing;
		
		return bRes;
	}
	
	protected virtual bool InternalProcess()
	{
		return true;
	}
	
	public bool IsDone()
	{
		return m_State == State.Done;
	}
}
