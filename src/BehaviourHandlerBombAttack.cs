using UnityEngine;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// Drops bombs from launch points, each used once per Init. A used point is hidden after its shot
/// and shown again at Init.
/// </summary>
public class BehaviourHandlerBombAttack : BehaviourHandlerAttack
{
	/// <summary>
	/// The available list of bomb launch transforms.
	/// </summary>
	public List<Transform>	BombLaunchTransforms;

	/// <summary>
	/// The max angle on the y that we can attack at.
	/// </summary>
	public float	MaxYAngle = 35;

	/// <summary>
	/// The max range that we can bomb targets at.
	/// </summary>
	public float	MaxRange = 30;

	/// <summary>
	/// The minimum range that we should fire bombs.
	/// </summary>
	public float	MinRange = 10;

	/// <summary>
	/// The minimum height from which this unit should use it's bombs.
	/// </summary>
	public float	MinHeight = 5;
	
	/// <summary>
	/// Remember the unused list of bomb launchers so we don't pick the same one
	/// </summary>
	private List<Transform> UnusedBombLaunchTransform = new List<Transform>();

	/// <summary>
	/// Remember the last transform used, because we can't fire a bomb launcher that we already fired.
	/// </summary>
	private Transform		LastTransformToBeUsed;

	public override void Init()
	{
		base.Init();

		foreach(Transform trans in BombLaunchTransforms)
		{
			trans.gameObject.SetActive(true);
		}

		if(UnusedBombLaunchTransform != null)
		{
			UnusedBombLaunchTransform.Clear();
		}

		foreach(Transform trans in BombLaunchTransforms)
		{
			UnusedBombLaunchTransform.Add(trans);
		}

		//also set the delegate on the waepon
		Weapon.OnShoot = OnBombLaunched;
	}

	protected override void Update_Attacking()
	{
		// Weapon things..			
		if (m_bWeaponActive && Weapon.IsReady())
		{
			SelectTarget();

			// run the default check first, it's generic
			if (Weapon.CanFire(m_TargetObjRef, m_vAttackPosOnTarget))
			{
				if(UnusedBombLaunchTransform.Count > 0)
				{
					// The target point is converted from the target's local space.
					Vector3 targetPosition = m_TargetObjRef.Attackable.transform.TransformPoint(m_vAttackPosOnTarget);
					Vector3 vecToTarget = targetPosition - transform.position;

					//NOTE: There will be a different available transforom from which the bomb will be launched
					//depending on the position of the target, so we have to first find out the transform that will be used

					LastTransformToBeUsed = UnusedBombLaunchTransform[Random.Range(0, UnusedBombLaunchTransform.Count)];
					Vector3 bombPosition = LastTransformToBeUsed.position;

					//make sure that the Bomb launcher is higher then the target
					bool bCanBomb = bombPosition.y > targetPosition.y + MinHeight;					

					// only bomb the target, if they're further away than the MinRange, but closer than the MaxRange
					vecToTarget.y = 0;
					// This is plain horizontal distance because y was zeroed. A target 20 ahead
					// and 8 below counts as 20, inside the default 10 to 30.
					float sqrDistToTarget = vecToTarget.magnitude;
					bool bInAttackRange = sqrDistToTarget > MinRange && sqrDistToTarget < MaxRange;

					// make sure the target is within our attack angle on the y
					Vector3 vecForward = transform.forward;
					vecForward.y = 0;
				
					vecToTarget.Normalize();
					vecForward.Normalize();

					float cos		= Mathf.Cos(Mathf.Deg2Rad * MaxYAngle);
					// Accepts targets within MaxYAngle of forward on the horizontal plane. The
					// default 35 degrees gives a cosine of about 0.819.
					bool bCloseToEnough = Vector3.Dot(vecToTarget, vecForward) > cos;

					if (bCanBomb && bInAttackRange && bCloseToEnough)
					{
						//remove the current transform
						UnusedBombLaunchTransform.Remove(LastTransformToBeUsed);

						//fire the bomb launcher by sending the right launch transform
						Weapon.ShotLaunchDataList[0].LaunchTransform = LastTransformToBeUsed;
						Weapon.Fire();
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
		}
	}

	private void OnBombLaunched()
	{
		//Disable the object the fires the bomb so we don't rotate it 
		Weapon.ShotLaunchDataList[0].LaunchTransform.gameObject.SetActive(false);
	}
}
