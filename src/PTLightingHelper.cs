#define USE_SCRIPTABLE

using UnityEngine;


#if UNITY_EDITOR
using UnityEditor;
using System.Linq;
#endif
	
#region PTLightingHelper

public class PTLightingHelper : MonoBehaviour 
{
	//---------------------------------------------
	// The probe group from which probes are taken.
	public LightProbeGroup m_probes;

	// This GameObject contains lights that are enabled during gameplay.
	public GameObject m_gameLight;
	
	// This GameObject contains lights that are enabled for lightmap/probe baking.
	public GameObject m_bakedLights;

	// Any GameObjects below this GameObject will be excluded from lightmap baking
	public GameObject m_excludeFromLightmapBake;

	// Any GameObjects below this GameObject will be excluded from lightprobe baking
	public GameObject m_excludeFromLightprobeBake;
	
	// holds references to Renderers that'll have their shadow casting disabled during gameplay
	[HideInInspector]
	[SerializeField]
	protected Renderer[] m_bakedShadowCasters;
	//---------------------------------------------
	void Awake()
	{
		SetMode( PTLightingHelperMode.Game );

		// customized light shadow settings for game
		if(m_gameLight != null)
		{
			var light = m_gameLight.GetComponent<Light>();

			if(light != null)
			{
				light.shadows = LightShadows.Soft;
				light.shadowBias = 0.25f;
				light.shadowStrength = 0.35f;
			}
		}
		
		// disable cast shadows only in game, but allow it in scene view
		if(Application.isPlaying && m_bakedShadowCasters != null)
		{
			for(int i=0; i < m_bakedShadowCasters.Length; i++)
			{				
				if(null != m_bakedShadowCasters[i])
				{
					m_bakedShadowCasters[i].shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.Off;
				}
			}
		}
	}
	//---------------------------------------------
	public PTLightingHelperMode GetMode()
	{
		if(m_bakedLights != null)
		{
			if(m_bakedLights.activeInHierarchy == false)
			{
				return PTLightingHelperMode.Game;
			}
			else
			{
				return PTLightingHelperMode.BakeLightmaps;
			}
		}

		return PTLightingHelperMode.Game;
	}
	//---------------------------------------------
	public void SetMode( PTLightingHelperMode eMode )
	{
		if( eMode == PTLightingHelperMode.Game )
		{
			// switch to in game lighting
			if(m_gameLight != null)
			{
				m_gameLight.SetActive(true);
			}

			// switch off baked lighting
			if(m_bakedLights != null)
			{
				m_bakedLights.SetActive(false);
			}

			if( m_excludeFromLightmapBake != null )
			{
				m_excludeFromLightmapBake.SetActive( false );
			}

			if( m_excludeFromLightprobeBake != null )
			{
				m_excludeFromLightprobeBake.SetActive( false );
			}

			if(m_probes != null) 
				m_probes.gameObject.SetActive(false);
				
		}
		else
		{
			if(m_gameLight != null)
			{
				m_gameLight.SetActive(false);
			}
			
			if(m_bakedLights != null)
			{
				m_bakedLights.SetActive(true);
			}
			
			if( m_excludeFromLightmapBake != null )
			{
				m_excludeFromLightmapBake.SetActive( false );
			}

			if( m_excludeFromLightprobeBake != null )
			{
				m_excludeFromLightprobeBake.SetActive( true );
			}

			if(m_probes != null) 
				m_probes.gameObject.SetActive(true);
		}
		
		// handle scene lighting shadowCasting
		// turned off shadow casting only for game mode
		if(Application.isPlaying == false)
		{
			RebuildBakedShadowCastingObjList();
		}
	}
	//---------------------------------------------
	public void RebuildBakedShadowCastingObjList()
	{
	}
	//---------------------------------------------
}
#endregion
