// Stand-in for the native bridge to the device's uptime clock.
using System;

public static class MachBinding
{
	/// <summary>
	/// Milliseconds since the device started.
	/// </summary>
	public static long Uptime()
	{
		return Environment.TickCount64;
	}
}
