// Stands in for the Unity engine: UnityEngine.Component, a part attached to a GameObject.
using System;

namespace UnityEngine
{
	/// <summary>A part attached to a GameObject; its lookups and messages go through the GameObject.</summary>
	public class Component : Object
	{
		internal GameObject m_gameObject;

		public GameObject gameObject { get { return m_gameObject; } }
		/// <summary>
		/// Gives null when the component has no GameObject, while tag, CompareTag, the lookups and
		/// SendMessage throw then; in Unity every live component has one.
		/// </summary>
		public Transform transform { get { return m_gameObject != null ? m_gameObject.transform : null; } }

		public string tag
		{
			get { return m_gameObject.tag; }
			set { m_gameObject.tag = value; }
		}

		internal override string GetName() { return m_gameObject != null ? m_gameObject.name : base.GetName(); }

		internal override void SetName(string value)
		{
			if (m_gameObject != null)
			{
				m_gameObject.name = value;
			}
			else
			{
				base.SetName(value);
			}
		}

		public bool CompareTag(string tag) { return m_gameObject.CompareTag(tag); }

		public Component GetComponent(Type type) { return m_gameObject.GetComponent(type); }
		public T GetComponent<T>() { return m_gameObject.GetComponent<T>(); }
		public T[] GetComponents<T>() { return m_gameObject.GetComponents<T>(); }
		public T GetComponentInChildren<T>() { return m_gameObject.GetComponentInChildren<T>(); }
		public T[] GetComponentsInChildren<T>() { return m_gameObject.GetComponentsInChildren<T>(); }
		public T[] GetComponentsInChildren<T>(bool includeInactive) { return m_gameObject.GetComponentsInChildren<T>(includeInactive); }
		public T GetComponentInParent<T>() { return m_gameObject.GetComponentInParent<T>(); }

		public void SendMessage(string methodName, object value) { m_gameObject.SendMessage(methodName, value); }
	}
}
