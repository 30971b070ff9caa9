/*
 * Runs typed lookups against downloaded server settings. Start registers DownloadSettings as the
 * download callback and starts a download. Each callback reads CurrentSettings, runs TestSettings
 * when it is non-null, and then starts another download, so every callback triggers the next one.
 * TestSettings walks a fixed table of setting names, types and platform/region pairs and calls the
 * matching typed getter for each row.
 */
using System;
using System.Text;

using UnityEngine;

// test w/ no platform, no country, and with both
public class AWSTest : MonoBehaviour 
{
	static private PTModuleLog s_log = PTModuleLog.Create("AWSTest");
	
	/// <summary>
	/// One lookup case; a null platform or region is passed to the getter unchanged.
	/// </summary>
	private struct SettingsTest
	{
		public SettingsTest(string t, string s, string p, string r)
		{
			this.type = t;
			this.setting = s;
			this.platform = p;
			this.region = r;
		}
		
		public string type;
		public string setting;
		public string platform;
		public string region;
	}
	
	void Start()
	{
		// initialize settings interface, that will do all the downloading and caching..
		ServerSettingsInterface.Init(true, new ServerSettingsInterface.ServerSettingsDownloadedDelegate(this.DownloadSettings));
		ServerSettingsInterface.GetInstance().DownloadSettings();
	}
	
	/// <summary>
	/// Matches the signature of ServerSettingsDownloadedDelegate; both flags are ignored here.
	/// </summary>
	public void DownloadSettings(bool firstDownload, bool isCachedSettings)
	{
		PTServerSettingsParser settings = ServerSettingsInterface.GetInstance().CurrentSettings;
		
		// check if settings is not null, should not be null....
		if(settings != null)
		{
			TestSettings(settings);
		}

		// download more settings
		ServerSettingsInterface.GetInstance().DownloadSettings();
	}
	
	private void TestSettings(PTServerSettingsParser settings)
	{
		// Rows cover no platform or region, each alone and both together, plus one row per value
		// type; one row uses ServerSettingsInterface.CurrentPlatform.
		SettingsTest[] tests = 
		{
			new SettingsTest("bool", "GameSparks.Active", null, null),
			new SettingsTest("bool", "GameSparks.Active", "gp", null),
			new SettingsTest("bool", "GameSparks.Active", "gp", "russia"),
			
			new SettingsTest("bool", "GameSparks.Active", "ios", null),
			new SettingsTest("bool", "GameSparks.Active", null, "china"),
			
			new SettingsTest("bool", "GameSparks.Active", "wp8", null),
			
			new SettingsTest("string", "stringtest", null, null),
			new SettingsTest("date", "datetest", null, null),
			new SettingsTest("float", "floattest", null, null),
			new SettingsTest("int", "numbertest", null, null),
			
			new SettingsTest("bool", "GameSparks.Active", ServerSettingsInterface.CurrentPlatform, null),

			new SettingsTest("version", "LatestVersion", "ios", null),
			new SettingsTest("version", "LatestVersion", "wp8", null),
			new SettingsTest("version", "LatestVersion", "w8", null),
		};
		
		// test settings	
		foreach (SettingsTest test in tests) 
		{
			// String.Compare returns 0 on equality; a type string with no branch here, such as
			// "float", gets no lookup.
			if(String.Compare("bool", test.type) == 0)
			{
				// Getters take name, fallback, platform and region; fallbacks are false, "d", -1,
				// DateTime.Now or an empty PTVersionNumber.
				bool data = settings.GetBool(test.setting, false, test.platform, test.region);
			}
			else if(String.Compare("string", test.type) == 0)
			{
				string data = settings.GetString(test.setting, "d", test.platform, test.region);
			}
			else if(String.Compare("int", test.type) == 0)
			{
				int data = settings.GetInt(test.setting, -1, test.platform, test.region);
			}
			else if(String.Compare("date", test.type) == 0)
			{	
				DateTime data = settings.GetDateTime(test.setting, DateTime.Now, test.platform, test.region);
			}
			else if(String.Compare("version", test.type) == 0)
			{
				PTVersionNumber d = new PTVersionNumber();
				PTVersionNumber data = settings.GetVersionNumber(test.setting, d, test.platform, test.region);
			}
		}
	}
}
