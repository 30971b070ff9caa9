/*
 * Spawns pooled shell casings and plays particles after a delay each time Trigger is called, and
 * can toggle continuous particle emission. Each trigger queues one delay, and Update counts down
 * only the front entry, so queued shells eject one after another rather than together.
 */
using UnityEngine;
using System.Collections.Generic;

public class ShellEjector : MonoBehaviour
{
	public GameObject m_shellPrefab;
	public ParticleSystem m_particles;
	
	public float m_speed = 1f;
	public float m_delay = 0.2f;
	
	List<float> m_ejectQueue = new List<float>();
	
	bool m_continuousEjection = false;

	public void Trigger()
	{
		m_ejectQueue.Add(m_delay);
	}

	//----------------------------------------------------------------------------------
	void Update()
	{
		if (m_ejectQueue.Count > 0)
		{
			// Two triggers in the same frame with a 0.2 s delay eject at about 0.2 s and 0.4 s.
			m_ejectQueue[0] -= Time.deltaTime;

			if (m_ejectQueue[0] <= 0.0f)
			{
				m_ejectQueue.RemoveAt(0);
				EjectShell();
			}
		}
	}
	
	//----------------------------------------------------------------------------------
	void EjectShell()
	{
		if (m_shellPrefab != null)
		{
			GameObject shell = PTPoolManager.AllocFromPool(m_shellPrefab, PTPoolManager.EObjectType.FX, transform.position, transform.rotation);
			ShellEjectorShell ejectorShell = shell.GetComponent<ShellEjectorShell>();
			// Shells fly along the ejector's right axis at m_speed.
			ejectorShell.Init(transform.right * m_speed);
		}

		if (m_particles != null)
		{
			m_particles.Play();
		}
	}
	
	//-----------------------------------------------------------------------------
	public void SetContinuousEjection(bool enabled)
	{
		// Below the medium performance level the call does nothing, so continuous emission is
		// never switched on or off there.
		if (PerformanceManager.GetPerformanceLevel() < EPerformanceLevel.Medium) return;

		if (m_particles)
		{
			// Play is called only when emission switches from off to on.
			if (m_continuousEjection != enabled && enabled)
			{
				m_particles.Play();
			}
			m_continuousEjection = enabled;

			if (!m_particles.gameObject.activeSelf)
			{
				m_particles.gameObject.SetActive(true);
			}

			var ps = m_particles.emission;
			ps.enabled = enabled;
		}
	}
}
