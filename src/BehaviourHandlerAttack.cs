/*
 * Drives an NPCWeapon from waypoint commands and fires it each frame. ProcessCommand forwards only
 * the weapon command that matches WeaponType, and HandleWaypointCommand_Weapon then arms the
 * weapon with a burst count and target ID. Update_Attacking, once the weapon is ready, calls
 * SelectTarget and then fires, counting bursts down to OnFinishShooting. Init, or SetNPCWeapon,
 * must run after Weapon is assigned, because both capture the weapon's threat-indicator setting.
 */
using UnityEngine;

public class BehaviourHandlerAttack : BehaviourHandlerBase
{
	protected bool m_bWeaponEnabled = false;
	
	public NPCWeapon Weapon = null;
	public EBHWeaponType WeaponType;

	/// <summary>
	/// Target chosen by SelectTarget; it is re-picked only when null or invalid, or when the
	/// attackable reports a target change.
	/// </summary>
	protected AttackableObjectReference m_TargetObjRef;
	/// <summary>
	/// Remaining Fire calls before OnFinishShooting; zero or negative means no countdown, so an
	/// active weapon keeps firing until a zero-parameter command.
	/// </summary>
	protected int m_iNumBurstsToFire;
	
	protected bool m_bWeaponActive;
	
	protected Vector3 m_vAttackPosOnTarget = Vector3.zero;
	/// <summary>
	/// The weapon's own UseThreatIndicator value, captured in Init or SetNPCWeapon; SelectTarget,
	/// HandleWaypointCommand_Weapon and UnInit restore it after turning the indicator off.
	/// </summary>
	private bool m_bUsesThreatIndicator;

	public bool WeaponActive
	{
		get
		{
			return m_bWeaponActive;
		}
	}

	public void Awake()
	{
		m_Attackable = GetComponent<AttackableObject>();
	}

	public override void Init()
	{
		base.Init();
		
		if (null != Weapon)
		{
			Weapon.Init(m_Attackable);
		}

		m_iNumBurstsToFire = 0;

		m_bWeaponActive = false;
		if (null != Weapon)
		{
			m_bUsesThreatIndicator = Weapon.UseThreatIndicator;
		}
		else
		{
			m_bUsesThreatIndicator = false;
		}
	}

	public override void UnInit()
	{
		if (null != Weapon)
		{
			Weapon.UseThreatIndicator = m_bUsesThreatIndicator;
		}
	}

	protected virtual void SelectTarget()
	{
		// A stay-on-target attack is dropped once no active object carries the target ID any more.
		if (m_Attackable.GetStayOnTargetAttack() && AttackableObjectManager.GetActiveObjectCountWithID(m_Attackable.TargetID) == 0)
		{
			m_Attackable.SetStayOnTargetAttack(false);
		}

		if ((m_Attackable.TargetID != string.Empty))
		{
			if ((null == m_TargetObjRef || !m_TargetObjRef.IsValid() || m_Attackable.TargetHasChanged()))
			{
				AttackableObjectReference tmp = AttackableObjectManager.GetRandomObjectRefWithID(m_Attackable.TargetID);
				if (null != tmp)
				{
					m_TargetObjRef = tmp;
					Weapon.UseThreatIndicator = false;
				}
				else if (!m_Attackable.IsFriendly())
				{
					// No object with that ID is active: hostile units fall back to the player and
					// keep the captured indicator setting, while friendly ones keep their previous
					// target.
					m_TargetObjRef = Game.GetInstance().GetPlayer().Ref;
					Weapon.UseThreatIndicator = m_bUsesThreatIndicator;
				}
			}
		}
		else if(!m_Attackable.IsFriendly())
		{
			m_TargetObjRef = Game.GetInstance().GetPlayer().Ref;

			Weapon.UseThreatIndicator = m_bUsesThreatIndicator;
		}
		else
		{
			Weapon.UseThreatIndicator = false;
		}

		// Get the target point
		if (null != m_TargetObjRef && m_TargetObjRef.IsValid())
		{
			// Stored in the target's local space; Update_Attacking passes it with the reference to
			// CanFire.
			m_vAttackPosOnTarget = m_TargetObjRef.Attackable.GetLocalTargetPoint();
		}
	}

	protected override void Update()
	{
		base.Update();

		Update_Attacking();
	}

	protected virtual void Update_Attacking()
	{
		// Weapon things..			
		if (m_bWeaponActive && null != Weapon && Weapon.IsReady())
		{
			SelectTarget();

			if (Weapon.CanFire(m_TargetObjRef, m_vAttackPosOnTarget))
			{
				Weapon.Fire();

				// Only positive counts are decremented; a command of 2.6 rounds to 3, and the
				// third successful Fire disarms the weapon.
				if (m_iNumBurstsToFire > 0)
				{
					m_iNumBurstsToFire--;
					if (m_iNumBurstsToFire == 0)
					{
						OnFinishShooting();
					}
				}
			}
		}
	}

	public override void ProcessCommand(WaypointCommand waypComm)
	{
		base.ProcessCommand(waypComm);
		
		switch(waypComm.eWaypointCommand)
		{
		case EWPCommand.PrimaryWeapon:
		case EWPCommand.SecondaryWeapon:
		case EWPCommand.TertiaryWeapon:
		case EWPCommand.QuaternaryWeapon:
			if ((EBHWeaponType.Primary == WeaponType && waypComm.eWaypointCommand == EWPCommand.PrimaryWeapon) || 
			    (EBHWeaponType.Secondary== WeaponType && waypComm.eWaypointCommand == EWPCommand.SecondaryWeapon) ||
			    (EBHWeaponType.Tertiary == WeaponType && waypComm.eWaypointCommand == EWPCommand.TertiaryWeapon) ||
				(EBHWeaponType.Quaternary == WeaponType && waypComm.eWaypointCommand == EWPCommand.QuaternaryWeapon))
			{
				HandleWaypointCommand_Weapon(waypComm);
			}
			break;
		}
	}
	
	protected virtual void HandleWaypointCommand_Weapon(WaypointCommand waypComm)
	{
		// Only an exact 0 stops firing; other values are rounded, so 0.4 arms the weapon with a
		// count of 0 that never runs out.
		if (waypComm.fCommandParam == 0.0f)
		{
			m_iNumBurstsToFire = 0;
			OnFinishShooting();
		}
		else
		{
			m_bWeaponActive = true;
			m_iNumBurstsToFire = Mathf.RoundToInt(waypComm.fCommandParam);
			m_Attackable.TargetID = waypComm.sTargetIDParam;
			m_Attackable.SetStayOnTargetAttack(waypComm.bCommandObjParam2);
			if (null != Weapon)
			{
				// The condition reduces to friendly or a non-empty target ID; only a hostile unit
				// with no ID keeps the threat indicator.
				if (m_Attackable.IsFriendly() || (!m_Attackable.IsFriendly() && m_Attackable.TargetID != string.Empty))
				{
					Weapon.UseThreatIndicator = false;
				}
				else
				{
					Weapon.UseThreatIndicator = m_bUsesThreatIndicator;
				}
			}
		}
	}

	protected virtual void OnFinishShooting()
	{
		m_bWeaponActive = false;
	}
	
	public static EWPCommand GetEWPCommandForWeaponType(EBHWeaponType weaponType)
	{
		// Any value outside the four listed types falls back to PrimaryWeapon.
		EWPCommand ewpCommand = EWPCommand.PrimaryWeapon;
		switch(weaponType)
		{	
		case EBHWeaponType.Primary:
			ewpCommand = EWPCommand.PrimaryWeapon;
			break;
		case EBHWeaponType.Secondary:
			ewpCommand = EWPCommand.SecondaryWeapon;
			break;
		case EBHWeaponType.Tertiary:
			ewpCommand = EWPCommand.TertiaryWeapon;
			break;
		case EBHWeaponType.Quaternary:
			ewpCommand = EWPCommand.QuaternaryWeapon;
			break;
		}

		return ewpCommand;
	}

	public void SetNPCWeapon(NPCWeapon npcWpn)
	{
		Weapon = npcWpn;

		if (null != Weapon)
		{
			m_bUsesThreatIndicator = Weapon.UseThreatIndicator;
		}
		else
		{
			m_bUsesThreatIndicator = false;
		}
	}
}
