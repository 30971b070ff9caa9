/*
 * Describes a spawner's path as an array of local-space points, each with an accumulated distance
 * and a width scale. Waypoints extend path points with cover settings, commands, a linked spawner
 * and a lazily created key event responder. SpawnerBase sets the protocol: call BeginSpawning
 * once, then ProcessSpawning each frame until it returns true. Spawner picks its prefab on Start
 * and emits one pooled unit per elapsed random delay, placed at its own position or at a custom
 * spawn location. It tracks the spawned attackables until OnDespawn and answers path queries by
 * point, waypoint or distance.
 */
using System;
using System.Collections.Generic;
using UnityEngine;


[Serializable]
public class SpawnerPathPoint
{
    public Vector3 m_vPos;              // Local Position
    public Vector3 m_vDir;              // Local Path Direction
    public float m_fDistance;           // Distance Accumulation
    public int m_iWaypoint;             // Waypoint pertaining to this point, -1 if none
    public float m_fWidthScale;         // Width scale 0 to 1 to adjust size of spawn area at this point

    public SpawnerPathPoint(Vector3 vPos)
    {
        m_vPos = vPos;
        m_iWaypoint = -1;
        m_fWidthScale = 1.0f;
    }

    /// <summary>
    /// Signed distance from the plane through this point whose normal is the path direction;
    /// positive values lie ahead along m_vDir. The argument must be in the same local space as
    /// m_vPos.
    /// </summary>
    public float DistanceFromPlane(Vector3 vLocalPos)
    {
        Plane spawnerPlane = new Plane(m_vDir, m_vPos);
        return spawnerPlane.GetDistanceToPoint(vLocalPos);
    }

    /// <summary>
    /// True only when the position is strictly ahead of the point's plane; a position lying exactly
    /// on it has not passed.
    /// </summary>
    public bool PassedPlane(Vector3 vLocalPos)
    {
        Plane spawnerPlane = new Plane(m_vDir, m_vPos);

        return (spawnerPlane.GetDistanceToPoint(vLocalPos) > 0.0f);
    }
}

[Serializable]
public class SpawnerWaypoint : SpawnerPathPoint
{
    // Specific CoverPoint: Units will destroy this object after using it.
    public string CoverPointID;
    // Specified is not set in the coverpoint ID BE grab the last one from GetClosestCoverGroup using this waypoints position.
    public bool FindNearestCover;
    // The spawner that is linked to this waypoint. 
    // null means no spawn group is linked to this waypoint.
    public SpawnerBase UnitsSpawnerBase;

    // Command integer point to a function defined in UnitCommander
    public List<WaypointCommand> lWaypointCommand = new List<WaypointCommand>();

    // Key events attached to a waypoint.
    [SerializeField]
    private KeyEventResponder m_KeyEventResponder;

    public SpawnerWaypoint(Vector3 vPos) : base(vPos)
    {
        
    }

    /// <summary>
    /// Does what it says, creates a KeyEventResponder if one hasn't been created yet.
    /// </summary>
    /// <returns>Key Event potential setup for the waypoint.</returns>
    public KeyEventResponder GetKeyEventResponder()
    {
        // Created on the first request, so waypoints without key events need none; later calls
        // return the same instance.
        if (m_KeyEventResponder == null)
        {
            m_KeyEventResponder = new KeyEventResponder();
        }

        return m_KeyEventResponder;
    }
}

public class SpawnerBase : MonoBehaviour
{
    public virtual void BeginSpawning()
    {

    }

    /// <summary>
    /// The default reports finished at once, so a bare base spawner placed in a sequence ends on
    /// its first update.
    /// </summary>
    public virtual bool ProcessSpawning()
    {
        return true;
    }

    /// <summary>
    /// Used to pass extra information held in the Edititor on a spawner and display it to the developer.
    /// The information will appear in the (?) mouse over information for the spawner componets in the display box.
    /// </summary>
    /// <returns>Extra Information for the spawner</returns>
    public virtual string GetEditorInfoString()
    {
        return string.Empty;
    }
}

public class Spawner : SpawnerBase
{
    public const float k_fHandleSize = 0.75f;

    [SerializeField][HideInInspector]
    private List<SpawnerWaypoint> m_Waypoints = new List<SpawnerWaypoint>();

    /// <summary>
    /// Path samples in the spawner's local space. FindPointByDistance relies on m_fDistance being
    /// non-decreasing along the array.
    /// </summary>
    [SerializeField][HideInInspector]
    private SpawnerPathPoint[] m_aPoints = new SpawnerPathPoint[0];
    [SerializeField][HideInInspector]
    private float m_fLength = 0.0f;

    [SerializeField][HideInInspector]
    private SpawnerPathSmoothing m_eSmoothing;
    /// <summary>
    /// Number of path points per waypoint segment; WaypointToPathPoint uses it to map waypoint
    /// indexes to point indexes.
    /// </summary>
    [SerializeField][HideInInspector]
    private int m_iSubdivSteps = 2;
    [SerializeField][HideInInspector]
    private bool m_bSnapToGround = true;

    [SerializeField][HideInInspector]
    private GameObject m_ObjectToSpawn;
    /// <summary>
    /// When non-empty, this name takes precedence over m_ObjectToSpawn and the prefab is loaded
    /// from Resources.
    /// </summary>
    [SerializeField][HideInInspector]
    private string m_ObjectNameToSpawn = string.Empty;
    [SerializeField][HideInInspector]
    private int m_iNumToSpawn = 1;

    /// <summary>
    /// Scales the sideways spread of spawn offsets and the half-width of path samples. Zero or less
    /// disables sideways offsetting in SampleAtDistance.
    /// </summary>
    [SerializeField][HideInInspector]
    private float m_fHalfWidth;

    /// <summary>
    /// Each spawn adds a random delay between min and max before the next one; a max above zero
    /// also switches multi-unit spawns to the line layout.
    /// </summary>
    [SerializeField][HideInInspector]
    private float m_fMinSpawnDelay;
    [SerializeField][HideInInspector]
    private float m_fMaxSpawnDelay;

    /// <summary>
    /// Bit set of ESpawnerFlag values, tested by SelectPrefab and passed to each spawned
    /// attackable.
    /// </summary>
    [SerializeField][HideInInspector]
    private int m_iSpawnerFlags;
    [SerializeField][HideInInspector]
    private ECoverPointGroup m_eCoverPointGroup;
    [SerializeField][HideInInspector]
    private bool m_bAircraftArc;
    [SerializeField][HideInInspector]
    private Vector3 m_vArcParams = new Vector3(120.0f, 60.0f, 70.0f);

    [SerializeField][HideInInspector]
    private string m_sUnitID = String.Empty;

    [SerializeField][HideInInspector]
    private bool m_bFriendly = false;

    /// <summary>
    /// Number spawned since BeginSpawning. It is also the group number, line slot and custom
    /// location slot of the next unit.
    /// </summary>
    private int m_iNumSpawned;

    /// <summary>
    /// Countdown to the next spawn. It starts at zero, so the first unit appears on the first
    /// ProcessSpawning.
    /// </summary>
    private float m_fSpawnDelay;

    /// <summary>
    /// Last unscaled layout offset; updated only when more than one unit is spawned.
    /// </summary>
    private Vector3 m_vSpawnOfs = Vector3.zero;

    /// <summary>
    /// Current angle on the ring layout and the step between units, so n units are spread evenly
    /// around the ring from a random start.
    /// </summary>
    private float m_fSpawnAngle;
    private float m_fSpawnStep;

    private ESpawnerState m_eState;
    /// <summary>
    /// When set, units go to this location's spawn slots instead of around the spawner.
    /// </summary>
    private CustomSpawnLocationData m_cCustomSpawnLocation = null;

    //for the vehicle spawn locations: only for vehicle spawn we do not have a linear spawn using the distance we use different spawn positions
    //on the posted vehicle
    private int[] m_aSpawnShuffle = null;

    protected GameObject m_SelectedObjectPrefab;

    /// <summary>
    /// Attackables spawned and not yet reported through OnDespawn; the vehicle armor and movement
    /// helpers below work on this list.
    /// </summary>
    private List<AttackableObject> m_ActiveSpawnedAttackables = new List<AttackableObject>();
    
    [HideInInspector]
    public Vector3 k_vRenderOffset = new Vector3(0.0f, 0.1f, 0.0f);

    public static Color k_GizmoCol = new Color(0.8f, 1.0f, 0.8f);
    public static Color k_FeintYellowCol = new Color(1.0f, 1.0f, 0.2f, 0.25f);
    public static Color k_LightGreyedCol = new Color(0.0f, 0.6f, 0.0f, 0.5f);
    public static Color k_GreyedCol = new Color(0.0f, 0.6f, 0.0f, 0.8f);


    /// <summary>
    /// Chooses the prefab once at startup; ProcessSpawning returns finished immediately when no
    /// prefab was found.
    /// </summary>
    private void Start()
    {
        SelectPrefab();
    }

    public override void BeginSpawning()
    {
        m_iNumSpawned = 0;
        m_fSpawnDelay = 0.0f;

        if (m_iNumToSpawn > 0)
        {
            // Random starting angle with an equal step; e.g. 4 units get a step of π/2 and sit a
            // quarter turn apart.
            m_fSpawnAngle = UnityEngine.Random.Range(0.0f, 2.0f * Mathf.PI);
            m_fSpawnStep = (2.0f * Mathf.PI) / m_iNumToSpawn;

            // Permutation of 0..n-1, built by swapping each slot with a random one, so each line
            // slot is used once.
            m_aSpawnShuffle = new int[m_iNumToSpawn];
            for (int i = 0; i < m_iNumToSpawn; ++i)
            {
                m_aSpawnShuffle[i] = i;
            }

            for (int i = 0; i < m_iNumToSpawn; ++i)
            {
                int swap = UnityEngine.Random.Range(0, m_iNumToSpawn);
                int temp = m_aSpawnShuffle[i];
                m_aSpawnShuffle[i] = m_aSpawnShuffle[swap];
                m_aSpawnShuffle[swap] = temp;
            }
        }

        m_eState = ESpawnerState.Spawning;
    }

    public virtual bool SelectPrefab()
    {
        m_SelectedObjectPrefab = null;

        // With the DestroyNPCKnight flag set and a knight present, the knight's object replaces
        // m_ObjectToSpawn and is picked up by the checks below; without a knight the configured
        // object is kept.
        if ((m_iSpawnerFlags & (int)ESpawnerFlag.DestroyNPCKnight) != 0)
        {
            NPCKnight npcKnight = Game.GetInstance().GetNPCKnight();

            // Sometimes this is null because BE check all spawners.  Actual stage one did not have an npc in the level.
            if (null == npcKnight)
            {
                m_SelectedObjectPrefab = m_ObjectToSpawn;
            }
            else if (null == npcKnight.gameObject)
            {
                m_SelectedObjectPrefab = m_ObjectToSpawn;
            }
            else
            {
                m_ObjectToSpawn = npcKnight.gameObject;
			}
        }

		if (m_ObjectNameToSpawn != string.Empty)
        {
            // The as cast leaves the prefab null when nothing of type GameObject loads from that
            // path, and the method then returns false.
            m_SelectedObjectPrefab = Resources.Load("Prefabs/Spawnables/" + m_ObjectNameToSpawn, typeof(GameObject)) as GameObject;
        }
        else if(m_ObjectToSpawn != null)
        {
            m_SelectedObjectPrefab = m_ObjectToSpawn;
        }

        return m_SelectedObjectPrefab != null;
    }

    public override bool ProcessSpawning()
    {
        if (m_SelectedObjectPrefab == null)
        {     
            return true;
        }

        m_fSpawnDelay -= Time.deltaTime;

        // At most one unit is spawned per call, even when the countdown is far below zero.
        if (m_fSpawnDelay <= 0.0f)
        {
            GameObject spawnObj = PTPoolManager.AllocFromPool(m_SelectedObjectPrefab,
                                                               PTPoolManager.EObjectType.Attackable,
                                                               gameObject.transform.position,
                                                               Quaternion.identity);
            AttackableObject attackable = spawnObj.GetComponent<AttackableObject>();
            if (attackable != null)
            {
                attackable.UnitID = m_sUnitID;
                // The group number is the spawn index, 0 for the first unit.
                attackable.m_GroupNumber = m_iNumSpawned;
            }
            
            Vector3 spawnOfs = Vector3.zero;
            if (m_iNumToSpawn > 1)
            {
				// A positive maximum delay selects the line layout. Shuffled slot idx maps to x =
				// -1 + 2·idx/(n-1), so 3 units take -1, 0 and 1 in random order.
				bool bBoatSpawn = m_fMaxSpawnDelay > 0.0f;
                if (bBoatSpawn)
                {
                    int idx = m_aSpawnShuffle[m_iNumSpawned];
                    float step = idx / (float)(m_iNumToSpawn - 1);
                    spawnOfs.x = Mathf.Lerp(-1.0f, 1.0f, step);
                    spawnOfs.z = 0.0f;
                }
                else
                {
                    // Otherwise the offset is a point on the ring at the current angle, with a
                    // random radius from 0.5 to 1.
                    float step = UnityEngine.Random.Range(0.5f, 1.0f);
                    spawnOfs.x = Mathf.Sin(m_fSpawnAngle) * step;
                    spawnOfs.z = Mathf.Cos(m_fSpawnAngle) * step;
                }
                // The angle advances in both layouts.
                m_fSpawnAngle += m_fSpawnStep;

                m_vSpawnOfs = spawnOfs;
            }

            // Scale is read right after allocation and written back once positioning and rotation
            // are done.
            Vector3 localScale = spawnObj.transform.localScale;

            // The offset spread is the half-width times the first path point's width scale, or
            // just the half-width when there are no points.
            float fWidthScale = m_fHalfWidth;
            if (m_aPoints != null && m_aPoints.Length > 0)
            {
                fWidthScale *= m_aPoints[0].m_fWidthScale;
            }

            Vector3 vSpawnPos = GetSpawnPos();
            spawnObj.transform.localPosition = vSpawnPos;
            if (null == m_cCustomSpawnLocation)
            {
                // The offset is scaled, turned from spawner space into a world direction and
                // added; the rotation copies the spawner's.
                spawnObj.transform.localPosition += transform.TransformDirection(spawnOfs * fWidthScale);
                spawnObj.transform.localRotation = transform.rotation;
            }
            else
            {
                // With a custom location the layout offset is not used. Instead, a random offset
                // between the location's min and max is added along z.
                float fOffset = UnityEngine.Random.Range(m_cCustomSpawnLocation.GetZOffsetMin(), m_cCustomSpawnLocation.GetZOffsetMax());
                spawnObj.transform.localPosition += new Vector3(0, 0, fOffset);

                AttackableSmallHumanoid npc = spawnObj.GetComponent<AttackableSmallHumanoid>();
                if (null != npc)
                {
                    // The humanoid is told to wait at its slot, given its spawn index and offset,
                    // and receives the location's armor buff.
                    npc.SetUnitToWaitAtSpawn(m_cCustomSpawnLocation, m_iNumSpawned, fOffset);
                    
                    // In case of the vehicles, we buff the armor of the units to avoid problems in the start 
                    // of the mission with weak units. 
                    npc.SetArmorBuffFactorValue(m_cCustomSpawnLocation.VehicleUnitArmorBuff);
                }

                spawnObj.transform.localRotation = m_cCustomSpawnLocation.transform.rotation;
            }

            spawnObj.transform.localScale = localScale;

            AttackableObject atkObj = spawnObj.GetComponent<AttackableObject>();
            if (atkObj != null)
            {
                // Flags, tracking and the OnSpawn notification apply only when the spawned object
                // has an AttackableObject component.
                atkObj.SetSpawnerFlags(m_iSpawnerFlags);
                m_ActiveSpawnedAttackables.Add(atkObj);
                atkObj.OnSpawn(this);
            }

            m_iNumSpawned++;

            // Adding to the remaining countdown keeps the overshoot: -0.02 plus a draw of 0.5
            // leaves 0.48 until the next unit.
            m_fSpawnDelay += UnityEngine.Random.Range(m_fMinSpawnDelay, m_fMaxSpawnDelay);
        }

        // Finished once the count is reached. The Done state stays until ResetSpawning or
        // BeginSpawning changes it.
        bool bFinished = m_iNumSpawned >= m_iNumToSpawn;
        if (bFinished)
        {
            m_eState = ESpawnerState.Done;
        }

        return bFinished;		
    }

    public void ResetSpawning()
    {
        // Changes only the reported state; the counters are reset by BeginSpawning.
        m_eState = ESpawnerState.Ready;
    }
	
	 

    #region Spawning State Management

    public ESpawnerState GetState()
    {
        return m_eState;
    }

    #endregion

    public void OnDespawn(AttackableObject atk)
    {
        if (m_ActiveSpawnedAttackables.Contains(atk))
        {
            m_ActiveSpawnedAttackables.Remove(atk);
        }
    }

    public Vector3 GetSpawnOffset()
    {
        return m_vSpawnOfs;
    }

    public string GetUnitID()
    {
        return m_sUnitID;
    }

    public void SetUnitID(string unitID)
    {
        m_sUnitID = unitID;
    }

    public bool IsFriendly()
    {
        return m_bFriendly;
    }

    public void SetFriendly(bool bFriend)
    {
        m_bFriendly = bFriend;
    }

    public int GetNumberToSpawn()
    {
        return m_iNumToSpawn;
    }

    public List<SpawnerWaypoint> GetWaypoints()
    {
        return m_Waypoints;
    }

    public SpawnerPathPoint[] GetPoints()
    {
        return m_aPoints;
    }

    public int WaypointToPathPoint(int iWP)
    {
        // Each waypoint covers m_iSubdivSteps points. With 2 steps, waypoint 3 maps to point 6,
        // and the result is clamped to 0 and to the last point. With no points the result is
        // always -1.
        int iPoint = iWP * m_iSubdivSteps;
        if (iPoint < 0)
        {
            iPoint = 0;
        }
        if (iPoint >= m_aPoints.Length)
        {
            iPoint = m_aPoints.Length - 1;
        }
        return iPoint;
    }

    public SpawnerPathSample SampleAtPoint(int iPoint)
    {
        SpawnerPathSample pathSample;
        // Converts the stored local point to world space; the index is not range checked.
        pathSample.vPos = transform.TransformPoint(m_aPoints[iPoint].m_vPos);
        pathSample.vDir = transform.TransformDirection(m_aPoints[iPoint].m_vDir);
        pathSample.fHalfWidth = m_fHalfWidth * m_aPoints[iPoint].m_fWidthScale;
        return pathSample;
    }

    public SpawnerPathSample SampleAtWayPoint(int iPoint)
    {
        SpawnerPathSample pathSample;
        // Same conversion for a waypoint. Unlike GetWayPoint, out-of-range indexes are not guarded
        // here.
        pathSample.vPos = transform.TransformPoint(m_Waypoints[iPoint].m_vPos);
        pathSample.vDir = transform.TransformDirection(m_Waypoints[iPoint].m_vDir);
        pathSample.fHalfWidth = m_fHalfWidth * m_Waypoints[iPoint].m_fWidthScale;
        return pathSample;
    }

    public SpawnerPathSample SampleAtDistance(float fDistance, Vector3 vSpawnOfs)
    {
        SpawnerPathSample pathSample;

        if (fDistance <= 0.0f)
        {
            // Before the start, the path is extended backwards along the first direction; e.g. -2
            // gives the first point minus twice its direction.
            pathSample.vPos = m_aPoints[0].m_vPos + m_aPoints[0].m_vDir * fDistance;
            pathSample.vDir = m_aPoints[0].m_vDir;
            pathSample.fHalfWidth = m_aPoints[0].m_fWidthScale * m_fHalfWidth;
        }
        else if (fDistance >= m_fLength)
        {
            // Past the end, the path continues along the last direction by the excess distance.
            pathSample.vPos = m_aPoints[m_aPoints.Length - 1].m_vPos + m_aPoints[m_aPoints.Length - 1].m_vDir * (fDistance - m_fLength);
            pathSample.vDir = m_aPoints[m_aPoints.Length - 1].m_vDir;
            pathSample.fHalfWidth = m_aPoints[m_aPoints.Length - 1].m_fWidthScale * m_fHalfWidth;
        }
        else
        {
            // Interior case: find the segment containing fDistance and interpolate within it.
            // Distances 0, 4, 10 with fDistance 7 give segment 1 and a step of (7-4)/(10-4) = 0.5.
            // The interpolated direction is not renormalized.
            int iStart = FindPointByDistance(fDistance);
            float fStep = (fDistance - m_aPoints[iStart].m_fDistance) / (m_aPoints[iStart + 1].m_fDistance - m_aPoints[iStart].m_fDistance);
            pathSample.vPos = Vector3.Lerp(m_aPoints[iStart].m_vPos, m_aPoints[iStart + 1].m_vPos, fStep);
            pathSample.vDir = Vector3.Lerp(m_aPoints[iStart].m_vDir, m_aPoints[iStart + 1].m_vDir, fStep);
            pathSample.fHalfWidth = Mathf.Lerp(m_aPoints[iStart].m_fWidthScale, m_aPoints[iStart + 1].m_fWidthScale, fStep) * m_fHalfWidth;
        }

        // The direction is moved to world space first, so the offset below is built in world
        // space.
        pathSample.vDir = transform.TransformDirection(pathSample.vDir);
        
        // Spawn point offsetting
        if (vSpawnOfs.x != 0.0f || vSpawnOfs.z != 0.0f)
        {
            // Only the x of the offset is used. It becomes a sideways shift along (dir.z, -dir.x),
            // perpendicular to the world direction in the horizontal plane, scaled by the sample's
            // half-width. The y passes through and the input z is replaced.
            float fWidth = 0.0f;

            // Without a positive half-width, the width stays zero and the x and z offsets collapse
            // to zero.
            if (m_fHalfWidth > 0.0f)
            {
                fWidth = pathSample.fHalfWidth;
            }

            Vector3 vOfs = vSpawnOfs;
            vSpawnOfs.x = vOfs.x * pathSample.vDir.z * fWidth;
            vSpawnOfs.z = vOfs.x * -pathSample.vDir.x * fWidth;
        }

        // The position goes to world space first, then the world-space offset is added.
        pathSample.vPos = transform.TransformPoint(pathSample.vPos) + vSpawnOfs;
        return pathSample;
    }

    public int FindPointByDistance(float fDist)
    {
        // Binary search over segments i..i+1 for i from 0 to Length-2. It returns an i with
        // dist[i] <= fDist <= dist[i+1], or -1 when fDist lies outside every segment or there are
        // fewer than two points.
        int iStart = 0;
        int iLimit = m_aPoints.Length - 2;
        while (iStart <= iLimit)
        {
            int iSplit = ((iStart + iLimit) / 2);
            // fDist lies before this segment, so the search continues in the lower half.
            if (m_aPoints[iSplit].m_fDistance > fDist)
            {
                iLimit = iSplit - 1;
            }
            else if (fDist > m_aPoints[iSplit + 1].m_fDistance)
            {
                // fDist lies past this segment's end, so the search continues in the upper half.
                iStart = iSplit + 1;
            }
            else
            {
                return iSplit;
            }
        }

        return -1;
    }

    public float GetTotalLength()
    {
        return m_fLength;
    }

    public SpawnerWaypoint GetWayPoint(int iIdx)
    {
        // Returns null for out-of-range indexes instead of throwing.
        if (iIdx < 0 || iIdx >= m_Waypoints.Count)
        {
            return null;
        }

        return m_Waypoints[iIdx];
    }
	

	/// <summary>
    /// The cover point group used by the units of this spawner.
	/// </summary>
	/// <returns>The cover point group.</returns>
	public ECoverPointGroup GetCoverPointGroup()
    {
        return m_eCoverPointGroup;
    }

    public int GetNumSubdivSteps()
    {
        return m_iSubdivSteps;
    }

    /// <summary>
    /// </summary>
    /// <returns>The spawn pos.</returns>
    private Vector3 GetSpawnPos()
    {
        // Units spawn at the spawner itself unless a custom location is set.
        Vector3 spawnPosition = Vector3.zero;
        if (null == m_cCustomSpawnLocation)
        {  
            spawnPosition = transform.position;    
        }
        else
        {   
            // Slots are reused in turn: with 4 slots, the sixth unit (index 5) uses slot 1.
            spawnPosition = m_cCustomSpawnLocation.GetWorldPositionOfSpawnLocation(m_iNumSpawned % m_cCustomSpawnLocation.iSpawnPoints);
        }

        return spawnPosition;
    }

    public void SetCustomSpawnLocationData(CustomSpawnLocationData data)
    {
        m_cCustomSpawnLocation = data;
    }

    /// <summary>
    /// Lets the units spawned in a vehicle start moving and removes their armor buff after a delay.
    /// </summary>
    /// <param name="fRemoveArmorBuffDelay">Seconds.</param>
    public void AllowUnitsSpawnedInVehicleToMove(float fRemoveArmorBuffDelay)
    {
        // Only tracked units with an AttackableSmallHumanoid component are released and scheduled
        // to lose their armor buff.
        foreach (AttackableObject obj in m_ActiveSpawnedAttackables)
        {
            if (null != obj.GetComponent<AttackableSmallHumanoid>())
            {
                ((AttackableSmallHumanoid)obj).SetAllowedToStartMovingFromSpawn(true);
                obj.DisableArmorBuffAfterDelay(fRemoveArmorBuffDelay);
            }
        }
    }

    public void EnableVehicleUnitsArmorBuff()
    {
        // Applies to every tracked unit, humanoid or not.
        foreach (AttackableObject obj in m_ActiveSpawnedAttackables)
        {
            obj.EnableArmorBuff();
        }
    }

    public List<AttackableObject> GetUnitsStuckAtSpawn()
    {
        // Returns a new list on each call, holding the tracked humanoid units that are still not
        // allowed to leave their spawn.
        List<AttackableObject> listOfUnitsStuckAtSpawn = new List<AttackableObject>();

        foreach (AttackableObject obj in m_ActiveSpawnedAttackables)
        {
            if (null != obj.GetComponent<AttackableSmallHumanoid>() && ((AttackableSmallHumanoid)obj).GetAllowedToStartMovingFromSpawn() == false)
            {
                listOfUnitsStuckAtSpawn.Add(obj);
            }
        }

        return listOfUnitsStuckAtSpawn;
    }
}
