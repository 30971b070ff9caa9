using UnityEngine;

/// <summary>
/// Forwards matching weapon commands to a missile launcher or, if there is none, a generic attack
/// handler. Once flagged destroyed it ignores all commands.
/// </summary>
public class BehaviourHandlerDestructibleWeapon : BehaviourHandlerBase
{
	/// <summary>
	/// The type of weapon we have
	/// </summary>
	[SerializeField]
	EBHWeaponType		WeaponType;

	/// <summary>
	/// The body part we are destroying corresponding to this weapon
	/// </summary>
	[SerializeField] 
	AttackableDestructibleBodyPart	m_bodyPart;
	
	/// <summary>
	/// Optional - The classic missile launcher instance, if we have a missile launcher component
	/// </summary>
	[SerializeField]
	NPCMissileLauncher					m_missileLauncher;

	/// <summary>
	/// Optional - The classic weapon instance, if we have a generic weapon
	/// </summary>
	[SerializeField]
	BehaviourHandlerAttack				m_genericWeapon;

	/// <summary>
	/// The destroyed flag to check if we should recieve commands for this weapon
	/// </summary>
	private bool m_destroyed;

	/// <summary>
	/// The body part ID, used to enable and disable the smoke
	/// </summary>
	[SerializeField]
	private int m_bodyPartID = 1;

	public override void Init()
	{
		base.Init();

		m_destroyed = false;

		if(null != m_genericWeapon)
		{
			m_genericWeapon.enabled = true;
		}
	}

	public override void ProcessCommand(WaypointCommand wpComm)
	{
		//the destroyed component should not receive commands anymore
		if(!m_destroyed)
		{
			base.ProcessCommand(wpComm);

			//missile attack command
			if((EWPCommand.PrimaryWeapon == wpComm.eWaypointCommand && EBHWeaponType.Primary == WeaponType) || 
				(EWPCommand.SecondaryWeapon == wpComm.eWaypointCommand && EBHWeaponType.Secondary == WeaponType) ||
				(EWPCommand.TertiaryWeapon == wpComm.eWaypointCommand && EBHWeaponType.Tertiary == WeaponType) ||
				(EWPCommand.QuaternaryWeapon == wpComm.eWaypointCommand && EBHWeaponType.Quaternary == WeaponType))
			{
				// When both are set, only the missile launcher gets the command.
				if( null != m_missileLauncher)
				{
					// The parameter is rounded, e.g. 2.6 becomes 3 attacks.
					m_missileLauncher.SetAttackTimes(Mathf.RoundToInt(wpComm.fCommandParam)); //convert to int and send to the missile launcher
				}
				else if(null != m_genericWeapon)
				{
					m_genericWeapon.ProcessCommand(wpComm); 
				}
			}//destructible body commandd
			else if(EWPCommand.ToggleDestructibleBodyPart == wpComm.eWaypointCommand && wpComm.fCommandParam == m_bodyPartID)
			{
				m_bodyPart.EnableDamage(wpComm.bCommandObjParam);
			}
		}
		
	}

	/// <summary>
	/// Destroys this weapon and disables the related gun
	/// </summary>
	public void FlagAsDestroyed()
	{
		// Init clears this flag and enables the generic weapon again.
		m_destroyed = true;
		if( null != m_missileLauncher)
		{
			m_missileLauncher.CancelAttack();
		}
		else if(null != m_genericWeapon)
		{
			// A disabled component gets no Update calls, so the handler stops firing.
			m_genericWeapon.enabled = false; 
		}
	}


}
