// Stands in for the Unity engine: UnityEngine.Time, in fixed 1/30 s frames (real time advances by the same step).
namespace UnityEngine
{
	/// <summary>
	/// Frame time. Every frame lasts 1/30 s: scaled time advances by 1/30 × timeScale, unscaled and real time by 1/30,
	/// so that a run is the same every time.
	/// </summary>
	public class Time
	{
		internal const float k_frame = 1f / 30f;

		internal static double s_time;
		internal static double s_unscaledTime;
		internal static double s_levelLoadTime;
		static float s_deltaTime = k_frame;
		static float s_timeScale = 1f;
		static float s_fixedDeltaTime = 0.02f;
		static int s_frameCount;

		public static float deltaTime { get { return s_deltaTime; } }
		public static float unscaledDeltaTime { get { return k_frame; } }
		public static float time { get { return (float)s_time; } }
		public static float unscaledTime { get { return (float)s_unscaledTime; } }
		public static float realtimeSinceStartup { get { return (float)s_unscaledTime; } }
		public static float timeSinceLevelLoad { get { return (float)(s_time - s_levelLoadTime); } }
		public static int frameCount { get { return s_frameCount; } }

		public static float timeScale
		{
			get { return s_timeScale; }
			set { s_timeScale = value < 0f ? 0f : value; }
		}

		public static float fixedDeltaTime
		{
			get { return s_fixedDeltaTime; }
			set { s_fixedDeltaTime = value; }
		}

		/// <summary>Starts a frame: its deltaTime follows the timeScale of this moment.</summary>
		internal static void BeginFrame()
		{
			s_deltaTime = k_frame * s_timeScale;
		}

		/// <summary>Ends a frame.</summary>
		internal static void Advance()
		{
			s_time += s_deltaTime;
			s_unscaledTime += k_frame;
			s_frameCount++;
		}

		internal static void Reset()
		{
			s_time = 0;
			s_unscaledTime = 0;
			s_levelLoadTime = 0;
			s_timeScale = 1f;
			s_deltaTime = k_frame;
			s_fixedDeltaTime = 0.02f;
			s_frameCount = 0;
		}
	}
}
