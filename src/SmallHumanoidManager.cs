using System.Collections.Generic;

/// <summary>
/// The destinations (cover points) that small humanoids can be sent to, by ID, for the current
/// level.
/// </summary>
public static class SmallHumanoidManager
{
	private static Dictionary<string, SmallHumanoidDestination> s_Destinations = new Dictionary<string, SmallHumanoidDestination>();

	public static void RegisterDestination(SmallHumanoidDestination destination)
	{
		s_Destinations[destination.GetID()] = destination;
	}

	public static SmallHumanoidDestination GetDestination(string strID)
	{
		SmallHumanoidDestination destination = null;
		s_Destinations.TryGetValue(strID, out destination);
		return destination;
	}

	public static void Reset()
	{
		s_Destinations.Clear();
	}
}
