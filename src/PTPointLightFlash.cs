/*
 * A pooled light that fades from Intensity to zero over Duration seconds and then returns itself
 * to the pool.
 */
using UnityEngine;

public class PTPointLightFlash : PTPoolable
{
	public float Duration = 0.5f;
	public float Intensity = 2.0f;
	public PTPointLightData LightData = new PTPointLightData();

	float m_fTimer;
	float m_fRate;
	
	public override void OnAllocFromPool() {
		PTLightManager.AddLight(LightData);
		m_fTimer = 1.0f;
		// With a Duration of 0.5, the rate is 2. After 0.25 seconds the timer is 0.5, so an
		// Intensity of 2 gives 1. A Duration of zero returns the light to the pool on the first
		// Update.
		m_fRate = 1.0f / Duration;
	}
	
	public override void OnReturnToPool() {
		PTLightManager.RemoveLight(LightData);
	}

	public void OnEnable() {
		PTLightManager.AddLight(LightData);
	}
	
	public void OnDisable() {
		PTLightManager.RemoveLight(LightData);
	}
	
	void Update() {
		m_fTimer -= Time.deltaTime * m_fRate;
		if (m_fTimer < 0.0f) {
			PTPoolManager.ReturnToPool(gameObject);
		} else {
			LightData.vPos = transform.position;
			LightData.fIntensity = m_fTimer * Intensity;
		}
	}
}
