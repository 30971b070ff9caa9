/*
 * Spawns pooled effect prefabs by ID from a list of named entries, attaching each to its
 * configured point with an orientation and offset. Spawned effects go into an active list. Update
 * returns each finished effect to the pool and removes it, while CleanUp returns all of them
 * regardless. An entry can name a replacement ID, which is used instead when the player has the
 * power fist.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

/// <summary>
/// One spawnable effect: its lookup ID, prefab, attach point, local offset and rotation, axis
/// orientation, whether it detaches into world space, and an optional replacement ID.
/// </summary>
[System.Serializable]
public class CharacterEffectListEntry
{
	public string ID = string.Empty;
	public GameObject Prefab;
	public GameObject AttachPoint;
	public Vector3 AttachPos = Vector3.zero;
	public Quaternion AttachRot = Quaternion.identity;
	public CharacterEffectOrientation Orient = CharacterEffectOrientation.Y;
	public bool WorldSpace = false;
	public string SwapIDForPowerFist = string.Empty;
}


public class CharacterEffects : MonoBehaviour {
	public List<CharacterEffectListEntry> Effects = new List<CharacterEffectListEntry>();
	List<CharacterEffect> m_ActiveEffects = new List<CharacterEffect>();

	public void Init()
	{
	}

	public void CleanUp()
	{
		for ( int i=m_ActiveEffects.Count-1; i>=0; --i )
		{
			PTPoolManager.ReturnToPool( m_ActiveEffects[i].gameObject);

		}
		m_ActiveEffects.Clear();
	}

	void Update()
	{
		// Iterating backwards keeps the remaining indices valid while RemoveAt shifts later
		// entries.
		for ( int i=m_ActiveEffects.Count-1; i>=0; --i )
		{
			if ( m_ActiveEffects[i].IsFinished() )
			{
				PTPoolManager.ReturnToPool(m_ActiveEffects[i].gameObject);
				m_ActiveEffects.RemoveAt( i );
			}
		}
	}


	/// <summary>
	/// Unknown IDs are ignored. The orientation rotation is applied before the entry's own
	/// AttachRot, and any orientation not listed here leaves it at identity.
	/// </summary>
	public void Spawn( string strID )
	{
		CharacterEffectListEntry effect = FindByID( strID );
		if ( effect != null )
		{
			CharacterEffect obj = PTPoolManager.AllocFromPool(effect.Prefab, PTPoolManager.EObjectType.FX).GetComponent<CharacterEffect>();
			obj.transform.SetParent( effect.AttachPoint.transform, false );
			obj.transform.localPosition = effect.AttachPos;

			Quaternion rot          = effect.AttachRot;
			Quaternion orientedRot  = Quaternion.identity;
			if ( effect.Orient == CharacterEffectOrientation.Y )
			{
				orientedRot = Quaternion.Euler( 0,0,-90 );
			}
			if( effect.Orient == CharacterEffectOrientation.Z )
			{
				orientedRot = Quaternion.Euler( -90,0,0 );
			}
			if( effect.Orient == CharacterEffectOrientation.NegativeX )
			{
				orientedRot = Quaternion.Euler( 0,0,90 );
			}
			if( effect.Orient == CharacterEffectOrientation.NegativeY )
			{
				orientedRot = Quaternion.Euler( 0,0,180 );
			}
			if( effect.Orient == CharacterEffectOrientation.NegativeZ )
			{
				orientedRot = Quaternion.Euler( 90,0,0 );
			}

			obj.transform.localRotation = orientedRot * rot;
			
			// The local transform is set first, then unparenting with worldPositionStays true
			// leaves the effect at the attach point but stops it following afterward.
			if ( effect.WorldSpace )
			{
				obj.transform.SetParent(null, true);
			}


			m_ActiveEffects.Add( obj );
		}
	}

	/// <summary>
	/// Returns the first matching entry. If that entry has a non-empty replacement ID and the
	/// player has the power fist, the replacement is looked up recursively instead, giving null if
	/// it is not found.
	/// </summary>
	CharacterEffectListEntry FindByID( string strID )
	{
		for ( int i=0; i<Effects.Count; ++i )
		{
			if ( Effects[i].ID == strID )
			{
				if ( Effects[i].SwapIDForPowerFist!=null && Effects[i].SwapIDForPowerFist != string.Empty )
				{
					bool hasPowerFist = Game.GetInstance().GetPlayer().HasPowerFist();
					if ( hasPowerFist )
					{
						return FindByID( Effects[i].SwapIDForPowerFist );
					}
				}
				return Effects[i];
			}
		}
		return null;
	}
}
