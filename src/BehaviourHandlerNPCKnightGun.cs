/*
 * Sets up a knight gun's subtype, impact prefab and heat glow, and uses SetupBase to hook the
 * weapon's shot and burst callbacks.
 */
using UnityEngine;

public class BehaviourHandlerNPCKnightGun : BehaviourHandlerNPCKnightWeaponBase
{
	public GunSubType GunType;

	public void Setup(GunSubType gunType, GunBarrelHeatGlow gbhg, GameObject impactPrefab)
	{
		GunType = gunType;
		m_impactPrefab = impactPrefab;

		SetupBase (gbhg);
	}

	private GameObject m_impactPrefab;

	protected override void OnShotFired()
	{
		base.OnShotFired ();
	}

	protected override void OnBurstFinished()
	{
		base.OnShotFired ();
	}

}
