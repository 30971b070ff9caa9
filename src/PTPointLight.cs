/*
 * Registers LightData with PTLightManager while enabled and copies the transform position into it
 * every frame.
 */
using UnityEngine;

public class PTPointLight : MonoBehaviour {

	public PTPointLightData LightData = new PTPointLightData();

	void Start() {
		PTLightManager.AddLight(LightData);
	}
	
	public void OnEnable() {
		PTLightManager.AddLight(LightData);
	}

	public void OnDisable() {
		PTLightManager.RemoveLight(LightData);
	}
	
	void Update() {
		LightData.vPos = transform.position;
	}
}
