// Stands in for the Unity engine: UnityEngine.Resources, reading the Resources folder beside the build output.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Text.Json;

namespace UnityEngine
{
	/// <summary>
	/// Loads assets from the Resources folder beside the running assembly (AppContext.BaseDirectory/Resources). A
	/// .xml/.txt/.json/.bytes file becomes a TextAsset. A ScriptableObject comes from a .asset file holding JSON,
	/// {"class": "&lt;class name&gt;", "fields": {"&lt;serialized field&gt;": value, ...}}: the instance gets those fields
	/// (strings, numbers, enums as their numbers, bools, arrays and lists of those, structs such as a colour and
	/// [Serializable] classes as JSON objects of their fields; {} for an engine object, e.g. a material, gives a
	/// blank one, as missing art), then Awake and OnEnable, as Unity deserializes an asset before waking it.
	/// A prefab comes from the code that the start registered for its path (<see cref="RegisterPrefab"/>). Anything
	/// else (textures, sounds) has no file here and loads as null, as a missing asset does. The path matches without
	/// regard to case; each asset loads once and is handed out again.
	/// </summary>
	public class Resources
	{
		static readonly string[] s_textExtensions = { ".xml", ".txt", ".json", ".bytes" };
		const BindingFlags k_declared = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
		static readonly Dictionary<string, Object> s_cache = new Dictionary<string, Object>(StringComparer.OrdinalIgnoreCase);
		static readonly Dictionary<string, Func<GameObject>> s_prefabs = new Dictionary<string, Func<GameObject>>(StringComparer.OrdinalIgnoreCase);

		static string Root { get { return Path.Combine(AppContext.BaseDirectory, "Resources"); } }

		/// <summary>
		/// Registers the code that builds the prefab at this resource path (prefab files are not here), as the start
		/// registers scenes: <paramref name="build"/> creates the prefab's root with <c>new GameObject(..)</c>,
		/// AddComponent and children, and returns it. On its first load the prefab is built once and kept as an
		/// asset: out of every scene, never found, woken, updated or destroyed; each unassigned serialized field
		/// gets a blank placeholder as in a loaded scene. Instantiate makes the live copies.
		/// </summary>
		public static void RegisterPrefab(string path, Func<GameObject> build)
		{
			s_prefabs[path] = build;
		}

		public static Object Load(string path) { return Load(path, typeof(Object)); }

		public static Object Load(string path, Type systemTypeInstance)
		{
			if (path == null)
			{
				return null;
			}
			Object asset;
			if (!s_cache.TryGetValue(path, out asset))
			{
				Func<GameObject> build;
				string file = null;
				if (s_prefabs.TryGetValue(path, out build))
				{
					asset = BuildPrefab(build);
				}
				else if ((file = FindFile(path)) != null)
				{
					asset = new TextAsset(file, true);
				}
				else
				{
					file = FindEntry(Root, path + ".asset", false);
					asset = file != null ? LoadScriptableObject(file) : null;
				}
				if (asset == null)
				{
					return null;
				}
				s_cache[path] = asset;
			}
			if (asset is GameObject && typeof(Component).IsAssignableFrom(systemTypeInstance))
			{
				return ((GameObject)asset).GetComponent(systemTypeInstance);
			}
			return systemTypeInstance.IsInstanceOfType(asset) ? asset : null;
		}

		public static T Load<T>(string path) where T : Object { return Load(path, typeof(T)) as T; }

		/// <summary>Every text asset in the folder at this path and below.</summary>
		public static Object[] LoadAll(string path, Type systemTypeInstance)
		{
			List<Object> found = new List<Object>();
			string dir = FindEntry(Root, path, true);
			if (dir != null && systemTypeInstance.IsAssignableFrom(typeof(TextAsset)))
			{
				foreach (string file in Directory.GetFiles(dir, "*", SearchOption.AllDirectories))
				{
					if (Array.IndexOf(s_textExtensions, Path.GetExtension(file).ToLowerInvariant()) >= 0)
					{
						found.Add(new TextAsset(file, true));
					}
				}
			}
			return found.ToArray();
		}

		public static void UnloadAsset(Object assetToUnload)
		{
			foreach (KeyValuePair<string, Object> pair in s_cache)
			{
				if (ReferenceEquals(pair.Value, assetToUnload))
				{
					s_cache.Remove(pair.Key);
					return;
				}
			}
		}

		internal static void Reset()
		{
			s_cache.Clear();
			s_prefabs.Clear();
		}

		/// <summary>
		/// Builds a prefab with its lifecycle held back, fills its unassigned serialized fields, then takes its objects
		/// out of the engine's lists; its scripts stay held, so they never wake.
		/// </summary>
		static GameObject BuildPrefab(Func<GameObject> build)
		{
			int firstObject = EngineLoop.s_gameObjects.Count;
			int firstBehaviour = EngineLoop.s_behaviours.Count;
			Lifecycle.BeginHold();
			int firstHeld = Lifecycle.s_held.Count;
			try
			{
				GameObject prefab = build();
				SceneFieldFiller.Fill(Lifecycle.s_held, firstHeld);
				return prefab;
			}
			finally
			{
				Lifecycle.s_held.RemoveRange(firstHeld, Lifecycle.s_held.Count - firstHeld);
				EngineLoop.s_gameObjects.RemoveRange(firstObject, EngineLoop.s_gameObjects.Count - firstObject);
				EngineLoop.s_behaviours.RemoveRange(firstBehaviour, EngineLoop.s_behaviours.Count - firstBehaviour);
				Lifecycle.EndHold();
			}
		}

		/// <summary>A ScriptableObject from a .asset file (see the class summary).</summary>
		static ScriptableObject LoadScriptableObject(string file)
		{
			using (JsonDocument doc = JsonDocument.Parse(File.ReadAllText(file)))
			{
				string className = doc.RootElement.GetProperty("class").GetString();
				Type type = FindType(className);
				if (type == null || !typeof(ScriptableObject).IsAssignableFrom(type))
				{
					throw new InvalidDataException(file + ": '" + className + "' is no ScriptableObject class.");
				}
				ScriptableObject so = (ScriptableObject)Activator.CreateInstance(type, true);
				so.name = Path.GetFileNameWithoutExtension(file);
				JsonElement fields;
				if (doc.RootElement.TryGetProperty("fields", out fields))
				{
					SetFields(so, fields, file);
				}
				Lifecycle.Call(so, Lifecycle.FindMethod(type, "Awake", 0));
				Lifecycle.Call(so, Lifecycle.FindMethod(type, "OnEnable", 0));
				return so;
			}
		}

		static Type FindType(string name)
		{
			foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
			{
				Type type = assembly.GetType(name, false);
				if (type != null)
				{
					return type;
				}
			}
			return null;
		}

		/// <summary>Sets each named field, declared in the object's class or a base class, to its JSON value.</summary>
		static void SetFields(object target, JsonElement fields, string file)
		{
			foreach (JsonProperty property in fields.EnumerateObject())
			{
				FieldInfo field = null;
				for (Type t = target.GetType(); t != null && field == null; t = t.BaseType)
				{
					field = t.GetField(property.Name, k_declared);
				}
				if (field == null)
				{
					throw new InvalidDataException(file + ": " + target.GetType().Name + " has no field '" + property.Name + "'.");
				}
				field.SetValue(target, ReadValue(property.Value, field.FieldType, file));
			}
		}

		static object ReadValue(JsonElement value, Type type, string file)
		{
			if (value.ValueKind == JsonValueKind.Null)
			{
				return type.IsValueType ? Activator.CreateInstance(type) : null;
			}
			if (type == typeof(string))
			{
				return value.GetString();
			}
			if (type == typeof(bool))
			{
				return value.GetBoolean();
			}
			if (type.IsPrimitive)
			{
				return Convert.ChangeType(value.GetDouble(), type, System.Globalization.CultureInfo.InvariantCulture);
			}
			if (type.IsEnum)
			{
				return Enum.ToObject(type, value.GetInt64());
			}
			if (type.IsArray || (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>)))
			{
				Type elementType = type.IsArray ? type.GetElementType() : type.GetGenericArguments()[0];
				IList list = (IList)Activator.CreateInstance(typeof(List<>).MakeGenericType(elementType));
				foreach (JsonElement item in value.EnumerateArray())
				{
					list.Add(ReadValue(item, elementType, file));
				}
				if (!type.IsArray)
				{
					return list;
				}
				Array array = Array.CreateInstance(elementType, list.Count);
				list.CopyTo(array, 0);
				return array;
			}
			if (value.ValueKind == JsonValueKind.Object && typeof(Object).IsAssignableFrom(type))
			{
				return BlankObject(type, file);
			}
			if (value.ValueKind == JsonValueKind.Object && (type.IsValueType || type.IsDefined(typeof(SerializableAttribute), false)))
			{
				object instance = Activator.CreateInstance(type, true);
				SetFields(instance, value, file);
				return instance;
			}
			throw new InvalidDataException(file + ": a value of type " + type.Name + " can't be read from " + value.ValueKind + ".");
		}

		/// <summary>
		/// A blank engine object of this type (missing art, e.g. a material with no shader): made with no arguments,
		/// or with nulls for a constructor that takes no object of its own type.
		/// </summary>
		static Object BlankObject(Type type, string file)
		{
			foreach (ConstructorInfo ctor in type.GetConstructors())
			{
				ParameterInfo[] parameters = ctor.GetParameters();
				if (Array.TrueForAll(parameters, p => !p.ParameterType.IsValueType && !p.ParameterType.IsAssignableFrom(type)))
				{
					return (Object)ctor.Invoke(new object[parameters.Length]);
				}
			}
			throw new InvalidDataException(file + ": no blank " + type.Name + " can be made.");
		}

		static string FindFile(string path)
		{
			foreach (string extension in s_textExtensions)
			{
				string file = FindEntry(Root, path + extension, false);
				if (file != null)
				{
					return file;
				}
			}
			return null;
		}

		/// <summary>The file or folder at this '/'-separated path under dir, matching names without regard to case.</summary>
		static string FindEntry(string dir, string path, bool directory)
		{
			string current = dir;
			string[] parts = path.Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries);
			for (int i = 0; i < parts.Length; i++)
			{
				if (!Directory.Exists(current))
				{
					return null;
				}
				bool last = i == parts.Length - 1;
				string exact = Path.Combine(current, parts[i]);
				if (last ? (directory ? Directory.Exists(exact) : File.Exists(exact)) : Directory.Exists(exact))
				{
					current = exact;
					continue;
				}
				string match = null;
				foreach (string entry in (last && !directory) ? Directory.GetFiles(current) : Directory.GetDirectories(current))
				{
					if (string.Equals(Path.GetFileName(entry), parts[i], StringComparison.OrdinalIgnoreCase))
					{
						match = entry;
						break;
					}
				}
				if (match == null)
				{
					return null;
				}
				current = match;
			}
			return parts.Length == 0 ? (directory && Directory.Exists(current) ? current : null) : current;
		}
	}
}
