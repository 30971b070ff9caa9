using UnityEngine;

public class PTPauseFriendlyParticleSystem : MonoBehaviour
{
	private ParticleSystem m_pfx;
	private bool m_playing;
    
	public PTPauseFriendlyParticleSystem()
	{
	}
 
	void Awake()
	{
		m_pfx = GetComponent<ParticleSystem>();
		m_playing = false;
	}
	
	public void Play()
	{
		m_playing = true;
		if(m_pfx == null)
		{
			m_pfx = GetComponent<ParticleSystem>();
		}
		if (m_pfx != null)
		{
			m_pfx.Play();
			if (Time.timeScale == 0)
			{
				// A small step so that something shows at once when time is stopped.
				m_pfx.Simulate(0.01f, true, true);
			}
		}
	}
	
	void Update()
	{
		if(m_playing && m_pfx != null)
		{
			if (Time.timeScale == 0)
			{
				//Particle system does not update on its own when timeScale is zero, so we make sure it's updated
				//the equivalent of it's delta time which is normally time.deltaTime.
				m_pfx.Simulate(RealTime.deltaTime, true, false);
			}
			//Once particle system is no longer alive, stop playing
			if(!m_pfx.IsAlive())
			{
				m_playing = false;
			}
		}
	}

    /// <summary>
    /// This counts live particles and ignores m_playing.
    /// </summary>
    public bool IsPlaying()
    {
        return m_pfx.particleCount > 0;
    }
}
