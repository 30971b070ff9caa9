/*
 * A pooled particle effect with an optional fading point light and repeating positional audio.
 * Allocation starts the emitters and primes the light timer at 1 and the sound timer at 1 second.
 * Update counts the light down over LightDuration seconds and plays the sound whenever its timer
 * runs out, rescheduling it within the min–max range while the effect is still running. IsFinished
 * reports finished only once the light timer is zero and no emitter is playing or holding
 * particles.
 */
using UnityEngine;
using System;

public class CharacterEffectParticles : CharacterEffect 
{
	public ParticleSystem []	Emitters;
	public PTPointLight			Light = null;
	public AnimationCurve		LightIntensity;
	public string				ParticleAudioID;
	public float				ParticleAudioMinTime = 0.3f;
	public float				ParticleAudioMaxTime = 0.6f;
	public float				ParticleAudioRadius = 0;
	float m_fLightTimer = 0;	// set to 0-1
	float m_fSoundTimer = 0;	// set to 0-1
	public float				LightDuration = 0.5f;
	public float				LightFlicker = 0.3f;

	public override void OnAllocFromPool()
	{
		base.OnAllocFromPool ();
		if ( Light != null )
		{
			Light.enabled = true;
			m_fLightTimer = 1;
			UpdateLight();
		}
		else
		{
			m_fLightTimer = 0;
		}
		if ( ParticleAudioID!=null)
		{
			m_fSoundTimer = 1;
		}
		else
		{
			m_fSoundTimer = 0;
		}

		for ( int i=0; i<Emitters.Length; ++i )
		{
			if ( Emitters[i] != null ) 
			{
				Emitters[i].Play();
			}
		}
	}

	public override void OnReturnToPool()
	{
		if ( Light != null )
		{
			Light.enabled = false;
		}

		for ( int i=0; i<Emitters.Length; ++i )
		{
			if ( Emitters[i] != null ) 
			{
				Emitters[i].Stop();
				Emitters[i].Clear();
			}
		}
	}

	void Update()
	{
		if ( m_fLightTimer > 0 )
		{
			// With LightDuration 0.5, a 0.1 s frame removes 0.2, so the light lasts five such
			// frames.
			m_fLightTimer = Mathf.Max( 0, m_fLightTimer - Time.deltaTime/LightDuration );
			UpdateLight();
		}

		if ( m_fSoundTimer > 0 && !IsFinished() )
		{
			// The timer starts at 1, so the first sound plays about one second after allocation.
			m_fSoundTimer = Mathf.Max ( 0, m_fSoundTimer - Time.deltaTime );
			if ( m_fSoundTimer <= 0 )
			{
				// The same random value is used on all three axes, so the sound is offset along
				// the diagonal rather than within a sphere.
				Vector3 randOffset = Vector3.one * UnityEngine.Random.Range(-ParticleAudioRadius,ParticleAudioRadius);
				Vector3 pos = this.transform.position + randOffset;
				PTAudio.GetInstance().Play( ParticleAudioID, pos, false );
				m_fSoundTimer = UnityEngine.Random.Range ( ParticleAudioMinTime, ParticleAudioMaxTime );
			}
		}
	}

	void UpdateLight()
	{
		// With LightFlicker 0.3 the multiplier lies between 0.7 and 1. The curve is sampled at 1
		// minus the timer, so it runs from 0 at spawn to 1 at the end.
		float flicker = UnityEngine.Random.Range(1.0f, 1.0f-LightFlicker);
		Light.LightData.fIntensity = LightIntensity.Evaluate(1.0f-m_fLightTimer) * flicker;
		if ( m_fLightTimer <= 0 )
		{
			Light.enabled = false;
		}
	}

	public override bool IsFinished()
	{
		// Starts as busy while the light timer runs; any emitter that is playing or still has live
		// particles also keeps it busy.
		bool isFinished = m_fLightTimer > 0;
		for ( int i=0; i<Emitters.Length; ++i )
		{
			if ( Emitters[i] != null ) 
			{
				isFinished |= Emitters[i].isPlaying || Emitters[i].particleCount > 0;
			}
		}
		return isFinished == false;
	}
}
