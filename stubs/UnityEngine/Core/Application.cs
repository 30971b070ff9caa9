// Stands in for the Unity engine: UnityEngine.Application, as on an offline Android device.
using System;
using System.IO;

namespace UnityEngine
{
	/// <summary>
	/// The app's environment: an Android player with no internet connection, in English.
	/// persistentDataPath is a folder under the user's home unless a test sets another with SetPersistentDataPath.
	/// </summary>
	public class Application
	{
		public delegate void LogCallback(string condition, string stackTrace, LogType type);

		static string s_persistentDataPath;
		internal static bool s_quitRequested;

		public static event LogCallback logMessageReceived;

		public static string persistentDataPath
		{
			get
			{
				if (s_persistentDataPath == null)
				{
					s_persistentDataPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".unity-standin", "persistent");
				}
				Directory.CreateDirectory(s_persistentDataPath);
				return s_persistentDataPath;
			}
		}

		/// <summary>Points persistentDataPath (where saves and PlayerPrefs go) at another folder, e.g. a test's own; PlayerPrefs are read again from there.</summary>
		public static void SetPersistentDataPath(string path)
		{
			s_persistentDataPath = path;
			PlayerPrefs.Reset();
		}

		public static RuntimePlatform platform { get { return RuntimePlatform.Android; } }
		public static bool isPlaying { get { return true; } }
		public static NetworkReachability internetReachability { get { return NetworkReachability.NotReachable; } }
		public static SystemLanguage systemLanguage { get { return SystemLanguage.English; } }
		public static int targetFrameRate { get; set; } = -1;

		/// <summary>Opening a page needs a browser and a connection: does nothing here.</summary>
		public static void OpenURL(string url)
		{
		}

		/// <summary>Asks the player to quit: the loop sends OnApplicationQuit at the end of the frame and EngineLoop.QuitRequested turns true.</summary>
		public static void Quit()
		{
			s_quitRequested = true;
		}

		internal static void RaiseLogMessage(string condition, string stackTrace, LogType type)
		{
			LogCallback handler = logMessageReceived;
			if (handler == null)
			{
				return;
			}
			try
			{
				handler(condition, stackTrace, type);
			}
			catch (Exception e)
			{
				Console.Out.WriteLine("Exception in a log handler: " + e);
			}
		}

		internal static void Reset()
		{
			s_quitRequested = false;
			logMessageReceived = null;
			targetFrameRate = -1;
		}
	}
}
