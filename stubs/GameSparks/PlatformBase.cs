// Stand-in for the GameSparks SDK's platform layer: the device's OS as the SDK reports it, and the key under which it keeps the player's auth token.
namespace GameSparks.Platforms
{
	public class PlatformBase
	{
		public const string PLAYER_PREF_AUTHTOKEN_KEY = "gamesparks.authtoken";

		/// <summary>
		/// The build targets Android.
		/// </summary>
		public string DeviceOS
		{
			get { return "ANDROID"; }
		}
	}
}
