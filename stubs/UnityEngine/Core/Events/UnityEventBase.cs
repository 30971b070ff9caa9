// Stands in for the Unity engine: UnityEngine.Events.UnityEventBase, the listener list of a UnityEvent.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
	/// <summary>
	/// The listeners wired in a scene (persistent calls, which run first) and those added at run time (neither is
	/// copied by Instantiate here).
	/// </summary>
	[Serializable]
	public abstract class UnityEventBase
	{
		[NonSerialized] readonly List<Delegate> m_persistent = new List<Delegate>();
		[NonSerialized] readonly List<Delegate> m_listeners = new List<Delegate>();

		protected void AddDelegate(Delegate call) { m_listeners.Add(call); }
		protected void AddPersistentDelegate(Delegate call) { m_persistent.Add(call); }
		protected void RemoveDelegate(Delegate call) { m_listeners.Remove(call); }

		protected Delegate[] Listeners()
		{
			List<Delegate> calls = new List<Delegate>(m_persistent);
			calls.AddRange(m_listeners);
			return calls.ToArray();
		}

		/// <summary>Removes the listeners added at run time; those of the scene stay, as in Unity.</summary>
		public void RemoveAllListeners() { m_listeners.Clear(); }

		/// <summary>The listeners wired in the scene (here by the start's scene tables, which build the scenes in code).</summary>
		public int GetPersistentEventCount() { return m_persistent.Count; }

		public string GetPersistentMethodName(int index) { return m_persistent[index].Method.Name; }
	}
}
