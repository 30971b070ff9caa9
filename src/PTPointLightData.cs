/*
 * Light settings read by PTLightManager, which writes vCol as color × fIntensity each Update.
 */
using UnityEngine;

[System.Serializable]
public class PTPointLightData {
	public Vector3 vPos;
	public Color color;

	[HideInInspector]
	public Vector3 vCol;

	public float fIntensity;
	public float fAtten;

	public PTPointLightData() {
		vPos = Vector3.zero;
		color = Color.white;
		fAtten = 1.0f;
		fIntensity = 1.0f;
	}
}
