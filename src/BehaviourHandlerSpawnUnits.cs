using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Spawns units from a vehicle. A SpawnUnits command starts the unit spawner linked to the waypoint
/// that holds the command; the units wait in the vehicle's seats until AllowSpawnedUnitsToMove.
/// </summary>
public class BehaviourHandlerSpawnUnits : BehaviourHandlerBase
{
	/// <summary>
	/// Seconds after release before the released units lose their armour buff.
	/// </summary>
	public float RemoveArmorBuffDelay = 2.0f;

	private Spawner m_PathSpawner = null;
	private List<SpawnerBase> m_UnitSpawners = new List<SpawnerBase>();
	private ESpawnerState m_eState = ESpawnerState.Start;

	public override void Init()
	{
		base.Init();

		m_UnitSpawners.Clear();
		m_eState = ESpawnerState.Start;
	}

	public void OnSpawned(Spawner pathSpawner)
	{
		m_PathSpawner = pathSpawner;
		m_UnitSpawners.Clear();
		m_eState = ESpawnerState.Start;
	}

	public override void ProcessCommand(WaypointCommand waypComm)
	{
		base.ProcessCommand(waypComm);

		if (waypComm.eWaypointCommand != EWPCommand.SpawnUnits || m_PathSpawner == null)
		{
			return;
		}

		foreach (SpawnerWaypoint waypoint in m_PathSpawner.GetWaypoints())
		{
			if (waypoint.UnitsSpawnerBase != null && waypoint.lWaypointCommand.Contains(waypComm))
			{
				Spawner unitSpawner = waypoint.UnitsSpawnerBase as Spawner;
				if (unitSpawner != null)
				{
					unitSpawner.SetCustomSpawnLocationData(GetComponent<CustomSpawnLocationData>());
				}
				waypoint.UnitsSpawnerBase.BeginSpawning();
				m_UnitSpawners.Add(waypoint.UnitsSpawnerBase);
				m_eState = ESpawnerState.Spawning;
			}
		}
	}

	protected override void Update()
	{
		base.Update();

		if (m_eState != ESpawnerState.Spawning)
		{
			return;
		}

		bool bFinished = true;
		foreach (SpawnerBase unitSpawner in m_UnitSpawners)
		{
			if (!unitSpawner.ProcessSpawning())
			{
				bFinished = false;
			}
		}

		if (bFinished)
		{
			m_eState = ESpawnerState.Done;
			foreach (SpawnerBase unitSpawner in m_UnitSpawners)
			{
				Spawner spawner = unitSpawner as Spawner;
				if (spawner != null)
				{
					spawner.EnableVehicleUnitsArmorBuff();
				}
			}
		}
	}

	public void AllowSpawnedUnitsToMove()
	{
		foreach (SpawnerBase unitSpawner in m_UnitSpawners)
		{
			Spawner spawner = unitSpawner as Spawner;
			if (spawner != null)
			{
				spawner.AllowUnitsSpawnedInVehicleToMove(RemoveArmorBuffDelay);
			}
		}
	}

	/// <summary>
	/// The units still seated in the vehicle die with it.
	/// </summary>
	public void KillAllSpawnedUnits(AttackType atkType, AttackSource atkSrc)
	{
		foreach (SpawnerBase unitSpawner in m_UnitSpawners)
		{
			Spawner spawner = unitSpawner as Spawner;
			if (spawner != null)
			{
				foreach (AttackableObject unit in spawner.GetUnitsStuckAtSpawn())
				{
					unit.Kill(atkType, atkSrc);
				}
			}
		}
	}

	public ESpawnerState GetSpawningState()
	{
		return m_eState;
	}

	public bool HasFinishedSpawning()
	{
		return m_eState == ESpawnerState.Done;
	}

	/// <summary>
	/// The unit ID of the first unit spawner on the path, spawned yet or not; empty without one.
	/// </summary>
	public string GetFirstSpawnerUnitID()
	{
		if (m_PathSpawner != null)
		{
			foreach (SpawnerWaypoint waypoint in m_PathSpawner.GetWaypoints())
			{
				Spawner unitSpawner = waypoint.UnitsSpawnerBase as Spawner;
				if (unitSpawner != null)
				{
					return unitSpawner.GetUnitID();
				}
			}
		}
		return string.Empty;
	}
}
