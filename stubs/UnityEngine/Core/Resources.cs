// Stands in for the Unity engine: UnityEngine.Resources, reading the Resources folder beside the build output.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
	/// <summary>
	/// Loads assets from the Resources folder beside the running assembly (AppContext.BaseDirectory/Resources). A
	/// .xml/.txt/.json/.bytes/.csv file becomes a TextAsset; anything else (prefabs, textures, ScriptableObjects,
	/// sounds) has no file here and loads as null, as a missing asset does. The path matches without regard to case.
	/// </summary>
	public class Resources
	{
		static readonly string[] s_textExtensions = { ".xml", ".txt", ".json", ".bytes", ".csv" };
		static readonly Dictionary<string, TextAsset> s_cache = new Dictionary<string, TextAsset>(StringComparer.OrdinalIgnoreCase);

		static string Root { get { return Path.Combine(AppContext.BaseDirectory, "Resources"); } }

		public static Object Load(string path) { return Load(path, typeof(Object)); }

		public static Object Load(string path, Type systemTypeInstance)
		{
			if (path == null || !systemTypeInstance.IsAssignableFrom(typeof(TextAsset)))
			{
				return null;
			}
			TextAsset asset;
			if (s_cache.TryGetValue(path, out asset))
			{
				return asset;
			}
			string file = FindFile(path);
			if (file == null)
			{
				return null;
			}
			asset = new TextAsset(file, true);
			s_cache[path] = asset;
			return asset;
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
			foreach (KeyValuePair<string, TextAsset> pair in s_cache)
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
