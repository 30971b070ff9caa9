/*
 * Base for per-object behaviours: it caches the object's AttackableObject and Animator in Init and
 * handles Pause waypoint commands. Update counts timed pauses down, and subclasses extend
 * ProcessCommand and Update.
 */
using UnityEngine;

public class BehaviourHandlerBase : MonoBehaviour
{
	private bool m_bPaused = false;
	protected bool m_bIndefinitePause = false;
	protected static PTModuleLog s_Log = PTModuleLog.Create("BehaviourHandler");
	private float m_fPauseDuration = 1.0f;
	protected AttackableObject m_Attackable = null;
	protected Animator m_Animator = null;

	protected virtual bool IsPaused()
	{
		return m_bPaused;
	}
	
	public virtual void Init()
	{
		m_bIndefinitePause = false;
		m_bIndefinitePause = false;
		
		m_Attackable = GetComponent<AttackableObject>();
		m_Animator = GetComponent<Animator>();
	}
	
	public virtual void UnInit()
	{
	}
	
	/// <summary>
	/// Only timed pauses count down; at zero the pause ends and OnComingOutOfPause runs once.
	/// </summary>
	protected virtual void Update()
	{
		if (m_bPaused)
		{
			if (!m_bIndefinitePause)
			{
				m_fPauseDuration -= Time.deltaTime;
				if (m_fPauseDuration <= 0.0f)
				{
					m_bPaused = false;
					OnComingOutOfPause();
				}
			}
		}
	}
	
	protected virtual void OnComingOutOfPause()
	{
	}
	
	public virtual void ProcessCommand(WaypointCommand waypComm)
	{
		switch(waypComm.eWaypointCommand)
		{
		case EWPCommand.Pause:
			HandleWaypointCommand_Pause(waypComm);
			break;
		}
	}

	public virtual void ProcessDefaultCommand()
	{}
	
	/// <summary>
	/// A zero parameter pauses indefinitely, a positive one pauses for that many seconds, and
	/// negative values are ignored.
	/// </summary>
	private void HandleWaypointCommand_Pause(WaypointCommand waypComm)
	{
		if (waypComm.fCommandParam == 0.0f)
		{
			m_bPaused = true;
			m_bIndefinitePause = true;
			m_fPauseDuration = 0.0f;
		}
		else if (waypComm.fCommandParam > 0.0f)
		{
			m_bPaused = true;
			m_bIndefinitePause = false;
			m_fPauseDuration = waypComm.fCommandParam;
		}
	}

	public static PTModuleLog GetLog()
	{
		return s_Log;
	}
}
