// Stand-in for Google Play Games' native platform configuration, named by the SDK's IClientImpl (src/GooglePlayGames).
namespace GooglePlayGames.Native.PInvoke
{
	public class PlatformConfiguration
	{
	}
}
