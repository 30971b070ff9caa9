using UnityEngine;

using System;

using DeltaDNA.MiniJSON;

/// <summary>
/// Keeps an offset between the device clock and a trusted time, advanced by device uptime, so
/// changing the wall clock does not shift returned times.
/// </summary>
public class PTAntiCheatTime : MonoBehaviour
{
	public static DateTime s_LastValidTime = DateTime.Parse("1900-01-01");
	public static double s_LastValidUptime = 0;
	
	private const double c_DeviceUptimeNotSupportedOnThisPlatform = -2;
	
	// Hidden members
	static bool s_bInitialised = false;
	static bool s_bTimeCheckValid = false;				// True if we have a valid Device DateTime
	static bool s_bNeedsUpdate = true;					// If no update has been performed during platform query then update device time tracking
	static double s_dLocalClockOffsetMS = 0.0;			// Calculated offset between device clock and actual time (updated when valid time is received and resume from pause)
	
	static PTIBackEnd s_backEnd = null;
	
	public enum E_TimeValueChunk
	{
		YEAR,
		MONTH,
		DAY,
		HOURS,
		MINUTES,
		SECONDS
	};
	
	static PTModuleLog s_Log = PTModuleLog.Create("PTAntiCheatTime");
	
	// Create a 'Server Time' GameObject
	// Having a GameObject drive allows us to check time-related info during frames - ultimately not a big deal but we should be able to track the frame time better
	static PTAntiCheatTime s_Instance = null;
	
	public static void Init()
	{
		if (s_Instance == null )
		{
			GameObject ptServerTimeGameObject = new GameObject("[PTServerTime]");
			s_Instance = ptServerTimeGameObject.AddComponent<PTAntiCheatTime>();
			s_bTimeCheckValid = false;						// Server Time not set/initialised here
			s_bNeedsUpdate = true;
			
			// Uptime of zero or less only logs a warning; Init still completes.
			if( GetDeviceUptime() <= 0 )
			{
				UnityEngine.Debug.LogWarning("GetDeviceUptime has no platform implementation!");
			}	
		}
	}
	
	public static void SetBackEnd(PTIBackEnd backEnd)
	{
		s_backEnd = backEnd;
	}

	// Use this for initialization
	void Start()
	{
		DontDestroyOnLoad(this);
	}
	
	// Called after a pause in the game
	void OnApplicationPause(bool bPaused)
	{
		if( !bPaused )
		{
			// re-get time on resume
			s_bTimeCheckValid = false;
			s_bNeedsUpdate = true;
			UpdateLocalClockOffset( GetDeviceUptime() );
		}
	}

	void Update()
	{
		if (s_backEnd != null && s_backEnd.IsSyncedTimeValid())
		{
			if (!s_bTimeCheckValid)
			{
				s_bTimeCheckValid = true;
				s_LastValidTime = s_backEnd.GetCurrentSyncedUTCTime();	
				s_LastValidUptime = GetDeviceUptime();
				
				// Offset is synced UTC minus device UTC, e.g. a device 90 s behind gives +90000
				// ms.
				s_dLocalClockOffsetMS = (s_LastValidTime - DateTime.UtcNow).TotalMilliseconds;
				
				SaveTimeAndUptime();	
			}
		}
		else
		{
			double uptime = GetDeviceUptime();
			
			// Check if the uptime is not supported on the platform, if so don't mess with the clock offsets
			if(uptime != c_DeviceUptimeNotSupportedOnThisPlatform )
			{
				// if first update after long pause, we don't have a previous time or uptime,
				// just initialize both right away
				if(s_LastValidUptime == 0 )
				{
					if( LoadTimeAndUptime() == false )
					{
						// if we failed to load them, fill them with something (from above) so that something actually gets written out
						SaveTimeAndUptime();
					}
					
					UpdateLocalClockOffset(uptime);
				}
				
				// cheat detection: UPTIME dropped!
				//    - the last known UPTIME is larger than this frame's uptime
				if( uptime < s_LastValidUptime )
				{
					s_LastValidTime = DateTime.UtcNow;				// File Save and Game Resume doesn't always hand back time through backend
					s_LastValidUptime = GetDeviceUptime();
					
					SaveTimeAndUptime();
					// The baseline was just set to the plain device clock, so the offset falls to
					// about zero.
					UpdateLocalClockOffset(uptime);
				}
				
				// cheat detection: DateTime jump
				//    - UPTIME increased by more than 10 seconds since the last check
				if( uptime > s_LastValidUptime + 10 )		// more than 10 seconds apart
				{
					s_LastValidTime = DateTime.UtcNow;				// File Save and Game Resume doesn't always hand back time through backend
					s_LastValidTime = s_LastValidTime.AddMilliseconds(s_dLocalClockOffsetMS);
					s_LastValidUptime = GetDeviceUptime();
					
					SaveTimeAndUptime();
					// The new baseline already includes the old offset, so this recomputes about
					// the same offset and carries it across the jump.
					UpdateLocalClockOffset(uptime);
				}
			}
		}
	}
	
	/// <summary>
	/// E.g. last valid 12:00:00 at uptime 500 s and uptime now 560 gives 12:01:00. If the device
	/// reads 12:30:00, the offset is -1800000 ms.
	/// </summary>
	static void UpdateLocalClockOffset(double upTime)
	{
		// The time we know for sure is the last valid time, so the amount of time passed from that to the given
		// uptime is the difference in seconds (differes from the last valid time in SECONDS to the given uptime 
		// in SECONDS). This is the actual offset that we're going to apply to the local time.
		DateTime adjustedTime = s_LastValidTime.AddSeconds(upTime - s_LastValidUptime);
		
		// The amount of time we need to go back to reach the local time. We don't worry about the difference 
		// in UTC because the device user might have changes their clock, so we just use the local time reading 
		// to determine how wrong it is and fake that.
		s_dLocalClockOffsetMS = (adjustedTime - DateTime.UtcNow).TotalMilliseconds;
	}
	
	public static void Reset()
	{
		double uptime = GetDeviceUptime();
		s_LastValidTime = DateTime.UtcNow;
		s_LastValidUptime = GetDeviceUptime();
		SaveTimeAndUptime();
		UpdateLocalClockOffset(uptime);
	}
	
	static void SaveTimeAndUptime()
	{
		RenleRen kv = GameData.GetInstance().GetSaveData();
		if (kv != null)
		{
			kv.SetDateTime("PTAntiCheatTime.LastValidTime", s_LastValidTime);
			// Uptime is stored truncated to whole seconds as a float, so up to 1 s is lost on
			// reload.
			kv.SetFloat("PTAntiCheatTime.UptimeAtCheck", (int)s_LastValidUptime);
		}
	}
	
	static bool LoadTimeAndUptime()
	{
		RenleRen kv = GameData.GetInstance().GetSaveData();
		
		if (kv != null)
		{
			s_LastValidTime = kv.GetDateTime("PTAntiCheatTime.LastValidTime", DateTime.UtcNow);
			s_LastValidUptime = kv.GetFloat("PTAntiCheatTime.UptimeAtCheck", 0);
			
			// if none of the above values haev been initialized yet, ignore the value loaded, so the update function can fill them
			if( s_LastValidUptime == 0 )
			{
				s_LastValidUptime = GetDeviceUptime(); // force update function to rediscover uptimes from scratch
			}
			else
			{
				return true;
			}
		}
		else
		{
			s_LastValidTime = DateTime.UtcNow;
			s_LastValidUptime = GetDeviceUptime();	// force update function to rediscover uptimes from scratch
		}
		
		return false;
	}
	
	public static DateTime GetDeviceDateTime()
	{
		if( s_Instance == null )
		{
			Init();
		}
		
		if( s_bNeedsUpdate )
		{
			s_bNeedsUpdate = false;
			// Forces one Update after Init or resume, so a call before the next frame still sees
			// fresh values.
			s_Instance.Update();
		}
		
		DateTime deviceTime = DateTime.Now;
		deviceTime = deviceTime.AddMilliseconds(s_dLocalClockOffsetMS);		// Return Local Device Time with modification factor (in case the user has changed the clock on the device and tried to cheat)
		
		return deviceTime;
	}
	
	public static DateTime GetDeviceDateTimeUTC()
	{
		if( s_Instance == null )
		{
			Init();
		}
		
		if( s_bNeedsUpdate )
		{
			s_bNeedsUpdate = false;
			s_Instance.Update();
		}
		
		DateTime deviceTime = DateTime.UtcNow;
		deviceTime = deviceTime.AddMilliseconds(s_dLocalClockOffsetMS);		// Return UTC Time with modification factor (in case the user has changed the clock on the device and tried to cheat)
		
		return deviceTime;
	}
	
	public static double GetDeviceUptime()
	{
		// Divides by 1000; every caller treats uptime as seconds.
		double uptime = MachBinding.Uptime() / 1000.0;
		
		return uptime;
	}
}
