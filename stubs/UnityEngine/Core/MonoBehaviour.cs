// Stands in for the Unity engine: UnityEngine.MonoBehaviour, the base of the game's scripts.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	/// <summary>
	/// The base of the game's scripts. The player loop (EngineLoop) calls its messages by reflection (Awake, OnEnable,
	/// Start, FixedUpdate, Update, LateUpdate, OnDisable, OnDestroy, ...) and runs its coroutines.
	/// </summary>
	public class MonoBehaviour : Behaviour
	{
		internal bool m_awoken;
		internal bool m_started;
		internal bool m_live;
		internal bool m_held;
		internal readonly List<Coroutine> m_coroutines = new List<Coroutine>();

		public Coroutine StartCoroutine(IEnumerator routine)
		{
			return StartCoroutineInternal(routine);
		}

		public Coroutine StartCoroutine(string methodName) { return StartCoroutine(methodName, null); }

		public Coroutine StartCoroutine(string methodName, object value)
		{
			MethodInfo method = Lifecycle.FindMethod(GetType(), methodName, value != null ? 1 : 0);
			if (method == null || !typeof(IEnumerator).IsAssignableFrom(method.ReturnType))
			{
				Debug.LogError("Coroutine '" + methodName + "' couldn't be started!");
				return null;
			}
			object[] args = method.GetParameters().Length == 1 ? new object[] { value } : null;
			IEnumerator routine;
			try
			{
				routine = (IEnumerator)method.Invoke(this, args);
			}
			catch (TargetInvocationException e)
			{
				Debug.LogException(e.InnerException ?? e);
				return null;
			}
			return StartCoroutineInternal(routine);
		}

		Coroutine StartCoroutineInternal(IEnumerator routine)
		{
			if (routine == null)
			{
				return null;
			}
			if (m_gameObject == null || m_destroyed || !m_gameObject.activeInHierarchy)
			{
				Debug.LogError("Coroutine couldn't be started because the the game object '" + name + "' is inactive!");
				return null;
			}
			Coroutine coroutine = new Coroutine(this, routine);
			coroutine.Advance();
			return coroutine;
		}

		public void StopCoroutine(IEnumerator routine)
		{
			foreach (Coroutine c in m_coroutines.ToArray())
			{
				if (ReferenceEquals(c.m_routine, routine))
				{
					c.Stop();
				}
			}
		}

		public void StopCoroutine(Coroutine routine)
		{
			if (routine != null && m_coroutines.Contains(routine))
			{
				routine.Stop();
			}
		}

		public void StopAllCoroutines()
		{
			foreach (Coroutine c in m_coroutines.ToArray())
			{
				c.Stop();
			}
		}

		public static void print(object message) { Debug.Log(message); }
	}
}
