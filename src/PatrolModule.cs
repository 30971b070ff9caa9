using UnityEngine;

/// <summary>
/// An end section a patrol can finish with, and whether it holds a ground melee spawner for a
/// special knight.
/// </summary>
[System.Serializable]
public class PatrolModule
{
	public GameObject m_moduleObject;
	public bool m_containsGroundMelee = false;
}
