/*
 * Picks and applies graphics, resolution and frame-rate settings on Android. Init runs its setup
 * once: it finds automatic levels from the GPU name, device model, core count and screen width,
 * lays the player's saved choices from GameData settings over them, then calls
 * ApplyPerformanceSettings. A saved -1, or any negative value for the 30 fps flag, falls back to
 * the automatic level. ApplyPerformanceSettings turns the user levels into a performance level, a
 * Unity quality level, a target frame rate, a screen resolution and a set of feature flags that
 * the static getters expose. The public user setters only store and save values, so
 * ApplyPerformanceSettings must run again for a change to show.
 */
using UnityEngine;
using System;
using System.Linq;
using UnityEngine.Rendering;


/// <summary>
/// These values go straight to QualitySettings.SetQualityLevel as indices, so their order must
/// match the project's quality levels, from Low at 0 to Ultra at 4.
/// </summary>
public enum EPerformanceLevel
{
	Low,
	Medium,
	High,
	Higher,
	Ultra
}
	
public class PerformanceManager
{
	/// <summary>
	/// Setting this only stores the level and saves it to settings as an int. Nothing changes on
	/// screen until ApplyPerformanceSettings runs.
	/// </summary>
	public static EUserVisualQualityLevels UserQualityLevel
	{
		get
		{
			return s_userVisualQualityLevel;
		}
		set
		{
			s_userVisualQualityLevel = value;
			GameData.GetInstance().GetSettings().UserFacingVisQualityLevel = (int)s_userVisualQualityLevel;
		}
	}
	/// <summary>
	/// Read-only result of device detection in Init. It is also used as the user level when no user
	/// choice has been saved.
	/// </summary>
	public static EUserVisualQualityLevels AutoQualityLevel
	{
		get
		{
			return s_autoVisualQualityLevel;
		}
	}
	public static EUserResolutionLevels UserResolutionLevel
	{
		get
		{
			return s_userResolutionLevel;
		}
		set
		{
			s_userResolutionLevel = value;
			GameData.GetInstance().GetSettings().UserFacingResolutionLevel = (int)s_userResolutionLevel;
		}
	}
	public static EUserResolutionLevels AutoResolutionLevel
	{
		get
		{
			return s_autoResolutionLevel;
		}
	}
	/// <summary>
	/// Saved as 1 or 0. On load, a negative stored value falls back to AutoLimitTo30FPS.
	/// </summary>
	public static bool UserLimitTo30FPS
	{
		get
		{
			return s_userLimitTo30FPS;
		}
		set
		{
			s_userLimitTo30FPS = value;
			GameData.GetInstance().GetSettings().UserFacingLimitTo30FPS = s_userLimitTo30FPS ? 1 : 0;
		}
	}
	public static bool AutoLimitTo30FPS
	{
		get
		{
			return s_autoLimitTo30FPS;
		}
	}
	public static void Init()
	{
		// Detection and loading happen once. Later calls only reset the shadow distance below.
		if (!s_bInitialised)
		{
			s_bInitialised = true;

			s_ePerfLevel = EPerformanceLevel.Ultra;
			s_iTargetFrameRate = 60;
			s_currentResolutionX = Screen.width;
			s_currentResolutionY = Screen.height;

			// This must run before the saved settings are read, because a saved -1 copies the auto
			// values it computes.
			ChoosePerformanceLevel_Android();

			int userQualityLevel = GameData.GetInstance().GetSettings().UserFacingVisQualityLevel;
			if(userQualityLevel == -1)
			{
				s_userVisualQualityLevel = s_autoVisualQualityLevel;
			}
			else
			{
				s_userVisualQualityLevel = (EUserVisualQualityLevels)userQualityLevel;
			}

			int userResolutionLevel = GameData.GetInstance().GetSettings().UserFacingResolutionLevel;
			if(userResolutionLevel == -1)
			{
				s_userResolutionLevel = s_autoResolutionLevel;
			}
			else
			{
				s_userResolutionLevel = (EUserResolutionLevels)userResolutionLevel;
			}

			int userFPSLimit = GameData.GetInstance ().GetSettings ().UserFacingLimitTo30FPS;
			if (userFPSLimit < 0)
			{
				s_userLimitTo30FPS = s_autoLimitTo30FPS;
			}
			else
			{
				s_userLimitTo30FPS = userFPSLimit != 0;
			}


			// Apply settings
			ApplyPerformanceSettings();
		}

		// always apply the shadow distance in case the scene has been instance loaded
		bool inFrontend = FrontEnd.GetInstance() != null;
		if (inFrontend)
        {
            QualitySettings.shadowDistance = 40;
        }
        else
        {
            QualitySettings.shadowDistance = 120;
        }
    }

    /// <summary>
    /// One entry of the detection table. m_id is compared, lowercased, with the GPU name, and
    /// m_maxNativeXRes is a screen-width threshold: at or below it, the automatic resolution stays
    /// Full.
    /// </summary>
    private class AndroidGPUSettings
	{
		public AndroidGPUSettings(string id, EUserVisualQualityLevels quality, int maxNativeXRes)
		{
			m_id = id;
			m_quality = quality;
			m_maxNativeXRes = maxNativeXRes;
		}

		public string 					m_id;
		public EUserVisualQualityLevels	m_quality;
		public int 						m_maxNativeXRes;
	};

	private static EPerformanceLevel s_ePerfLevel = EPerformanceLevel.Medium;
	private static EUserResolutionLevels s_OutputResolution = EUserResolutionLevels.Full;
	private static int s_iTargetFrameRate = 60;
	private static bool s_bInitialised = false;

	// performance settings
	private static bool s_bShadowsEnabled = false;
	private static bool s_bSelfShadowingEnabled = false;
	private static bool s_bFEShadowsEnabled = false;
	private static bool s_bLowResCustomisation = false;
	private static bool s_bBloomEnabled = false;
	private static bool s_bColorGradingEnabled = false;

	private static bool s_bFEBloomEnabled = false;
	private static bool s_bFEColorGradingEnabled = false;

	private static int s_shaderLOD = 50;
	private static bool s_bPhysicsInterpolationEnabled = false;
	private static bool s_bAllowHighSpecSpecialMissions = false;

	/// <summary>
	/// Start value only; ApplyPerformanceSettings replaces it with 1/30 s.
	/// </summary>
	private static float s_fPhysicsTimestep = 0.016666668f;

	private static int s_currentResolutionX = 1;
	private static int s_currentResolutionY = 1;

	// Screen size captured before the first SetResolution call
	private static int s_nativeResolutionX = 0;
	private static int s_nativeResolutionY = 0;

	// texture res settings
	private static int s_masterTextureLimit = 0;
	private static EUserVisualQualityLevels s_userVisualQualityLevel = EUserVisualQualityLevels.Medium;
	private static EUserVisualQualityLevels s_autoVisualQualityLevel = EUserVisualQualityLevels.Medium;

	private static EUserResolutionLevels s_userResolutionLevel = EUserResolutionLevels.Full;
	private static EUserResolutionLevels s_autoResolutionLevel = EUserResolutionLevels.Full;

	private static bool s_autoLimitTo30FPS = true;
	private static bool s_userLimitTo30FPS = true;

	/// <summary>
	/// Entries are checked in order and the first match wins, so an entry must come before any
	/// broader id that the same model string could also contain. A threshold of 0 never triggers
	/// for a real screen width, while 9999 triggers for any width up to 9999.
	/// </summary>
	static AndroidGPUSettings[] s_knownAndroidGPUs = 
	{
		new AndroidGPUSettings("emulated gpu running opengl es 2.0", 	EUserVisualQualityLevels.SuperHigh, 9999),
		new AndroidGPUSettings("Samsung SM-G920",					 	EUserVisualQualityLevels.SuperHigh, 0),
		new AndroidGPUSettings("SAMSUNG-SM-G920",					 	EUserVisualQualityLevels.SuperHigh, 0),
		new AndroidGPUSettings("Mali-T760", 							EUserVisualQualityLevels.Medium, 0),
		new AndroidGPUSettings("PowerVR Rogue G6430", 					EUserVisualQualityLevels.High, 1920),
		new AndroidGPUSettings("Adreno (TM) 430", 						EUserVisualQualityLevels.SuperHigh, 1920),
		new AndroidGPUSettings("Adreno (TM) 420", 						EUserVisualQualityLevels.SuperHigh, 1920),
		new AndroidGPUSettings("Adreno (TM) 418", 						EUserVisualQualityLevels.High, 1920),
		new AndroidGPUSettings("Adreno (TM) 330", 						EUserVisualQualityLevels.High, 0),
		new AndroidGPUSettings("Adreno (TM) 320", 						EUserVisualQualityLevels.Medium, 0),
		new AndroidGPUSettings("Adreno (TM) 510", 						EUserVisualQualityLevels.Medium, 0),
		new AndroidGPUSettings("Adreno (TM) 305", 						EUserVisualQualityLevels.Low, 0),
		new AndroidGPUSettings("Adreno (TM) 306", 						EUserVisualQualityLevels.Low, 0),
		new AndroidGPUSettings("Intel(R) HD Graphics for BayTrail", 	EUserVisualQualityLevels.Medium, 0),
		new AndroidGPUSettings("NVIDIA Tegra 3", 						EUserVisualQualityLevels.Low, 1280),
	};

	/// <summary>
	/// Starts from the most generous defaults, SuperHigh at Full resolution with the 30 fps limit
	/// on, then lowers them from the table or from hardware facts.
	/// </summary>
	private static void ChoosePerformanceLevel_Android()
	{
		s_bAllowHighSpecSpecialMissions = false;

		s_autoVisualQualityLevel = EUserVisualQualityLevels.SuperHigh;
		s_autoResolutionLevel = EUserResolutionLevels.Full;
		s_autoLimitTo30FPS = true;

		bool bUseLowerRes = false;
		bool bFoundDevice = false;
		string deviceStr = SystemInfo.graphicsDeviceName.ToLower();
		string modelStr = SystemInfo.deviceModel.ToLower();
		for (int i = 0; i < s_knownAndroidGPUs.Length; i++)
		{
			string id = s_knownAndroidGPUs[i].m_id.ToLower();
			if (!bFoundDevice)
			{
				// The GPU name must equal the id exactly, while the device model only needs to
				// contain it.
				if ((id == deviceStr) || (modelStr.Contains(id)))
				{
					bFoundDevice = true;
					s_autoVisualQualityLevel = s_knownAndroidGPUs[i].m_quality;
					bUseLowerRes = GetNativeResolutionX() <= s_knownAndroidGPUs[i].m_maxNativeXRes;
				}
			}
		}

		// Unknown hardware falls back on core count: fewer than 4 gives Low, exactly 4 keeps
		// Medium, and more than 4 gives High.
		if (!bFoundDevice)
		{
			s_autoVisualQualityLevel = EUserVisualQualityLevels.Medium;

			if (SystemInfo.processorCount < 4)
			{
				s_autoVisualQualityLevel = EUserVisualQualityLevels.Low;
			}

			if (SystemInfo.processorCount > 4)
			{
				s_autoVisualQualityLevel = EUserVisualQualityLevels.High;
			}
		}

		// Above 2560 wide the auto level becomes Lowest, from 1920 to 2560 it becomes Reduced, and
		// below 1920 it stays Full. For example, an unknown 2560-wide device gets Reduced, while a
		// matched Adreno (TM) 430 at 1920 wide skips this block and keeps Full.
		if (!bUseLowerRes)
		{
			if (GetNativeResolutionX() > 2560)
			{
				s_autoResolutionLevel = EUserResolutionLevels.Lowest;
			}
			else if (GetNativeResolutionX() >= 1920)
			{
				s_autoResolutionLevel = EUserResolutionLevels.Reduced;
			}
		}
	}

	/// <summary>
	/// No user level maps to Higher here. A user level outside the four cases leaves the previous
	/// performance level in place.
	/// </summary>
	private static void SelectPerformanceSettingsFromUserSettings()
	{
		s_OutputResolution = s_userResolutionLevel;

		s_iTargetFrameRate = s_userLimitTo30FPS ? 30 : 60;

		switch(s_userVisualQualityLevel)
		{
			case EUserVisualQualityLevels.Low:
				s_ePerfLevel = EPerformanceLevel.Low;
			break;

			case EUserVisualQualityLevels.Medium:
				s_ePerfLevel = EPerformanceLevel.Medium;
			break;

			case EUserVisualQualityLevels.High:
				s_ePerfLevel = EPerformanceLevel.High;
			break;

			case EUserVisualQualityLevels.SuperHigh:
				s_ePerfLevel = EPerformanceLevel.Ultra;
			break;
		}
	}

	/// <summary>
	/// NativeRes reads the live Screen size, which after a resolution change is the reduced size.
	/// CurrentRes shows the last size set by ApplyScreenResolution, or the startup size recorded in
	/// Init.
	/// </summary>
	public static string GetPerformanceDebugInfo()
	{
		string diagInfo = string.Empty;

		diagInfo = "Device: " + SystemInfo.deviceName + ", Model: " + SystemInfo.deviceModel + "\n";
		diagInfo += "GraphicsDevice = " + SystemInfo.graphicsDeviceName + ", Vendor = " + SystemInfo.graphicsDeviceVendor + "\n";
		diagInfo += "NativeRes = " + Screen.width.ToString() + "x" + Screen.height.ToString() + ",  CurrentRes = " + 
						s_currentResolutionX.ToString() + "x" + s_currentResolutionY.ToString() + ", DPI = " + Screen.dpi.ToString() + "\n";
		diagInfo += " MPix, VRAM = " + SystemInfo.graphicsMemorySize.ToString() + "MB, ShaderLevel " + SystemInfo.graphicsShaderLevel.ToString() + 
			", MasterTextureLimit " + QualitySettings.masterTextureLimit + "\n";
		diagInfo += "CPUs = " + SystemInfo.processorCount.ToString() + " (" + SystemInfo.processorType + "), Mem = " + SystemInfo.systemMemorySize + " MB\n";
		diagInfo += "OS = " + SystemInfo.operatingSystem + "\n";

		return diagInfo;
	}

	public static int GetNativeResolutionX()
	{
		return Screen.width;
	}

	public static int GetNativeResolutionY()
	{
		return Screen.height;
	}

	/// <summary>
	/// Warns when the device has under 1500 MB of system memory or fewer than 2 cores.
	/// </summary>
	public static bool NeedToShowPerfWarning()
	{
		bool showWarning = false;

		showWarning = (SystemInfo.systemMemorySize < 1500) || (SystemInfo.processorCount < 2);

		return showWarning;
	}

	public static void ApplyPerformanceSettings()
	{
		// Resolves the user settings first, because everything below reads s_ePerfLevel,
		// s_iTargetFrameRate and s_OutputResolution.
		SelectPerformanceSettingsFromUserSettings();

		// set the target frame rate first
		Application.targetFrameRate = s_iTargetFrameRate;

		// Rigidbody interpolation is on only at the 60 fps target. Physics always steps at 1/30 s,
		// so at 60 fps interpolation smooths the frames between physics steps.
		s_bPhysicsInterpolationEnabled = (s_iTargetFrameRate > 30);
		s_fPhysicsTimestep = 0.033333335f;
        Time.fixedDeltaTime = s_fPhysicsTimestep;
		
		int penum = (int)s_ePerfLevel;
		// The true argument lets Unity apply expensive changes, such as anti-aliasing,
		// immediately.
		QualitySettings.SetQualityLevel(penum, true);
		// With vSync off, the Application.targetFrameRate set above governs the frame rate.
		QualitySettings.vSyncCount = 0;

		ApplyScreenResolution();

		// Any value other than the named levels gets the Ultra settings through the default case.
		switch (s_ePerfLevel)
		{
        	case EPerformanceLevel.Low:
			{
                s_shaderLOD = 50;
				s_bShadowsEnabled = false;
				s_bSelfShadowingEnabled = false;
				s_bFEShadowsEnabled = true;
                s_bLowResCustomisation = true;
				s_bColorGradingEnabled = false;
				s_bBloomEnabled = false;
				s_bFEColorGradingEnabled = false;
				s_bFEBloomEnabled = false;
			}
			break;

			case EPerformanceLevel.Medium:
			{
				s_shaderLOD = 150;
				s_bShadowsEnabled = true;
				s_bSelfShadowingEnabled = false;
				s_bFEShadowsEnabled = true;
                s_bLowResCustomisation = false;
				s_bColorGradingEnabled = false;
				s_bBloomEnabled = false;
				s_bFEColorGradingEnabled = false;
				s_bFEBloomEnabled = false;
			}
			break;

			case EPerformanceLevel.High:
			{
				s_shaderLOD = 250;
				s_bShadowsEnabled = true;
				s_bSelfShadowingEnabled = false;
				s_bFEShadowsEnabled = true;
                s_bLowResCustomisation = false;
                s_bColorGradingEnabled = false;
				s_bBloomEnabled = false;
				s_bFEColorGradingEnabled = false;
				s_bFEBloomEnabled = false;
			}
			break;

			case EPerformanceLevel.Higher:
			{
				s_shaderLOD = 250;
				s_bShadowsEnabled = true;
				s_bSelfShadowingEnabled = false;
				s_bFEShadowsEnabled = true;
				s_bLowResCustomisation = false;
				s_bColorGradingEnabled = false;
				s_bBloomEnabled = false;
				s_bFEColorGradingEnabled = true;
				s_bFEBloomEnabled = true;
			}
			break;

			case EPerformanceLevel.Ultra:
			default:
			{
				s_shaderLOD = 250;
				s_bShadowsEnabled = true;
				s_bSelfShadowingEnabled = false;
				s_bFEShadowsEnabled = true;
                s_bLowResCustomisation = false;
                s_bColorGradingEnabled = true;
				s_bBloomEnabled = true;
				s_bFEColorGradingEnabled = true;
				s_bFEBloomEnabled = true;
			}
			break;
		}
		
        // turn off fx effects for performance reasons
        s_bColorGradingEnabled = false;
        // Because this runs after the switch, ColorGradingEnabled returns false for both front end
        // and game until SetColorGradingEnabled is called.
        s_bFEColorGradingEnabled = false;

        Shader.globalMaximumLOD = s_shaderLOD;
		// s_masterTextureLimit is 0 and is not changed in this class, so textures use their
		// full-size mip level.
		QualitySettings.masterTextureLimit = s_masterTextureLimit;

		ScanlineScaler.ApplyScale();
	}

	/// <summary>
	/// Scales from the native Screen size, captured on the first call before any SetResolution
	/// call.
	/// </summary>
	private static void ApplyScreenResolution()
	{
		// Zero means not yet captured. Recapturing later would read a Screen size that an earlier
		// SetResolution call may already have reduced.
		if (s_nativeResolutionX == 0 || s_nativeResolutionY == 0)
		{
			s_nativeResolutionX = Screen.width;
			s_nativeResolutionY = Screen.height;
		}
		int resX = s_nativeResolutionX;
		int resY = s_nativeResolutionY;
		int minResX = s_nativeResolutionX / 2;
		int minResY = s_nativeResolutionY / 2;

		// The minimum is half the native size but never under 512 pixels high, with the width then
		// following the native aspect ratio. For example, 1280x720 halves to 640x360, which is
		// raised to 910x512 (1280/720*512 = 910.2, truncated).
		if (minResY < 512)
		{
			minResY = 512;
			minResX = (int)((float)resX / (float)resY * (float)minResY);
		}

		if (s_OutputResolution == EUserResolutionLevels.Lowest)
		{
			resX = minResX;
			resY = minResY;
		}
		else if (s_OutputResolution == EUserResolutionLevels.Reduced)
		{
			// Reduced is midway between the minimum and the native size. For example, 1920x1080
			// gives 1440x810 before rounding down to a multiple of 8.
			resX = (int)Mathf.Lerp(minResX, s_nativeResolutionX, 0.5f);
			resY = (int)Mathf.Lerp(minResY, s_nativeResolutionY, 0.5f);
		}

		// if we're in any kind of reduced resolution mode, then set the resolution to a 
		// multiple of the block size for pixel art to preserve the aspect ratio
		if (s_OutputResolution != EUserResolutionLevels.Full)
		{
			// Integer division truncates, so for Lowest at 1280x720 the width 910 becomes 113*8 =
			// 904. Full keeps the exact native size.
			resX = resX / 8 * 8;
			resY = resY / 8 * 8;
		}

		// ONLY change the screen res if we have to - this has a bad impact on performance...!
		if ((resX != Screen.width) || (resY != Screen.height))
		{
			// Full resolution at the native size needs no call, and neither does a size equal to
			// the current screen.
			Screen.SetResolution(resX, resY, true);
			s_currentResolutionX = resX;
			s_currentResolutionY = resY;
		}
	}

	// special quality preset for photo mode that crams the shader look_ups up to the highest level all
	// the time for max viz options on cars and graphics
	public static void SetQualityForPhotoMode(bool enable)
	{
		if (enable)
		{
			// we need to put the shader look up level to high regardless of what the performance level is
			Shader.globalMaximumLOD = 250;
		}
		else
		{
			// Restores the LOD chosen by the last ApplyPerformanceSettings.
			Shader.globalMaximumLOD = s_shaderLOD;
		}
	}

	public static EPerformanceLevel GetPerformanceLevel()
	{
		return s_ePerfLevel;
	}

	/// <summary>
	/// Only stores the level. ApplyPerformanceSettings recomputes it from the user quality level,
	/// so this value lasts until the next apply.
	/// </summary>
	public static void SetPerformanceLevel(EPerformanceLevel ePerf)
	{
		s_ePerfLevel = ePerf;
	}

	/// <summary>
	/// The frontend argument selects the front-end flag. After ApplyPerformanceSettings, front-end
	/// shadows are on at every level, and in-game shadows are off only at Low.
	/// </summary>
	public static bool ShadowsEnabled(bool frontend = false)
	{
		return frontend ? s_bFEShadowsEnabled : s_bShadowsEnabled;
	}

	public static UnityEngine.Rendering.ShadowCastingMode ShadowCastingMode(bool frontend = false)
	{
		bool shadowsOn = frontend ? s_bFEShadowsEnabled : s_bShadowsEnabled;
		return shadowsOn ? UnityEngine.Rendering.ShadowCastingMode.On : UnityEngine.Rendering.ShadowCastingMode.Off;
	}

	/// <summary>
	/// Returns the same flag for front end and game, and every level sets it false.
	/// </summary>
	public static bool SelfShadowingEnabled(bool frontend = false)
	{
		return s_bSelfShadowingEnabled;
	}

	/// <summary>
	/// True only after applying the Low level.
	/// </summary>
	public static bool LowResCustomisation()
	{
        return s_bLowResCustomisation;
	}

	/// <summary>
	/// In game, bloom is on only at Ultra (or an unnamed level); in the front end, it is on at
	/// Higher and Ultra.
	/// </summary>
	public static bool BloomEnabled(bool frontend = false)
	{
		return frontend ? s_bFEBloomEnabled : s_bBloomEnabled;
	}
	
	public static bool ColorGradingEnabled(bool frontend = false)
	{
		return frontend ? s_bFEColorGradingEnabled : s_bColorGradingEnabled;
	}

	public static void SetColorGradingEnabled(bool enable)
	{
		s_bColorGradingEnabled = enable;
	}

	/// <summary>
	/// Overrides the in-game bloom flag until the next ApplyPerformanceSettings resets it from the
	/// level.
	/// </summary>
	public static void SetBloomEnabled(bool enable)
	{
		s_bBloomEnabled = enable;
	}

	public static EUserResolutionLevels GetOutputResolution()
	{
		return s_OutputResolution;
	}

	/// <summary>
	/// Like SetPerformanceLevel, this is overwritten from the user resolution level at the next
	/// ApplyPerformanceSettings, and it does not resize the screen on its own.
	/// </summary>
	public static void SetOutputResolution(EUserResolutionLevels res)
	{
		s_OutputResolution = res;
	}

	public static RigidbodyInterpolation GetPhysicsInterpolationMode()
	{
		// Interpolate when targeting 60 fps and None at 30, matching the flag set in
		// ApplyPerformanceSettings.
		if (s_bPhysicsInterpolationEnabled)
		{
			return RigidbodyInterpolation.Interpolate;
		}

		return RigidbodyInterpolation.None;
	}

	public static bool AllowHighSpecSpecialMissions()
	{
		return s_bAllowHighSpecSpecialMissions;
	}
}
