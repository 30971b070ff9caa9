// Stands in for the Unity engine: UnityEngine.Events.UnityEventBase, the listener list of a UnityEvent.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
	/// <summary>The listeners added at run time (not copied by Instantiate, as in Unity).</summary>
	[Serializable]
	public abstract class UnityEventBase
	{
		[NonSerialized] readonly List<Delegate> m_listeners = new List<Delegate>();

		protected void AddDelegate(Delegate call) { m_listeners.Add(call); }
		protected void RemoveDelegate(Delegate call) { m_listeners.Remove(call); }
		protected Delegate[] Listeners() { return m_listeners.ToArray(); }

		public void RemoveAllListeners() { m_listeners.Clear(); }

		/// <summary>Listeners wired in a scene file: there are none here (scenes are built by code).</summary>
		public int GetPersistentEventCount() { return 0; }

		public string GetPersistentMethodName(int index) { throw new ArgumentOutOfRangeException("index"); }
	}
}
