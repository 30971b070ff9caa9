using UnityEngine;

/// <summary>
/// One enemy a patrol can spawn: its prefab under Prefabs/Spawnables, the spawner type it fills,
/// its armour, and the level that must be completed before it appears (empty for none).
/// </summary>
[System.Serializable]
public class PatrolEnemyInfo
{
	public string m_prefabName = string.Empty;
	public PatrolSpawnerTypes m_spawnerType;
	public ArmorDef m_armorDef;
	public string m_minLevelCompleted = string.Empty;

	/// <summary>
	/// Set while sorting enemies against the player's loadout.
	/// </summary>
	[System.NonSerialized]
	public float m_weaponScore = 0.0f;
}
