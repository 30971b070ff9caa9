// Stands in for the Unity engine: UnityEngine.Events.UnityEvent, an event whose listeners Invoke calls in order.
using System;

namespace UnityEngine.Events
{
	[Serializable]
	public class UnityEvent : UnityEventBase
	{
		public void AddListener(UnityAction call) { AddDelegate(call); }
		public void RemoveListener(UnityAction call) { RemoveDelegate(call); }

		public void Invoke()
		{
			foreach (Delegate call in Listeners())
			{
				((UnityAction)call)();
			}
		}
	}
}
