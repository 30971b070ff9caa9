/// <summary>
/// Whether another app's audio (a music player) is playing, in which case the game keeps its own
/// music silent. Android reports no other app's playback to the game, so Active stays false.
/// </summary>
public static class ExternalAudioHandler
{
	private static bool s_listenerRegistered;

	public static bool Active
	{
		get { return s_listenerRegistered && s_externalAudioPlaying; }
	}

	private static bool s_externalAudioPlaying = false;

	/// <summary>
	/// Starts listening for other apps' audio; the music calls this when it wakes.
	/// </summary>
	public static void RegisterUnityExternalAudioCallbackListener()
	{
		s_listenerRegistered = true;
	}
}
