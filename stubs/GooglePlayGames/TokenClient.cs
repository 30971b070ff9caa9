// Stand-in for Google Play Games' Android token client, named by the SDK's IClientImpl (src/GooglePlayGames).
namespace GooglePlayGames.Android
{
	public interface TokenClient
	{
	}
}
