/*
 * Serializable waypoint command: an EWPCommand plus generic number, object, string, bool and
 * condition slots whose meaning depends on the command. PlayerCommand adds a movement speed and an
 * animation trigger.
 */
using System;
using UnityEngine;

[Serializable]
public class WaypointCommand
{
	public EWPCommand	eWaypointCommand;
	public float		fCommandParam = 0;
    public UnityEngine.Object   oCommandObjParam;
    public string       sCommandObjParam = String.Empty;
    public string       sTargetIDParam = String.Empty;
    public bool         bCommandObjParam;
    public bool         bCommandObjParam2;
    public float		fCommandParam2;
    public EWPCondition eWaypointCommParam;

    /// <summary>
    /// Defaults to SetDirection with a zero parameter.
    /// </summary>
    public WaypointCommand()
	{
        eWaypointCommand = EWPCommand.SetDirection;
        fCommandParam = 0;
    }
	public WaypointCommand(EWPCommand eCommand,float fCommandParam)
	{
		this.eWaypointCommand = eCommand;
		this.fCommandParam = fCommandParam;
		
	}
}

public class PlayerCommand : WaypointCommand
{
    private EPlayerMovementSpeed m_movementSpeed;
    private string m_animTrigger;

    /// <summary>
    /// The base parameterless constructor runs first, then the type and parameter are overwritten,
    /// so the other base fields keep their defaults.
    /// </summary>
    public PlayerCommand(EWPCommand eCommand,float fCommandParam, EPlayerMovementSpeed eMoveSpeed, string animTrigger)
	{
		this.eWaypointCommand = eCommand;
		this.fCommandParam = fCommandParam;
        m_movementSpeed = eMoveSpeed;
        m_animTrigger = animTrigger;
    }
    
    public EPlayerMovementSpeed MovementSpeed {get {return m_movementSpeed;}}
    public string AnimTrigger {get {return m_animTrigger;}}
}
