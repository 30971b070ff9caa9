// Stand-in for Google Play services' PendingResult, named by the SDK's Stats (src/Com/Google/Android/Gms).
namespace Com.Google.Android.Gms.Common.Api
{
	public class PendingResult<R>
	{
	}
}
