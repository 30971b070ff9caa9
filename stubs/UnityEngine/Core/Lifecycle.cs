// Stands in for the Unity engine: calls the MonoBehaviour messages by reflection, and follows active state.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	/// <summary>
	/// The messages of a MonoBehaviour (found by name, public or private, cached per type), and the rules that decide
	/// when they run: Awake once when first active, OnEnable/OnDisable as the component becomes live or not,
	/// OnDestroy for components that woke. While a scene or a copy is being built the calls are held back.
	/// </summary>
	internal static class Lifecycle
	{
		/// <summary>
		/// Only these ten messages are looked up, so this stub never calls the others that Unity
		/// sends, such as OnGUI, OnValidate or the collision and trigger messages.
		/// </summary>
		internal sealed class Messages
		{
			public MethodInfo Awake;
			public MethodInfo OnEnable;
			public MethodInfo Start;
			public MethodInfo FixedUpdate;
			public MethodInfo Update;
			public MethodInfo LateUpdate;
			public MethodInfo OnDisable;
			public MethodInfo OnDestroy;
			public MethodInfo OnApplicationQuit;
			public MethodInfo OnApplicationPause;
		}

		const BindingFlags k_declared = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

		static readonly Dictionary<Type, Messages> s_messages = new Dictionary<Type, Messages>();
		static readonly Dictionary<string, MethodInfo[]> s_namedMethods = new Dictionary<string, MethodInfo[]>();
		internal static int s_holdDepth;
		internal static readonly List<MonoBehaviour> s_held = new List<MonoBehaviour>();

		internal static Messages Get(Type type)
		{
			Messages m;
			if (!s_messages.TryGetValue(type, out m))
			{
				m = new Messages();
				m.Awake = FindMethod(type, "Awake", 0);
				m.OnEnable = FindMethod(type, "OnEnable", 0);
				m.Start = FindMethod(type, "Start", 0);
				m.FixedUpdate = FindMethod(type, "FixedUpdate", 0);
				m.Update = FindMethod(type, "Update", 0);
				m.LateUpdate = FindMethod(type, "LateUpdate", 0);
				m.OnDisable = FindMethod(type, "OnDisable", 0);
				m.OnDestroy = FindMethod(type, "OnDestroy", 0);
				m.OnApplicationQuit = FindMethod(type, "OnApplicationQuit", 0);
				m.OnApplicationPause = FindMethod(type, "OnApplicationPause", 1);
				s_messages[type] = m;
			}
			return m;
		}

		/// <summary>The most derived instance method of this name and parameter count, below the engine's own base classes.</summary>
		internal static MethodInfo FindMethod(Type type, string name, int parameterCount)
		{
			for (Type t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(ScriptableObject) && t != typeof(Object); t = t.BaseType)
			{
				foreach (MethodInfo m in t.GetMethods(k_declared))
				{
					if (m.Name == name && m.GetParameters().Length == parameterCount && !m.ContainsGenericParameters)
					{
						return m;
					}
				}
			}
			return null;
		}

		/// <summary>Calls a message; an exception is logged and the loop goes on. A message that returns IEnumerator runs as a coroutine.</summary>
		internal static void Call(Object target, MethodInfo method, params object[] args)
		{
			if (method == null)
			{
				return;
			}
			try
			{
				// Here any message whose method returns IEnumerator is started as a coroutine;
				// Unity runs only some messages, such as Start, as coroutines, and not Update.
				object result = method.Invoke(target, args != null && args.Length > 0 ? args : null);
				IEnumerator routine = result as IEnumerator;
				MonoBehaviour mb = target as MonoBehaviour;
				if (routine != null && mb != null)
				{
					mb.StartCoroutine(routine);
				}
			}
			catch (TargetInvocationException e)
			{
				Debug.LogException(e.InnerException ?? e);
			}
		}

		// -------------------------------------------------------------------------------------------------
		// Live state

		internal static void OnAdded(MonoBehaviour mb)
		{
			EngineLoop.s_behaviours.Add(mb);
			if (s_holdDepth > 0)
			{
				mb.m_held = true;
				s_held.Add(mb);
				return;
			}
			EnsureLive(mb);
		}

		/// <summary>Awake (once) and OnEnable, if the component's object is active and the component enabled.</summary>
		internal static void EnsureLive(MonoBehaviour mb)
		{
			if (mb.m_held || mb.m_destroyed || mb.m_gameObject == null || !mb.m_gameObject.activeInHierarchy)
			{
				return;
			}
			if (!mb.m_awoken)
			{
				mb.m_awoken = true;
				Call(mb, Get(mb.GetType()).Awake);
			}
			if (mb.m_destroyed || !mb.m_enabled || mb.m_live || !mb.m_gameObject.activeInHierarchy)
			{
				return;
			}
			mb.m_live = true;
			Call(mb, Get(mb.GetType()).OnEnable);
		}

		/// <summary>OnDisable if live; on deactivation (or destruction) its coroutines stop too.</summary>
		internal static void EnsureNotLive(MonoBehaviour mb, bool deactivated)
		{
			if (mb.m_live)
			{
				mb.m_live = false;
				Call(mb, Get(mb.GetType()).OnDisable);
			}
			if (deactivated)
			{
				mb.StopAllCoroutines();
			}
		}

		internal static void OnHierarchyActiveChanged(GameObject go, bool active)
		{
			foreach (Component c in go.m_components.ToArray())
			{
				MonoBehaviour mb = c as MonoBehaviour;
				if (mb == null)
				{
					continue;
				}
				if (active)
				{
					EnsureLive(mb);
				}
				else
				{
					EnsureNotLive(mb, true);
				}
			}
			foreach (Transform child in go.m_transform.m_children.ToArray())
			{
				if (child.m_gameObject.m_activeSelf)
				{
					OnHierarchyActiveChanged(child.m_gameObject, active);
				}
			}
		}

		// -------------------------------------------------------------------------------------------------
		// Held calls (scene build, Instantiate)

		internal static void BeginHold()
		{
			s_holdDepth++;
		}

		/// <summary>Ends a hold; at the outermost end, the held components get Awake/OnEnable in creation order.</summary>
		internal static void EndHold()
		{
			s_holdDepth--;
			if (s_holdDepth > 0)
			{
				return;
			}
			MonoBehaviour[] released = s_held.ToArray();
			s_held.Clear();
			foreach (MonoBehaviour mb in released)
			{
				mb.m_held = false;
			}
			foreach (MonoBehaviour mb in released)
			{
				EnsureLive(mb);
			}
		}

		// -------------------------------------------------------------------------------------------------
		// Destroy

		internal static void DestroyNow(Object obj)
		{
			if (Object.IsNull(obj))
			{
				return;
			}
			GameObject go = obj as GameObject;
			if (go != null)
			{
				if (go.activeInHierarchy)
				{
					OnHierarchyActiveChanged(go, false);
				}
				CallOnDestroy(go);
				Transform parent = go.m_transform.m_parent;
				if (parent != null)
				{
					parent.m_children.Remove(go.m_transform);
				}
				MarkDestroyed(go);
				return;
			}
			if (obj is Transform)
			{
				Debug.LogError("Destroying the transform component is not permitted. Destroy the GameObject instead.");
				return;
			}
			Component c = obj as Component;
			if (c != null)
			{
				MonoBehaviour mb = c as MonoBehaviour;
				if (mb != null)
				{
					EnsureNotLive(mb, true);
					if (mb.m_awoken)
					{
						Call(mb, Get(mb.GetType()).OnDestroy);
					}
					EngineLoop.s_compactNeeded = true;
				}
				if (c.m_gameObject != null)
				{
					c.m_gameObject.m_components.Remove(c);
				}
				c.m_destroyed = true;
				return;
			}
			ScriptableObject so = obj as ScriptableObject;
			if (so != null)
			{
				Call(so, FindMethod(so.GetType(), "OnDisable", 0));
				Call(so, FindMethod(so.GetType(), "OnDestroy", 0));
			}
			obj.m_destroyed = true;
		}

		static void CallOnDestroy(GameObject go)
		{
			foreach (Component c in go.m_components.ToArray())
			{
				MonoBehaviour mb = c as MonoBehaviour;
				if (mb != null && mb.m_awoken && !mb.m_destroyed)
				{
					Call(mb, Get(mb.GetType()).OnDestroy);
				}
			}
			foreach (Transform child in go.m_transform.m_children.ToArray())
			{
				CallOnDestroy(child.m_gameObject);
			}
		}

		static void MarkDestroyed(GameObject go)
		{
			go.m_destroyed = true;
			foreach (Component c in go.m_components)
			{
				MonoBehaviour mb = c as MonoBehaviour;
				if (mb != null)
				{
					mb.StopAllCoroutines();
					mb.m_live = false;
				}
				c.m_destroyed = true;
			}
			foreach (Transform child in go.m_transform.m_children)
			{
				MarkDestroyed(child.m_gameObject);
			}
			EngineLoop.s_compactNeeded = true;
		}

		// -------------------------------------------------------------------------------------------------
		// SendMessage

		internal static bool SendMessage(GameObject go, string methodName, object value)
		{
			bool received = false;
			foreach (Component c in go.m_components.ToArray())
			{
				MonoBehaviour mb = c as MonoBehaviour;
				if (mb != null)
				{
					received |= SendMessageTo(mb, methodName, value);
				}
			}
			return received;
		}

		/// <summary>Calls the method of this name that takes no argument or one that accepts the value.</summary>
		internal static bool SendMessageTo(MonoBehaviour mb, string methodName, object value)
		{
			if (mb.m_destroyed)
			{
				return false;
			}
			MethodInfo[] candidates = NamedMethods(mb.GetType(), methodName);
			MethodInfo chosen = null;
			foreach (MethodInfo m in candidates)
			{
				ParameterInfo[] ps = m.GetParameters();
				if (ps.Length == 1 && (value == null ? !ps[0].ParameterType.IsValueType : ps[0].ParameterType.IsInstanceOfType(value)))
				{
					chosen = m;
					break;
				}
				if (ps.Length == 0 && chosen == null)
				{
					chosen = m;
				}
			}
			if (chosen == null)
			{
				return false;
			}
			Call(mb, chosen, chosen.GetParameters().Length == 1 ? new object[] { value } : null);
			return true;
		}

		static MethodInfo[] NamedMethods(Type type, string name)
		{
			string key = type.AssemblyQualifiedName + ":" + name;
			MethodInfo[] found;
			if (!s_namedMethods.TryGetValue(key, out found))
			{
				List<MethodInfo> list = new List<MethodInfo>();
				for (Type t = type; t != null && t != typeof(Object); t = t.BaseType)
				{
					foreach (MethodInfo m in t.GetMethods(k_declared))
					{
						if (m.Name == name && m.GetParameters().Length <= 1 && !m.ContainsGenericParameters)
						{
							list.Add(m);
						}
					}
				}
				found = list.ToArray();
				s_namedMethods[key] = found;
			}
			return found;
		}
	}
}
