/*
 * Keeps a static registry of every active attackable, with running counts per tag and per type,
 * and answers queries over it by ID, type, spawner flags and friendliness. AddObject and
 * RemoveObject keep the list, the counts and each object's Ref in step, and forward type counts to
 * the procedural enemy manager when one is set. ApplyDamage hits a direct target and then spreads
 * area damage to others in range. Health-bar selection works in two steps: damage code offers
 * candidates through AttackableHealthbarCandidate during a frame, and Process, run once per frame,
 * promotes or times out the shown enemy and clears the candidate.
 */
using System.Collections.Generic;
using UnityEngine;

public class AttackableObjectManager
{
	/// <summary>
	/// Single list of registered objects in insertion order; the Contains checks in AddObject and
	/// RemoveObject stop duplicates.
	/// </summary>
	private static List<AttackableObject> s_AllObjects = new List<AttackableObject>();

	private static Dictionary<string, int> s_ObjectCountsByTag = new Dictionary<string, int>();

	private static Dictionary<System.Type, int> s_ObjectCountsByType = new Dictionary<System.Type, int>();

	private static AttackableObjectReference s_CurrentEnemyHealthBar = null;

	private static AttackableObjectReference s_CandidateEnemyHealthBar = null;

	/// <summary>
	/// Highest damage offered this frame; Process resets it to zero so that each frame's candidate
	/// is the hardest-hit object.
	/// </summary>
	private static float s_fCandidateEnemyHealthBarDamage = 0f;

	/// <summary>
	/// Seconds since the shown health bar last switched or was refreshed; Process tests it against
	/// 0.35 s and 2 s.
	/// </summary>
	private static float s_fCurrentHealthBarTimer = 0f;
	
	private static ProceduralMapEnemyManager s_ProceduralMapEnemyManager = null;
	
	private struct BlastDamage
	{
		public AttackableObject	m_Attackable;
		public float		m_fDmgScale;
	}
	
	/// <summary>
	/// Scratch list that is filled and cleared within a single ApplyDamage call.
	/// </summary>
	private static List<BlastDamage>	s_ObjectsHitByBlast = new List<BlastDamage>();

	public static void Reset()
	{
		// Counts are cleared along with the list, so a later AddObject starts from 1 again.
		s_AllObjects.Clear();
		s_ObjectCountsByTag.Clear();
		s_ObjectCountsByType.Clear();

		s_CurrentEnemyHealthBar = null;
		s_CandidateEnemyHealthBar = null;
	}
	
	public static void Init()
	{
	}

	public static void Process()
	{
		if ( Game.GetInstance().IsInMeleeMode() )
		{
			// Always target the melee opponent in melee mode.
			s_CurrentEnemyHealthBar = Game.GetInstance().GetPlayer().GetMeleeOpponent().Ref;
			// Setting the timer far above 2 means that once melee mode ends, the next Process
			// drops this bar at once.
			s_fCurrentHealthBarTimer = 100;
		}
		else if ( s_CurrentEnemyHealthBar != null )
		{
			s_fCurrentHealthBarTimer += Time.deltaTime;
			// The shown bar is kept for at least 0.35 s. Between 0.35 and 2 s any candidate
			// replaces it and resets the timer, and that includes the same enemy being hit again,
			// which keeps its bar up. Past 2 s it is cleared even if a candidate arrived that
			// frame.
			if ( s_fCurrentHealthBarTimer > 0.35f )
			{
				// Time out
				if ( s_fCurrentHealthBarTimer > 2f )
				{
					s_CurrentEnemyHealthBar = null;
				}
				// Switch to other target
				else if ( s_CandidateEnemyHealthBar != null )
				{
					s_CurrentEnemyHealthBar = s_CandidateEnemyHealthBar;
					s_fCurrentHealthBarTimer = 0f;
				}
			}
		}
		else if ( s_CandidateEnemyHealthBar != null )
		{
			s_CurrentEnemyHealthBar = s_CandidateEnemyHealthBar;
			s_fCurrentHealthBarTimer = 0f;
		}

		// A candidate lives for one frame only, so the next frame's hits compete from zero.
		s_fCandidateEnemyHealthBarDamage = 0;
		s_CandidateEnemyHealthBar = null;
		
		
		if( s_ProceduralMapEnemyManager != null )
		{
			s_ProceduralMapEnemyManager.Update( Time.deltaTime );
		}
	}

	public static AttackableObjectReference GetCurrentEnemyForHealthBar()
	{
		return s_CurrentEnemyHealthBar;
	}
	
	public static void AddObject(AttackableObject obj)
	{
		if (s_AllObjects.Contains(obj) == false)
		{
			s_AllObjects.Add(obj);
			// The object's Ref is marked valid here, so holders of the reference see it as live
			// while it is registered.
			obj.Ref.OnObjectAdd(obj);
			
			int iCount = 0;
			
			s_ObjectCountsByTag.TryGetValue(obj.AttackableTag, out iCount);
			// TryGetValue leaves iCount at 0 for a new key, so the first object with a given tag
			// stores 1.
			s_ObjectCountsByTag[obj.AttackableTag] = ++iCount;

			iCount = 0;
			s_ObjectCountsByType.TryGetValue(obj.GetType(), out iCount);
			s_ObjectCountsByType[obj.GetType()] = ++iCount;
			
			if ( s_ProceduralMapEnemyManager != null )
			{
				// iCount here is the new per-type count after the increment.
				s_ProceduralMapEnemyManager.UpdateObjectTypeCount( obj.GetType(), iCount );
			}
		}
	}

	public static void RemoveObject(AttackableObject obj)
	{
		if (s_AllObjects.Contains(obj) == true)
		{
			// The Ref is invalidated before removal, so any AttackableObjectReference held
			// elsewhere reports IsValid false from now on.
			obj.Ref.OnObjectRemoved();
			s_AllObjects.Remove(obj);
			
			int iCount = 1;
			
			s_ObjectCountsByTag.TryGetValue(obj.AttackableTag, out iCount);
			s_ObjectCountsByTag[obj.AttackableTag] = --iCount;

			iCount = 1;
			s_ObjectCountsByType.TryGetValue(obj.GetType(), out iCount);
			s_ObjectCountsByType[obj.GetType()] = --iCount;
			
			if ( s_ProceduralMapEnemyManager != null )
			{
				s_ProceduralMapEnemyManager.UpdateObjectTypeCount( obj.GetType(), iCount );
			}
		}
	}
	
	public static void ApplyDamage( AttackInfo atk, AttackableObject directHit )
	{
		if (directHit != null)
		{
			atk.DirectHit = true;
			// DirectHit is set before the direct target's OnAttacked, and that target is then
			// excluded from the blast loop below.
			directHit.OnAttacked(atk);
		}
		
		// Only attacks with AOE info set are processed
		if (atk.DamageType == AttackDamageType.AOE && atk.AoEPercentage> 0 )
		{
			int iNoOfObjects = s_AllObjects.Count;
			// The squared radius lets the range test avoid a square root for objects outside the
			// blast.
			float blastRadiusSq = atk.BlastRadius * atk.BlastRadius;
			// Base blast damage is captured before the loop because atk.Damage is overwritten for
			// each victim below; 200 damage at an AoEPercentage of 0.5 gives 100 at full scale.
			float fBlastDmg = atk.Damage * atk.AoEPercentage;
			for( int a = 0; a < iNoOfObjects; a++ )
			{
				AttackableObject atkable = s_AllObjects[a];
				if (atkable != directHit)
				{					
					Vector3 vDestPos = atkable.transform.position;
					// Distance is measured to the object's mid-height rather than to its pivot.
					vDestPos.y += atkable.ApproxHeight * 0.5f;
					
					Vector3 boomToPlayer = atk.HitPos - vDestPos;
					
					// Ignore anything outside the blast radius
					if (boomToPlayer.sqrMagnitude < blastRadiusSq)
					{
						float distance = boomToPlayer.magnitude;
						float fDmgScale = 1f;
						
						//reduce the damage of the explosion by the distance the player is from the centre of the explosion. 
						//We need some damage even at the tip of the radius or people that just graze the edge will not get any damage.
						float fFalloffRadius = atk.BlastRadius * atk.FalloffPercentage;
						// Example: radius 10, falloff 0.5 gives full damage out to 5; at 7.5 the
						// scale is 1 - (7.5 - 5) / 5 = 0.5. A FalloffPercentage of 0 gives full
						// damage across the whole radius.
						if( distance > atk.BlastRadius - fFalloffRadius )
						{
							//scale the damage by how far the player is from the centre of the blast as a percentage.
							float damageScale = 1 - ( ( distance - ( atk.BlastRadius - fFalloffRadius ) ) / fFalloffRadius );
							fDmgScale *= damageScale;
						}
						
						BlastDamage rBlastDmg;
						
						rBlastDmg.m_Attackable = atkable;
						rBlastDmg.m_fDmgScale = fDmgScale;
						
						// This is stupid, but we can't modify the DirectHit flag while we're iterating through the list.
						s_ObjectsHitByBlast.Add( rBlastDmg );
					}
				}
			}

			int iKillCount = 0;
			// Now process the list of those caught in the blast
			for ( int a = 0; a < s_ObjectsHitByBlast.Count; a++ )
			{
				BlastDamage rBlastDmg = s_ObjectsHitByBlast[a];
				// The same atk is reused for every victim, with damage, DirectHit, hit position
				// and normal replaced before each OnAttacked.
				atk.Damage = rBlastDmg.m_fDmgScale * fBlastDmg;
				atk.DirectHit = false;
				
				// Give the blast damage a position and a normal so it doesn't lead to floaters spawning at the origin.
				atk.HitPos = rBlastDmg.m_Attackable.transform.position + Vector3.up * rBlastDmg.m_Attackable.ApproxHeight * 0.5f;
				atk.HitNormal = Vector3.up;
				
				rBlastDmg.m_Attackable.OnAttacked( atk );
				// Kills are counted only for player attacks, and the total feeds the battle cannon
				// achievement below.
				if( atk.Source == AttackSource.Player 
					&& rBlastDmg.m_Attackable.IsDead() )
				{
					iKillCount++;
				}
			}

			s_ObjectsHitByBlast.Clear();
			if( atk.Source == AttackSource.Player && 
				atk.Type == AttackType.BattleCannon )
			{
				AchievementManager.GetInstance().OnBattleCannonBlastKills( iKillCount );
			}
		}
	}

	public static int GetActiveObjectCount( string strAttackableObjectTag )
	{
		int iCount = 0;
		// Tags never seen return 0, and the value comes from the running totals, not a scan.
		s_ObjectCountsByTag.TryGetValue(strAttackableObjectTag, out iCount);
		return iCount;
	}
	
	public static int GetActiveObjectCount( System.Type objectType )
	{
		int iCount = 0;
		s_ObjectCountsByType.TryGetValue(objectType, out iCount);
		return iCount;
	}
	
	public static int GetTotalActiveObjectCount( bool bHostileOnly )
	{
		if( !bHostileOnly )
		{
			return s_AllObjects.Count;
		}
		
		int iCount = 0;
		for( int a = 0; a < s_AllObjects.Count; a++ )
		{
			if( !s_AllObjects[ a ].IsFriendly() )
			{
				iCount++;
			}
		}
		return iCount;
	}

	//return a random attackable of a certain type.
	public static AttackableObjectReference GetRandomAttackableOfType<T>( bool hostile, bool allowSubtypes = true )
	{
		List<AttackableObject> matchingList = new List<AttackableObject>();

		foreach( AttackableObject attackableObject in s_AllObjects )
		{
			// An object matches when its type is T or derives from T. The hostile flag then picks
			// unfriendly objects when true and friendly ones when false, and the method returns
			// null when nothing matches.
			if( attackableObject.GetType() == typeof( T ) ||
			   attackableObject.GetType().IsSubclassOf( typeof( T ) ) )
			{
				if( hostile )
				{
					if( attackableObject.IsFriendly() == false )
					{
						matchingList.Add( attackableObject );
					}
				}
				else
				{
					if( attackableObject.IsFriendly() == true )
					{
						matchingList.Add( attackableObject );
					}
				}
			}
		}

		if( matchingList.Count > 0 )
		{
			int index = Random.Range( 0, matchingList.Count );
			return matchingList[ index ].Ref;
		}

		return null;
	}
	
	public static int GetActiveObjectCountWithFlags( bool bHostileOnly, int iSpawnerFlags )
	{
		int iCount = 0;
		
		for( int a = 0; a < s_AllObjects.Count; a++ )
		{
			if( !s_AllObjects[ a ].IsFriendly() || !bHostileOnly )
			{
				// Every bit of iSpawnerFlags must be set, so with flags 0b101 an object with 0b111
				// counts but 0b100 does not. A value of 0 matches every object that passed the
				// hostility test.
				if( ( s_AllObjects[ a ].GetSpawnerFlags() & iSpawnerFlags ) == 
                      iSpawnerFlags )
				{
					iCount++;
				}
			}
		}
		
		return iCount;
	}
	
	public static int GetActiveObjectCountWithID( string unitID )
	{
		int iCount = 0;

		// An empty ID matches nothing and returns 0 without scanning.
		if( unitID == string.Empty )
		{
			return 0;
		}
		
		for( int a = 0; a < s_AllObjects.Count; a++ )
		{
			if( s_AllObjects[ a ].UnitID == unitID )
			{
				iCount++;
			}
		}
		
		return iCount;
	}

	public static List< AttackableObject > GetActiveObjectsWithID( string unitID )
	{
		List< AttackableObject > activeAttackables = new List< AttackableObject >();

		if( unitID == string.Empty )
		{
			// This returns null for an empty ID rather than an empty list, while an unknown ID
			// gives an empty list.
			return null;
		}
		
		for( int a = 0; a < s_AllObjects.Count; a++ )
		{
			if( s_AllObjects[ a ].UnitID == unitID )
			{
				activeAttackables.Add( s_AllObjects[ a ] );
			}
		}

		return activeAttackables;
	}
	
	public static AttackableObjectReference GetRandomObjectRefWithID( string unitID )
	{
		List< AttackableObjectReference > matchingReferences = 
            new List< AttackableObjectReference >();

		if( unitID == string.Empty )
		{
			return null;
		}
		
		for( int a = 0; a < s_AllObjects.Count; a++ )
		{
			if( s_AllObjects[ a ].UnitID == unitID )
			{
				matchingReferences.Add( s_AllObjects[ a ].Ref );
			}
		}

		if( matchingReferences.Count == 0 )
		{
			return null;
		}

		// Random.Range with int arguments excludes the upper bound, so index stays within
		// 0..Count-1.
		int index = Random.Range( 0 , matchingReferences.Count );

		AttackableObjectReference[] references = matchingReferences.ToArray ();
		return references[  index ];
	}

	public static AttackableObjectReference GetFirstActiveObjectRefWithID( 
        string unitID )
	{
		if( unitID == string.Empty )
		{
			return null;
		}
		
		for( int a = 0; a < s_AllObjects.Count; a++ )
		{
			if( s_AllObjects[ a ].UnitID == unitID )
			{
				// Returns the first match in registration order.
				return s_AllObjects[ a ].Ref;
			}
		}

		return null;
	}

	public static void KillAllAttackableObjectsWithID( string unitID, 
		AttackSource source )
	{
		// Returning here keeps the foreach from receiving the null that GetActiveObjectsWithID
		// gives for an empty ID.
		if( unitID == string.Empty )
		{
			return;
		}
		
		List< AttackableObject > matchingAttackables = 
			GetActiveObjectsWithID( unitID );
		
		foreach( AttackableObject attackableObject in matchingAttackables )
		{
			attackableObject.Kill( AttackType.Large, source );
		}
	}

	public static List< AttackableObject > GetActiveObjectsByType( 
		System.Type attackableType, bool includeDerivedTypes = false )
	{
		List< AttackableObject > activeAttackables = 
						new List< AttackableObject >();
		
		for( int a = 0; a < s_AllObjects.Count; a++ )
		{
			// The exact type always matches, and derived types match only when includeDerivedTypes
			// is true.
			if( s_AllObjects[ a ].GetType() == attackableType || 
				( includeDerivedTypes && 
				s_AllObjects[ a ].GetType().IsSubclassOf( attackableType ) ) )
			{
				activeAttackables.Add( s_AllObjects[ a ] );
			}
		}
		return activeAttackables;
	}
	
	public static void GetHostileObjectPositions( List< Vector3 > points, 
	                                             out float fMinY, 
	                                             out float fMaxY )
	{
		// These starting values stay at float.MaxValue and float.MinValue when no hostile is in
		// view, so callers can tell by whether points grew. Points are appended, not cleared, and
		// fMaxY uses the top of each object while fMinY uses its base.
		fMinY = float.MaxValue;
		fMaxY = float.MinValue;
		for( int a = 0; a < s_AllObjects.Count; a++ )
		{
			AttackableObject atk = s_AllObjects[ a ];
			if( !atk.IsFriendly() && atk.IsLookedAt() )
			{
				Vector3 attackablePos = s_AllObjects[ a ].transform.position;
				points.Add( attackablePos );

				if( attackablePos.y + atk.ApproxHeight > fMaxY )
				{
					fMaxY = attackablePos.y + atk.ApproxHeight;
				}
				if( attackablePos.y < fMinY )
				{
					fMinY = attackablePos.y;
				}
			}
		}
	}
	
	public static void GetHostileObjects( List< AttackableObject > objs )
	{
		for( int a = 0; a < s_AllObjects.Count; a++ )
		{
			AttackableObject atk = s_AllObjects[ a ];
			if( !atk.IsFriendly() && atk.IsLookedAt() )
			{
				objs.Add( atk );
			}
		}
	}

	public static AttackableObject GetHostileObjectClosestToViewportPoint( 
												Vector3 shotPoint,
												float helperRange )
	{
		// shotPoint is compared with WorldToViewportPoint results, so it is taken in viewport
		// coordinates, and so is helperRange.
		Vector2 shotPos2D = new Vector2( shotPoint.x, shotPoint.y );

		List< AttackableObject > hostileObjectsInView = new List< AttackableObject >();

		for( int a = 0; a < s_AllObjects.Count; a++ )
		{
			AttackableObject atk = s_AllObjects[ a ];
			//if the enemy is unfriendly and is in the camera view
			if( !atk.IsFriendly() && 
					atk.LookedAt )
			{
				hostileObjectsInView.Add( atk );
			}
		}

		float shortestDistance = -1.0f;
		AttackableObject nearestAttackable = null;

		Vector2 viewspaceAttackablePos = Vector2.zero;

		for( int a = 0; a < hostileObjectsInView.Count; a++ )
		{
			Vector3 attackableScreenPos = 
				CameraManager.GetInstance().GetMainCamera().WorldToViewportPoint( hostileObjectsInView[ a ].transform.position );

			shotPos2D = new Vector2( shotPoint.x, shotPoint.y );
			viewspaceAttackablePos = new Vector2( 
				attackableScreenPos.x, attackableScreenPos.y );

			float distance = Vector2.Distance( shotPos2D, 
			                                  viewspaceAttackablePos );

			// The first object seeds the search, and later ones replace it only when strictly
			// closer. A result is returned only when the nearest distance is above zero and below
			// helperRange.
			if( shortestDistance < 0.0f  || ( shortestDistance > 0.0f && 
			                                 distance < shortestDistance ) )
			{
				nearestAttackable = hostileObjectsInView[ a ];
				shortestDistance = distance;
			}
		}

		if( shortestDistance > 0.0f && shortestDistance < helperRange )
		{
			return nearestAttackable;
		}

		return null;
	}

	public static void GetEnemyObjects( List< AttackableObject > objs )
	{
		for( int a = 0; a < s_AllObjects.Count; a++ )
		{
			AttackableObject atk = s_AllObjects[ a ];
			if( !atk.IsFriendly() )
			{
				objs.Add( atk );
			}
		}
	}

	public static void GetFriendlyObjects( List< AttackableObject > objs )
	{
		for( int a = 0; a < s_AllObjects.Count; a++ )
		{
			AttackableObject atk = s_AllObjects[ a ];
			if( atk.IsFriendly() )
			{
				objs.Add( atk );
			}
		}
	}
	
	public static List<AttackableObject> GetAllObjects()
	{
		// Returns the live list itself, so any changes the caller makes alter the registry.
		return s_AllObjects;	
	}
	
	public static void MarkAllHostilesAsDespawnable()
	{
		for( int a = 0; a < s_AllObjects.Count; a++ )
		{
			AttackableObject atk = s_AllObjects[ a ];
			if( !atk.IsFriendly() )
			{
				atk.MarkForDespawn();
			}
		}		
	}

	public static void OnLevelFinished()
	{
		for( int a = 0; a < s_AllObjects.Count; a++ )
		{
			AttackableObject atk = s_AllObjects[ a ];
			// Every object still registered at level end that has a ScoreDefID is reported to
			// ScoreData as missed.
			if( atk.ScoreDefID != string.Empty )
			{
				ScoreData.GetInstance().OnAttackableMissed( atk.ScoreDefID );
			}
		}
	}

	public static void AttackableHealthbarCandidate( float damage, AttackableObject atk )
	{
		//reset the display timer when no health bar is shown and a candidate is pending
		if( s_CurrentEnemyHealthBar == null &&
		    s_CandidateEnemyHealthBar != s_CurrentEnemyHealthBar )
		{
			s_fCurrentHealthBarTimer = 0.0f;
		}

		// Only the hardest hit of the frame becomes the candidate, and ties keep the earlier
		// object.
		if( damage > s_fCandidateEnemyHealthBarDamage )
		{
			s_CandidateEnemyHealthBar = atk.Ref;
			s_fCandidateEnemyHealthBarDamage = damage;
		}
	}
	
	public static ProceduralMapEnemyManager GetProceduralMapEnemyManager()
	{
		return s_ProceduralMapEnemyManager;
	}
}
