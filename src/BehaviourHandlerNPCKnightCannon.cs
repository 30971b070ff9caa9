/*
 * Sets up a knight cannon with optional recoil, heat glow and shell ejector components. Each shot
 * triggers the recoil and starts continuous shell ejection, and the end of a burst stops the
 * ejection.
 */
using UnityEngine;

public class BehaviourHandlerNPCKnightCannon : BehaviourHandlerNPCKnightWeaponBase
{
	public CannonSubType CannonType;

	public void Setup(CannonSubType CannonSubType, GunBarrelRecoil gbr = null, GunBarrelHeatGlow gbhg = null, ShellEjector se = null )
	{
		CannonType = CannonSubType;

		// SetupBase registers this class's shot and burst handlers on the weapon, so Setup must
		// run before the first shot.
		SetupBase (gbhg);
		m_Recoil = gbr;
		m_ShellEjector = se;
	}

	private ShellEjector m_ShellEjector;
	private GunBarrelRecoil m_Recoil;

	protected override void OnShotFired()
	{
		base.OnShotFired ();

		if( null != m_Recoil )
			m_Recoil.Trigger ();

		if( null != m_ShellEjector )
			m_ShellEjector.SetContinuousEjection(true);
	}

	protected override void OnBurstFinished()
	{
		base.OnShotFired ();

		if( null != m_ShellEjector )
			m_ShellEjector.SetContinuousEjection(false);
	}
}
