using System.Collections.Generic;

/// <summary>
/// The destinations (cover points) that small humanoids can be sent to, by ID, for the current
/// level.
/// </summary>
public static class SmallHumanoidManager
{
	private static Dictionary<string, SmallHumanoidDestination> s_Destinations = new Dictionary<string, SmallHumanoidDestination>();

	public static void Reset()
	{
		s_Destinations.Clear();
	}
}
