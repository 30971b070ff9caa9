// Stands in for the Unity engine: gives a loaded scene's unassigned serialized fields blank placeholders.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	/// <summary>
	/// What Unity's scene loader would give from the scene file (the art and the wiring), here as blank
	/// placeholders. For each serialized field (public and not [NonSerialized], or [SerializeField]) declared in a
	/// component's own classes (not in the engine's) that is null: a GameObject field gets a blank active child named
	/// after the field (a UI element under a UI element); a field of a script type that the object or one of its
	/// parents holds gets that component (the back reference a scene holds, e.g. to the parent screen); any other
	/// concrete Component type (not the bare Component/Behaviour/MonoBehaviour) a child with that component; a
	/// ScriptableObject type (an asset the scene names) a blank instance; a [Serializable] class a default instance (the
	/// last two with their fields filled the same way); an array an empty array, a List an empty list, a
	/// string "". Placeholders are scene objects and are filled in turn, down to a depth of 5.
	/// </summary>
	internal static class SceneFieldFiller
	{
		const int k_maxDepth = 5;
		const int k_maxNesting = 7;
		const BindingFlags k_declared = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

		/// <summary>Fills the components held from index <paramref name="first"/> on, and the placeholders this adds.</summary>
		internal static void Fill(List<MonoBehaviour> held, int first)
		{
			Dictionary<MonoBehaviour, int> depths = new Dictionary<MonoBehaviour, int>(ReferenceEqualityComparer.Instance);
			for (int i = first; i < held.Count; i++)
			{
				MonoBehaviour mb = held[i];
				int depth;
				depths.TryGetValue(mb, out depth);
				if (depth >= k_maxDepth || mb.m_destroyed)
				{
					continue;
				}
				int before = held.Count;
				FillFields(mb, mb.m_gameObject, 0);
				for (int j = before; j < held.Count; j++)
				{
					depths[held[j]] = depth + 1;
				}
			}
		}

		static void FillFields(object target, GameObject owner, int nesting)
		{
			for (Type t = target.GetType(); t != null && t.Assembly != typeof(Object).Assembly; t = t.BaseType)
			{
				foreach (FieldInfo field in t.GetFields(k_declared))
				{
					if (!IsSerialized(field))
					{
						continue;
					}
					object value = field.GetValue(target);
					if (value != null)
					{
						if (nesting < k_maxNesting && !(value is Object) && IsSerializableClass(value.GetType()))
						{
							FillFields(value, owner, nesting + 1);
						}
						continue;
					}
					object placeholder = MakePlaceholder(field.FieldType, field.Name, owner, nesting);
					if (placeholder != null)
					{
						field.SetValue(target, placeholder);
					}
				}
			}
		}

		static object MakePlaceholder(Type type, string name, GameObject owner, int nesting)
		{
			if (type == typeof(string))
			{
				return "";
			}
			if (type.IsArray)
			{
				return type.GetArrayRank() == 1 ? Array.CreateInstance(type.GetElementType(), 0) : null;
			}
			if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
			{
				return Activator.CreateInstance(type);
			}
			if (type == typeof(GameObject))
			{
				return NewChild(name, owner);
			}
			if (typeof(Component).IsAssignableFrom(type))
			{
				if (type.IsAbstract || type.ContainsGenericParameters || type == typeof(Component) || type == typeof(Behaviour) || type == typeof(MonoBehaviour))
				{
					return null;
				}
				for (Transform t = owner.m_transform; t != null && typeof(MonoBehaviour).IsAssignableFrom(type); t = t.m_parent)
				{
					Component above = t.m_gameObject.GetComponent(type);
					if (above != null)
					{
						return above;
					}
				}
				return NewChild(name, owner).AddComponent(type);
			}
			if (nesting < k_maxNesting && typeof(ScriptableObject).IsAssignableFrom(type) && !type.IsAbstract && !type.ContainsGenericParameters)
			{
				ScriptableObject asset = ScriptableObject.CreateInstance(type);
				asset.name = name;
				FillFields(asset, owner, nesting + 1);
				return asset;
			}
			if (nesting < k_maxNesting && IsSerializableClass(type) && type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null)
			{
				object instance = Activator.CreateInstance(type, true);
				FillFields(instance, owner, nesting + 1);
				return instance;
			}
			return null;
		}

		/// <summary>A child of a UI element is a UI element too (it has a RectTransform).</summary>
		static GameObject NewChild(string name, GameObject owner)
		{
			GameObject go = owner.m_transform is RectTransform ? new GameObject(name, typeof(RectTransform)) : new GameObject(name);
			go.m_transform.SetParent(owner.m_transform, false);
			return go;
		}

		static bool IsSerialized(FieldInfo field)
		{
			if (field.IsInitOnly || field.IsLiteral || field.IsDefined(typeof(NonSerializedAttribute), false))
			{
				return false;
			}
			return field.IsPublic || field.IsDefined(typeof(SerializeField), false);
		}

		/// <summary>A [Serializable] class of the game's own (not a delegate, not a System collection, not an engine Object).</summary>
		static bool IsSerializableClass(Type type)
		{
			return type.IsClass && !type.IsAbstract && type.IsDefined(typeof(SerializableAttribute), false)
				&& !typeof(Delegate).IsAssignableFrom(type) && !typeof(Object).IsAssignableFrom(type)
				&& !type.ContainsGenericParameters
				&& (type.Namespace == null || !type.Namespace.StartsWith("System"));
		}
	}
}
