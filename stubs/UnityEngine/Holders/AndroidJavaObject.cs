// Stands in for the Unity engine: AndroidJavaObject; with no Java VM, calls do nothing and return default (a blank object for a Java object).
using System;

namespace UnityEngine
{
	public class AndroidJavaObject : IDisposable
	{
		public void Call(string methodName, params object[] args) { }

		public T Call<T>(string methodName, params object[] args)
		{
			return Blank<T>();
		}

		public T CallStatic<T>(string methodName, params object[] args)
		{
			return Blank<T>();
		}

		public T GetStatic<T>(string fieldName)
		{
			return Blank<T>();
		}

		public void Dispose() { }

		private static T Blank<T>()
		{
			if (typeof(T) == typeof(AndroidJavaObject))
			{
				return (T)(object)new AndroidJavaObject();
			}
			return default(T);
		}
	}
}
