// Stand-in for Google Play services' Status, named by the SDK's Result (src/Com/Google/Android/Gms).
namespace Com.Google.Android.Gms.Common.Api
{
	public class Status
	{
	}
}
