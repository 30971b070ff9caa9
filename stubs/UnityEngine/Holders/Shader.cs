// Stands in for the Unity engine: Shader, a named holder; nothing is compiled, and global values and keywords change nothing.
using System.Collections.Generic;

namespace UnityEngine
{
	public class Shader : Object
	{
		private static readonly Dictionary<string, int> s_IDs = new Dictionary<string, int>();
		private static readonly List<string> s_Names = new List<string>();

		public static int globalMaximumLOD { get; set; } = int.MaxValue;

		public static Shader Find(string name)
		{
			Shader s = new Shader();
			s.name = name;
			return s;
		}

		/// <summary>The same id for the same name, for the whole run.</summary>
		public static int PropertyToID(string name)
		{
			if (!s_IDs.TryGetValue(name, out int id))
			{
				id = s_Names.Count;
				s_IDs[name] = id;
				s_Names.Add(name);
			}
			return id;
		}

		internal static string NameOfID(int nameID)
		{
			return nameID >= 0 && nameID < s_Names.Count ? s_Names[nameID] : "#" + nameID;
		}

		public static void SetGlobalFloat(string propertyName, float value) { }
		public static void SetGlobalFloat(int nameID, float value) { }
		public static void SetGlobalVector(string propertyName, Vector4 value) { }
		public static void SetGlobalColor(string propertyName, Color value) { }
		public static void EnableKeyword(string keyword) { }
		public static void DisableKeyword(string keyword) { }

		/// <summary>There is nothing to warm up here.</summary>
		public static void WarmupAllShaders() { }
	}
}
