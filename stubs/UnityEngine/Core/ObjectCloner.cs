// Stands in for the Unity engine: the copy that Object.Instantiate makes.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
	/// <summary>
	/// Instantiate: copies the object tree (names, active flags, tags, layers, transforms) and each component.
	/// A component's fields are copied as Unity copies them: the engine's own classes member-wise, the game's
	/// classes their serialized fields (arrays, lists and [Serializable] instances as new copies); a reference to an
	/// object or component inside the copied tree points at its copy. Awake/OnEnable run on the copy if it is active.
	/// </summary>
	internal static class ObjectCloner
	{
		const BindingFlags k_declared = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

		internal static Object Instantiate(Object original, Transform parent, bool worldPositionStays, bool setPose, Vector3 position, Quaternion rotation)
		{
			if (Object.IsNull(original))
			{
				throw new ArgumentException("The Object you want to instantiate is null.");
			}
			GameObject sourceRoot = original as GameObject;
			if (sourceRoot == null && original is Component)
			{
				sourceRoot = ((Component)original).m_gameObject;
			}
			if (sourceRoot == null)
			{
				Object copy = (Object)CloneMemberwise(original);
				copy.name = original.name + "(Clone)";
				return copy;
			}

			Dictionary<Object, Object> map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
			Lifecycle.BeginHold();
			GameObject cloneRoot;
			try
			{
				cloneRoot = CloneTree(sourceRoot, map);
				cloneRoot.name = sourceRoot.name + "(Clone)";
				foreach (KeyValuePair<Object, Object> pair in map)
				{
					if (pair.Key is Component && !(pair.Key is Transform))
					{
						CopyFields(pair.Key, pair.Value, map);
					}
				}
				Transform t = cloneRoot.m_transform;
				if (parent != null)
				{
					t.SetParent(parent, false);
					if (worldPositionStays && !setPose)
					{
						t.position = sourceRoot.m_transform.position;
						t.rotation = sourceRoot.m_transform.rotation;
					}
				}
				if (setPose)
				{
					t.position = position;
					t.rotation = rotation;
				}
			}
			finally
			{
				Lifecycle.EndHold();
			}
			return map[original];
		}

		static GameObject CloneTree(GameObject source, Dictionary<Object, Object> map)
		{
			GameObject copy = new GameObject(source.name);
			map[source] = copy;
			copy.m_activeSelf = source.m_activeSelf;
			copy.m_tag = source.m_tag;
			copy.layer = source.layer;
			Transform st = source.m_transform;
			if (st is RectTransform)
			{
				copy.AddComponent(typeof(RectTransform));
				RectTransform sr = (RectTransform)st;
				RectTransform cr = (RectTransform)copy.m_transform;
				cr.anchorMin = sr.anchorMin;
				cr.anchorMax = sr.anchorMax;
				cr.pivot = sr.pivot;
				cr.sizeDelta = sr.sizeDelta;
			}
			Transform ct = copy.m_transform;
			ct.m_localPosition = st.m_localPosition;
			ct.m_localRotation = st.m_localRotation;
			ct.m_localScale = st.m_localScale;
			map[st] = ct;
			foreach (Component c in source.m_components)
			{
				if (c is Transform || c.m_destroyed)
				{
					continue;
				}
				Component cc = (Component)RuntimeHelpers.GetUninitializedObject(c.GetType());
				cc.m_gameObject = copy;
				ConstructorInfo ctor = c.GetType().GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
				try
				{
					if (ctor != null)
					{
						ctor.Invoke(cc, null);
					}
				}
				catch (TargetInvocationException e)
				{
					Debug.LogException(e.InnerException ?? e);
				}
				copy.m_components.Add(cc);
				map[c] = cc;
			}
			foreach (Transform child in st.m_children)
			{
				GameObject childCopy = CloneTree(child.m_gameObject, map);
				childCopy.m_transform.m_parent = ct;
				ct.m_children.Add(childCopy.m_transform);
			}
			return copy;
		}

		/// <summary>Copies the fields of a component onto its copy, then lets the copy join the lifecycle.</summary>
		static void CopyFields(Object source, Object copy, Dictionary<Object, Object> map)
		{
			for (Type t = source.GetType(); t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component); t = t.BaseType)
			{
				bool engineType = t.Assembly == typeof(Object).Assembly;
				foreach (FieldInfo field in t.GetFields(k_declared))
				{
					if (engineType ? !field.IsLiteral : IsSerialized(field))
					{
						field.SetValue(copy, DeepCopy(field.GetValue(source), map, 0));
					}
				}
			}
			Behaviour b = source as Behaviour;
			if (b != null)
			{
				((Behaviour)copy).m_enabled = b.m_enabled;
			}
			MonoBehaviour mb = copy as MonoBehaviour;
			if (mb != null)
			{
				Lifecycle.OnAdded(mb);
			}
		}

		/// <summary>
		/// A value as Unity copies it: a reference into the tree points at its copy, other engine objects are shared,
		/// arrays and lists are new, a [Serializable] instance is a new one with its serialized fields copied.
		/// </summary>
		static object DeepCopy(object value, Dictionary<Object, Object> map, int nesting)
		{
			Object o = value as Object;
			if (o != null)
			{
				Object mapped;
				return map.TryGetValue(o, out mapped) ? mapped : value;
			}
			if (value == null || value is string || value.GetType().IsValueType || nesting > 7)
			{
				return value;
			}
			Type type = value.GetType();
			if (type.IsArray)
			{
				Array source = (Array)value;
				Array copy = (Array)source.Clone();
				if (type.GetArrayRank() == 1)
				{
					for (int i = 0; i < copy.Length; i++)
					{
						copy.SetValue(DeepCopy(source.GetValue(i), map, nesting + 1), i);
					}
				}
				return copy;
			}
			if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
			{
				IList copy = (IList)Activator.CreateInstance(type);
				foreach (object item in (IList)value)
				{
					copy.Add(DeepCopy(item, map, nesting + 1));
				}
				return copy;
			}
			if (type.IsDefined(typeof(SerializableAttribute), false) && !typeof(Delegate).IsAssignableFrom(type) && (type.Namespace == null || !type.Namespace.StartsWith("System")))
			{
				bool hasDefaultCtor = type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null;
				object copy = hasDefaultCtor ? Activator.CreateInstance(type, true) : CloneMemberwise(value);
				for (Type t = type; t != null && t != typeof(object); t = t.BaseType)
				{
					foreach (FieldInfo field in t.GetFields(k_declared))
					{
						if (IsSerialized(field))
						{
							field.SetValue(copy, DeepCopy(field.GetValue(value), map, nesting + 1));
						}
					}
				}
				return copy;
			}
			return value;
		}

		static bool IsSerialized(FieldInfo field)
		{
			if (field.IsLiteral || field.IsInitOnly || field.IsDefined(typeof(NonSerializedAttribute), false))
			{
				return false;
			}
			return field.IsPublic || field.IsDefined(typeof(SerializeField), false);
		}

		static readonly MethodInfo s_memberwiseClone = typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic);

		static object CloneMemberwise(object value)
		{
			object copy = s_memberwiseClone.Invoke(value, null);
			Object o = copy as Object;
			if (o != null)
			{
				o.m_instanceId = Object.NextInstanceId();
			}
			return copy;
		}
	}
}
