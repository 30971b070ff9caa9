/*
 * Runs a camera post-process that merges up to three effects (bloom, a masked blur and a colour
 * lookup table) into one full-screen blit. Each frame OnRenderImage first creates or resizes the
 * render textures and materials the enabled effects need. It then renders bloom and blur into
 * low-resolution buffers and binds them, with the mask and LUT values, to a final-blit material
 * whose shader keyword pairs pick which effects run. Effects are tracked in three bitmasks:
 * enabled, permitted, and active (their AND). The component turns itself off whenever the active
 * mask is zero.
 */
using UnityEngine;

[ExecuteInEditMode]
public class PTMultiPostFX : MonoBehaviour {

	/// <summary>
	/// Set in Awake and cleared in OnDestroy, so with several instances the last one awakened is
	/// returned, and destroying any of them clears it.
	/// </summary>
	private static PTMultiPostFX s_instance = null;

	public PTMultiPostFXConfig Config;
	/// <summary>
	/// Bitmask keyed by PTPostFX values cast to int. Because it is public it can be changed
	/// directly, but the active mask is only recomputed in EnableEffect, PermitEffect and
	/// Postprocess.
	/// </summary>
	public int m_iEffectEnableFlags = 0;

	/// <summary>
	/// Starts with all low 16 bits permitted, so every effect is allowed until PermitEffect removes
	/// it.
	/// </summary>
	private int m_iPermittedEffectFlags = 0xffff;
	private int m_iActiveEffectFlags = 0;
	/// <summary>
	/// The active mask is an AND with 0xffff and so is never -1, which means the keywords are
	/// always set on the first frame.
	/// </summary>
	private int m_iPrevActiveEffectFlags = -1;

	private Camera m_mainCam = null;
	private OffCenterProjection m_offCenterProjection = null;

	private Material m_finalBlitMtl = null;
	
	private Material m_blurMtl = null;
	private Material m_thresholdMtl = null;
	
	public PTMultiPostFXParams Params = new PTMultiPostFXParams();

	/// <summary>
	/// For bloom, m_BloomBlurRT first receives the threshold pass and ends up holding the blurred
	/// result, while m_BloomTempRT holds each horizontal pass.
	/// </summary>
	public RenderTexture m_LoResCompRT = null;
	public RenderTexture m_BloomTempRT = null;
	public RenderTexture m_BloomBlurRT = null;
	
	private RenderTexture m_MaskedTempRT = null;
	private RenderTexture m_MaskedBlurRT = null;
	
	/// <summary>
	/// These IDs are filled in PrepareMaterials only when the matching material is created, and
	/// stay zero until then.
	/// </summary>
	private int m_blurSampleOfsID = 0;
	private int m_blurMultiplierID = 0;
	private int m_blurDesaturateID = 0;
	private int m_blurTintID = 0;
	private int m_thresholdValueID = 0;
	private int m_threholdSampleOfsID = 0;
	
	private int m_finalBlitBloomTexID = 0;
	private int m_finalBlitBlurTexID = 0;
	private int m_finalBlitMaskTexID = 0;
	private int m_finalBlitMaskPosID = 0;
	private int m_finalBlitMaskAlphaID = 0;
	private int m_finalBlitLutTexID = 0;
	private int m_finalBlitLutStrengthID = 0;

	public bool BloomEnabled {
		get { return IsEnabled(PTPostFX.Bloom); }
		set { EnableEffect(PTPostFX.Bloom, value); }
	}
	public bool MaskedBlurEnabled {
		get { return IsEnabled(PTPostFX.MaskedBlur); }
		set { EnableEffect(PTPostFX.MaskedBlur, value); }
	}
	public bool LUTEnabled {
		get { return IsEnabled(PTPostFX.LUT); }
		set { EnableEffect(PTPostFX.LUT, value); }
	}

	public static PTMultiPostFX GetInstance() {
		return s_instance;
	}

	private void Awake() {
		s_instance = this;
		// necesary to keep the bkg color and the left/right border color consistent
		Camera cam = GetComponent<Camera>();
		if (cam != null && cam.clearFlags == CameraClearFlags.Depth) {
			cam.clearFlags = CameraClearFlags.SolidColor;
			cam.backgroundColor = Color.black;
		}
	}
	private void OnDestroy() {
		s_instance = null;
	}

	public bool IsEnabled(PTPostFX effect) {
		return ((m_iEffectEnableFlags & (int)effect) != 0);
	}
	public bool IsPermitted(PTPostFX effect) {
		return ((m_iPermittedEffectFlags & (int)effect) != 0);
	}
	public bool IsActive(PTPostFX effect) {
		return ((m_iActiveEffectFlags & (int)effect) != 0);
	}

	public void EnableEffect(PTPostFX effect, bool enable) {
		if (enable) {
			m_iEffectEnableFlags |=  (int)effect;
		}
		else {
			m_iEffectEnableFlags &= ~(int)effect;
		}
		
		// Turning the behaviour off stops Unity calling OnRenderImage, so with no active effect no
		// post-processing cost is paid.
		m_iActiveEffectFlags = m_iEffectEnableFlags & m_iPermittedEffectFlags;
		enabled = (m_iActiveEffectFlags != 0);
	}
	public void PermitEffect(PTPostFX effect, bool permitted) {
		if (permitted) {
			m_iPermittedEffectFlags |=  (int)effect;
		}
		else {
			m_iPermittedEffectFlags &= ~(int)effect;
		}

		m_iActiveEffectFlags = m_iEffectEnableFlags & m_iPermittedEffectFlags;
		enabled = (m_iActiveEffectFlags != 0);
	}

	private void PrepareRenderTextures() {
		if (IsEnabled(PTPostFX.Bloom)) {
			// Both bloom textures are always created together at the same size, so checking only
			// the temp texture is enough to detect a size change in Params.
			if (m_BloomTempRT == null || Params.m_bloomBufferWidth != m_BloomTempRT.width || Params.m_bloomBufferHeight != m_BloomTempRT.height) {
				m_BloomTempRT = new RenderTexture(Params.m_bloomBufferWidth, Params.m_bloomBufferHeight, 0, RenderTextureFormat.Default, RenderTextureReadWrite.Default);
				m_BloomBlurRT = new RenderTexture(Params.m_bloomBufferWidth, Params.m_bloomBufferHeight, 0, RenderTextureFormat.Default, RenderTextureReadWrite.Default);
				
				m_BloomTempRT.filterMode = FilterMode.Bilinear;
				m_BloomBlurRT.filterMode = FilterMode.Bilinear;
				m_BloomTempRT.wrapMode = TextureWrapMode.Clamp;
				m_BloomBlurRT.wrapMode = TextureWrapMode.Clamp;
			}
		}
		
		if (IsEnabled(PTPostFX.MaskedBlur)) {
			if (m_MaskedTempRT == null || Params.m_blurBufferWidth != m_MaskedTempRT.width || Params.m_blurBufferHeight != m_MaskedTempRT.height) {
				m_MaskedTempRT = new RenderTexture(Params.m_blurBufferWidth, Params.m_blurBufferHeight, 0, RenderTextureFormat.Default, RenderTextureReadWrite.Default);
				m_MaskedBlurRT = new RenderTexture(Params.m_blurBufferWidth, Params.m_blurBufferHeight, 0, RenderTextureFormat.Default, RenderTextureReadWrite.Default);
				
				m_MaskedTempRT.filterMode = FilterMode.Bilinear;
				m_MaskedBlurRT.filterMode = FilterMode.Bilinear;
				m_MaskedTempRT.wrapMode = TextureWrapMode.Clamp;
				m_MaskedBlurRT.wrapMode = TextureWrapMode.Clamp;
			}
		}
	}

	public void PrepareMaterials() {
		if (m_blurMtl == null) {
			// One blur material serves both bloom and masked blur. If neither is enabled on the
			// first frame, it is created on the first later frame where one is.
			if (IsEnabled(PTPostFX.Bloom) || IsEnabled(PTPostFX.MaskedBlur)) {				
				m_blurMtl = new Material(Shader.Find("BravaDex/PostFX/Blur"));
				
				m_blurSampleOfsID = Shader.PropertyToID("_SampleOfs");
				m_blurMultiplierID = Shader.PropertyToID("_Multiplier");
				m_blurDesaturateID = Shader.PropertyToID("_Desaturate");
				m_blurTintID = Shader.PropertyToID("_Tint");
			}
		}
		if (m_thresholdMtl == null) {
			if (IsEnabled(PTPostFX.Bloom)) {
				m_thresholdMtl = new Material(Shader.Find("BravaDex/PostFX/BloomThreshold"));
				
				m_thresholdValueID = Shader.PropertyToID("_Threshold");
				m_threholdSampleOfsID = Shader.PropertyToID("_SampleOfs");
			}
		}
		// The final blit always runs, so this material is created no matter which effects are
		// enabled.
		if (m_finalBlitMtl == null) {
			m_finalBlitMtl = new Material(Shader.Find("BravaDex/PostFX/FinalBlit"));

			m_finalBlitBloomTexID = Shader.PropertyToID("_BloomTex");
			m_finalBlitBlurTexID = Shader.PropertyToID("_BlurTex");
			m_finalBlitMaskTexID = Shader.PropertyToID("_BlurMaskTex");
			m_finalBlitMaskPosID = Shader.PropertyToID("_BlurMaskPos");
			m_finalBlitMaskAlphaID = Shader.PropertyToID("_BlurMaskAlpha");
			m_finalBlitLutTexID = Shader.PropertyToID("_LUTTex");
			m_finalBlitLutStrengthID = Shader.PropertyToID("_LUTStrength");
		}
	}
	public void OnRenderImage(RenderTexture source, RenderTexture destination) {
		PrePostProcess();
		Postprocess(source, destination);
	}
	private void PrePostProcess() {
		PrepareRenderTextures();
		PrepareMaterials();
	}
	private void Postprocess(RenderTexture source, RenderTexture destination) {
		// Recomputed here because m_iEffectEnableFlags may have been set directly. Even after
		// enabled is cleared, this frame still completes its blit.
		m_iActiveEffectFlags = m_iEffectEnableFlags & m_iPermittedEffectFlags;
		if (m_iActiveEffectFlags == 0) enabled = false;

		if (m_iActiveEffectFlags != m_iPrevActiveEffectFlags) {
			m_iPrevActiveEffectFlags = m_iActiveEffectFlags;
			ToggleShaderKeyword(m_finalBlitMtl, "NO_BLOOM",       "APPLY_BLOOM",       IsActive(PTPostFX.Bloom));
			ToggleShaderKeyword(m_finalBlitMtl, "NO_MASKEDBLUR",  "APPLY_MASKEDBLUR",  IsActive(PTPostFX.MaskedBlur));
			// LUT also needs a texture and a strength above zero. These extra conditions are only
			// checked when the active mask changes, not every frame.
			ToggleShaderKeyword(m_finalBlitMtl, "NO_LUT",         "APPLY_LUT",         IsActive(PTPostFX.LUT) && Params.m_LUT != null && Params.m_LUTStrength > 0);
		}
		
		if (IsActive(PTPostFX.Bloom)) {
			m_finalBlitMtl.SetTexture(m_finalBlitBloomTexID, m_BloomBlurRT);
			RenderBloom(source);
		}

		if (IsActive(PTPostFX.MaskedBlur)) {
			RenderBlur(source);
			m_finalBlitMtl.SetTexture(m_finalBlitBlurTexID, m_MaskedBlurRT);
			
			// Example: scale 0.5, centre (0.5, 0.5) and a 1920x1080 screen (aspect 1.778) give x =
			// 2, y = 1.125, z = 0.5 - 1 = -0.5, w = 0.5 - 0.5625 = -0.0625.
			float aspect = (float)Screen.width / (float)Screen.height;
			Vector4 parms = new Vector4();
			parms.x = 1.0f / Params.m_maskedBlurScale;
			parms.y = parms.x / aspect;
			parms.z = 0.5f - Params.m_maskedBlurCenterPos.x * parms.x;
			parms.w = 0.5f - Params.m_maskedBlurCenterPos.y * parms.y;
			m_finalBlitMtl.SetTexture(m_finalBlitMaskTexID, Params.m_maskedBlurMask);
			m_finalBlitMtl.SetVector(m_finalBlitMaskPosID, parms);
			m_finalBlitMtl.SetFloat(m_finalBlitMaskAlphaID, Params.m_maskedBlurAlpha);
		}
		if (IsActive(PTPostFX.LUT)) {
			m_finalBlitMtl.SetTexture(m_finalBlitLutTexID, Params.m_LUT);
			m_finalBlitMtl.SetFloat(m_finalBlitLutStrengthID, Params.m_LUTStrength);
		}
		
		// Point filtering is applied to the full-resolution source, so the final blit reads it
		// without bilinear smoothing.
		source.filterMode = FilterMode.Point;
		m_finalBlitMtl.SetTexture("_MainTex", source);
			
		Graphics.SetRenderTarget(null);
		Graphics.Blit(source, destination, m_finalBlitMtl);
	}

	/// <summary>
	/// Enables one keyword of the pair and disables the other, so exactly one of the two variants
	/// is set on the material.
	/// </summary>
	private void ToggleShaderKeyword(Material mtl, string keywordOff, string keywordOn, bool isOn) {
		mtl.EnableKeyword( isOn ? keywordOn : keywordOff);
		mtl.DisableKeyword(isOn ? keywordOff : keywordOn);
	}
	
	private void RenderBloom(RenderTexture source) {
		// Threshold sample offset in UV units. Example: screen width 1920 and buffer width 256
		// give 0.25 * 7.5 / 256 ≈ 0.0073.
		float off_x = 0.25f * (Screen.width  *1.0f / Params.m_bloomBufferWidth ) * (1.0f / Params.m_bloomBufferWidth);
		float off_y = 0.25f * (Screen.height *1.0f / Params.m_bloomBufferHeight) * (1.0f / Params.m_bloomBufferHeight);

		m_thresholdMtl.SetVector(m_threholdSampleOfsID, new Vector4(off_x, off_y, 0, 0));
		m_thresholdMtl.SetFloat(m_thresholdValueID, Params.m_bloomThreshold);
		
		// Discarding before each full overwrite tells the GPU the old contents need not be kept.
		m_BloomBlurRT.DiscardContents();
		Graphics.Blit(source, m_BloomBlurRT, m_thresholdMtl);
		
		off_x = Params.m_bloomBlurSpread * 1.0f / Params.m_bloomBufferWidth;
		off_y = Params.m_bloomBlurSpread * 1.0f / Params.m_bloomBufferHeight;
		
		Vector4 offsetsX = new Vector4(off_x, 0, 0, 0);
		Vector4 offsetsY = new Vector4(0, off_y, 0, 0);
		
		// Divided by 6 and applied on every blur pass.
		m_blurMtl.SetFloat(m_blurMultiplierID, Params.m_bloomBlurMultiplier / 6);
		m_blurMtl.SetFloat(m_blurDesaturateID, Params.m_bloomDesaturate);
		m_blurMtl.SetColor(m_blurTintID, Params.m_bloomTint);
		
		for (int pass = 0; pass < Params.m_bloomBlurPasses; pass++) {
			m_BloomTempRT.DiscardContents();
			m_blurMtl.SetVector(m_blurSampleOfsID, offsetsX);
			Graphics.Blit(m_BloomBlurRT, m_BloomTempRT, m_blurMtl, 0);

			m_BloomBlurRT.DiscardContents();
			m_blurMtl.SetVector(m_blurSampleOfsID, offsetsY);
			// Only the final vertical pass uses shader pass 1. With zero passes, m_BloomBlurRT
			// holds just the threshold output.
			Graphics.Blit(m_BloomTempRT, m_BloomBlurRT, m_blurMtl, (pass == Params.m_bloomBlurPasses-1) ? 1 : 0 );
		}
	}

	private void RenderBlur(RenderTexture source) {
		float off_x = Params.m_maskedBlurSpread * 1.0f / Params.m_blurBufferWidth;
		float off_y = Params.m_maskedBlurSpread * 1.0f / Params.m_blurBufferHeight;
		
		Vector4 offsetsX = new Vector4(off_x, 0, 0, 0);
		Vector4 offsetsY = new Vector4(0, off_y, 0, 0);
		
		// Desaturate and tint are not set here. When bloom also runs, RenderBloom runs before this
		// in the same frame, so its desaturate and tint values stay on the shared material.
		m_blurMtl.SetFloat(m_blurMultiplierID, 1.0f / 6.0f);

		for (int pass=0; pass < Params.m_maskedBlurPasses; pass++) {
			m_MaskedTempRT.DiscardContents();
			m_blurMtl.SetVector(m_blurSampleOfsID, offsetsX);
			
			// The first pass reads the full-resolution source, which also scales it down into the
			// blur buffer. Later passes blur the previous result again. With zero passes,
			// m_MaskedBlurRT keeps whatever it held before.
			if (pass == 0) {
				Graphics.Blit(source, m_MaskedTempRT, m_blurMtl, 0);
			}
			else {
				Graphics.Blit(m_MaskedBlurRT, m_MaskedTempRT, m_blurMtl, 0);
			}
			
			m_MaskedBlurRT.DiscardContents();
			m_blurMtl.SetVector(m_blurSampleOfsID, offsetsY);
			Graphics.Blit(m_MaskedTempRT, m_MaskedBlurRT, m_blurMtl, 0);
		}
	}

	public void SetMaskPosition(Vector2 normalisedMaskPos, float maskScale, float alpha) {
		Params.m_maskedBlurCenterPos = normalisedMaskPos;
		Params.m_maskedBlurScale = maskScale;
		Params.m_maskedBlurAlpha = alpha;
		
		// Any alpha of zero or below turns the masked blur off. EnableEffect is called only when
		// the state actually changes.
		bool enable = (alpha > 0);
		if (enable != IsEnabled(PTPostFX.MaskedBlur)) {
			EnableEffect(PTPostFX.MaskedBlur, enable);
		}
	}

	public void StoreConfig() {
		// The stored config gets a clone, so later edits to Params do not reach it.
		Config.SetParams(Params.Clone());
	}
	public void ApplyConfig(PTMultiPostFXConfig config) {
		Config = config;
		Params = Config.GetParams().Clone();
		
		// Assigning through the properties runs EnableEffect, which recomputes the active mask and
		// the enabled state.
		BloomEnabled = Params.BloomEnabled;
		MaskedBlurEnabled = Params.MaskedBlurEnabled;
		LUTEnabled = Params.LUTEnabled;
	}
}
