/// <summary>
/// Whether another app's audio (a music player) is playing, in which case the game keeps its own
/// music silent. Android reports no other app's playback to the game, so Active stays false.
/// </summary>
public static class ExternalAudioHandler
{
	public static bool Active
	{
		get { return false; }
	}

	/// <summary>
	/// Starts listening for other apps' audio; the music calls this when it wakes. There is nothing
	/// to listen to on Android.
	/// </summary>
	public static void RegisterUnityExternalAudioCallbackListener()
	{
	}
}
