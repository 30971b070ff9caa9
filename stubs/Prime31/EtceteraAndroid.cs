// Stand-in for Prime31's Etcetera plug-in: Android device calls (immersive mode, local notifications, the store's review page, the photo gallery and share sheet), which do nothing here.
namespace Prime31
{
	public static class EtceteraAndroid
	{
		public static void enableImmersiveMode(bool shouldEnable)
		{
		}

		public static void scheduleNotification(AndroidNotificationConfiguration config)
		{
		}

		public static void cancelNotification(int notificationId)
		{
		}

		public static void openReviewPageInPlayStore(bool useBuiltInDialog)
		{
		}

		/// <summary>
		/// There is no gallery to save to, so nothing is saved.
		/// </summary>
		public static bool saveImageToGallery(string pathToPhoto, string title)
		{
			return false;
		}

		public static void shareImageWithNativeShareIntent(string pathToImage, string chooserText)
		{
		}
	}
}
