using System;
using UnityEngine;

public delegate void MonitoredEnemyTypeDel();

/// <summary>
/// Data type to register for changes in the count of enemies in the level of a certain type
/// </summary>
public struct MonitoredEnemyTypeData
{
	/// <summary>
	/// OnEnemyUnderMinCount is raised when the count of monitoredEnemyType drops below minCount.
	/// includeDerivedTypes widens the match to subclasses.
	/// </summary>
	public int minCount;
	public System.Type monitoredEnemyType;
	/// <summary>
	/// Delay before the delegate is invoked.
	/// </summary>
	public float delegateDelay;
	public bool includeDerivedTypes;
	public bool onlyConsiderNonMovingUnits;

	public MonitoredEnemyTypeDel OnEnemyUnderMinCount;
}
