/*
 * A ProjectileMissile that moves a front transform rather than its root. Its trail mesh is cleared
 * on every launch, it stays visible after dying, and it waits a configurable time in the Dead
 * state before returning to the pool.
 */
using UnityEngine;

public class TubeProjectile : ProjectileMissile
{
	[SerializeField]
	private TubeTrail m_tubeTrail;
    
	[SerializeField]
	private Transform m_tubeFrontTransform;

	[SerializeField]
	private float m_timeBeforeDespawn = 1.2f;

	public override void Launch(Vector3 vFrom, Vector3 vDir, AttackableObjectReference target, AttackableObject parent, 
                                Vector3 vOffset, FactionType sourceFaction, int iNPCAttackID = 0, bool bApplyDamageMod = false)
	{
		// Must be set before base.Launch, which positions and aims m_projectileTransform.
		m_projectileTransform = m_tubeFrontTransform;
		transform.position = vFrom; // can't set localPosition in 0,0,0 on start

		base.Launch(vFrom, vDir, target, parent, vOffset, sourceFaction, iNPCAttackID, bApplyDamageMod); 
		// Cleared after the base launch, so no mesh from the previous flight is left behind.
		m_tubeTrail.ClearMesh();
	}
	
	public override void Launch(Vector3 vFrom, Vector3 vAt, Vector3 vTargetVel, AttackableObject parent, 
                                Vector3 vOffset, FactionType sourceFaction, int iNPCAttackID = 0, bool bModifyDamage = false, float fDamageBuffFactor = 1f)
	{
		m_projectileTransform = m_tubeFrontTransform;
		transform.position = vFrom; // can't set localPosition in 0,0,0 on start

		base.Launch(vFrom, vAt, vTargetVel, parent, vOffset, sourceFaction, iNPCAttackID, bModifyDamage, fDamageBuffFactor); 
		m_tubeTrail.ClearMesh();
	}
	
	protected override void UpdateDeathState()
	{
		m_fTimeOffScreen += Time.deltaTime;
		
		// Uses the same off-screen timer as the base, with a configurable limit in place of 0.2 s.
		if (m_fTimeOffScreen > m_timeBeforeDespawn)
		{
			PTPoolManager.ReturnToPool(gameObject);
		}
	}

	/// <summary>
	/// Left empty so the tube and its trail stay visible after death until the object despawns.
	/// </summary>
	protected override void OnDeath()
	{
	}
}
