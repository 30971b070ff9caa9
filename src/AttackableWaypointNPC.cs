using UnityEngine;

/// <summary>
/// Enemy that follows its spawner's path: the path tracker is shared with its movement behaviours,
/// the commands of each waypoint it passes are processed, and an attached waypoint command
/// sequencer runs from spawn.
/// </summary>
public class AttackableWaypointNPC : AttackableObject
{
	protected SpawnerPathTracker m_PathTracker = null;

	/// <summary>
	/// -1 until the first waypoint is passed.
	/// </summary>
	protected int m_iLastWaypointPassed = -1;

	private WaypointCommandSequencer m_WaypointCommandSequencer = null;

	protected override void Init(bool forceReinitMaterials = false)
	{
		base.Init(forceReinitMaterials);

		m_PathTracker = null;
		m_iLastWaypointPassed = -1;
		m_WaypointCommandSequencer = GetComponent<WaypointCommandSequencer>();
	}

	public override void OnSpawn(Spawner sp)
	{
		base.OnSpawn(sp);

		m_PathTracker = new SpawnerPathTracker();
		m_PathTracker.Init(sp);
		m_iLastWaypointPassed = -1;

		foreach (BehaviourHandlerWaypointMovement movement in GetComponents<BehaviourHandlerWaypointMovement>())
		{
			movement.SetSpawner(sp);
			movement.SetPathTracker(m_PathTracker);
			movement.OnSpawned();
		}

		BehaviourHandlerSpawnUnits spawnUnits = GetComponent<BehaviourHandlerSpawnUnits>();
		if (spawnUnits != null)
		{
			spawnUnits.OnSpawned(sp);
		}

		if (m_WaypointCommandSequencer != null && m_WaypointCommandSequencer.GetWaypCommSeqActionList().Count > 0)
		{
			m_WaypointCommandSequencer.Init(this);
		}
	}

	public override void OnReturnToPool()
	{
		// A pooled NPC must not be called back by the waypoint events it subscribed to.
		KeyEventListener listener = KeyEventManager.GetInstance().GetListenerByID(m_sKeyEventListenerID);
		if (listener != null)
		{
			listener.UnsubscribeAll(m_sKeyEventRefID);
		}
		m_PathTracker = null;

		base.OnReturnToPool();
	}

	/// <summary>
	/// Every waypoint passed since the last update has its commands processed, in path order.
	/// </summary>
	protected virtual void Update()
	{
		if (m_PathTracker == null || IsDead())
		{
			return;
		}

		m_PathTracker.Update(transform.position);
		int iFurthestPassed = m_PathTracker.GetFurthestWaypointPassed();
		while (m_iLastWaypointPassed < iFurthestPassed)
		{
			m_iLastWaypointPassed++;
			SpawnerWaypoint waypoint = m_Spawner.GetWayPoint(m_iLastWaypointPassed);
			if (waypoint != null)
			{
				foreach (WaypointCommand command in waypoint.lWaypointCommand)
				{
					ProcessCommand(command);
				}
			}
		}

		if (m_WaypointCommandSequencer != null && m_WaypointCommandSequencer.IsInitialised())
		{
			m_WaypointCommandSequencer.Process();
		}
	}

	/// <summary>
	/// A Despawn command leaves the path: the NPC goes back to the pool once out of view.
	/// </summary>
	public override void ProcessCommand(WaypointCommand wpComm)
	{
		base.ProcessCommand(wpComm);

		if (wpComm.eWaypointCommand == EWPCommand.Despawn)
		{
			MarkForDespawn();
		}
	}

	public Vector3 GetSpawnOfset()
	{
		return m_vSpawnOfs;
	}

	public WaypointCommandSequencer GetWaypointCommandSequencer()
	{
		return m_WaypointCommandSequencer;
	}
}
