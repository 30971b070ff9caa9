/*
 * Records one lock: the attackable reference, its HUD marker, whether it is an additional attack,
 * and when the lock was made.
 */
using UnityEngine;



public class PlayerLockedTarget
{
	
	public AttackableObjectReference	m_AttackableRef;
	public HUDLockedTarget				m_HUDLockedTarget;
	public bool							m_bAdditionalAttack;
	public float						m_fTimeLocked;


	
	public PlayerLockedTarget (AttackableObjectReference atkRef, HUDLockedTarget hudItem, bool bAdditionalAttack )
	{
		m_AttackableRef		= atkRef;
		m_HUDLockedTarget	= hudItem;
		m_bAdditionalAttack = bAdditionalAttack;
		
		// Real time since startup is used, so the lock time is not affected by time scale.
		m_fTimeLocked = Time.realtimeSinceStartup;
		
	}


	//----------------------------------------------------------------------------------

	public Vector3 GetPosition()
	{
		return m_AttackableRef.Attackable.GetPosition();
	}
	//-------------------------------------------------------------------
}
