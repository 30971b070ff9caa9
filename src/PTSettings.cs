using UnityEngine;

/// <summary>
/// Build settings: versions, build date, watermark and debug switches. Read from the "PTSettings"
/// asset; without one, the release defaults below hold.
/// </summary>
public class PTSettings : ScriptableObject
{
	private static PTSettings s_instance = null;

	/// <summary>
	/// Version shown to players and compared with the server's, "major.minor.bugfix". Saves carry it in
	/// their header, and PTDataEncryption takes only majors 5 to 9 as this game's.
	/// </summary>
	public string ReleaseVersion = "5.0.0";

	/// <summary>
	/// The store build number.
	/// </summary>
	public string BundleVersion = "1";

	public string BuildDate = string.Empty;

	/// <summary>
	/// Shown over the splash screen when set; release builds leave it empty.
	/// </summary>
	public string WatermarkText = string.Empty;

	public bool OnScreenDebugEnabled = false;

	public bool GameSplineDebug = false;

	/// <summary>
	/// Lowest level a module's log messages need to be written.
	/// </summary>
	public PTLogLevel ModuleLogLevel = PTLogLevel.Warning;

	public static PTSettings GetInstance()
	{
		if (s_instance == null)
		{
			s_instance = ScriptableObjectUtility.FindOrCreateSettingsAsset<PTSettings>("PTSettings");
		}

		return s_instance;
	}

	public PTLogLevel GetModuleLogLevel(string strModuleName)
	{
		return ModuleLogLevel;
	}
}
