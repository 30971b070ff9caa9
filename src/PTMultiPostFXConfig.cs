/*
 * Holds the settings for bloom, masked blur and LUT post effects in one serializable block, and
 * keeps one such block in a ScriptableObject asset that callers read and replace through GetParams
 * and SetParams.
 */
using UnityEngine;

[System.Serializable]
public class PTMultiPostFXParams
{
	public bool BloomEnabled;
	public bool MaskedBlurEnabled;
	public bool LUTEnabled;
	
	public Texture2D m_maskedBlurMask;
	public Texture3D m_LUT;
	
	public int m_bloomBufferWidth = 512;
	public int m_bloomBufferHeight = 256;
	public float m_bloomThreshold = 0.15f;
	public float m_bloomBlurSpread = 1.0f;
	public int m_bloomBlurPasses = 2;
	public float m_bloomBlurMultiplier = 1.0f;
	public float m_bloomDesaturate = 0.5f;
	public Color m_bloomTint = Color.gray;
	
	public int m_blurBufferWidth = 512;
	public int m_blurBufferHeight = 256;
	public float m_maskedBlurSpread  = 1.0f;	
	public int m_maskedBlurPasses = 1;
	public float m_maskedBlurScale = 1.0f;
	public float m_maskedBlurAlpha = 1.0f;
	public Vector2 m_maskedBlurCenterPos = new Vector2(0.5f,0.5f);
	
	public float m_LUTStrength = 1.0f;
	
	public PTMultiPostFXParams Clone()
	{
		// MemberwiseClone is shallow: numbers, colours and vectors are copied, but the mask and
		// LUT textures stay shared with the source.
		return (PTMultiPostFXParams)MemberwiseClone();
	}
}

public class PTMultiPostFXConfig : ScriptableObject 
{
	[SerializeField]	
	protected PTMultiPostFXParams m_Params;
	
	public void SetParams(PTMultiPostFXParams parms)
	{
		// Keeps the caller's instance rather than a copy.
		m_Params = parms;
	}
	
	public PTMultiPostFXParams GetParams()
	{
		return m_Params;
	}
}
