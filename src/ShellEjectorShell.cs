/*
 * A pooled shell casing is thrown with a given velocity and spin, plays a collision sound on its
 * first hit, and returns to the pool when its lifetime runs out. OnAllocFromPool must run before
 * Init, since it fetches the Rigidbody that Init sets.
 */
using UnityEngine;

public class ShellEjectorShell : PTPoolable 
{
	public float m_lifeTime;
	
	BoxCollider			m_physicsCollider;
	Rigidbody			m_rigidBody;

	public string m_collisionAudioID;
	
	int m_colCount;	
	float m_ttl;
	
	//----------------------------------------------------------------------------------
	public void Init(Vector3 vel)
	{
		m_rigidBody.velocity = vel;
		
		Vector3 angVel = Vector3.zero;
		// Random spin about y between 150 and 400, with a fixed x component.
		angVel.y = Random.Range(150f, 400f);
		angVel.x = Random.Range(-90f, -90f);
		m_rigidBody.angularVelocity = angVel;
	}
	
	//----------------------------------------------------------------------------------
	public override void OnAllocFromPool()
	{
		m_rigidBody 		= GetComponent<Rigidbody>();
		m_physicsCollider	= GetComponent<BoxCollider>();

		// Both counters are reset here because pooled objects are reused.
		m_colCount = 0;
		m_ttl = m_lifeTime;
	}
	
	//----------------------------------------------------------------------------------
	void Update()
	{
		m_ttl -= Time.deltaTime;
		if (m_ttl <= 0.0f)
		{
			PTPoolManager.ReturnToPool(gameObject);
		}
	}

	void OnCollisionEnter(Collision col)
	{
		if (m_colCount == 0 && m_collisionAudioID != null && m_physicsCollider != null)
		{
			// Only the first collision after allocation plays the sound, which is attached to the
			// collider's transform.
			PTAudio.GetInstance().Play(m_collisionAudioID, Vector3.zero, 1f,false,m_physicsCollider.transform);
		}

		m_colCount++;
	}
}
