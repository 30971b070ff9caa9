using UnityEngine;

/// <summary>
/// Attack that turns the unit to face its target while the weapon is active, handing the facing
/// back to the movement direction once it stops.
/// </summary>
public class BehaviourHandlerFaceTargetAttack : BehaviourHandlerAttack
{
	private BehaviourHandlerWaypointMovement m_Movement = null;

	public override void Init()
	{
		base.Init();

		m_Movement = GetComponent<BehaviourHandlerWaypointMovement>();
	}

	public bool IsInactive()
	{
		return !m_bWeaponActive;
	}

	protected override void Update()
	{
		base.Update();

		if (m_Movement == null)
		{
			return;
		}

		if (m_bWeaponActive && m_TargetObjRef != null && m_TargetObjRef.IsValid())
		{
			m_Movement.FaceTargetState = BehaviourHandlerWaypointMovement.EFaceDir.TowardsTarget;
			m_Movement.TargetFaceDir = m_TargetObjRef.Attackable.GetPosition() - transform.position;
		}
		else
		{
			m_Movement.FaceTargetState = BehaviourHandlerWaypointMovement.EFaceDir.Forward;
		}
	}
}
