/*
 * Returns the current system time zone's UTC offset at the given moment, so daylight-saving shifts
 * are included.
 */
using System;

/* * ---------------------------------------------------------------------------------------
 * PTTimeZone Class
 *
 * ---------------------------------------------------------------------------------------*/
public class PTTimeZone
{
	public static TimeSpan GetUtcOffset(DateTime time)
	{
		return TimeZone.CurrentTimeZone.GetUtcOffset(time);
	}
}
