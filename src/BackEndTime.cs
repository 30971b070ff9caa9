using System;
using System.Globalization;

/// <summary>
/// Keeps the offset from the local clock to server UTC. The offset is valid only after one
/// successful GetTime response.
/// </summary>
public class BackEndTime
{
    public BackEndTime() { }

	public void CheckTime()
	{
		// Invalidates the current offset and schedules a request for the next Update once
		// GameSparks is logged in.
		m_bTimeCheckValid = false;
		m_bTimeCheckNeeded = true;
	}
	
	public void InvalidateTimeCheck()
	{
		m_bTimeCheckValid = false;
	}
	
	public bool IsSyncedTimeValid()
    {
		return m_bTimeCheckValid;
	}
	
	public void Update()
	{
		if (m_bTimeCheckNeeded && BackEnd.GetInstance().IsGameSparksLoggedIn)
		{
			// Cleared before sending, so each CheckTime sends one request. A failed or unparseable
			// reply leaves the sync invalid until CheckTime is called again.
			m_bTimeCheckNeeded = false;
			
			GameSparks.Api.Requests.LogEventRequest req = new GameSparks.Api.Requests.LogEventRequest();
			req.SetEventKey("GetTime");
			req.Send(OnGetTime);
		}
	}
	
	private void OnGetTime(GameSparks.Api.Responses.LogEventResponse response)
	{
		if (response.ScriptData != null && response.ScriptData.ContainsKey("utc"))
		{
			string strTimeUTC = response.ScriptData.GetString("utc");
            DateTime utc;
            // Only this exact form, with no fractional seconds or zone suffix, parses. Anything
            // else leaves the sync invalid.
            if (DateTime.TryParseExact(strTimeUTC, "yyyy-MM-dd\\THH:mm:ss", CultureInfo.InvariantCulture, DateTimeStyles.None, out utc))
            {
                // Calculate the offset to get from our local clock to server UTC.
                m_dLocalClockOffsetMS = (utc - DateTime.Now).TotalMilliseconds;

                // BE's offset should be stable (unless the local clock changes), so we only
                // want to make this check once per session.
                m_bTimeCheckValid = true;
            }
		}
	}
	
	// Gets the current time synced with the backend's clock.
	// Always returns DateTime.Now if we haven't acquired a synced clock reading.
	public DateTime GetCurrentSyncedLocalTime()
	{
		if (m_bTimeCheckValid)
		{
			DateTime syncedTime = DateTime.Now;
			syncedTime = syncedTime.AddMilliseconds(m_dLocalClockOffsetMS);

            // Now plus the offset gives server UTC, and the local zone offset is then added to
            // turn it into local time.
            TimeSpan ts = PTTimeZone.GetUtcOffset(syncedTime);
            syncedTime = syncedTime + ts;

            return syncedTime;
		}
		else
		{
			// If we haven't synced with server time return current device time.
			return DateTime.Now;
		}
	}

	// Gets the current UTC time synced with the backend's clock.
	public DateTime GetCurrentSyncedUTCTime()
	{
		if (m_bTimeCheckValid)
		{
			DateTime syncedTime = DateTime.Now;
			syncedTime = syncedTime.AddMilliseconds(m_dLocalClockOffsetMS);
			return syncedTime;
		}
		else
		{
			// If we haven't synced with server time return current device time.
			return DateTime.UtcNow;
		}
    }

	private bool m_bTimeCheckNeeded = true;
	private bool m_bTimeCheckValid = false;
	private double m_dLocalClockOffsetMS = 0.0;
}
