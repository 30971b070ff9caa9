// Stand-in for Google Play services' player-stats result, named by the SDK's Stats (src/Com/Google/Android/Gms).
namespace Com.Google.Android.Gms.Games.Stats
{
	public class Stats_LoadPlayerStatsResultObject
	{
	}
}
