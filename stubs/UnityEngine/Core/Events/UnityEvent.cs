// Stands in for the Unity engine: UnityEngine.Events.UnityEvent, an event whose listeners Invoke calls in order.
using System;

namespace UnityEngine.Events
{
	[Serializable]
	public class UnityEvent : UnityEventBase
	{
		public void AddListener(UnityAction call) { AddDelegate(call); }
		public void RemoveListener(UnityAction call) { RemoveDelegate(call); }

		/// <summary>A listener as a scene file wires it (a persistent call), for the start's scene tables.</summary>
		public void AddPersistentListener(UnityAction call) { AddPersistentDelegate(call); }

		public void Invoke()
		{
			foreach (Delegate call in Listeners())
			{
				((UnityAction)call)();
			}
		}
	}
}
