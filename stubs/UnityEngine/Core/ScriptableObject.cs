// Stands in for the Unity engine: UnityEngine.ScriptableObject, a data object that is not part of the scene.
using System;

namespace UnityEngine
{
	public class ScriptableObject : Object
	{
		public static ScriptableObject CreateInstance(Type type)
		{
			ScriptableObject so = (ScriptableObject)Activator.CreateInstance(type, true);
			so.name = "";
			Lifecycle.Call(so, Lifecycle.FindMethod(type, "Awake", 0));
			Lifecycle.Call(so, Lifecycle.FindMethod(type, "OnEnable", 0));
			return so;
		}

		public static T CreateInstance<T>() where T : ScriptableObject { return (T)CreateInstance(typeof(T)); }
	}
}
