/*
 * Holds inspector-set test inputs: a patrol game prefab, a section, a seed and a faction.
 */
using UnityEngine;

public class PatrolTester : MonoBehaviour
{
    [SerializeField]
    private GameObject m_patrolGamePrefab;

    [SerializeField]
    private PatrolSection m_testSection;

    [SerializeField]
    private int m_testSeed;

	[SerializeField]
	private FactionType m_testFactionType = FactionType.Ork;
}
