// Plain stand-in for the Facebook session: the player is never logged in.
/// <summary>
/// The Facebook plug-in's own log-in state, as PTFacebookInterface holds it.
/// </summary>
public static class PTMultiPlatformFacebook
{
	public static bool IsFBPluginLoggedIn
	{
		get { return PTFacebookInterface.GetInstance().IsLoggedIn(); }
	}
}
