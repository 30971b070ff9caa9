// Stands in for the Unity engine: the player loop that the start program (host/) and the tests drive.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
	/// <summary>
	/// The player loop. The start program (and each test) registers its scenes with
	/// <see cref="SceneManager.RegisterScene(string, Action)"/>, calls <see cref="LoadFirstScene"/>, then
	/// <see cref="Step"/> or <see cref="Run"/>. One frame (<see cref="Step"/>) does, in order: pending scene loads,
	/// Start for components that have not started, FixedUpdate (once), Update, coroutines, LateUpdate,
	/// end-of-frame coroutines, pending Destroys, scene loads asked for in this frame, OnApplicationQuit after
	/// Application.Quit; then Time advances by 1/30 s × timeScale.
	/// </summary>
	public static class EngineLoop
	{
		internal static readonly List<GameObject> s_gameObjects = new List<GameObject>();
		internal static readonly List<MonoBehaviour> s_behaviours = new List<MonoBehaviour>();
		internal static readonly List<Coroutine> s_coroutines = new List<Coroutine>();
		static readonly List<Object> s_destroys = new List<Object>();
		internal static bool s_inFrame;
		internal static bool s_inEndOfFrame;
		internal static bool s_compactNeeded;
		static bool s_quitSent;

		/// <summary>True once the game has called Application.Quit (OnApplicationQuit has then been sent at the end of that frame).</summary>
		public static bool QuitRequested { get { return Application.s_quitRequested; } }

		/// <summary>Loads a registered scene (LoadSceneMode.Single) at once: its objects are built, filled and woken before this returns.</summary>
		public static void LoadFirstScene(string name)
		{
			SceneManager.LoadScene(name, LoadSceneMode.Single);
			SceneManager.ProcessPendingLoads(true);
		}

		/// <summary>Runs one frame (see the class summary).</summary>
		public static void Step()
		{
			s_inFrame = true;
			Time.BeginFrame();
			try
			{
				SceneManager.ProcessPendingLoads(true);
				RunStarts();
				RunMessage(m => m.FixedUpdate);
				RunMessage(m => m.Update);
				RunCoroutines(false);
				RunMessage(m => m.LateUpdate);
				s_inEndOfFrame = true;
				RunCoroutines(true);
				s_inEndOfFrame = false;
				RunDestroys();
				SceneManager.ProcessPendingLoads(false);
				if (Application.s_quitRequested && !s_quitSent)
				{
					s_quitSent = true;
					SendToWoken(m => m.OnApplicationQuit);
				}
				Compact();
			}
			finally
			{
				s_inFrame = false;
				s_inEndOfFrame = false;
				Time.Advance();
			}
		}

		/// <summary>
		/// The app going to the background (true) or coming back (false), as the device reports it between frames:
		/// OnApplicationPause(paused) to every component that has woken.
		/// </summary>
		public static void SendApplicationPause(bool paused)
		{
			SendToWoken(m => m.OnApplicationPause, paused);
		}

		/// <summary>Runs this many frames.</summary>
		public static void Run(int frames)
		{
			for (int i = 0; i < frames; i++)
			{
				Step();
			}
		}

		/// <summary>Runs frames until the condition holds (checked before each frame) or maxFrames have run; returns the condition.</summary>
		public static bool RunUntil(Func<bool> condition, int maxFrames)
		{
			for (int i = 0; i < maxFrames && !condition(); i++)
			{
				Step();
			}
			return condition();
		}

		/// <summary>
		/// Destroys every object (OnDisable/OnDestroy run), forgets the registered scenes, pending loads, destroys
		/// and coroutines, resets Time, the quit flag, the engine's events (logMessageReceived, sceneLoaded) and
		/// the PlayerPrefs and Resources caches, so that a test starts clean. The persistentDataPath override stays.
		/// </summary>
		public static void Reset()
		{
			s_inFrame = false;
			s_inEndOfFrame = false;
			s_destroys.Clear();
			foreach (GameObject go in s_gameObjects.ToArray())
			{
				if (!go.m_destroyed && go.m_transform.m_parent == null)
				{
					Lifecycle.DestroyNow(go);
				}
			}
			s_gameObjects.Clear();
			s_behaviours.Clear();
			s_coroutines.Clear();
			s_destroys.Clear();
			Lifecycle.s_held.Clear();
			Lifecycle.s_holdDepth = 0;
			s_quitSent = false;
			SceneManager.Reset();
			Time.Reset();
			Application.Reset();
			PlayerPrefs.Reset();
			Resources.Reset();
		}

		// -------------------------------------------------------------------------------------------------
		// Phases

		static void RunStarts()
		{
			for (int pass = 0; pass < 16; pass++)
			{
				bool any = false;
				foreach (MonoBehaviour mb in s_behaviours.ToArray())
				{
					if (mb.m_live && !mb.m_started && !mb.m_destroyed)
					{
						any = true;
						mb.m_started = true;
						Lifecycle.Call(mb, Lifecycle.Get(mb.GetType()).Start);
					}
				}
				if (!any)
				{
					return;
				}
			}
		}

		static void RunMessage(Func<Lifecycle.Messages, MethodInfo> select)
		{
			foreach (MonoBehaviour mb in s_behaviours.ToArray())
			{
				if (mb.m_live && mb.m_started && !mb.m_destroyed)
				{
					MethodInfo method = select(Lifecycle.Get(mb.GetType()));
					if (method != null)
					{
						Lifecycle.Call(mb, method);
					}
				}
			}
		}

		static void SendToWoken(Func<Lifecycle.Messages, MethodInfo> select, params object[] args)
		{
			foreach (MonoBehaviour mb in s_behaviours.ToArray())
			{
				if (!mb.m_destroyed && mb.m_awoken)
				{
					Lifecycle.Call(mb, select(Lifecycle.Get(mb.GetType())), args);
				}
			}
		}

		static void RunCoroutines(bool endOfFrame)
		{
			foreach (Coroutine c in s_coroutines.ToArray())
			{
				if (c.IsReady(endOfFrame))
				{
					c.Advance();
				}
			}
		}

		static void RunDestroys()
		{
			for (int pass = 0; pass < 16; pass++)
			{
				if (s_destroys.Count == 0)
				{
					return;
				}
				Object[] due = s_destroys.ToArray();
				s_destroys.Clear();
				foreach (Object target in due)
				{
					Lifecycle.DestroyNow(target);
				}
			}
		}

		static void Compact()
		{
			if (!s_compactNeeded)
			{
				return;
			}
			s_compactNeeded = false;
			s_gameObjects.RemoveAll(go => go.m_destroyed);
			s_behaviours.RemoveAll(mb => mb.m_destroyed);
		}

		// -------------------------------------------------------------------------------------------------
		// Destroy queue

		internal static void QueueDestroy(Object target)
		{
			s_destroys.Add(target);
		}
	}
}
