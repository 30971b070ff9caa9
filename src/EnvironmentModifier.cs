/*
 * Pushes scene fog and canopy settings into global shader state, and can drive a global ambient
 * colour from a colour temperature and intensity. Start sets the fog keywords and values once and
 * turns the ARKit ambient keyword off. ToggleARKitAmbientLight switches that keyword later. While
 * it is enabled, Update recomputes the colour each frame from the temperature and intensity
 * supplied through the public setters.
 */
using UnityEngine;

public class EnvironmentModifier : MonoBehaviour {
	[SerializeField] bool			m_fogEnabled=true;
	[SerializeField] Color			m_fogColor = Color.white;
	[SerializeField] float			m_fogRange = 500;
	[SerializeField] Color			m_canopyColor = Color.white;
	[SerializeField] float			m_canopyRange = 10;
	[SerializeField] float			m_canopyFallOff = 3;
	[SerializeField] float			m_canopyMul=0.01f;
	bool							m_ARKitAmbientLightEnabled = false;
	[SerializeField] Color			m_arkitAmbientLightTestValue = Color.white;
	[SerializeField] float			m_arKitAmbientIntensity=1;
	[SerializeField] [Range(tempKelvinMin,tempKelvinMax)] float		m_arKitAmbientColorTemperature=1f;
	bool							m_ambientTemperatureEnabled = true;
	
	const int tempKelvinMin = 3000;
	const int tempKelvinMax = 9000;

	void Start()
	{
		SetFogColors();

		ToggleARKitAmbientLight(false);
	}

	public void SetAmbientColorTemperature(float value)
	{
		// Temperature is kept within 3000 to 9000 K.
		m_arKitAmbientColorTemperature = Mathf.Clamp(value, tempKelvinMin, tempKelvinMax);
	}

	public void SetAmbientIntensity(float value)
	{
		// The input is divided by 1000 before clamping, so 1000 gives intensity 1 and 5000 clamps
		// to 3.5.
		m_arKitAmbientIntensity = Mathf.Clamp(value / 1000, 0.15f, 3.5f);
	}

	void Update()
	{
		if(m_ARKitAmbientLightEnabled == true)
		{
			m_arkitAmbientLightTestValue = CalculateColorFromKelvin(m_arKitAmbientColorTemperature);
			Shader.SetGlobalColor("_ARKitAmbientColour", m_arkitAmbientLightTestValue);
		}
	}

	/// <summary>
	/// Editor context-menu entries for switching the ambient keyword by hand.
	/// </summary>
	[ContextMenu("ToggleARKitAmbientLight(ON)")]
	void ToggleARKitAmbientLightOn()
	{
		ToggleARKitAmbientLight(true);
	}
	
	[ContextMenu("ToggleARKitAmbientLight(OFF)")]
	void ToggleARKitAmbientLightOff()
	{
		ToggleARKitAmbientLight(false);
	}
	
	public void ToggleARKitAmbientLight(bool toggle)
	{
		m_ARKitAmbientLightEnabled = toggle;
		
		if(toggle)
		{
			Shader.EnableKeyword("ARKIT_AMBIENT_ON");
		}
		else
		{
			Shader.DisableKeyword("ARKIT_AMBIENT_ON");
		}
	}
	
	/// <summary>
	/// Works in hundreds of kelvin, with separate curves for each channel. For example, 6500 K
	/// becomes 65, which takes the at-or-below-66 branches: red is 255, green is about 254 from the
	/// log curve, and blue is about 250 from the log curve of 55.
	/// </summary>
	Color CalculateColorFromKelvin(float kelvin)
	{
		float tempKelvin = kelvin / 100;
		float red = 0f;
		float green = 0f;
		float blue = 0f;
		
		if(tempKelvin <= 66.0f)
		{
			red = 255f;
		}
		else
		{
			red = tempKelvin - 60.0f;
			red = 329.69873f * Mathf.Pow(red, -0.13320476f);
			red = Mathf.Clamp(red, 0f, 255f);
		}
		
		if(tempKelvin <= 66.0f)
		{
			green = tempKelvin;
			green = (99.4708f * Mathf.Log(green, 2.7182818f)) - 161.11957f;
			green = Mathf.Clamp(green, 0f, 255f);
		}
		else
		{
			green = tempKelvin - 60;
			green = 288.12216f * Mathf.Pow(green, -0.075514846f);
			green = Mathf.Clamp(green, 0f, 255f);
		}
		
		if(tempKelvin >= 66F)
		{
			blue = 255f;
		}
		else if(tempKelvin <= 19f)
		{
			blue = 0f;
		}
		else
		{
			blue = tempKelvin - 10f;
			blue = (138.51773f * Mathf.Log(blue, 2.7182818f)) - 305.0448f;
			blue = Mathf.Clamp(blue, 0f, 255f);
		}

		Color returnValue = new Color(red / 255, green / 255, blue / 255);
		
		// When temperature tinting is off, only the intensity shapes the colour.
		if(m_ambientTemperatureEnabled == false)
		{
			returnValue = Color.white;
		}
		
		// Scaling also multiplies alpha, so alpha is reset to 1 afterward.
		returnValue *= m_arKitAmbientIntensity;
		returnValue.a = 1f;
		return returnValue;
	  }

	/// <summary>
	/// The fog keywords are set as a pair, enabling one and disabling the other. Canopy values are
	/// set whether fog is on or not.
	/// </summary>
	void SetFogColors()
	{
		if ( true == m_fogEnabled )
		{
			Shader.EnableKeyword("PT_VERTEX_FOG");
			Shader.DisableKeyword("PT_NO_VERTEX_FOG");

			Shader.SetGlobalFloat( "_FogRange", m_fogRange );
			Shader.SetGlobalColor( "_FogColor", m_fogColor );
		}
		else
		{
			Shader.EnableKeyword("PT_NO_VERTEX_FOG");
			Shader.DisableKeyword("PT_VERTEX_FOG");
		}

		Shader.SetGlobalFloat( "_CanopyRange", m_canopyRange );
		Shader.SetGlobalFloat( "_CanopyMul", m_canopyMul );
		Shader.SetGlobalFloat( "_CanopyFallOff", m_canopyFallOff );
		Shader.SetGlobalColor( "_CanopyColor", m_canopyColor );
	}
}
