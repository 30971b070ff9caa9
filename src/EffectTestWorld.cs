/*
 * Initialises the pool, then every m_loopTime seconds allocates the explosion prefab from the FX
 * pool at m_spawnPos.
 */
using UnityEngine;

public class EffectTestWorld : MonoBehaviour 
{
	[SerializeField] GameObject m_explosionPrefab = null;
	float m_timer = 0;
	[SerializeField] Vector3 m_spawnPos = Vector3.zero;

	float m_loopTime = 5; //sec

	void Start()
	{
		PTPoolManager.Init();
	}

	void Update()
	{
		if ( m_timer < m_loopTime )
		{
			m_timer += Time.deltaTime;
		}
		else
		{
			// The timer restarts at zero, so the first explosion appears about five seconds after
			// start.
			m_timer = 0;
			
			GameObject newObj = PTPoolManager.AllocFromPool( m_explosionPrefab, PTPoolManager.EObjectType.FX );

			newObj.transform.position = m_spawnPos;
		}
	}
}
