// Stand-in for Google Play Games' client configuration, named by the SDK's IClientImpl (src/GooglePlayGames).
namespace GooglePlayGames.BasicApi
{
	public struct PlayGamesClientConfiguration
	{
	}
}
