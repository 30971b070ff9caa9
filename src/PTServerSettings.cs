/*
 * Holds S3 credentials, file names and server-config choices in a ScriptableObject asset loaded
 * from Resources, and exposes them through static properties. All of those properties go through
 * one lazily loaded instance. PTServerSettingsParser separately reads a JSON settings document in
 * which each key maps to an object with a default under "d" and optional overrides under "o",
 * chosen by platform and region. Its typed getters call Get, convert what it finds, and fall back
 * to the caller's default when the key or value is missing. A parse must succeed, through the
 * constructor or Load, before any getter runs, because Get reads the parsed dictionary.
 */
using System;
using System.Globalization;
using UnityEngine;
using DeltaDNA.MiniJSON;
using System.Collections;
using System.Collections.Generic;

/* ---------------------------------------------------------------------------------------
 * PTServerSettings Class
 * 
 * ---------------------------------------------------------------------------------------*/
public class PTServerSettings : ScriptableObject
{
	/// <summary>
	/// Name passed to Resources.Load, so the asset must sit in a Resources folder under this name.
	/// </summary>
	private const string settingsAssetName = "ServerSettings";         
	private const string settingsPath = "Bravadex/Resources";          
	private const string settingsAssetExtension = ".asset";    
	
	/// <summary>
	/// Set on the first Instance access and then shared by every static property.
	/// </summary>
	private static PTServerSettings m_instance;
	

	
	/// <summary>
	/// SerializeField keeps these editable on the asset while they stay private. They are read only
	/// through the getters below.
	/// </summary>
	[SerializeField]
	private string m_AWSBucketName = string.Empty;
	[SerializeField]
	private string m_AWSAccessKeyID = string.Empty;
	[SerializeField]
	private string m_AWSSecretAccessKey = string.Empty;
	[SerializeField]
	private string m_AWSRegion = string.Empty;
	
	[SerializeField]
	private string m_S3FileName = string.Empty;
	[SerializeField]
	private string m_S3FileNameDev = string.Empty;
	
	[SerializeField]
	private string m_S3LocalFileName = string.Empty;
	[SerializeField]
	private string m_S3LocalFileNameDev = string.Empty;

	/// <summary>
	/// Both fields hold an EServerConfig value. Debug builds default to Test_Preview and master
	/// builds to Test_Live.
	/// </summary>
	[SerializeField]
	private EServerConfig m_DebugBuildUsesPreviewGamesparks = EServerConfig.Test_Preview;

	[SerializeField]
	private EServerConfig m_MasterBuildUsesPreviewGamesparks = EServerConfig.Test_Live;


	public enum EServerConfig
	{
		Production_Preview,
		Production_Live,
		Test_Preview,
		Test_Live	
	}
	
	private static PTServerSettings Instance
	{
		get
		{
			if (m_instance == null)
			{
				m_instance = Resources.Load(settingsAssetName) as PTServerSettings;

				// When no asset is found, an in-memory instance with empty-string fields is used,
				// so every AWS and file-name property returns "". The instance is cached, so
				// Resources.Load is not tried again, and it is never saved as an asset.
				if (m_instance == null)
				{
					// If not found, autocreate the asset object.
					m_instance = CreateInstance<PTServerSettings>();
				}
			}
			
			return m_instance;
		}
	}
	
	public string GetAWSBucketName()					{ return m_AWSBucketName; }
	public string GetAWSAccessKeyID()					{ return m_AWSAccessKeyID; }
	public string GetAWSSecretAccessKey()				{ return m_AWSSecretAccessKey; }
	public string GetAWSRegion()						{ return m_AWSRegion; }
	public string GetS3FileName()						{ return m_S3FileName; }
	public string GetS3FileNameDev()					{ return m_S3FileNameDev; }
	public string GetS3LocalFileName()					{ return m_S3LocalFileName; }
	public string GetS3LocalFileNameDev()				{ return m_S3LocalFileNameDev; }

	/// <summary>
	/// Each static shortcut forces Instance to load on first use.
	/// </summary>
	public static string AWSBucketName					{ get { return Instance.GetAWSBucketName(); } }
	public static string AWSAccessKeyID					{ get { return Instance.GetAWSAccessKeyID(); } }
	public static string AWSSecretAccessKey				{ get { return Instance.GetAWSSecretAccessKey(); } }
	public static string AWSRegion						{ get { return Instance.GetAWSRegion(); } }

	public static string S3FileName						{ get { return Instance.GetS3FileName(); } }
	public static string S3FileNameDev					{ get { return Instance.GetS3FileNameDev(); } }
	public static string S3LocalFileName				{ get { return Instance.GetS3LocalFileName(); } }
	public static string S3LocalFileNameDev				{ get { return Instance.GetS3LocalFileNameDev(); } }

	public static EServerConfig DebugGameSparksUsePreview { get { return Instance.m_DebugBuildUsesPreviewGamesparks; } }
	public static EServerConfig MasterGameSparksUsePreview { get { return Instance.m_MasterBuildUsesPreviewGamesparks; } }
}

/// <summary>
/// Wraps one parsed JSON object. parameters stays null until a parse succeeds, and Get dereferences
/// it without a check.
/// </summary>
internal class PTServerSettingsParser
{
	private Dictionary<string, object> parameters;
	
	public PTServerSettingsParser()
	{
	}
	
	public PTServerSettingsParser( string settings )
	{
		// The result is discarded, and on failure parameters keeps its earlier null value.
		if( !Parse( settings ) )
		{
		}
	}
	
	public bool Load( string localFilename )
	{
		// Returns false when the file content deserializes to null, and parameters is then left
		// unchanged.
		return Parse( PTFile.LoadString( localFilename ) );
	}
	
	public void Save( string localFilename )
	{
		// Re-serializes the whole dictionary, including entries that were never read.
		string jsonString = Json.Serialize(parameters);
		PTFile.Save(localFilename, jsonString);
	}
	
	bool Parse( string json ) 
	{
		object deserialized = Json.Deserialize( json );
		
		if ( deserialized == null ) 
		{
			return false;
		}
		
		// A top-level JSON array or scalar makes this cast throw instead of returning false.
		parameters = (Dictionary<string, object>)deserialized;
		
		if ( parameters == null ) 
		{
			return false;
		}
		
		return true;
	}
	
	public PTVersionNumber GetVersionNumber( string key, PTVersionNumber defaultValue, string platform, string region = null )
	{
		object outObj;
		bool bFound = Get( key, out outObj, platform, region );
		
		if( bFound )
		{
			PTVersionNumber retVal = new PTVersionNumber();
			
			// A non-string value such as a JSON number falls through to defaultValue.
			string strVal = outObj as string;
			
			if( strVal != null )
			{
				// "1.2.3" fills major, minor and bugfix, and a fourth part fills other. "2.x.5"
				// gives 2, 0, 5, because TryParse writes 0 on failure. With fewer than three
				// parts, an unfilled PTVersionNumber is returned rather than the default.
				string[] strSplit = strVal.Split( '.' );
				
				if( strSplit.Length >= 3 )
				{
					int.TryParse( strSplit[0], out retVal.major );
					int.TryParse( strSplit[1], out retVal.minor );
					int.TryParse( strSplit[2], out retVal.bugfix );
				}
				
				if( strSplit.Length >= 4 )
				{
					int.TryParse( strSplit[3], out retVal.other );
				}
				
				return retVal;
			}
		}
		
		return defaultValue;
	}
	
	
	
	public bool GetBool( string key, bool defaultValue, string platform, string region = null )
	{
		object outObj;
		bool bFound = Get( key, out outObj, platform, region );
		
		if( bFound )
		{
			// The value must be a JSON boolean; any other type makes this unboxing cast throw.
			return (bool)outObj;
		}
		
		return defaultValue;
	}
	
	public int GetInt( string key, int defaultValue, string platform, string region = null )
	{
		object outObj;
		bool bFound = Get( key, out outObj, platform, region );
		
		if( bFound )
		{
			if( outObj != null )
			{
				// MiniJSON yields integers as Int64, so the Int64 branch is the usual one. Values
				// outside the int range wrap when narrowed. Floats and strings fall to the
				// default.
				if( outObj is Int32 )
				{
					return (int)outObj;
				}
				else if( outObj is Int64 )
				{
					return (int)(Int64)outObj;
				}
			}
		}
		
		return defaultValue;
	}
	
	public string GetString( string key, string defaultValue, string platform, string region = null )
	{
		object outObj;
		bool bFound = Get( key, out outObj, platform, region );
		
		if( bFound )
		{
			// A non-string value yields null here, not the default.
			return outObj as string;
		}
		
		return defaultValue;
	}
	
	public DateTime GetDateTime( string key, DateTime defaultValue, string platform, string region = null )
	{
		object outObj;
		bool bFound = Get( key, out outObj, platform, region );
		
		if( bFound )
		{
			// The en-GB format reads ambiguous numeric dates day first, so "03/04" means day 3 of
			// month 4. AssumeUniversal treats strings without a zone as UTC.
			CultureInfo MyProvider = new CultureInfo("en-GB");
			string strVal = outObj as string;
			DateTime serverDateTime = DateTime.Parse(strVal, MyProvider.DateTimeFormat, DateTimeStyles.AssumeUniversal);
			return serverDateTime;
		}
		
		return defaultValue;
	}
	
	public TimeSpan GetTimeSpan( string key, TimeSpan defaultValue, string platform, string region = null )
	{
		object outObj;
		bool bFound = Get( key, out outObj, platform, region );
		
		if( bFound )
		{
			string strVal = outObj as string;
			// Starts as one minute, which is returned unchanged when the string has 2 parts or
			// more than 5.
			TimeSpan timeSpan = new TimeSpan(0, 1, 0);
			int days = 0, hours = 0, mins = 0, secs = 0, ms = 0, ticks = 0;
				
			string[] strSplit = strVal.Split( ':' );
				
			// A single number is read as ticks of 100 ns, so "10000000" is one second. A value
			// beyond the int range parses as 0.
			if (strSplit.Length == 1)		// Ticks
			{
				int.TryParse(strSplit[0], out ticks);
				timeSpan = new TimeSpan(ticks);
			}
			else if (strSplit.Length == 3)	// H:M:S
			{
				int.TryParse(strSplit[0], out hours);
				int.TryParse(strSplit[1], out mins);
				int.TryParse(strSplit[2], out secs);
				timeSpan = new TimeSpan(hours, mins, secs);
			}
			else if (strSplit.Length == 4)	// D:H:M:S
			{ 
				int.TryParse(strSplit[0], out days);
				int.TryParse(strSplit[1], out hours);
				int.TryParse(strSplit[2], out mins);
				int.TryParse(strSplit[3], out secs);
				timeSpan = new TimeSpan(days, hours, mins, secs);
			}
			else if (strSplit.Length == 5)	// D:H:M:S:MS
			{ 
				int.TryParse(strSplit[0], out days);
				int.TryParse(strSplit[1], out hours);
				int.TryParse(strSplit[2], out mins);
				int.TryParse(strSplit[3], out secs);
				// The fifth part is milliseconds, so "1:2:3:4:500" is 1 day, 2 h, 3 min and 4.5 s.
				int.TryParse(strSplit[4], out ms);
				timeSpan = new TimeSpan(days, hours, mins, secs, ms);
			}
			
			return timeSpan;
		}
		
		return defaultValue;
	}
	
	public float GetFloat( string key, float defaultValue, string platform, string region = null )
	{
		object outObj;
		bool bFound = Get( key, out outObj, platform, region );
		
		if( bFound )
		{
			if( outObj != null )
			{
				// The value must be a JSON string, and it is parsed with the invariant culture's
				// decimal separator.
				return float.Parse( (string)outObj, CultureInfo.InvariantCulture );
			}
		}
		
		return defaultValue;
	}
	
	/// <summary>
	/// Starts from the default under "d", then scans the overrides under "o" in order. An override
	/// that matches both platform and region returns at once. A platform-only or region-only match
	/// just replaces the candidate, so the last such match wins. With both arguments given, an
	/// entry carrying both p and r that does not match is skipped. A key without "d" counts as
	/// absent even when it has overrides.
	/// </summary>
	private bool Get( string key, out object outVar, string platform = null, string region = null )
	{
		outVar = null;
		
		if( parameters.ContainsKey( key ) )
		{
			// Each setting must be a JSON object; a bare value makes this cast throw.
			Dictionary<string, object> setting = (Dictionary<string, object>)parameters[key];
			
			if( setting.ContainsKey( "d" ) )
			{
				outVar = setting["d"];
					
				if( setting.ContainsKey( "o" ) )
				{
					IEnumerable overrides = setting["o"] as IEnumerable;
					
					// Every override must be an object, and entries without their own "o" value
					// are skipped.
					foreach( Dictionary<string, object> o in overrides )
					{
						if( o.ContainsKey( "o" ) )
						{
							if( platform != null && region != null && o.ContainsKey( "p" ) && o.ContainsKey( "r" ) )
							{
								if( string.Compare( platform, (string)o["p"] ) == 0 && 
									string.Compare( region, (string)o["r"] ) == 0 )
								{
									outVar = o["o"];
									
									if( outVar != null )
									{
										return true;
									}
								}
							}
							else if( platform != null && o.ContainsKey( "p" ) )
							{
								if( string.Compare( platform, (string)o["p"] ) == 0 )
								{
									outVar = o["o"];
								}
							}
							else if( region != null && o.ContainsKey( "r" ) )
							{
								if( string.Compare( region, (string)o["r"] ) == 0 )
								{
									outVar = o["o"];
								}
							}
						}
					}
				}
				
				// Reached with the default or with a platform-only or region-only match. A JSON
				// null here makes the key report as not found.
				if( outVar != null )
				{
					return true;
				}
			}
		}
		
		return false;
	}
}
