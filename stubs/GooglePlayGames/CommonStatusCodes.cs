// Stand-in for Google Play Games' status codes, named by the SDK's IClientImpl (src/GooglePlayGames).
namespace GooglePlayGames.BasicApi
{
	public enum CommonStatusCodes
	{
	}
}
