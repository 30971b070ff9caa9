/*
 * Casts a player shot up to 1000 units against the player-shot layers, fills the shared AttackInfo
 * with the player's level and the nearest enabled hit, and walks up that hit's hierarchy to find
 * an AttackableObject.
 */
using System;
using System.Collections;
using UnityEngine;

public class PlayerShotRaycaster
{
	public AttackInfo m_AttackInfo = new AttackInfo();

	public bool Fire(AttackDef atkDef, Ray r, ref RaycastHit rh, ref AttackableObject attackable)
	{
		return FireShot(atkDef, r, ref rh, ref attackable);
	}

	public bool FireShot(AttackDef atkDef, Ray ray, ref RaycastHit raycastHit, ref AttackableObject attackable)
	{
		atkDef.GetAttackInfo(m_AttackInfo, Game.GetInstance().GetPlayer().GetLevel());
		float num = 1000f;
		RaycastHit[] array = Physics.RaycastAll(ray, num, LayerHelper.PlayerShotLayerMask());
		// RaycastAll results are sorted nearest-first so the loop meets the closest collider
		// first.
		Array.Sort(array, new HitDistanceComparer());
		foreach (RaycastHit raycastHit3 in array)
		{
			GameObject gameObject = raycastHit3.collider.gameObject;
			if (!raycastHit3.collider.enabled)
			{
				continue;
			}
			// The first enabled hit ends the search whether or not an attackable is found;
			// attackable is then null.
			attackable = FindAttackableParent(gameObject);
			if (attackable != null)
			{
				m_AttackInfo.HitPos = raycastHit3.point;
				m_AttackInfo.HitCollider = raycastHit3.collider;
				raycastHit = raycastHit3;
				return true;
			}
			m_AttackInfo.HitPos = raycastHit3.point;
			m_AttackInfo.HitCollider = raycastHit3.collider;
			raycastHit = raycastHit3;
			return true;
		}
		// On a miss the hit point is set at the ray's full length.
		raycastHit.point = ray.GetPoint(num);
		return false;
	}

	private AttackableObject FindAttackableParent(GameObject objHit)
	{
		AttackableObject attackableObject = null;
		attackableObject = objHit.GetComponent<AttackableObject>();
		// Climbs parents until a component is found, returning null at the root.
		if (attackableObject == null && objHit.transform.parent != null)
		{
			return FindAttackableParent(objHit.transform.parent.gameObject);
		}
		return attackableObject;
	}
}

internal class HitDistanceComparer : IComparer
{
	int IComparer.Compare(object a, object b)
	{
		RaycastHit hitA = (RaycastHit)a;
		RaycastHit hitB = (RaycastHit)b;
		if (hitA.distance > hitB.distance)
		{
			return 1;
		}
		if (hitA.distance < hitB.distance)
		{
			return -1;
		}
		return 0;
	}
}
