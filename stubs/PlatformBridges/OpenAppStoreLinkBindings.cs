// Stand-in for the native bridge that asks whether the device lets the game post local notifications.
public static class OpenAppStoreLinkBindings
{
	/// <summary>
	/// Android lets an app post local notifications without registering for them.
	/// </summary>
	public static bool IsRegisteredForLocalNotifications()
	{
		return true;
	}
}
