// Stands in for the Unity engine: UnityEngine.Debug, logging to standard output.
using System;

namespace UnityEngine
{
	/// <summary>Writes each message to standard output and raises Application.logMessageReceived. Drawing does nothing.</summary>
	public class Debug
	{
		[ThreadStatic] static bool s_inCallback;

		public static void Log(object message) { Write(LogType.Log, message, null); }
		public static void LogWarning(object message) { Write(LogType.Warning, message, null); }
		public static void LogError(object message) { Write(LogType.Error, message, null); }
		public static void LogException(Exception exception) { Write(LogType.Exception, exception.GetType().Name + ": " + exception.Message, exception.StackTrace); }

		/// <summary>
		/// The condition is checked on every call here, whereas Unity marks Debug.Assert as
		/// conditional on UNITY_ASSERTIONS, so builds without that symbol drop the call.
		/// </summary>
		public static void Assert(bool condition)
		{
			if (!condition)
			{
				Write(LogType.Assert, "Assertion failed", null);
			}
		}

		public static void DrawLine(Vector3 start, Vector3 end) { }
		public static void DrawLine(Vector3 start, Vector3 end, Color color) { }
		public static void DrawRay(Vector3 start, Vector3 dir, Color color, float duration) { }

		static void Write(LogType type, object message, string stackTrace)
		{
			string text = message != null ? message.ToString() : "Null";
			string prefix = type == LogType.Log ? "" : type + ": ";
			Console.Out.WriteLine(prefix + text);
			if (stackTrace != null)
			{
				Console.Out.WriteLine(stackTrace);
			}
			if (s_inCallback)
			{
				return;
			}
			s_inCallback = true;
			try
			{
				Application.RaiseLogMessage(text, stackTrace ?? "", type);
			}
			finally
			{
				s_inCallback = false;
			}
		}
	}
}
