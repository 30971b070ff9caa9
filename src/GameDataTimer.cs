/*
 * A countdown that lasts across sessions. Each query reduces the remaining time by the wall-clock
 * time since the last update, read from PTAntiCheatTime's device UTC clock. Save stores the whole
 * seconds left and the last update time, and Load subtracts the time that passed while the game
 * was not running.
 */
using System;

public class GameDataTimer
{
    private TimeSpan m_timeRemaining = TimeSpan.Zero;
    /// <summary>
    /// Kept as the fallback when Load finds no stored timestamp.
    /// </summary>
    private DateTime m_lastUpdateTimestamp = new DateTime(2000, 1, 1);

    public void Begin(TimeSpan ts)
    {
        m_timeRemaining = ts;
        m_lastUpdateTimestamp = PTAntiCheatTime.GetDeviceDateTimeUTC();
    }

    // ---------------------------------------------------------------------

    public bool IsActive()
    {
        UpdateTimer();
        return (m_timeRemaining > TimeSpan.Zero);
    }

    // ---------------------------------------------------------------------

    public TimeSpan GetTimeRemaining()
    {
        UpdateTimer();
        return m_timeRemaining;
    }

    // ---------------------------------------------------------------------

    public DateTime GetCompletionTime()
    {
        UpdateTimer();
        // The result is now plus the remaining time after the update, so it shifts if the device
        // clock changes.
        return PTAntiCheatTime.GetDeviceDateTimeUTC() + m_timeRemaining;
    }
        
    public void Skip()
    {
        m_timeRemaining = TimeSpan.Zero;
        m_lastUpdateTimestamp = PTAntiCheatTime.GetDeviceDateTimeUTC();
    }

    public void Load(RenleRen kvs, string prefix)
    {
        int secondsRemaining = kvs.GetInt(prefix + ".m_secondsRemaining", 0);
        m_timeRemaining = new TimeSpan(0, 0, secondsRemaining);
        m_lastUpdateTimestamp = kvs.GetDateTime(prefix + ".m_lastUpdate", m_lastUpdateTimestamp);
        // Counts down the time spent unloaded. For example, 300 s saved and loaded two minutes
        // later leaves 180 s.
        UpdateTimer();
    }

    public void Save(RenleRen kvs, string prefix)
    {
        // Truncated to whole seconds, so 90.7 s is saved as 90.
        kvs.SetInt(prefix + ".m_secondsRemaining", (int)m_timeRemaining.TotalSeconds);
        kvs.SetDateTime(prefix + ".m_lastUpdate", m_lastUpdateTimestamp);
    }

    private void UpdateTimer()
    {
        if (m_timeRemaining > TimeSpan.Zero)
        {
            DateTime now = PTAntiCheatTime.GetDeviceDateTimeUTC();
            TimeSpan elapsedSinceLastUpdate = now - m_lastUpdateTimestamp;
            // Under one second the timestamp is not moved, so short intervals add up until a full
            // second has passed instead of being dropped.
            if (elapsedSinceLastUpdate.TotalSeconds >= 1)
            {
                m_timeRemaining -= elapsedSinceLastUpdate;
                m_lastUpdateTimestamp = now;
                if (m_timeRemaining < TimeSpan.Zero)
                {
                    m_timeRemaining = TimeSpan.Zero;
                }
            }
            else if (elapsedSinceLastUpdate.TotalSeconds < 0)
            {
                // Detect if device time was changed. Account for it but do not allow
                // the time remaining to run backwards. 
                m_lastUpdateTimestamp = now;
            }
        }
    }

    /// <summary>
    /// Applies the exact elapsed difference on every call, with no one-second threshold and no
    /// branch for a clock that has gone backwards.
    /// </summary>
    private void UpdateTimerContinuously()
    {
        if (m_timeRemaining > TimeSpan.Zero)
        {
            DateTime now = PTAntiCheatTime.GetDeviceDateTimeUTC();
            TimeSpan elapsedSinceLastUpdate = now - m_lastUpdateTimestamp;
            m_timeRemaining -= elapsedSinceLastUpdate;
            m_lastUpdateTimestamp = now;
            if (m_timeRemaining < TimeSpan.Zero)
            {
                m_timeRemaining = TimeSpan.Zero;
            }
        }
    }

    public TimeSpan GetContinuousTimeRemaining()
    {
        UpdateTimerContinuously();
        return m_timeRemaining;
    }
}
