/*
 * Server variable that also keeps a UTC end time in the save data, stored under the base key
 * prefix. The event is live while it is activated and the end time is still ahead of the device
 * clock.
 */
using System;
using UnityEngine;

/// <summary>
/// Similar to a server variable with a saved end date for the event
/// </summary>
public class ServerTimedEvent : ServerVariable
{
  public ServerTimedEvent(string uniqueID) : this(uniqueID, string.Empty)
  {
  }

  private DateTime m_utcEndTime = DateTime.MinValue;

  public ServerTimedEvent(string uniqueID, object defaultValue)
    : base(uniqueID, defaultValue, SaveDestination.SaveData)
  {
    m_utcEndTime = DateTime.MinValue;
  }

  public bool EventIsActive { get { return (true == HasBeenActivated) && (this.TimeRemaining.TotalSeconds > 0); } }
  public TimeSpan TimeRemaining
  {
    get
    {
      // Clamps to zero once the end has passed, so callers never see a negative span.
      return (m_utcEndTime <= PTAntiCheatTime.GetDeviceDateTimeUTC()) ? TimeSpan.Zero : m_utcEndTime - PTAntiCheatTime.GetDeviceDateTimeUTC();
    }
  }
  public DateTime UTCEndTime { get { return m_utcEndTime; } }

  public void SetEndTimeUTC(DateTime newEndTimeUTC)
  {
    m_utcEndTime = newEndTimeUTC;
    HasBeenActivated = true;
    GameData.GetInstance().RequestSaveGame();
  }

  /// <summary>
  /// Also marks the event activated, so the event stays saved while TimeRemaining is zero and
  /// EventIsActive is false.
  /// </summary>
  public void EndEventNow()
  {
    SetEndTimeUTC(DateTime.MinValue);
  }

  /// <summary> append suffix to indicate it's just part of the standard server variable set... </summary>
  private string SaveID_EndDateUTC { get { return SaveID_Prefix + "EndDate"; } }

  public override void OnLoad(RenleRen kvs)
  {
    base.OnLoad(kvs);
    // base.OnLoad has to run first, because it sets HasBeenActivated from the save.
    if (HasBeenActivated)
    {
      m_utcEndTime = kvs.GetDateTime(SaveID_EndDateUTC, DateTime.MinValue);
    }
  }

  public override void OnSave(RenleRen kvs)
  {
    base.OnSave(kvs);
    if (HasBeenActivated)
    {
      kvs.SetDateTime(SaveID_EndDateUTC, m_utcEndTime);
    }
    else
    {
      kvs.Remove(SaveID_EndDateUTC);
    }
  }
}
