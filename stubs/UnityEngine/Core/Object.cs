// Stands in for the Unity engine: UnityEngine.Object, the base of every engine object.
using System;
using System.Collections.Generic;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
	/// <summary>
	/// Base of every engine object. A destroyed object compares equal to null and converts to false, as in Unity.
	/// </summary>
	public class Object
	{
		static int s_nextInstanceId = 1;

		string m_name = "";
		internal int m_instanceId;
		internal bool m_destroyed;

		public Object()
		{
			m_instanceId = NextInstanceId();
		}

		internal static int NextInstanceId() { return s_nextInstanceId++; }

		public string name
		{
			get { return GetName(); }
			set { SetName(value); }
		}

		internal virtual string GetName() { return m_name; }
		internal virtual void SetName(string value) { m_name = value; }

		public override string ToString() { return IsNull(this) ? "null" : name + " (" + GetType().FullName + ")"; }

		internal static bool IsNull(Object obj) { return ReferenceEquals(obj, null) || obj.m_destroyed; }

		public static implicit operator bool(Object obj) { return !IsNull(obj); }

		public static bool operator ==(Object a, Object b)
		{
			bool aNull = IsNull(a);
			bool bNull = IsNull(b);
			if (aNull || bNull)
			{
				return aNull && bNull;
			}
			return ReferenceEquals(a, b);
		}

		public static bool operator !=(Object a, Object b) { return !(a == b); }

		public override bool Equals(object other)
		{
			Object o = other as Object;
			if (ReferenceEquals(o, null) && other != null)
			{
				return false;
			}
			return this == o;
		}

		public override int GetHashCode() { return m_instanceId; }

		// -------------------------------------------------------------------------------------------------
		// Instantiate: a copy of the object tree, see ObjectCloner.

		public static Object Instantiate(Object original) { return ObjectCloner.Instantiate(original, null, false, false, default(Vector3), default(Quaternion)); }
		public static Object Instantiate(Object original, Transform parent, bool instantiateInWorldSpace) { return ObjectCloner.Instantiate(original, parent, instantiateInWorldSpace, false, default(Vector3), default(Quaternion)); }
		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) { return ObjectCloner.Instantiate(original, null, true, true, position, rotation); }
		public static T Instantiate<T>(T original) where T : Object { return (T)Instantiate((Object)original); }
		public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object { return (T)Instantiate((Object)original, parent, worldPositionStays); }
		public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object { return (T)Instantiate((Object)original, position, rotation); }

		// -------------------------------------------------------------------------------------------------
		// Destroy: at the end of the frame.

		public static void Destroy(Object obj)
		{
			if (IsNull(obj))
			{
				return;
			}
			EngineLoop.QueueDestroy(obj);
		}

		public static void DestroyImmediate(Object obj)
		{
			if (IsNull(obj))
			{
				return;
			}
			Lifecycle.DestroyNow(obj);
		}

		/// <summary>Keeps the root object (and its tree) across LoadScene(Single).</summary>
		public static void DontDestroyOnLoad(Object target)
		{
			if (IsNull(target))
			{
				return;
			}
			GameObject go = target as GameObject;
			if (go == null && target is Component)
			{
				go = ((Component)target).gameObject;
			}
			if (go == null)
			{
				return;
			}
			if (go.transform.parent != null)
			{
				Debug.LogWarning("DontDestroyOnLoad only works for root GameObjects or components on root GameObjects.");
				return;
			}
			go.m_scene = SceneManager.DontDestroyOnLoadScene;
		}

		// -------------------------------------------------------------------------------------------------
		// Find: active objects only.

		public static Object FindObjectOfType(Type type)
		{
			Object[] all = FindObjectsOfType(type);
			return all.Length > 0 ? all[0] : null;
		}

		public static T FindObjectOfType<T>() where T : Object { return (T)FindObjectOfType(typeof(T)); }

		public static Object[] FindObjectsOfType(Type type)
		{
			List<Object> found = new List<Object>();
			foreach (GameObject go in EngineLoop.s_gameObjects)
			{
				if (go.m_destroyed || !go.activeInHierarchy)
				{
					continue;
				}
				if (type.IsInstanceOfType(go))
				{
					found.Add(go);
					// When the type matches the GameObject itself, as Object does, its components
					// are skipped; Unity's FindObjectsOfType(typeof(Object)) also returns
					// components.
					continue;
				}
				foreach (Component c in go.m_components)
				{
					if (type.IsInstanceOfType(c))
					{
						found.Add(c);
					}
				}
			}
			Object[] result = (Object[])Array.CreateInstance(typeof(Object).IsAssignableFrom(type) ? type : typeof(Object), found.Count);
			found.CopyTo(result);
			return result;
		}

		public static T[] FindObjectsOfType<T>() where T : Object { return (T[])FindObjectsOfType(typeof(T)); }
	}
}
