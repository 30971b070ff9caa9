/*
 * A pooled particle effect that plays a sound and its particle systems when allocated, and returns
 * itself to the pool on the first Update in which none of them is still playing.
 */
using UnityEngine;

public class ParticleObject : PTPoolable
{
    public ParticleSystem[] m_Particles;
	
	public string PTAudioID;

    public override void OnAllocFromPool()
    {
		PTAudio.GetInstance().Play(PTAudioID, transform.position, false); 

        for (int i = 0; i < m_Particles.Length; i++)
        {
            m_Particles[i].Play();
        }
    }

    void Update()
    {
        bool bAlive = false;
        for (int i = 0; i < m_Particles.Length; i++)
        {
            bAlive |= m_Particles[i].isPlaying;
        }

        if (!bAlive)
        {
            PTPoolManager.ReturnToPool(gameObject);
        }
    }
}
