// Stand-in for the ironSource ads SDK's settings.
public class IronSourceConfig
{
	private static IronSourceConfig s_instance = new IronSourceConfig();

	public static IronSourceConfig Instance
	{
		get { return s_instance; }
	}

	/// <summary>
	/// Offerwall credits are reported to the game rather than to a server; none are ever earned
	/// here.
	/// </summary>
	public void setClientSideCallbacks(bool status)
	{
	}
}
