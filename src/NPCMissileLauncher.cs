/*
 * Drives an NPC homing-missile launcher through a per-frame state machine. When it has no attack
 * targets it scans the manager's enemy or friendly objects for live, on-screen ones whose UnitID
 * matches m_unitIDLock, and records locks on them. It then groups the locks into per-target burst
 * counts, turns toward their averaged direction and fires one target's burst at a time. Update
 * runs the state handler, then Update_Internal, which restarts locking while SetAttackTimes allows
 * more cycles. LateUpdate rotates the launcher afterwards, so aiming sees the state set in that
 * frame's Update.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public class NPCMissileLauncher : MonoBehaviour 
{												
	public string 	m_unitIDLock;
	public Transform m_forwardFacingTransform;
	public float m_lockDelay						= 0.2f;
	public float m_multiLockDelay					= 0.2f;
	/// <summary>
	/// Not an angle: x and y are added to the launcher's height to clamp each aim point's y, so a
	/// launcher at y=2 aims between y=-3 and y=7 with the defaults.
	/// </summary>
	public Vector2 m_xRotationBounds 				= new Vector2(-5.0f, 5.0f);
	public float m_trackingSpeed 					= 5.0f;
	public float m_recenterSpeed 					= 1.0f;
	public float m_burstCoolDownTime 				= 0.1f;
	public float m_engageDelay					= 0.3f;
	public float m_rotRandomisation 				= 10.0f;		
	public float m_launchOffset 					= 1.0f;
	public Vector3 m_barrellOffset 					= new Vector3 (0.0f, 1.0f, 0.0f);
	/// <summary>
	/// Caps the total number of locks one scan may create, across all targets.
	/// </summary>
	public int m_maxCharges 						= 20;
	/// <summary>
	/// In degrees; turning switches to PrepareFiring once the launcher is within this angle of the
	/// aim direction.
	/// </summary>
	public float m_acceptableShootingAngle			= 10;
	public float m_shotCooldownTime					= 0.1f;
	
	protected float m_side 							= 1.0f;
	protected float m_burstCoolDown 				= 0.0f;
	protected float m_rotTimer                 		= 0;
	protected AttackInfo m_attackInfo 				= null;
	
	protected Vector3 m_endFacingVec				= Vector3.zero;
	
	protected enum State
	{
		Idle,
		StartAttack,		
		Turning,
		Recentering,
		ReTarget,
		
		PrepareFiring,
		Firing,
		
		Locking,
		Locked,
	};
	protected State m_currentState					= State.Recentering;
	protected Quaternion m_prevWorldRot 			= Quaternion.identity;
	protected Quaternion m_currentWorldRot 			= Quaternion.identity;
	/// <summary>
	/// Keyed by the attackable's GameObject name, so locks on objects sharing a name merge into one
	/// entry; set to null by Update_Internal when empty and recreated by AttackLockedTargets.
	/// </summary>
	protected Dictionary<string, PlayerAttackBurstTarget> m_attackTargets = new Dictionary<string,PlayerAttackBurstTarget>();
	/// <summary>
	/// Runs parallel to m_attackTargets and is pruned by name in TargetNext.
	/// </summary>
	protected System.Collections.Generic.List<AttackableObject> m_attackObjs = new List<AttackableObject>();

	public ShotLaunchData[] m_shotLaunchDataList;

	public ProjectileHomingMissile m_homingMissile;

	public AttackDef AmmoDef
	{
		get { return m_homingMissile.AttackDef; }
	}

	public float EngageDelay
	{
		get { return m_engageDelay; }
	}
	private PlayerAttackBurstTarget m_currentTarget = null;

	private AttackableObject m_parent;
	private float m_shotTimer;
	private int m_shotCount;
	private int m_totalShots;

	private List<PlayerLockedTarget> m_lockedTargets = new List<PlayerLockedTarget>();
	private const int NUM_LOCK_PRIORITIES = 5;
	private PlayerLockedTarget m_prevLockedTarget = null;
	private int m_frameCounter = 0;
    public bool m_preventRotation = false;

	/// <summary>
	/// -1 repeats attack cycles without limit, a positive value counts remaining cycles, and 0
	/// stops new cycles.
	/// </summary>
	private int m_iAmountsOfAttackTimes = 0;
	private int m_projectileShotIndex = 0;

	#region INIT/UPDATE

	/// <summary>
	/// Refills and returns one shared AttackInfo for the parent's current level, so each call
	/// overwrites what an earlier caller holds.
	/// </summary>
	public AttackInfo GetBurstDamage()
	{
		if(m_attackInfo == null)
			m_attackInfo = new AttackInfo();
		int attackLevel = m_parent.GetLevel();
		m_homingMissile.AttackDef.GetAttackInfo(m_attackInfo, attackLevel);
		return m_attackInfo;
	}
	
	void Awake()
	{
		m_currentState = State.Recentering;	
		m_prevLockedTarget = null;
		m_frameCounter = 0;
		m_endFacingVec = Vector3.zero;
		transform.localRotation = Quaternion.identity;
		// GetComponentInParent also checks this GameObject, and GetBurstDamage and the faction
		// checks need this parent.
		m_parent = GetComponentInParent<AttackableObject>();
	}

	void Update()
	{
		switch(m_currentState)
		{
		case State.PrepareFiring:
			Update_PrepareFiring();
			break;	
		case State.Firing:
			Update_Firing();
			break;		
		case State.Locking:
			UpdateTargetLocking();
			break;			
		case State.Locked:
			EndTargetLocking();
			break;		
		}

		Update_Internal();
		
		m_frameCounter++;
	}

	private void Update_PrepareFiring()
	{
		m_burstCoolDown -= Time.deltaTime;
		// The burst cooldown keeps running down each frame even while no targets exist.
		if (m_attackTargets != null && m_attackTargets.Count > 0 && m_burstCoolDown <= 0)
		{
			// Takes whichever entry the dictionary enumerates first; an invalid target is dropped
			// and turning resumes for the rest.
			KeyValuePair<string, PlayerAttackBurstTarget> firstPair = m_attackTargets.First();
			string attackableName = firstPair.Key;
			PlayerAttackBurstTarget playerAttackBurstTarget = m_attackTargets[attackableName];
			if (playerAttackBurstTarget.AttackRef.IsValid())
				BeginFiring(playerAttackBurstTarget);
			else
				TargetNext(attackableName);
		}
	}

	virtual protected void BeginFiring(PlayerAttackBurstTarget target)
	{
		m_shotCount = 0;
		// The timer starts full, so the first missile leaves one cooldown after firing begins.
		m_shotTimer = m_shotCooldownTime;
		m_totalShots = target.NumBursts;
		this.m_currentTarget = target;
		
		m_currentState = State.Firing;			
	}

	protected void Update_Firing()
	{
		// The timer is reset rather than carried over, so at most one missile leaves per frame
		// even if a frame is longer than the cooldown.
		m_shotTimer -= Time.deltaTime;

		if(m_shotTimer <= 0.0f)
		{
			if(m_currentTarget.AttackRef.IsValid() && m_shotCount < m_totalShots)			
			{
				FireProjectile(m_currentTarget.AttackRef);
				m_shotTimer = m_shotCooldownTime;	
				m_shotCount ++;
			}
			else
			{
				// Runs on the timer expiry after the last shot; with NumBursts 3 and a 0.1
				// cooldown, shots leave at 0.1, 0.2 and 0.3 and the target is dropped at 0.4.
				TargetNext(m_currentTarget.RefID);
			}
		}
	}

	virtual protected void Update_Internal()
	{
		// Runs after the state handler, so a target list emptied by TargetNext starts the next
		// lock scan in the same frame.
		if (m_attackTargets == null || m_attackTargets.Count == 0)
		{
			m_attackTargets = null;
			m_currentState = State.Recentering;

			if(m_iAmountsOfAttackTimes == -1 || m_iAmountsOfAttackTimes > 0)
			{
				// The counter drops before locking starts, so a scan that finds nothing still uses
				// one cycle.
				if(m_iAmountsOfAttackTimes > 0)
				{
					m_iAmountsOfAttackTimes--;
				}

				BeginTargetLocking();
			}
		}
	}
 
	void LateUpdate()
	{
		Update_Facing();
	}

	protected void Update_Facing()
	{
		// Recomputes the aim only on entering StartAttack; later retargets in TargetNext reuse
		// this averaged direction.
		if (m_attackTargets != null && m_attackTargets.Count > 0 && m_currentState == State.StartAttack)
		{
			m_endFacingVec = Vector3.zero;
			
			Vector3 avPos = Vector3.zero;
			foreach (KeyValuePair<string, PlayerAttackBurstTarget> pair in m_attackTargets)
			{
				if (pair.Value.AttackRef.IsValid())
				{
					Vector3 pos = pair.Value.GetPosition();
					pos.y += (pair.Value.AttackRef.Attackable.ApproxHeight * 0.5f);
					Vector3 origin = transform.position + m_barrellOffset;
					// The y clamp uses the launcher position, while the direction below starts at
					// the barrel offset.
					pos.y = Mathf.Clamp (pos.y, transform.position.y + m_xRotationBounds.x, transform.position.y + m_xRotationBounds.y);
					avPos += Vector3.Normalize(pos - origin);					
				}
			}
			// Divides by every entry, invalid ones included; two valid targets along +x and +z
			// give (0.5, 0, 0.5), and LookRotation does not need a unit vector.
			avPos /= (float)m_attackTargets.Count;
			m_endFacingVec = avPos;
				
			m_prevWorldRot = transform.rotation;
			m_currentWorldRot = transform.rotation;
			m_rotTimer = 0;
			m_currentState = State.Turning;
		}
	
		TurnToTarget();
	}

	virtual protected void TargetNext(string prevRefID)
	{
		m_attackTargets.Remove(prevRefID);
		// The break is required: removing from m_attackObjs and then continuing the foreach would
		// throw on the next step.
		foreach (AttackableObject obj in m_attackObjs)
		{
			if (obj.name == prevRefID)
			{
				m_attackObjs.Remove(obj);
				break;
			}
		}
		
		// With targets left it goes back to Turning, which reaches PrepareFiring again once the
		// aim is within the shooting angle.
		if (m_attackTargets != null && m_attackTargets.Count > 0)
		{
			m_currentState = State.Turning;	
		}
		else
		{
			
			m_currentState = State.Recentering;	
		}
	}

	private void PrepareFiring()
	{		
		m_burstCoolDown = m_burstCoolDownTime;
		m_currentState = State.PrepareFiring;
	}
	#endregion	
	#region NAVIGATION
	
	void OnDrawGizmos()
	{
		Gizmos.color = Color.green;
		Vector3 pos = transform.position+m_barrellOffset;
		Gizmos.DrawLine(pos, pos + transform.forward*10.0f);
	}

	/// <summary>
	/// Runs every LateUpdate and eases the transform a fraction of the way to its goal each frame.
	/// Recentering heads for m_forwardFacingTransform; other states head for m_endFacingVec.
	/// </summary>
	protected void TurnToTarget()
	{
		float timeDelta = Time.deltaTime;
		float trackSpeed = m_trackingSpeed;
		Quaternion targetWorldRot = Quaternion.identity;
		if (m_currentState == State.Turning)
		{
			targetWorldRot = Quaternion.LookRotation(m_endFacingVec);
			// Compares against the rotation reached last frame, before this frame's turn.
			if (Quaternion.Angle(m_prevWorldRot, targetWorldRot)<m_acceptableShootingAngle)
				PrepareFiring();
		}
		else if (m_currentState == State.Recentering)
		{
			trackSpeed = m_recenterSpeed;
			if (Quaternion.Angle(m_prevWorldRot, targetWorldRot)<m_acceptableShootingAngle)
				m_currentState = State.Recentering;
		}
		else
			targetWorldRot = Quaternion.LookRotation(m_endFacingVec);
		// At 60 fps with tracking speed 5 this gives about 0.08, so each frame covers 8% of the
		// remaining angle.
		float interpValue = Mathf.Clamp(timeDelta*trackSpeed, 0, 1);
		m_prevWorldRot = m_currentWorldRot;
		
		// With rotation held, m_currentWorldRot still follows the transform, so firing starts only
		// if the held rotation is already within the shooting angle.
		if(!m_preventRotation)
		{
			if (m_currentState == State.Recentering)		
				transform.rotation = Quaternion.Slerp(m_prevWorldRot, m_forwardFacingTransform.rotation, interpValue);
			else			
				transform.rotation = Quaternion.Slerp(m_prevWorldRot, targetWorldRot, interpValue);
		}

		m_currentWorldRot = transform.rotation;
		
	}	
	#endregion	
	#region LOCK ON
	
	/// <summary>
	/// Each valid lock on an already-listed name adds one burst, so three locks on one object
	/// become one entry with NumBursts 3; invalid locks are dropped. StartAttack makes the next
	/// LateUpdate compute the aim.
	/// </summary>
	public void AttackLockedTargets()
	{
		// build the attack targets list
		foreach (PlayerLockedTarget lockedTarget in m_lockedTargets)
		{
			if (lockedTarget.m_AttackableRef.IsValid())
			{
				string attackableRefName = lockedTarget.m_AttackableRef.Attackable.name;
				if (m_attackTargets != null && m_attackTargets.Count > 0 && m_attackTargets.ContainsKey(lockedTarget.m_AttackableRef.Attackable.name))
				{
					PlayerAttackBurstTarget attackBurstTarget =  m_attackTargets[attackableRefName];
					attackBurstTarget.NumBursts++;
				}
				else
				{
					if (m_attackTargets == null)					
						m_attackTargets= new Dictionary<string, PlayerAttackBurstTarget>();
					PlayerAttackBurstTarget attackTarget = new PlayerAttackBurstTarget(lockedTarget.m_AttackableRef, 1);
					m_attackTargets.Add(attackableRefName, attackTarget);
					m_attackObjs.Add(lockedTarget.m_AttackableRef.Attackable);
				}
			}
		}
		m_lockedTargets.Clear();	
		m_currentState = State.StartAttack;
	}


	private void TargetAllEnemies()
	{
		List<AttackableObject> allPossibleTargets = new List<AttackableObject>();
		List<AttackableObject>  unitIdMatch = new List<AttackableObject>();
		// A DarkAngel parent reads the manager's enemy list; any other faction reads its friendly
		// list.
		if(m_parent.Faction == FactionType.DarkAngel)
		{
			AttackableObjectManager.GetEnemyObjects(unitIdMatch);
		}
		else
		{
			AttackableObjectManager.GetFriendlyObjects(unitIdMatch);
		}

		foreach(AttackableObject obj in unitIdMatch)
		{
			if(obj.UnitID == m_unitIDLock)
			{

				// Skips duplicates that the manager's list may contain, so each object is
				// processed once.
				if(!allPossibleTargets.Contains(obj))
				{
					bool dead = obj.IsDead();
					bool onscreen = obj.IsOnScreen();
					bool canTakeDamage = obj.CanTakeDamage();
					if(!dead && onscreen && canTakeDamage)
					{
						allPossibleTargets.Add(obj);
					}
				}
			}

		}

		for(int i = 0; i < allPossibleTargets.Count; i++)
		{
			// The outer count check also gates the first lock, which ProcessEnemyHit adds without
			// checking the limit.
			if(!allPossibleTargets[i].IsDead() && m_lockedTargets.Count < m_maxCharges)
			{ 
				ProcessEnemyHit(allPossibleTargets[i], m_maxCharges, m_maxCharges);
			}
		}

		// Set after the scan so the next Update turns the locks into an attack through
		// EndTargetLocking.
		m_currentState = State.Locked;
	}

	public void UpdateTargetLocking()
	{
		// remove disabled/inactive enemies
		for (int i = m_lockedTargets.Count-1; i >= 0; i--)
		{
			PlayerLockedTarget lockedTarget = m_lockedTargets[i];
			if (!lockedTarget.m_AttackableRef.IsValid())
			{
				m_lockedTargets.RemoveAt(i);				
			}
		}
	}

	/// <summary>
	/// Only the flag differs: true for extra locks added by ProcessEnemyHit, false for a target's
	/// first lock.
	/// </summary>
	private void LockTarget(bool bExisting, AttackableObject obj)
	{		
		PlayerLockedTarget newLock = null;
		if (bExisting)
		{			
			newLock = new PlayerLockedTarget(obj.Ref, null, true);
	                }
	        else
		{	
			newLock = new PlayerLockedTarget(obj.Ref, null, false);
		}

		m_lockedTargets.Add(newLock);
		m_prevLockedTarget = newLock;
	}

	public void BeginTargetLocking()
	{
        // Ignored in any other state, so an attack in progress is never restarted here.
        if (m_currentState == State.Idle || m_currentState == State.Recentering)
        {
			// reset the counters	
			m_prevLockedTarget  = null;

			// clean up the attack lists			
			if (m_lockedTargets != null) m_lockedTargets.Clear();
			if (m_attackTargets != null) m_attackTargets.Clear();
			m_attackObjs.Clear();
			
	            	m_currentState = State.Locking;

	            	TargetAllEnemies();
        	}
    	}

	public void EndTargetLocking()
	{
        if (m_lockedTargets.Count > 0)
        {
            AttackLockedTargets();
        }
        else
        {
            m_currentState = State.Recentering;
        }
        m_prevLockedTarget = null;
    }

	public void CancelAttack()
	{
        if (m_lockedTargets != null) m_lockedTargets.Clear();
        if (m_attackTargets != null) m_attackTargets.Clear();
        m_attackObjs.Clear();

		// Zeroing the counter keeps Update_Internal from starting another lock scan.
		m_iAmountsOfAttackTimes = 0;

        m_currentState = State.Recentering;
	}
	/// <summary>
	/// Accepts every object in this class; subclasses may override it.
	/// </summary>
	virtual protected bool WeaponCanTarget(AttackableObject obj)
	{		
		return true;
	}

	private void ProcessEnemyHit(AttackableObject obj, int maxNumLocks, int currentNumLocks)
	{
		PlayerLockedTarget currentLock = null;
		PlayerLockedTarget firstLock = null;
		int numLocks = RefreshLockOns(obj, ref currentLock, ref firstLock);
		int numLocksDesired = 1;
		// With 20 charges, multi-lock ammo allows up to 10 locks per target, further cut to what
		// the target's armour allows for the current burst damage.
		if (AmmoDef.MultiLockOn)
		{
			// Only allow half the maximum possible enemies to be attacked in this case
			int ammoLocks = Mathf.CeilToInt((float)maxNumLocks/2.0f);

			//reduce locks if the target has a lock resistant armour
			int numArmourLocks = ArmorDef.GetMaxLockOns(obj, GetBurstDamage());

			numLocksDesired = Mathf.Min(ammoLocks, numArmourLocks);
		}

		// only lock targets that are active and not disabled, at least an initial shot at a target will be made so lock one on
		if (currentLock == null)
		{
			ApplyFirstLock(obj);
		}
		
		// lock-on the required number of shots
		numLocks = RefreshLockOns(obj, ref currentLock, ref firstLock);
		if (currentLock != null && numLocks<numLocksDesired)
		{
			for (int i = numLocks; i < numLocksDesired; i++)
			{
				// Stops adding extra locks once the total reaches maxNumLocks, even if this target
				// wants more.
				if (m_lockedTargets.Count < maxNumLocks)
				{
					LockTarget(true, obj);
					numLocks = RefreshLockOns(obj, ref currentLock, ref firstLock);
				}
			}
		}		
	}
	
	
	/// <summary>
	/// Both branches add the same unflagged lock, whatever m_prevLockedTarget holds.
	/// </summary>
	private void ApplyFirstLock(AttackableObject obj)
	{
		if (m_prevLockedTarget != null)
		{										
			LockTarget(false, obj);
		}
		else
		{
			LockTarget(false, obj);
		}
	}	
	
	
	
	/// <summary>
	/// Counts locks whose reference equals obj.Ref under ==. currentLock ends as the last match,
	/// and firstLock is set only if it was still null on entry.
	/// </summary>
	private int RefreshLockOns(AttackableObject obj, ref PlayerLockedTarget currentLock, ref PlayerLockedTarget firstLock)
	{
		int numLocks = 0;
		for (int i = 0; i < m_lockedTargets.Count; i++)
		{
			if (m_lockedTargets[i].m_AttackableRef == obj.Ref)
			{
				numLocks ++;
				currentLock = m_lockedTargets[i];
				if (firstLock == null)
					firstLock = currentLock;
			}
		}
		return numLocks;
	}
	#endregion
	
	#region FIRE OBJECT
	private void FireProjectile(AttackableObjectReference attackableRef)
	{
		GameObject obj = PTPoolManager.AllocFromPool(m_homingMissile.gameObject,PTPoolManager.EObjectType.Projectile);

		ProjectileHomingMissile weaponProjectile = obj.GetComponent<ProjectileHomingMissile>();
		m_side = -m_side;

		// Pitch and yaw each vary by up to m_rotRandomisation degrees around the launcher's
		// forward axis.
		Quaternion randomRot = Quaternion.Euler (Random.Range(-m_rotRandomisation, m_rotRandomisation), Random.Range(-m_rotRandomisation, m_rotRandomisation), 0.0f);
		Vector3 shotDir = transform.TransformDirection(randomRot*Vector3.forward);
		
		// Silos are used in turn, wrapping to the first after the last; the list needs at least
		// one entry.
		Vector3 siloPos = m_shotLaunchDataList[m_projectileShotIndex].LaunchTransform.position;	
		weaponProjectile.Launch(siloPos, shotDir, attackableRef, m_parent, Vector3.zero,
		                        m_parent.Faction, 0, false);

		m_projectileShotIndex++;
		if(m_projectileShotIndex >= m_shotLaunchDataList.Length)
			m_projectileShotIndex = 0;
	}
	#endregion
	#region Setter

	/// <summary>
	/// Pass -1 for unlimited attack cycles or a count; Update_Internal uses one per lock scan.
	/// </summary>
	public void SetAttackTimes(int iAmountOfAttackTimes)
	{
		m_iAmountsOfAttackTimes = iAmountOfAttackTimes;
	}
	#endregion
}
