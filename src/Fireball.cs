/*
 * A pooled fireball flash. Allocation starts its particles, restarts a countdown, shakes the
 * camera and plays a sound. Update then places one decal, grows and fades the sphere and dims the
 * light as the countdown runs, and returns the object to the pool once no particle system is
 * playing.
 */
using UnityEngine;

public class Fireball : PTPoolable
{
    public ParticleSystem[] m_Particles;
	public PTPointLight m_Light;
	public GameObject m_Sphere;
	public float Scale0 = 8.0f;
	public float Scale1 = 12.0f;
	public float Duration = 0.5f;
	private float m_fTimer;
	
	
    public override void OnAllocFromPool()
    {
        for (int i = 0; i < m_Particles.Length; i++)
        {
            m_Particles[i].Play();
        }
		// The timer and decal flag are reset on each allocation so a reused fireball restarts
		// both.
		m_fTimer = Duration;
		m_bDecalDone = false;
		UpdateSphere();
		
		Game.GetInstance().GetCameraManager().TriggerSmallShake();
		
		PTAudio.GetInstance().Play(PTAudioID, transform.position, false);
    }
	
	public string m_DeathDecal = string.Empty;
	public string PTAudioID = string.Empty;
	private bool m_bDecalDone;
	void DoDecal()
	{
		if (m_DeathDecal != string.Empty)
		{
			Vector3 vPos = transform.position;		
			// The decal is raised half a unit and spawned with an upward normal.
			vPos.y += 0.5f;
			DecalManager.SpawnDecal(m_DeathDecal, vPos, Vector3.up, 5.0f);
		}
		m_bDecalDone = true;
	}
	
	void UpdateSphere()
	{
		if (m_Sphere != null)
		{
			if (m_fTimer > 0)
			{
				m_Sphere.SetActive(true);
				// The sphere grows from Scale0 to Scale1 while fading; with the defaults, halfway
				// through (timer 0.25 of 0.5) the scale is 10 and the alpha 0.125.
				float f = Mathf.Lerp(Scale1, Scale0, m_fTimer / Duration);
				m_Sphere.transform.localScale = new Vector3(f, f, f);
				m_Sphere.GetComponent<Renderer>().material.color = Color.Lerp(new Color(0, 0, 0, 0), new Color(1, 1, 1, 0.25f), m_fTimer / Duration);
			}
			else
			{
				m_Sphere.SetActive(false);
			}
		}
	}

    void Update()
    {
		if (!m_bDecalDone)
		{
			DoDecal();
		}
		m_fTimer -= Time.deltaTime;
		UpdateSphere();
		if (m_fTimer > 0)
        {
            // Intensity falls linearly from 3 at the start to 0 as the timer runs out.
            m_Light.LightData.fIntensity = (m_fTimer / Duration) * 3;
			m_Light.enabled = true;
		}
		else
        {
			m_Light.enabled = false;
		}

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
