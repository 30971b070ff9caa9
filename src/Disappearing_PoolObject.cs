/*
 * A pooled object that returns itself to the pool once m_timeToLive seconds have passed since its
 * allocation.
 */
using UnityEngine;

public class Disappearing_PoolObject : PTPoolable
{
	[SerializeField]
	private float m_timeToLive = 5;
	private float m_TimeLeftToLive;

	public override void OnAllocFromPool()
	{
		m_TimeLeftToLive = m_timeToLive;
	}

	// Update is called once per frame
	void Update ()
	{
		m_TimeLeftToLive -= Time.deltaTime;

		if(m_TimeLeftToLive <= 0)
		{
			PTPoolManager.ReturnToPool(gameObject);
		}
	}
}
