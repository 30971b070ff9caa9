// Stands in for the Unity engine: UnityEngine.SceneManagement.SceneManager, loading scenes built by registered code.
using System;
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine.SceneManagement
{
	/// <summary>
	/// Loads scenes by name. Scene files are not here: the start program registers, for each scene name, code that
	/// builds the scene's root objects (<see cref="RegisterScene(string, Action)"/>). LoadScene takes effect at the end
	/// of the current frame; LoadSceneAsync after one frame at 0.9 and, once allowSceneActivation is true, the next.
	/// Single destroys every object not kept by DontDestroyOnLoad; Additive keeps them.
	/// </summary>
	public class SceneManager
	{
		sealed class PendingLoad
		{
			public string Name;
			public LoadSceneMode Mode;
			public AsyncOperation Operation;
			public bool IsAsync;
			public bool Unload;
			public bool Prepared;
		}

		static readonly Dictionary<string, Action> s_builders = new Dictionary<string, Action>();
		static readonly List<PendingLoad> s_pending = new List<PendingLoad>();
		static readonly List<SceneData> s_loaded = new List<SceneData>();
		static SceneData s_active;
		static SceneData s_building;
		static SceneData s_dontDestroyOnLoad = new SceneData("DontDestroyOnLoad");

		/// <summary>Fired after a scene's objects have had Awake and OnEnable.</summary>
		public static event UnityAction<Scene, LoadSceneMode> sceneLoaded;

		internal static SceneData DontDestroyOnLoadScene { get { return s_dontDestroyOnLoad; } }

		/// <summary>The scene a new root object joins: the one being built, else the active one.</summary>
		internal static SceneData SceneForNewObjects { get { return s_building ?? s_active; } }

		/// <summary>
		/// Registers the code that builds a scene. <paramref name="build"/> creates the scene's objects with
		/// <c>new GameObject(..)</c> and AddComponent (and may set their fields). While it runs, Awake/OnEnable are held
		/// back; when it returns, each unassigned serialized field of the new components gets a blank placeholder (a
		/// child GameObject, a child with the component, a default [Serializable] instance, an empty array or list, ""),
		/// then Awake and OnEnable run for every new active component in creation order, and Start before its first
		/// Update. Registering a name again replaces its builder.
		/// </summary>
		public static void RegisterScene(string name, Action build)
		{
			s_builders[name] = build;
		}

		/// <summary>Registers a scene of one root GameObject per type, named after the type, with that component.</summary>
		public static void RegisterScene(string name, params Type[] rootComponents)
		{
			RegisterScene(name, () =>
			{
				foreach (Type t in rootComponents)
				{
					new GameObject(t.Name).AddComponent(t);
				}
			});
		}

		public static Scene GetActiveScene() { return new Scene(s_active); }

		public static void LoadScene(string sceneName) { LoadScene(sceneName, LoadSceneMode.Single); }

		public static void LoadScene(string sceneName, LoadSceneMode mode)
		{
			s_pending.Add(new PendingLoad { Name = sceneName, Mode = mode, Operation = new AsyncOperation() });
		}

		public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode)
		{
			PendingLoad load = new PendingLoad { Name = sceneName, Mode = mode, Operation = new AsyncOperation(), IsAsync = true };
			s_pending.Add(load);
			return load.Operation;
		}

		/// <summary>Destroys the objects of the loaded scene of this name, at the start of the next frame.</summary>
		public static AsyncOperation UnloadSceneAsync(string sceneName)
		{
			PendingLoad unload = new PendingLoad { Name = sceneName, Operation = new AsyncOperation(), IsAsync = true, Unload = true, Prepared = true };
			s_pending.Add(unload);
			return unload.Operation;
		}

		/// <summary>Carries out the loads and unloads that are due (at the start of a frame, or at its end).</summary>
		internal static void ProcessPendingLoads(bool frameStart)
		{
			int count = s_pending.Count;
			for (int i = 0; i < count && i < s_pending.Count;)
			{
				PendingLoad load = s_pending[i];
				if (load.IsAsync)
				{
					if (!frameStart)
					{
						i++;
						continue;
					}
					if (!load.Prepared)
					{
						load.Prepared = true;
						load.Operation.m_progress = 0.9f;
						i++;
						continue;
					}
					if (!load.Operation.allowSceneActivation)
					{
						i++;
						continue;
					}
				}
				s_pending.RemoveAt(i);
				count--;
				if (load.Unload)
				{
					Unload(load.Name);
				}
				else
				{
					Load(load.Name, load.Mode);
				}
				load.Operation.Complete();
			}
		}

		static void Load(string name, LoadSceneMode mode)
		{
			if (mode == LoadSceneMode.Single)
			{
				foreach (GameObject go in EngineLoop.s_gameObjects.ToArray())
				{
					if (!go.m_destroyed && go.m_transform.m_parent == null && go.m_scene != s_dontDestroyOnLoad)
					{
						Lifecycle.DestroyNow(go);
					}
				}
				s_loaded.Clear();
				s_active = null;
				Time.s_levelLoadTime = Time.s_time;
			}
			SceneData scene = new SceneData(name);
			s_loaded.Add(scene);
			if (s_active == null)
			{
				s_active = scene;
			}
			Action build;
			if (!s_builders.TryGetValue(name, out build))
			{
				Debug.LogError("Scene '" + name + "' couldn't be loaded because it has not been registered (SceneManager.RegisterScene); an empty scene is loaded.");
			}
			s_building = scene;
			Lifecycle.BeginHold();
			int firstNew = Lifecycle.s_held.Count;
			try
			{
				if (build != null)
				{
					build();
				}
				SceneFieldFiller.Fill(Lifecycle.s_held, firstNew);
			}
			catch (Exception e)
			{
				Debug.LogException(e);
			}
			finally
			{
				s_building = null;
				Lifecycle.EndHold();
			}
			if (sceneLoaded != null)
			{
				try
				{
					sceneLoaded(new Scene(scene), mode);
				}
				catch (Exception e)
				{
					Debug.LogException(e);
				}
			}
		}

		static void Unload(string name)
		{
			SceneData scene = s_loaded.FindLast(s => s.m_name == name);
			if (scene == null)
			{
				Debug.LogError("Scene to unload is invalid: " + name);
				return;
			}
			foreach (GameObject go in EngineLoop.s_gameObjects.ToArray())
			{
				if (!go.m_destroyed && go.m_transform.m_parent == null && go.m_scene == scene)
				{
					Lifecycle.DestroyNow(go);
				}
			}
			s_loaded.Remove(scene);
			if (s_active == scene)
			{
				s_active = s_loaded.Count > 0 ? s_loaded[0] : null;
			}
		}

		internal static void Reset()
		{
			s_builders.Clear();
			s_pending.Clear();
			s_loaded.Clear();
			s_active = null;
			s_building = null;
			s_dontDestroyOnLoad = new SceneData("DontDestroyOnLoad");
			sceneLoaded = null;
		}
	}
}
