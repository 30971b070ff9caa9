using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The enemies one faction can field in patrols.
/// </summary>
public class PatrolEnemyDef : ScriptableObject
{
	public List<PatrolEnemyInfo> m_enemies = new List<PatrolEnemyInfo>();

	/// <summary>
	/// The enemies of the spawner type, in list order. With the progression check, an enemy whose
	/// required level comes after the furthest completed one is left out.
	/// </summary>
	public List<PatrolEnemyInfo> GetPotentialEnemyNames(PatrolSpawnerTypes spawnerType, bool bCheckProgression, string strLevelFurthestCompleted)
	{
		List<PatrolEnemyInfo> potentialEnemies = new List<PatrolEnemyInfo>();
		foreach (PatrolEnemyInfo enemy in m_enemies)
		{
			if (enemy.m_spawnerType != spawnerType)
			{
				continue;
			}

			if (bCheckProgression && enemy.m_minLevelCompleted != string.Empty)
			{
				if (string.IsNullOrEmpty(strLevelFurthestCompleted) || GameDataUnlocking.CheckWhichLevelIsFirst(enemy.m_minLevelCompleted, strLevelFurthestCompleted) > 0)
				{
					continue;
				}
			}

			potentialEnemies.Add(enemy);
		}
		return potentialEnemies;
	}
}
