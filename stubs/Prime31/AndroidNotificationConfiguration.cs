// Stand-in for Prime31's Android local notification, as the game hands it to EtceteraAndroid.scheduleNotification (which shows nothing, so it keeps nothing).
namespace Prime31
{
	public class AndroidNotificationConfiguration
	{
		public int requestCode;

		public AndroidNotificationConfiguration(long secondsFromNow, string title, string subtitle, string tickerText)
		{
		}
	}
}
