using UnityEngine;

/// <summary>
/// One subscription to a key event: the event's ID, and either a public method named to be called
/// with FunctionParam, or a command handed to the subscriber's command handler.
/// </summary>
[System.Serializable]
public class KeyEventSub
{
	[SerializeField]
	private string m_EventID = string.Empty;
	[SerializeField]
	private string m_FunctionName = string.Empty;
	[SerializeField]
	private string m_FunctionParam = string.Empty;
	[SerializeField]
	private WaypointCommand m_Command = new WaypointCommand();
	[SerializeField]
	private EPlayerMovementSpeed m_PlayerSpeed = EPlayerMovementSpeed.Walk;

	public string GetEventID()
	{
		return m_EventID;
	}

	public void SetEventID(string eventID)
	{
		m_EventID = eventID;
	}

	public string GetFunctionName()
	{
		return m_FunctionName;
	}

	public string GetFunctionParam()
	{
		return m_FunctionParam;
	}

	/// <summary>
	/// A player command carrying every field of the stored command, so the same subscription serves
	/// NPC handlers and the player's speed and anim trigger commands (sCommandObjParam is the
	/// trigger).
	/// </summary>
	public WaypointCommand GetCommand()
	{
		PlayerCommand command = new PlayerCommand(m_Command.eWaypointCommand, m_Command.fCommandParam, m_PlayerSpeed, m_Command.sCommandObjParam);
		command.oCommandObjParam = m_Command.oCommandObjParam;
		command.sCommandObjParam = m_Command.sCommandObjParam;
		command.sTargetIDParam = m_Command.sTargetIDParam;
		command.bCommandObjParam = m_Command.bCommandObjParam;
		command.bCommandObjParam2 = m_Command.bCommandObjParam2;
		command.fCommandParam2 = m_Command.fCommandParam2;
		command.eWaypointCommParam = m_Command.eWaypointCommParam;
		return command;
	}
}
