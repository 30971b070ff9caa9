/*
 * Handle to a registered attackable: the manager fills it on add and empties it on remove, so
 * IsValid tells holders whether Attackable is live.
 */
using UnityEngine;

public class AttackableObjectReference
{
	private AttackableObject m_attackable;
	private bool m_bValid;

	public AttackableObjectReference()
	{
	}
	
	public AttackableObject Attackable
	{
		get { return m_attackable; }
	}
	
	public bool IsValid()
	{
		return(m_bValid);
	}

	public void OnObjectAdd( AttackableObject atk )
	{
		m_attackable = atk;
		m_bValid = true;
	}

	public void OnObjectRemoved()
	{
		m_attackable = null;
		m_bValid = false;
	}
}
