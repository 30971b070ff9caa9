using UnityEngine;

/// <summary>
/// Time that ignores Time.timeScale, for UI and effects that keep running while the game is paused.
/// </summary>
public static class RealTime
{
	/// <summary>
	/// Seconds since the last frame, unaffected by pausing or slow motion.
	/// </summary>
	public static float deltaTime
	{
		get { return Time.unscaledDeltaTime; }
	}

	/// <summary>
	/// Seconds since the application started.
	/// </summary>
	public static float time
	{
		get { return Time.realtimeSinceStartup; }
	}
}
