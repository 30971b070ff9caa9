using UnityEngine;

/// <summary>
/// One step of a spawn sequence: the spawner to run and the delay in seconds before it starts.
/// </summary>
[System.Serializable]
public class SpawnSequenceEvent
{
	public SpawnerBase Spawner;
	public float Delay = 0.0f;
}
