// Stand-in for Google Play services' GoogleApiClient, named by the SDK's Stats (src/Com/Google/Android/Gms).
namespace Com.Google.Android.Gms.Common.Api
{
	public class GoogleApiClient
	{
	}
}
