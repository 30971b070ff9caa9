using UnityEngine;
using UnityEngine.UI;
using TMPro;

/// <summary>
/// Contains descriptor info for the different variations on the animated crate
/// </summary>
[System.Serializable]
public class AnimatedCrateVariation
{
	public CrateModelType 		m_type;
	public GameObject[] 		m_decorObjects;
	public ParticleSystem[]		m_particleEffects;
	public Color 				m_color;
	public Color 				m_glowColor;
	public string				m_animName;
	public string				m_openingSoundID;
	
	// Let the crate know its star on
	public void EnableDecor()
	{
		// Every entry must be non-null. A null entry throws and stops the remaining objects from
		// activating.
		for( int i = 0; i < m_decorObjects.Length; ++i )
		{
			m_decorObjects[i].SetActive(true);
		}
	}
	
	// Blow off the lid!
	public void StartParticles()
	{
		// Animate our particle FX
		for( int i = 0; i < m_particleEffects.Length; ++i )
		{
			m_particleEffects[i].gameObject.SetActive(true);
			m_particleEffects[i].Play();
			
			// Manually simulate in a still state
			if( Time.timeScale == 0f )
			{
				m_particleEffects[i].Simulate( 0.01f, true, true );
			}
		}
	}
	
	public void UpdateParticles()
	{
		for( int i = 0; i < m_particleEffects.Length; ++i )
		{
			// RealTime.deltaTime keeps particles moving while the time scale is 0. The caller must
			// call this every frame.
			m_particleEffects[i].Simulate( RealTime.deltaTime, true, false );
		}
	}
}
