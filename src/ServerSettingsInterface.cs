/*
 * Holds one settings parser that every value getter reads. At start it is filled from the local
 * cache file or the shipped defaults, and each regular download that parses replaces it and
 * rewrites the cache file. Init must run first: it builds the single persistent object that
 * carries this component and the retriever that makes every request. Regular downloads end in
 * OnSettingsResponse, which tells the optional listener. Boot-time requests use one-shot callbacks
 * and record only the server copy, which the version methods compare with the cached file.
 */
using System;
using UnityEngine;

/// <summary>
/// The game's live settings (PTServerSettingsParser JSON). They are downloaded from the settings
/// bucket through PTS3FileRetriever and kept in a local cache; until a download succeeds, and
/// whenever one fails, the cached copy holds, or the default copy shipped in Resources.
/// </summary>
public class ServerSettingsInterface : MonoBehaviour
{
	/// <summary>
	/// isFirstDownload is true for the first regular response after start, whether or not it
	/// parsed; usedCachedSettings is true when it did not, so the earlier settings, possibly none,
	/// stay in use.
	/// </summary>
	public delegate void ServerSettingsDownloadedDelegate(bool isFirstDownload, bool usedCachedSettings);

	/// <summary>
	/// The platform name that settings overrides are keyed by.
	/// </summary>
	public static readonly string CurrentPlatform = "gp";

	public static readonly PTVersionNumber P_cInvalidVersionNumber = new PTVersionNumber(0, 0, 0, 0, false);

	private const string k_strDefaultSettingsResource = "ServerSettingsDefault";
	private const string k_strDefaultLocalFileName = "serversettings.dat";
	private const string k_strVersionKey = "ServerSettings.Version";

	private static ServerSettingsInterface s_instance = null;

	private bool m_isPreview;
	private ServerSettingsDownloadedDelegate m_onDownloaded;
	/// <summary>
	/// m_settings is what the getters read; m_serverSettings is only the last copy parsed from the
	/// server by either download path, and stays null until one succeeds.
	/// </summary>
	private PTServerSettingsParser m_settings;
	private PTServerSettingsParser m_serverSettings;
	private bool m_downloading;
	private bool m_hadFirstDownload;
	/// <summary>
	/// Starting at float.MinValue makes the first DownloadIfDue call always find the interval
	/// passed.
	/// </summary>
	private float m_lastDownloadTime = float.MinValue;
	private string m_checkStatus = "Not checked";
	/// <summary>
	/// At most one boot settings request is pending at a time: while this is set,
	/// AtBoot_DownloadSettingsAndCallback refuses to start another.
	/// </summary>
	private Action<PTServerSettingsParser> m_atBootSettingsCallback;
	private Action<WWW> m_atBootFileCallback;

	public static void Init(bool isPreview, ServerSettingsDownloadedDelegate onDownloaded = null)
	{
		// A later Init keeps the existing object and its preview flag.
		if (s_instance == null)
		{
			GameObject go = new GameObject("[ServerSettingsInterface]");
			DontDestroyOnLoad(go);
			go.AddComponent<PTS3FileRetriever>();
			s_instance = go.AddComponent<ServerSettingsInterface>();
			s_instance.m_isPreview = isPreview;
			s_instance.m_settings = s_instance.LoadCachedServerSettings();
			// A missing or unreadable cache falls back to the shipped defaults; if that resource
			// is missing too there are no settings, and every getter returns its default.
			if (s_instance.m_settings == null)
			{
				TextAsset defaults = Resources.Load(k_strDefaultSettingsResource) as TextAsset;
				s_instance.m_settings = (defaults != null) ? new PTServerSettingsParser(defaults.text) : null;
				s_instance.m_checkStatus = "Default";
			}
			else
			{
				s_instance.m_checkStatus = "Cached";
			}
		}

		// Only a non-null listener replaces the one held, so Init with no listener leaves an
		// earlier one in place.
		if (onDownloaded != null)
		{
			s_instance.m_onDownloaded = onDownloaded;
		}
	}

	public static bool IsInitialised()
	{
		return s_instance != null;
	}

	public static ServerSettingsInterface GetInstance()
	{
		return s_instance;
	}

	internal PTServerSettingsParser CurrentSettings
	{
		get { return m_settings; }
	}

	public bool HasValidSettings()
	{
		return m_settings != null;
	}

	private string LocalFileName
	{
		get
		{
			string fileName = m_isPreview ? PTServerSettings.S3LocalFileNameDev : PTServerSettings.S3LocalFileName;
			// Preview and live builds use separate cache files when the two configured names
			// differ; an empty name falls back to the fixed one.
			return string.IsNullOrEmpty(fileName) ? k_strDefaultLocalFileName : fileName;
		}
	}

	/// <summary>
	/// The settings from the last successful download, or null when there are none cached.
	/// </summary>
	internal PTServerSettingsParser LoadCachedServerSettings()
	{
		PTServerSettingsParser cached = new PTServerSettingsParser();
		// The file is read afresh on each call, so the result reflects the last saved download
		// rather than m_settings.
		return (PTFile.FileExists(LocalFileName) && cached.Load(LocalFileName)) ? cached : null;
	}

	#region Downloading
	public void DownloadSettings()
	{
		if (m_downloading)
		{
			return;
		}

		m_downloading = true;
		m_lastDownloadTime = Time.realtimeSinceStartup;
		m_checkStatus = "Downloading";
		RequestSettingsFile("OnSettingsResponse");
	}

	/// <summary>
	/// Downloads again once the refresh time (ServerSettings.RefreshTimeSpan) has passed since the
	/// last attempt.
	/// </summary>
	public void DownloadIfDue()
	{
		TimeSpan interval = GetTimeSpan("ServerSettings.RefreshTimeSpan", new TimeSpan(1, 0, 0));
		// Example: with the one-hour default, an attempt started at 100 s makes the next one due
		// at 3700 s; the clock is set when an attempt starts, so a failed attempt also waits the
		// full interval.
		if (Time.realtimeSinceStartup - m_lastDownloadTime >= interval.TotalSeconds)
		{
			DownloadSettings();
		}
	}

	/// <summary>
	/// Boot-time download: the callback gets the server's settings, or null when they could not be
	/// had. Returns false when no download could be started.
	/// </summary>
	internal bool AtBoot_DownloadSettingsAndCallback(Action<PTServerSettingsParser> callback)
	{
		if (m_atBootSettingsCallback != null)
		{
			return false;
		}

		m_atBootSettingsCallback = callback;
		RequestSettingsFile("OnAtBootSettingsResponse");
		return true;
	}

	/// <summary>
	/// Downloads one data file; the callback gets the response, or null when there was none.
	/// </summary>
	public void AtBoot_DownloadServerFileAndCallback(string serverPath, Action<WWW> callback)
	{
		m_atBootFileCallback = callback;
		// One callback slot serves every file request, so call again only after the callback has
		// run.
		GetComponent<PTS3FileRetriever>().S3Request_GET(serverPath, PTS3FileRetriever.S3AuthType.SigV2, "OnServerFileResponse", gameObject);
	}

	private void RequestSettingsFile(string responseHandler)
	{
		string fileName = m_isPreview ? PTServerSettings.S3FileNameDev : PTServerSettings.S3FileName;
		GetComponent<PTS3FileRetriever>().S3Request_GET(fileName, PTS3FileRetriever.S3AuthType.SigV2, responseHandler, gameObject);
	}

	/// <summary>
	/// Parses a response, or returns null when it brought no settings.
	/// </summary>
	private static PTServerSettingsParser ParseResponse(S3ResponseReceivedMessageArgs args)
	{
		if (args == null || args.Response == null || !string.IsNullOrEmpty(args.Response.error) || string.IsNullOrEmpty(args.Response.text))
		{
			return null;
		}

		// The body must parse to a JSON object; an array, a bare value or malformed text is turned
		// away before it reaches the parser.
		if (!(DeltaDNA.MiniJSON.Json.Deserialize(args.Response.text) is System.Collections.Generic.Dictionary<string, object>))
		{
			return null;
		}
		return new PTServerSettingsParser(args.Response.text);
	}

	private void OnSettingsResponse(S3ResponseReceivedMessageArgs args)
	{
		m_downloading = false;
		bool isFirstDownload = !m_hadFirstDownload;
		m_hadFirstDownload = true;

		PTServerSettingsParser downloaded = ParseResponse(args);
		bool usedCachedSettings = (downloaded == null);
		if (downloaded != null)
		{
			m_serverSettings = downloaded;
			m_settings = downloaded;
			m_settings.Save(LocalFileName);
			m_checkStatus = "Downloaded";
		}
		else
		{
			// On failure m_settings stays as it was: cached, default or null.
			m_checkStatus = "Download failed, using " + (HasValidSettings() ? "cached" : "no") + " settings";
		}

		if (m_onDownloaded != null)
		{
			m_onDownloaded(isFirstDownload, usedCachedSettings);
		}
	}

	private void OnAtBootSettingsResponse(S3ResponseReceivedMessageArgs args)
	{
		PTServerSettingsParser downloaded = ParseResponse(args);
		if (downloaded != null)
		{
			// Boot results update only the server copy, not m_settings or the cache file, so
			// LocalSettingsAreInSyncWithServer can then tell whether the cache is behind.
			m_serverSettings = downloaded;
		}

		// The slot is cleared before the callback runs, so the callback itself can start another
		// boot request.
		Action<PTServerSettingsParser> callback = m_atBootSettingsCallback;
		m_atBootSettingsCallback = null;
		callback(downloaded);
	}

	private void OnServerFileResponse(S3ResponseReceivedMessageArgs args)
	{
		Action<WWW> callback = m_atBootFileCallback;
		m_atBootFileCallback = null;
		if (callback != null)
		{
			// A response with no error is passed on even when its body is empty.
			callback((args != null && args.Response != null && string.IsNullOrEmpty(args.Response.error)) ? args.Response : null);
		}
	}

	public string GetCheckStatus()
	{
		return m_checkStatus;
	}
	#endregion

	#region Versions
	public PTVersionNumber GetServerSettingsVersionLocal()
	{
		PTServerSettingsParser cached = LoadCachedServerSettings();
		return (cached != null) ? cached.GetVersionNumber(k_strVersionKey, P_cInvalidVersionNumber, CurrentPlatform) : P_cInvalidVersionNumber;
	}

	public PTVersionNumber GetServerSettingsVersionServer()
	{
		return (m_serverSettings != null) ? m_serverSettings.GetVersionNumber(k_strVersionKey, P_cInvalidVersionNumber, CurrentPlatform) : P_cInvalidVersionNumber;
	}

	public bool LocalSettingsAreInSyncWithServer()
	{
		// Versions are compared as text; with no cache file and no server copy, both sides are the
		// invalid version, so this returns true.
		return GetServerSettingsVersionLocal().ToString() == GetServerSettingsVersionServer().ToString();
	}

	public PTVersionNumber GetGamesparksRequiredClientVersion()
	{
		return GetVersionNumber("GameSparks.RequiredClientVersion", P_cInvalidVersionNumber);
	}

	public PTVersionNumber GetGamesparksServerVersion()
	{
		return GetVersionNumber("GameSparks.ServerVersion", P_cInvalidVersionNumber);
	}
	#endregion

	#region Values
	public PTVersionNumber GetVersionNumber(string key, PTVersionNumber defaultValue)
	{
		// Each getter looks the key up for CurrentPlatform and returns defaultValue when there are
		// no settings at all.
		return HasValidSettings() ? m_settings.GetVersionNumber(key, defaultValue, CurrentPlatform) : defaultValue;
	}

	public bool GetBool(string key, bool defaultValue)
	{
		return HasValidSettings() ? m_settings.GetBool(key, defaultValue, CurrentPlatform) : defaultValue;
	}

	public int GetInt(string key, int defaultValue)
	{
		return HasValidSettings() ? m_settings.GetInt(key, defaultValue, CurrentPlatform) : defaultValue;
	}

	public TimeSpan GetTimeSpan(string key, TimeSpan defaultValue)
	{
		return HasValidSettings() ? m_settings.GetTimeSpan(key, defaultValue, CurrentPlatform) : defaultValue;
	}
	#endregion
}
