// Stands in for the Unity engine: Shader, a named holder; global shader values are kept, nothing is compiled.
using System.Collections.Generic;

namespace UnityEngine
{
	public class Shader : Object
	{
		private static readonly Dictionary<string, int> s_IDs = new Dictionary<string, int>();
		private static readonly List<string> s_Names = new List<string>();
		private static readonly Dictionary<string, object> s_Globals = new Dictionary<string, object>();
		private static readonly HashSet<string> s_Keywords = new HashSet<string>();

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

		public static void SetGlobalFloat(string propertyName, float value) { s_Globals[propertyName] = value; }
		public static void SetGlobalFloat(int nameID, float value) { s_Globals[NameOfID(nameID)] = value; }
		public static void SetGlobalVector(string propertyName, Vector4 value) { s_Globals[propertyName] = value; }
		public static void SetGlobalColor(string propertyName, Color value) { s_Globals[propertyName] = value; }
		public static void EnableKeyword(string keyword) { s_Keywords.Add(keyword); }
		public static void DisableKeyword(string keyword) { s_Keywords.Remove(keyword); }

		/// <summary>There is nothing to warm up here.</summary>
		public static void WarmupAllShaders() { }
	}
}
