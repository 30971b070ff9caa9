/*
 * Each time the object is enabled, starts its particle systems with emission off. It waits a set
 * number of frames, then activates each system's object and turns emission back on.
 */
using UnityEngine;
using System.Collections;

public class PTDelayParticleEmission : MonoBehaviour 
{	
	[SerializeField] private ParticleSystem[] m_particleSystems;
	[SerializeField] private int m_delayFrameCount = 3;

	void OnEnable() 
	{		
		StartCoroutine(DelayedParticleEmission(m_delayFrameCount));
	}

	IEnumerator DelayedParticleEmission(int frames) 
	{
		if (m_particleSystems != null && m_particleSystems.Length > 0)
		{
			foreach (ParticleSystem ps in m_particleSystems)
			{
				ParticleSystem.EmissionModule em = ps.emission;
				em.enabled = false;
				ps.Play();
				em.enabled = false;
			}
		}

		// The default of 3 yields three times, so emission resumes three frames after OnEnable; 0
		// skips the wait and re-enables emission within the same call.
		for(int i = 0; i < frames; ++i) 
		{
			yield return null;
		}

		if (m_particleSystems != null && m_particleSystems.Length > 0)
		{
			foreach (ParticleSystem ps in m_particleSystems)
			{
				ps.gameObject.SetActive(true);
				ParticleSystem.EmissionModule em = ps.emission;
				em.enabled = true;
			}
		}
	}
}
