/*
 * Runs a lock-on weapon as a state machine held in m_currentState, with charges kept in a shared
 * PlayerCooldown. BeginTargetLocking raycasts around the aim point and gathers live on-screen
 * enemies in a configurable priority order, then ProcessEnemyHit records one or more
 * PlayerLockedTarget entries per enemy while charges remain. EndTargetLocking releases the HUD
 * indicators and, if shooting is allowed, folds the locks into m_attackTargets with one burst per
 * lock before entering StartAttack. TurnToTarget eases the weapon toward m_endFacingVec and calls
 * PrepareFiring once close enough; after a short delay BeginFiring spends the burst's charges.
 * Each Update prunes dead targets and falls back to Recentering once no live attack target
 * remains.
 */
using UnityEngine;
using System;
using System.Linq;
using System.Collections.Generic;

public class PlayerCarapaceWeapon : MonoBehaviour
{
    /// <summary>
    /// The five serialized m_lockPriority fields fill an array of this size in TargetAllEnemies; C#
    /// rejects an array initializer whose element count differs from the stated size, so the
    /// fields, the initializer and this constant must change together.
    /// </summary>
    private const int NUM_LOCK_PRIORITIES = 5;            // DO NOT ADD ANYMORE THAN THIS, UPDATE THIS IF YOU DO.

    protected enum State
    {
        Idle = 0,

        StartAttack,    // Fire all locked targets. Decide which state is selected for firing based on number of locked targets
        Turning,        // Turn towards all the locked targets. Singe locked target = straight ahead, multi locked = L to R, Q to A.
        Recentering,    // No shots left, turn back to center. Or, no locked targets.
        ReTarget,       // New targets being added for next few volleys.

        PrepareFiring,  // No longer turning, first shot is on the way
        Firing,         // Derived weapon is outputting damage

        Locking,        // Player is pressing fire, show the targetting
    };

    protected float m_side                                      = 1f;
    /// <summary>
    /// Counts down from m_burstCoolDownTime in Update_PrepareFiring; firing starts once it reaches
    /// zero or below.
    /// </summary>
    protected float m_burstCoolDown;
    protected float m_rotTimer;
    protected State m_currentState;
    protected AttackInfo m_attackInfo;
    protected Quaternion m_prevWorldRot;

    protected Vector3 m_endFacingVec                            = Vector3.zero;
    /// <summary>
    /// Update_Internal sets this to null when no live target remains, so the update paths and
    /// AttackLockedTargets check for null, and AttackLockedTargets recreates the list.
    /// </summary>
    protected List<PlayerAttackBurstTarget> m_attackTargets     = new List<PlayerAttackBurstTarget>();

    public static bool ControlToggle            = true;

    [SerializeField] private float m_lockDelay                  = 0.2f;
    [SerializeField] private float m_multiLockDelay             = 0.2f;
    [SerializeField] protected Vector2 m_xRotationBounds        = new Vector2(-5f, 5f);
    [SerializeField] private float m_trackingSpeed              = 5f;
    [SerializeField] private float m_recenterSpeed              = 1f;
    [SerializeField] protected float m_burstCoolDownTime        = 0.1f;
    [SerializeField] private float m_engageDelay                = 0.3f;
    [SerializeField] protected float m_rotRandomisation         = 10f;
    [SerializeField] protected float m_launchOffset             = 1f;
    [SerializeField] protected Vector3 m_barrellOffset          = new Vector3(0f, 1.0f, 0f);

    [SerializeField] private AttackableLockType m_lockPriority1 = AttackableLockType.GroundTroop;
    [SerializeField] private AttackableLockType m_lockPriority2 = AttackableLockType.LargeUnit;
    /// <summary>
    /// With the defaults LargeUnit appears twice; the second pass finds nothing because objects
    /// already gathered are skipped, so its group stays empty.
    /// </summary>
    [SerializeField] private AttackableLockType m_lockPriority3 = AttackableLockType.LargeUnit;
    [SerializeField] private AttackableLockType m_lockPriority4 = AttackableLockType.Flying;
    [SerializeField] private AttackableLockType m_lockPriority5 = AttackableLockType.Projectile;

    private PlayerCooldown m_coolDown                           = new PlayerCooldown();
    private List<PlayerLockedTarget> m_lockedTargets            = new List<PlayerLockedTarget>();
    /// <summary>
    /// Scratch list reused by ValidateTargets on every call.
    /// </summary>
    private List<AttackableObjectReference> m_deadTargets       = new List<AttackableObjectReference>();
    private PlayerLockedTarget m_prevLockedTarget;
    /// <summary>
    /// Incremented once per Update; its lowest bit picks the starting angle of the ray ring in
    /// TargetAllEnemies.
    /// </summary>
    private int m_frameCounter;

    //-------------------------------------------------------------------------

    public virtual AttackDef AmmoDef
    {
        // ProcessEnemyHit reads MultiLockOn from this, so lock processing depends on a derived
        // class returning a definition.
        get { return null; }
    }

    //-------------------------------------------------------------------------

    public float EngageDelay
    {
        get { return m_engageDelay; }
    }

    //-------------------------------------------------------------------------

    public virtual AttackInfo GetBurstDamage()
    {
        // Passed to ArmorDef.GetMaxLockOns, which limits how many locks one enemy may take.
        return m_attackInfo;
    }

    //-------------------------------------------------------------------------

    public void OnAttach(WeaponWargearAttachData attachData)
    {
        // Attach the weapon to the Avatar

        GameObject knightRoot = attachData.KnightRoot;

        // The player's Knight gets a back-reference to this weapon; the opponent path below hands
        // control to NPC components instead.
        if (attachData.KnightInstance == KnightInstance.Player)
        {
            Player player = knightRoot.GetComponent<Player>();
            if (player != null)
            {
                player.m_CarapaceWeapon = this;
            }
        }
        else if (attachData.KnightInstance == KnightInstance.Opponent && FrontEnd.GetInstance() == null)
        {
            //Attach the weapon to the NPC Knight
            NPCWeapon npcWeapon = GetComponent<NPCWeapon>();
            NPCKnight npcKnight = knightRoot.GetComponent<NPCKnight>();

            //Do npcComponents exist and not already attached
            if (null != npcKnight && null != npcWeapon)
            {
                npcKnight.SetNPCWeapon(npcWeapon, EBHWeaponType.Tertiary, null, null, null, null);
                // A disabled MonoBehaviour receives no Update calls, so this state machine stops
                // and the NPC weapon takes over.
                this.enabled = false;
            }
        }
    }

    //-------------------------------------------------------------------------

    private void Awake()
    {
        // Capacity and reload come from the equipped carapace item; without one the weapon falls
        // back to 16 charges and a recharge time of 2.
        InventoryItem carapaceItem          = GameData.GetInstance().GetActiveKnightState().GetEquippedItem(ItemSlot.Weapon_Carapace);
        int maxCharge                       = 16;
        float rechargeTime                  = 2f;
        if (carapaceItem != null)
        {
            // The cast truncates the float capacity, so 12.9 becomes 12; the reload rate is
            // divided by 1000, so 2500 gives 2.5.
            maxCharge                       = (int)carapaceItem.GetStats().m_fWeaponCapacity;
            rechargeTime                    = carapaceItem.GetStats().m_fReloadRate / 1000.0f;
        }

        m_coolDown.Init(maxCharge, rechargeTime, 1, 0f, 0f);
        // Starting in Recentering lets BeginTargetLocking accept a lock pass as soon as the
        // charges are full.
        m_currentState                      = State.Recentering;
        m_prevLockedTarget                  = null;
        m_frameCounter                      = 0;

        m_endFacingVec                      = Vector3.zero;
        transform.localRotation             = Quaternion.identity;

        // Derived setup runs last, after the cooldown, state and rotation are initialised.
        Init();
    }

    //-------------------------------------------------------------------------

    protected virtual void Init()
    {
    }

    //-------------------------------------------------------------------------

    private void Update()
    {
        // Update Cool Down
        m_coolDown.Process(Time.deltaTime, true, false);

        // Only the two firing states are handled here; the other states are set by the locking
        // methods, TargetNext, TurnToTarget and Update_Internal.
        switch (m_currentState)
        {
            case State.PrepareFiring:       Update_PrepareFiring(); break;
            case State.Firing:              Update_Firing(); break;
        }

        // Runs after the firing step, so a target killed this frame is pruned and, with none left,
        // the state falls back to Recentering before facing is updated.
        Update_Internal();
        Update_Facing();

        m_frameCounter++;
    }

    //-------------------------------------------------------------------------

    private void Update_PrepareFiring()
    {
        m_burstCoolDown -= Time.deltaTime; // base amount delay before actually firing

        ValidateTargets();

        // Fires at the first remaining target only when the delay has run out and a live target
        // remains; the null check must come first because GetNumValidTargets reads the list
        // directly.
        if (m_attackTargets != null && GetNumValidTargets() > 0 && m_burstCoolDown <= 0f)
        {
            PlayerAttackBurstTarget atkTarget = m_attackTargets.First();
            BeginFiring(atkTarget);
        }
    }

    //-------------------------------------------------------------------------

    protected virtual void BeginFiring(PlayerAttackBurstTarget target)
    {
        // The whole burst is charged at once: a target locked three times consumes three charges
        // here.
        m_currentState                      = State.Firing;

        // Consume some ammo
        m_coolDown.ConsumeCharges(target.NumBursts);
    }

    //-------------------------------------------------------------------------

    protected virtual void Update_Firing()
    {
    }

    //-------------------------------------------------------------------------

    protected virtual void Update_Internal()
    {
        ValidateTargets();

        // Check if player wants to stop targetted enemy
        if (m_attackTargets == null || GetNumValidTargets() == 0)
        {
            // This applies in every state, Locking included, so an empty list is always replaced
            // by null and the state is set to Recentering.
            m_attackTargets         = null;
            m_currentState          = State.Recentering;
        }
    }

    //-------------------------------------------------------------------------

    private void ValidateTargets()
    {
        // Check all list items for being dead, and if it is remove it from the target list

        m_deadTargets.Clear();

        // Invalid references are gathered first and removed in a second pass, so m_attackTargets
        // is not modified while it is being indexed.
        if (m_attackTargets != null)
        {
            for (int i = 0; i < m_attackTargets.Count; i++)
            {
                if (!m_attackTargets[i].AttackRef.IsValid())
                {
                    m_deadTargets.Add(m_attackTargets[i].AttackRef);
                }
            }

            for (int i = 0; i < m_deadTargets.Count; i++)
            {
                // FindInTargetList returns the first entry with that reference;
                // AttackLockedTargets merges repeat locks into one entry, so each reference
                // appears once.
                PlayerAttackBurstTarget atkTarget = FindInTargetList(m_deadTargets[i]);
                if (atkTarget != null)
                {
                    m_attackTargets.Remove(atkTarget);
                }
            }
        }
    }

    //-------------------------------------------------------------------------

    private int GetNumValidTargets()
    {
        // Requires m_attackTargets to be non-null, and callers check this first; right after
        // ValidateTargets the result equals the list count.
        int numAlive = 0;

        for (int i = 0; i < m_attackTargets.Count; i++)
        {
            PlayerAttackBurstTarget  atkTarget = m_attackTargets[i];
            if (atkTarget.AttackRef.IsValid())
            {
                numAlive++;
            }
        }

        return numAlive;
    }

    //-------------------------------------------------------------------------

    private void LateUpdate()
    {
    }

    //-------------------------------------------------------------------------

    protected virtual void Update_Facing()
    {
    }

    //-------------------------------------------------------------------------

    protected virtual void TargetNext(PlayerAttackBurstTarget prev)
    {
        // The finished target is removed before validating, so only live targets that have not
        // fired remain; if any are left, the weapon goes back to Turning for the next one.
        if (prev != null)
        {
            m_attackTargets.Remove(prev);
        }

        ValidateTargets();

        if (m_attackTargets != null && m_attackTargets.Count > 0)
        {
            //Set weapon to turning mode
            m_currentState          = State.Turning;
        }
        else
        {
            //Set weapon back to recentering mode
            m_currentState          = State.Recentering;
        }
    }

    //-------------------------------------------------------------------------

    protected virtual void SortLeftToRight(ref List<AttackableObject> objsToSort)
    {
        // Ascending screen x puts the leftmost object first; each comparison fetches the main
        // camera and projects both positions again.
        objsToSort.Sort((AttackableObject a1, AttackableObject a2) =>
            {
                Camera cam = CameraManager.GetInstance().GetMainCamera();
                Vector3 v1 = cam.WorldToScreenPoint(a1.transform.position);
                Vector3 v2 = cam.WorldToScreenPoint(a2.transform.position);
                return v1.x.CompareTo(v2.x);
            }
        );
    }

    //-------------------------------------------------------------------------

    protected virtual void SortRightToLeft(ref List<AttackableObject> objsToSort)
    {
        // Same projection with the comparison reversed, so the rightmost object comes first.
        objsToSort.Sort((AttackableObject a1, AttackableObject a2) =>
            {
                Camera cam = CameraManager.GetInstance().GetMainCamera();

                Vector3 v1 = cam.WorldToScreenPoint(a1.transform.position);
                Vector3 v2 = cam.WorldToScreenPoint(a2.transform.position);
                return v2.x.CompareTo(v1.x);
            }
        );
    }

    //-------------------------------------------------------------------------

    private void PrepareFiring()
    {
        // Call from animation event
        m_burstCoolDown         = m_burstCoolDownTime;
        // Entering PrepareFiring restarts the burst delay, so Update_PrepareFiring waits
        // m_burstCoolDownTime, 0.1 seconds by default, before calling BeginFiring.
        m_currentState          = State.PrepareFiring;
    }

    //-------------------------------------------------------------------------

    private void OnDrawGizmos()
    {
        Gizmos.color        = Color.green;
        Vector3 target      = transform.position + m_barrellOffset;
        // Draws a 10-unit green line along the weapon's forward axis from the barrel offset point,
        // for viewing in the editor.
        Gizmos.DrawLine(target, target + transform.forward * 10f);
    }

    //-------------------------------------------------------------------------

    protected void TurnToTarget()
    {
        float dt            = Time.deltaTime;
        float spd           = m_trackingSpeed;

        // Identity is the recentering goal; applied to localRotation, it means facing straight
        // ahead relative to the parent.
        Quaternion endFacingQuat    = Quaternion.identity;

        if (m_currentState == State.Turning)
        {
            endFacingQuat       = Quaternion.LookRotation(m_endFacingVec);
            // m_prevWorldRot still holds the rotation from the previous call, so firing prep
            // starts once last frame's facing was within 10 degrees of the goal.
            if (Quaternion.Angle(m_prevWorldRot, endFacingQuat) < 10f)
            {
                PrepareFiring();
            }
        }
        else if (m_currentState == State.Recentering)
        {
            spd                 = m_recenterSpeed;

            if (Quaternion.Angle(m_prevWorldRot, endFacingQuat) < 10f)
            {
                m_currentState      = State.Recentering;
            }
        }
        else
        {
            endFacingQuat       = Quaternion.LookRotation(m_endFacingVec);
        }

        // This is the fraction of the remaining angle covered this frame. At 60 fps with tracking
        // speed 5, 0.0167 times 5 is about 0.083, so the turn eases in; with recenter speed 1 it
        // is about 0.017. Clamping to 1 stops overshoot on long frames.
        float lookAtRatio           = Mathf.Clamp(dt * spd, 0f, 1f);
        // Stored before the Slerp, so the next call compares against this frame's starting
        // rotation.
        m_prevWorldRot              = transform.rotation;

        // Recentering works in local space, so the weapon returns to its mount's forward as the
        // body moves; the other states aim in world space at m_endFacingVec.
        if (m_currentState == State.Recentering)
        {
            transform.localRotation = Quaternion.Slerp(transform.localRotation, endFacingQuat, lookAtRatio);
        }
        else
        {
            transform.rotation      = Quaternion.Slerp(transform.rotation, endFacingQuat, lookAtRatio);
        }
    }

    //-------------------------------------------------------------------------

    public void AttackLockedTargets()
    {
        // Each lock adds one burst: starting from an empty list, locks A, A, A, B give A three
        // bursts and B one.
        foreach (PlayerLockedTarget lockedTarget in m_lockedTargets)
        {
            // Check if it's in the current list
            if (m_attackTargets != null && m_attackTargets.Count > 0 && FindInTargetList(lockedTarget.m_AttackableRef) != null)
            {
                PlayerAttackBurstTarget atkTarget   = FindInTargetList(lockedTarget.m_AttackableRef);
                atkTarget.NumBursts++;
            }
            else // if it isn't then add to the list
            {
                if (m_attackTargets == null)
                {
                    m_attackTargets = new List<PlayerAttackBurstTarget>();
                }
                PlayerAttackBurstTarget atkTarget   = new PlayerAttackBurstTarget(lockedTarget.m_AttackableRef, 1);
                m_attackTargets.Add(atkTarget);
            }
        }

        // The locks are used up here; when this is reached through EndTargetLocking, their HUD
        // indicators have already been released.
        m_lockedTargets.Clear();

        m_currentState          = State.StartAttack;
    }

    //-------------------------------------------------------------------------

    public PlayerAttackBurstTarget FindInTargetList(AttackableObjectReference atkRef)
    {
        // Linear search that returns the first entry whose reference compares equal with ==, or
        // null; the list must not be null.
        for (int i = 0; i < m_attackTargets.Count; i++)
        {
            if (m_attackTargets[i].AttackRef == atkRef)
            {
                return m_attackTargets[i];
            }
        }

        return null;
    }

    //-------------------------------------------------------------------------

    public PlayerCooldown GetCooldown()
    {
        return m_coolDown;
    }

    //-------------------------------------------------------------------------

    private void SortPriorityHostileType(List<AttackableObject> srcList, int startIndex, int endIndex, ref List<AttackableObject> destList, bool leftToRight)
    {
        // endIndex is used as a count: startIndex 3 with endIndex 2 copies indices 3 and 4, then
        // sorts the copy.
        for (int i = startIndex; i < startIndex + endIndex; ++i)
        {
            destList.Add(srcList[i]);
        }

        if (leftToRight)
        {
            SortLeftToRight(ref destList);
        }
        else
        {
            SortRightToLeft(ref destList);
        }
    }

    //-------------------------------------------------------------------------

    private void TargetAllEnemies(Vector3 aimingPos)
    {
        List<AttackableObject> targetedObjs = new List<AttackableObject>();
        CameraManager cm = Game.GetInstance().GetCameraManager();

        // Casts up to four screen rays: one at the aim point, then three spaced 120 degrees apart
        // on a ring around it. The search stops at the first ray that yields a live, on-screen
        // object.
        int numRays = 4;
        // On odd frames the ring starts half a turn round. Even frames offset straight up, then at
        // 120 and 240 degrees; odd frames offset straight down, then at 300 and 60 degrees.
        float rads = (m_frameCounter & 1) > 0 ? Mathf.PI: 0;
        // The ring radius scales with screen height: 64 pixels at a height of 720, 96 at 1080.
        float dist = (Screen.height / 720.0f) * 64.0f;
        bool exclusive = false;
        for (int i = 0; (i < numRays) && (!exclusive); i++)
        {
            Vector3 direction = new Vector3(aimingPos.x, aimingPos.y);
            if (i > 0)
            {
                direction.x += (dist * Mathf.Sin(rads));
                direction.y += (dist * Mathf.Cos(rads));
                rads += ((2 * Mathf.PI) / 3);
            }

            RaycastHit[] results = Physics.RaycastAll(cm.GetMainCamera().ScreenPointToRay(direction), 10000.0f, LayerHelper.PlayerShotLayerMask());
            if ((null != results) && (results.Length > 0))
            {
                bool found = false;
                Array.Sort(results, new HitDistanceComparer());
                for (int j = 0; (j < results.Length) && (!found); j++)
                {
                    RaycastHit rh = results[j];
                    AttackableObject ao = Projectile.GetAttackable(rh.transform.gameObject);
                    // Hits are walked in HitDistanceComparer order. A hit without an attackable
                    // ends this ray, so it hides anything behind it; dead or off-screen
                    // attackables are passed over and the walk continues.
                    if (ao == null)
                    {
                        found = true;
                        continue;
                    }

                    bool isDead = ao.IsDead();
                    bool isOnScreen = ao.IsOnScreen();

                    if ((!isDead) && (isOnScreen))
                    {
                        targetedObjs.Add(ao);
                        // At most one object comes from the rays; it goes first in sortedObjs and
                        // is not sorted into a priority group.
                        exclusive = true;
                        found = true;
                    }
                }
            }
        }

        List<AttackableObject> allHostileObjs   = new List<AttackableObject>();
        List<AttackableObject> sortedObjs       = new List<AttackableObject>();
        AttackableObjectManager.GetEnemyObjects(allHostileObjs);

        // The ray target, if any, sits at index 0 of targetedObjs, so the priority groups start at
        // index 1.
        int startIndex                          = targetedObjs.Count > 0 ? 1 : 0;

        if (targetedObjs.Count > 0)
        {
            sortedObjs.AddRange(targetedObjs);
        }

        AttackableLockType[] attackPriorities   = new AttackableLockType[NUM_LOCK_PRIORITIES]
        {
            m_lockPriority1,
            m_lockPriority2,
            m_lockPriority3,
            m_lockPriority4,
            m_lockPriority5
        };

        int[] numEntries    = new int[NUM_LOCK_PRIORITIES];
        for (int p = 0; p < NUM_LOCK_PRIORITIES; p++)
        {
            foreach (AttackableObject targetables in allHostileObjs)
            {
                // Objects already gathered are skipped, so an enemy joins only the first priority
                // group it matches. targetedObjs ends up as consecutive groups in priority order.
                // Unlike the ray target, these must also pass CanTakeDamage.
                if (targetables.BaseType == attackPriorities[p] && !targetedObjs.Contains(targetables))
                {
                    bool isDead         = targetables.IsDead();
                    bool isOnScreen     = targetables.IsOnScreen();
                    bool canTakeDamage  = targetables.CanTakeDamage();

                    if ((!isDead) && (isOnScreen) && canTakeDamage)
                    {
                        targetedObjs.Add(targetables);
                        numEntries[p]++;
                    }
                }
            }
        }

        // Sort direction alternates over non-empty groups only: the first is sorted right to left,
        // the second left to right, and so on. With the defaults, ground troops and then flying
        // units give right to left, then left to right.
        int priority        = 1;
        int count           = startIndex;
        for (int p = 0; p <NUM_LOCK_PRIORITIES; p++)
        {
            if (numEntries[p] > 0)
            {
                List<AttackableObject> newList  = new List<AttackableObject>();
                SortPriorityHostileType(targetedObjs, count, numEntries[p], ref newList, priority % 2 == 0);

                // count tracks where the next group starts in targetedObjs.
                count       += numEntries[p];
                sortedObjs.AddRange(newList);
                priority++;
            }
        }

        // Iterate the list, and fire at the first few devices, then leave the rest to be picked up later
        for (int i = 0; i < sortedObjs.Count; i++)
        {
            // Objects are locked in sorted order while the lock total is below the charges now
            // held, and multi-locks count separately toward that total.
            if (!sortedObjs[i].IsDead() && sortedObjs[i].IsOnScreen())
            {
                int maxNumLocks         = GetCooldown().GetMaxCharges();
                int currentNumLocks     = GetCooldown().GetNumCharges();
                if (m_lockedTargets.Count < currentNumLocks)
                {
                    ProcessEnemyHit(sortedObjs[i], maxNumLocks, currentNumLocks);
                }
            }
        }

        // The aim sound plays once per pass, and only when something was locked.
        if (m_lockedTargets.Count != 0 )
        {
            PTAudio.GetInstance().Play("Player_CarapaceAim", transform.position, false);
        }
    }

    //-------------------------------------------------------------------------

    public void UpdateTargetLocking(Vector3 targetPos, float zoomTimer)
    {
        // Walks backward so RemoveAt does not shift entries not yet visited; each invalid lock
        // releases its HUD indicator first, if it has one.
        for (int i = m_lockedTargets.Count - 1; i >= 0 ; i--)
        {
            PlayerLockedTarget targets = m_lockedTargets[i];

            // Check if dead
            if (!targets.m_AttackableRef.IsValid())
            {
                // Release the Locked Target indicator

                if( targets.m_HUDLockedTarget != null )
                {
                    targets.m_HUDLockedTarget.Release();
                }

                // Remove the entry
                m_lockedTargets.RemoveAt(i);
            }
        }
    }

    //-------------------------------------------------------------------------

    private void LockTarget(bool bExisting, AttackableObject obj)
    {
        PlayerLockedTarget lockedTarget;

        if (bExisting)  // Don't need a HUD as it is effectively a multilock
        {
            lockedTarget = new PlayerLockedTarget( obj.Ref, null, true );
        }
        else
        {
            // A fresh indicator is taken from the HUD and bound to the object; only locks made
            // this way carry one.
            lockedTarget = new PlayerLockedTarget( obj.Ref, Game.GetInstance().GetHUD().AllocLockedTargetIndicator(), false );
            lockedTarget.m_HUDLockedTarget.Init( obj.Ref );
        }

        m_lockedTargets.Add( lockedTarget );
        m_prevLockedTarget      = lockedTarget;

        // The lock-on sound plays for every lock, multi-locks included.
        PTAudio.GetInstance().Play("Player_CarapaceLockOn", transform.position, false);
    }

    //-------------------------------------------------------------------------

    public void EndTargetLocking(bool shootingAllowed)
    {
        // The indicators are released whether or not the shot goes ahead.
        foreach( PlayerLockedTarget lockedTarget in m_lockedTargets )
        {
            if( lockedTarget.m_HUDLockedTarget != null )
            {
                lockedTarget.m_HUDLockedTarget.Release();
            }
        }

        if (shootingAllowed)
        {
            // On this path AttackLockedTargets clears the locks; on the Recentering paths they
            // stay until BeginTargetLocking clears them.
            if (m_lockedTargets.Count > 0)
            {
                //Track weapon use
                Analytics.GetCastedInstance().GetStatsTracker().Count( AnalyticsStatsTracker.ECount.CarapaceUses );
                AttackLockedTargets();
            }
            else
            {
                m_currentState      = State.Recentering;
            }
        }
        else
        {
            m_currentState          = State.Recentering;
        }

        m_prevLockedTarget          = null;
    }

    //-------------------------------------------------------------------------

    public void BeginTargetLocking(Vector3 aimingPos)
    {
        // A lock pass starts only when the weapon is Idle or Recentering and every charge is
        // restored. It clears old locks and targets, enters Locking and gathers its locks in this
        // one call.
        if (m_currentState == State.Idle || m_currentState == State.Recentering)
        {
            if( m_coolDown.GetNumCharges() == m_coolDown.GetMaxCharges() )
            {
                m_prevLockedTarget      = null;

                if (m_lockedTargets != null)
                {
                    m_lockedTargets.Clear();
                }
                if (m_attackTargets != null)
                {
                    m_attackTargets.Clear();
                }

                m_currentState          = State.Locking;

                TargetAllEnemies( aimingPos );
                return;
            }
        }
        
        // Any call with charges short of full reports out of ammo, even when the state check above
        // failed; a call with full charges outside Idle or Recentering does nothing.
        if( m_coolDown.GetNumCharges() != m_coolDown.GetMaxCharges() )
        {
            Game.GetInstance().OnWeaponOutOfAmmo(SelectedWeaponType.CarapaceWeapon);
        }
    }

    //-------------------------------------------------------------------------

    protected virtual bool WeaponCanTarget(AttackableObject obj)
    {
        return true;
    }

    //-------------------------------------------------------------------------

    private void ProcessEnemyHit(AttackableObject obj, int maxNumLocks, int currentNumLocks)
    {
        PlayerLockedTarget  currentLock = null;
        PlayerLockedTarget  firstLock   = null;
        // RefreshLockOns takes currentLock before firstLock, so here firstLock receives the latest
        // matching lock and currentLock the earliest.
        int currentLockOns              = RefreshLockOns(obj, ref firstLock, ref currentLock);

        // One lock per enemy unless the ammo allows multi-lock.
        int numLocks = 1;

        if (AmmoDef.MultiLockOn)
        {
            // Multi-lock is capped by half the capacity rounded up, by the charges held and by the
            // armour limit. With capacity 16 the first cap is 8; with 5 charges held and an armour
            // limit of 3, the enemy takes 3 locks.
            int maxAllowedLocks         = Mathf.CeilToInt(maxNumLocks / 2f);
            int shotCountOrMaxLocks     = Mathf.Min(currentNumLocks, maxAllowedLocks);
            int maxAvailableLocks       = ArmorDef.GetMaxLockOns(obj, GetBurstDamage());
            numLocks                    = Mathf.Min(shotCountOrMaxLocks, maxAvailableLocks);
        }

        // Set the first one always.
        if (firstLock == null)
        {
            // An enemy with no lock yet gets a first lock backed by a HUD indicator.
            ApplyFirstLock(obj);
        }

        currentLockOns                  = RefreshLockOns(obj, ref firstLock, ref currentLock);
        // firstLock is non-null once any lock exists for the enemy. Each iteration adds one lock
        // without a HUD and recounts, and the loop stops early once the total lock count reaches
        // capacity.
        if (firstLock != null && currentLockOns < numLocks)
        {
            for (int i = currentLockOns; i < numLocks; i++)
            {
                if (m_lockedTargets.Count >= maxNumLocks)
                {
                    break;
                }
                else
                {
                    float timeLocked            = firstLock.m_fTimeLocked;
                    // currentLock is the earliest entry for this enemy, the one created with a HUD
                    // indicator, so that indicator is the one pulsed.
                    HUDLockedTarget currentHUD  = currentLock.m_HUDLockedTarget;
                    ApplyMultiLock( obj, currentLockOns, timeLocked, currentHUD );
                    currentLockOns              = RefreshLockOns( obj, ref firstLock, ref currentLock );
                }
            }
        }
    }

    //-------------------------------------------------------------------------

    private void ApplyFirstLock( AttackableObject obj )
    {
        // Both branches create the same HUD-backed lock.
        if ( m_prevLockedTarget != null )
        {
            LockTarget( false, obj );
        }
        else
        {
            LockTarget( false, obj );
        }
    }

    //-------------------------------------------------------------------------

    private void ApplyMultiLock( AttackableObject obj, int currentLockOns, float timeLocked, HUDLockedTarget currentLockHUD )
    {
        if( currentLockHUD != null )
        {
            // Pulse receives the lock count after this addition, so it gets 2 when one lock
            // already exists.
            currentLockHUD.Pulse( currentLockOns + 1 );
        }

        LockTarget( true, obj );
    }

    //-------------------------------------------------------------------------

    private void RefreshCrosshair( Vector3 targetPos, int maxNumLocks, float zoomTimer )
    {
        // Refresh crosshair state depending on number of locked targets
        float mult      = 0f;

        // The crosshair multiplier becomes 1 once the locks reach capacity and stays 0 below it.
        if (m_lockedTargets.Count >= maxNumLocks)
        {
            mult        = 1f; // red
        }

        Game.GetInstance().GetHUD().SetCrosshairState(HUD.ECrosshairType.LockOn, true, (Vector2)targetPos, mult, 0.0f, zoomTimer, false );
    }

    //-------------------------------------------------------------------------

    private int RefreshLockOns(AttackableObject obj, ref PlayerLockedTarget currentLock, ref PlayerLockedTarget firstLock)
    {
        int lockOnCount         = 0;

        // Counts every lock on obj. currentLock ends on the last match, while firstLock is set
        // only when it arrives null, so a value passed in is kept.
        for (int i = 0; i < m_lockedTargets.Count; i++)
        {
            if (m_lockedTargets[i].m_AttackableRef == obj.Ref)
            {
                lockOnCount++;
                currentLock     = m_lockedTargets[i];

                if (firstLock == null)
                {
                    firstLock = currentLock;
                }
            }
        }

        return lockOnCount;
    }
}
