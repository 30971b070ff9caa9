/*
 * Gathers point lights registered through the static AddLight and RemoveLight. Each Update it
 * uploads the first four as global shader vectors. Positions are transposed, so _VtxLightPosX
 * holds the x of lights 0 to 3, and likewise for Y and Z; attenuation is packed the same way and
 * the colours go out one per light. Slots without a light get zero colour, a distant position and
 * attenuation 1. ExecuteInEditMode lets this run in the editor too.
 */
using UnityEngine;
using System.Collections.Generic;

[ExecuteInEditMode]
public class PTLightManager : MonoBehaviour {

	static PTLightManager s_Instance = null; 

	Vector4 m_vLightPosX;
	Vector4 m_vLightPosY;
	Vector4 m_vLightPosZ;
	Vector4 m_vLightAttenSq;
	
	Vector3 m_vSafePositionForUnusedLight = new Vector3 (0.0f, 1000.0f, 0.0f);
    PTPointLightData[] m_aActiveLights = new PTPointLightData[4];
	List<PTPointLightData> m_AllLights = new List<PTPointLightData>();

	void Awake() {
		s_Instance = this;
	}
	
	void OnDestroy() {
		s_Instance = null;
	}

	public static void AddLight(PTPointLightData l) {
		// Calls made before Awake or after OnDestroy are ignored.
		if (s_Instance) {
		    s_Instance.AddLightInternal (l);
		}
	}
	
	public static void RemoveLight(PTPointLightData l) {
		if (s_Instance) {
		    s_Instance.RemoveLightInternal (l);		
		}
	}
	
	void AddLightInternal(PTPointLightData l) {
		// The Contains check keeps one entry when a light registers from both Start and OnEnable.
		if (!m_AllLights.Contains (l)) {
			m_AllLights.Add (l);
		}
	}
	
	void RemoveLightInternal(PTPointLightData l) {
		m_AllLights.Remove (l);
	}
	
	void Start() {
		for (int i = 0; i < 4; i++) {
		    // Slots hold copies, so the registered data is only changed through vCol.
		    m_aActiveLights[i] = new PTPointLightData();
		}
	}

	void Update () {
		int iNumLights = Mathf.Min (4, m_AllLights.Count);
		for (int i = 0; i < 4; i++) {
			if (i < iNumLights) {
				// Only the first four lights in registration order are used.
				PTPointLightData d = m_AllLights[i];
				
				// colour scaled by intensity
				d.vCol.x = d.fIntensity * d.color.r; 
				d.vCol.y = d.fIntensity * d.color.g;
				d.vCol.z = d.fIntensity * d.color.b;

				m_aActiveLights[i].vPos = d.vPos;
				m_aActiveLights[i].vCol = d.vCol;
				m_aActiveLights[i].fAtten = d.fAtten;
			} else {
				m_aActiveLights[i].vCol = Vector3.zero;
				m_aActiveLights[i].vPos = m_vSafePositionForUnusedLight;
				m_aActiveLights[i].fAtten = 1.0f;
			}
		}
		
		m_vLightPosX.x = m_aActiveLights[0].vPos.x;
		m_vLightPosX.y = m_aActiveLights[1].vPos.x;
		m_vLightPosX.z = m_aActiveLights[2].vPos.x;
		m_vLightPosX.w = m_aActiveLights[3].vPos.x;
		
		m_vLightPosY.x = m_aActiveLights[0].vPos.y;
		m_vLightPosY.y = m_aActiveLights[1].vPos.y;
		m_vLightPosY.z = m_aActiveLights[2].vPos.y;
		m_vLightPosY.w = m_aActiveLights[3].vPos.y;
		
		m_vLightPosZ.x = m_aActiveLights[0].vPos.z;
		m_vLightPosZ.y = m_aActiveLights[1].vPos.z;
		m_vLightPosZ.z = m_aActiveLights[2].vPos.z;
		m_vLightPosZ.w = m_aActiveLights[3].vPos.z;
		
		// 4 divided by the square of fAtten; for example, fAtten 2 gives 1 and fAtten 1 gives 4.
		m_vLightAttenSq.x = 4.0f / (m_aActiveLights[0].fAtten*m_aActiveLights[0].fAtten);
		m_vLightAttenSq.y = 4.0f / (m_aActiveLights[1].fAtten*m_aActiveLights[1].fAtten);
		m_vLightAttenSq.z = 4.0f / (m_aActiveLights[2].fAtten*m_aActiveLights[2].fAtten);
		m_vLightAttenSq.w = 4.0f / (m_aActiveLights[3].fAtten*m_aActiveLights[3].fAtten);
		
		Shader.SetGlobalVector ("_VtxLightPosX", m_vLightPosX);
		Shader.SetGlobalVector ("_VtxLightPosY", m_vLightPosY);
		Shader.SetGlobalVector ("_VtxLightPosZ", m_vLightPosZ);
		Shader.SetGlobalVector ("_VtxLightAttenSq", m_vLightAttenSq);
		Shader.SetGlobalVector ("_VtxLightCol0", m_aActiveLights[0].vCol);
		Shader.SetGlobalVector ("_VtxLightCol1", m_aActiveLights[1].vCol);
		Shader.SetGlobalVector ("_VtxLightCol2", m_aActiveLights[2].vCol);
		Shader.SetGlobalVector ("_VtxLightCol3", m_aActiveLights[3].vCol);
	}
}
