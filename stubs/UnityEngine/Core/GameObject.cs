// Stands in for the Unity engine: UnityEngine.GameObject, a node of the scene tree.
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
	/// <summary>
	/// A node of the scene tree: a name, tag, layer, active flag, a Transform and a list of components.
	/// </summary>
	public sealed class GameObject : Object
	{
		internal Transform m_transform;
		internal readonly List<Component> m_components = new List<Component>();
		internal bool m_activeSelf = true;
		internal string m_tag = "Untagged";
		internal SceneData m_scene;

		public GameObject() : this("New Game Object") { }

		public GameObject(string name)
		{
			this.name = name;
			m_transform = new Transform();
			m_transform.m_gameObject = this;
			m_components.Add(m_transform);
			m_scene = SceneManager.SceneForNewObjects;
			EngineLoop.s_gameObjects.Add(this);
		}

		public GameObject(string name, params Type[] components) : this(name)
		{
			foreach (Type t in components)
			{
				AddComponent(t);
			}
		}

		public Transform transform { get { return m_transform; } }
		public GameObject gameObject { get { return this; } }
		public bool activeSelf { get { return m_activeSelf; } }

		public bool activeInHierarchy
		{
			get
			{
				for (Transform t = m_transform; t != null; t = t.m_parent)
				{
					if (!t.m_gameObject.m_activeSelf)
					{
						return false;
					}
				}
				return !m_destroyed;
			}
		}

		/// <summary>
		/// Any int is stored here, while Unity accepts only layers 0 to 31 and logs an error for a
		/// value outside that range.
		/// </summary>
		public int layer { get; set; }

		public string tag
		{
			get { return m_tag; }
			// Any string is stored here, while Unity refuses a tag that is not defined in the
			// project's tag list and reports an error.
			set { m_tag = value; }
		}

		/// <summary>The scene of this object's root.</summary>
		public Scene scene { get { return new Scene(m_transform.root.m_gameObject.m_scene); } }

		public void SetActive(bool value)
		{
			if (m_activeSelf == value || m_destroyed)
			{
				return;
			}
			bool was = activeInHierarchy;
			m_activeSelf = value;
			if (was != activeInHierarchy)
			{
				Lifecycle.OnHierarchyActiveChanged(this, !was);
			}
		}

		public bool CompareTag(string tag) { return m_tag == tag; }

		// -------------------------------------------------------------------------------------------------
		// AddComponent

		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

		/// <summary>Adds the component (and first each [RequireComponent] type it lacks); Awake/OnEnable run at once if active.</summary>
		public Component AddComponent(Type componentType)
		{
			if (m_destroyed || componentType == null)
			{
				return null;
			}
			if (typeof(Transform).IsAssignableFrom(componentType))
			{
				if (componentType == typeof(RectTransform) && !(m_transform is RectTransform))
				{
					m_transform.ReplaceWith(new RectTransform());
				}
				return m_transform;
			}
			if (componentType.IsAbstract || !typeof(Component).IsAssignableFrom(componentType) || componentType.ContainsGenericParameters)
			{
				Debug.LogError("AddComponent asking for invalid type '" + componentType.Name + "'");
				return null;
			}
			foreach (RequireComponent req in componentType.GetCustomAttributes(typeof(RequireComponent), true))
			{
				AddRequired(req.m_Type0);
			}
			Component c = (Component)RuntimeHelpers.GetUninitializedObject(componentType);
			c.m_gameObject = this;
			ConstructorInfo ctor = componentType.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
			try
			{
				if (ctor != null)
				{
					ctor.Invoke(c, null);
				}
			}
			catch (TargetInvocationException e)
			{
				Debug.LogException(e.InnerException ?? e);
			}
			m_components.Add(c);
			MonoBehaviour mb = c as MonoBehaviour;
			if (mb != null)
			{
				Lifecycle.OnAdded(mb);
			}
			return c;
		}

		void AddRequired(Type t)
		{
			if (t != null && !t.IsAbstract && !t.IsInterface && GetComponent(t) == null)
			{
				AddComponent(t);
			}
		}

		// -------------------------------------------------------------------------------------------------
		// GetComponent*

		public Component GetComponent(Type type)
		{
			List<Component> found = Collect(type, false, false, true);
			return found.Count > 0 ? found[0] : null;
		}

		public T GetComponent<T>() { return First<T>(Collect(typeof(T), false, false, true)); }
		public T[] GetComponents<T>() { return All<T>(Collect(typeof(T), false, false, true)); }
		public T GetComponentInChildren<T>() { return First<T>(Collect(typeof(T), true, false, false)); }
		public T[] GetComponentsInChildren<T>() { return GetComponentsInChildren<T>(false); }
		public T[] GetComponentsInChildren<T>(bool includeInactive) { return All<T>(Collect(typeof(T), true, false, includeInactive)); }
		/// <summary>
		/// Searches inactive objects in the parent chain too, while Unity's GetComponentInParent
		/// without includeInactive skips components on inactive objects.
		/// </summary>
		public T GetComponentInParent<T>() { return First<T>(Collect(typeof(T), false, true, true)); }
		public T[] GetComponentsInParent<T>() { return All<T>(Collect(typeof(T), false, true, false)); }

		static T First<T>(List<Component> found) { return found.Count > 0 ? (T)(object)found[0] : default(T); }
		static T[] All<T>(List<Component> found) { return found.ConvertAll(c => (T)(object)c).ToArray(); }

		/// <summary>Components of the type on this object, and on its children (depth first) or its parents.</summary>
		List<Component> Collect(Type type, bool children, bool parents, bool includeInactive)
		{
			List<Component> found = new List<Component>();
			if (children)
			{
				CollectInChildren(m_transform, type, includeInactive, found);
				return found;
			}
			for (Transform t = m_transform; t != null; t = parents ? t.m_parent : null)
			{
				if (includeInactive || t.m_gameObject.activeInHierarchy)
				{
					foreach (Component c in t.m_gameObject.m_components)
					{
						if (type.IsInstanceOfType(c))
						{
							found.Add(c);
						}
					}
				}
			}
			return found;
		}

		static void CollectInChildren(Transform t, Type type, bool includeInactive, List<Component> found)
		{
			if (!includeInactive && !t.m_gameObject.activeInHierarchy)
			{
				return;
			}
			foreach (Component c in t.m_gameObject.m_components)
			{
				if (type.IsInstanceOfType(c))
				{
					found.Add(c);
				}
			}
			foreach (Transform child in t.m_children)
			{
				CollectInChildren(child, type, includeInactive, found);
			}
		}

		// -------------------------------------------------------------------------------------------------
		// Messages

		public void SendMessage(string methodName, object value) { SendMessage(methodName, value, SendMessageOptions.RequireReceiver); }

		/// <summary>Calls the named method on every MonoBehaviour of this object.</summary>
		public void SendMessage(string methodName, object value, SendMessageOptions options)
		{
			if (!Lifecycle.SendMessage(this, methodName, value) && options == SendMessageOptions.RequireReceiver)
			{
				Debug.LogError("SendMessage " + methodName + " has no receiver!");
			}
		}

		// -------------------------------------------------------------------------------------------------
		// Find (active objects only)

		/// <summary>The first active object with this name; a name with '/' is a path from a root object.</summary>
		public static GameObject Find(string name)
		{
			if (name == null)
			{
				return null;
			}
			string rootPath = name.TrimStart('/');
			int slash = rootPath.IndexOf('/');
			foreach (GameObject go in EngineLoop.s_gameObjects)
			{
				if (go.m_destroyed || !go.activeInHierarchy)
				{
					continue;
				}
				if (slash < 0)
				{
					if (go.name == rootPath && (!name.StartsWith("/") || go.m_transform.m_parent == null))
					{
						return go;
					}
				}
				else if (go.m_transform.m_parent == null && go.name == rootPath.Substring(0, slash))
				{
					Transform t = go.m_transform.Find(rootPath.Substring(slash + 1));
					if (t != null && t.m_gameObject.activeInHierarchy)
					{
						return t.m_gameObject;
					}
				}
			}
			return null;
		}

		public static GameObject FindGameObjectWithTag(string tag)
		{
			// An undefined tag gives null in this stub, unlike Unity, which throws a
			// UnityException for a tag missing from the tag list.
			return EngineLoop.s_gameObjects.Find(go => !go.m_destroyed && go.m_tag == tag && go.activeInHierarchy);
		}
	}
}
