// Stands in for the Unity engine: UnityEngine.Transform, position, rotation, scale and the parent/child tree.
using System.Collections;
using System.Collections.Generic;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
	/// <summary>
	/// Position, rotation and scale relative to the parent, and the tree of children. World values are worked out
	/// through the parent chain.
	/// </summary>
	public class Transform : Component, IEnumerable
	{
		internal Transform m_parent;
		internal readonly List<Transform> m_children = new List<Transform>();
		internal Vector3 m_localPosition = Vector3.zero;
		internal Quaternion m_localRotation = Quaternion.identity;
		internal Vector3 m_localScale = Vector3.one;

		protected internal Transform() { }

		public Vector3 localPosition
		{
			get { return m_localPosition; }
			set { m_localPosition = value; }
		}

		public Quaternion localRotation
		{
			get { return m_localRotation; }
			set { m_localRotation = value; }
		}

		public Vector3 localScale
		{
			get { return m_localScale; }
			set { m_localScale = value; }
		}

		public Vector3 position
		{
			get { return m_parent != null ? m_parent.TransformPoint(m_localPosition) : m_localPosition; }
			set { m_localPosition = m_parent != null ? m_parent.InverseTransformPoint(value) : value; }
		}

		public Quaternion rotation
		{
			get { return m_parent != null ? m_parent.rotation * m_localRotation : m_localRotation; }
			set { m_localRotation = m_parent != null ? Quaternion.Inverse(m_parent.rotation) * value : value; }
		}

		public Vector3 eulerAngles
		{
			get { return rotation.eulerAngles; }
			set { rotation = Quaternion.Euler(value); }
		}

		public Vector3 localEulerAngles
		{
			get { return m_localRotation.eulerAngles; }
			set { m_localRotation = Quaternion.Euler(value); }
		}

		public Vector3 lossyScale
		{
			// This stub multiplies the scales of the parent chain axis by axis and ignores
			// rotation. Unity works lossyScale out from the whole world matrix, so the two differ
			// once a rotated parent has unequal scale on its axes.
			get { return m_parent != null ? Scale(m_parent.lossyScale, m_localScale) : m_localScale; }
		}

		public Vector3 forward { get { return rotation * Vector3.forward; } }
		public Vector3 right { get { return rotation * Vector3.right; } }
		public Vector3 up { get { return rotation * Vector3.up; } }

		public Matrix4x4 localToWorldMatrix
		{
			get
			{
				Matrix4x4 local = Matrix4x4.TRS(m_localPosition, m_localRotation, m_localScale);
				return m_parent != null ? m_parent.localToWorldMatrix * local : local;
			}
		}

		// -------------------------------------------------------------------------------------------------
		// Tree

		public Transform parent
		{
			get { return m_parent; }
			set { SetParent(value, true); }
		}

		public Transform root
		{
			get
			{
				Transform t = this;
				while (t.m_parent != null)
				{
					t = t.m_parent;
				}
				return t;
			}
		}

		public int childCount { get { return m_children.Count; } }

		public void SetParent(Transform p) { SetParent(p, true); }

		/// <summary>Moves this object under p (null: to the root of its scene); activation follows the new parent.</summary>
		public void SetParent(Transform p, bool worldPositionStays)
		{
			if (p == m_parent || m_destroyed)
			{
				return;
			}
			for (Transform t = p; t != null; t = t.m_parent)
			{
				if (t == this)
				{
					return;
				}
			}
			Vector3 worldPosition = position;
			Quaternion worldRotation = rotation;
			Vector3 worldScale = lossyScale;
			bool wasActive = m_gameObject.activeInHierarchy;
			SceneData oldScene = root.m_gameObject.m_scene;
			if (m_parent != null)
			{
				m_parent.m_children.Remove(this);
			}
			m_parent = p;
			if (p != null)
			{
				p.m_children.Add(this);
			}
			else
			{
				m_gameObject.m_scene = oldScene;
			}
			if (worldPositionStays)
			{
				position = worldPosition;
				rotation = worldRotation;
				Vector3 parentScale = p != null ? p.lossyScale : Vector3.one;
				m_localScale = new Vector3(Div(worldScale.x, parentScale.x), Div(worldScale.y, parentScale.y), Div(worldScale.z, parentScale.z));
			}
			if (wasActive != m_gameObject.activeInHierarchy)
			{
				Lifecycle.OnHierarchyActiveChanged(m_gameObject, !wasActive);
			}
		}

		public Transform GetChild(int index) { return m_children[index]; }

		/// <summary>The child with this name, or the descendant at this '/'-separated path.</summary>
		public Transform Find(string n)
		{
			Transform current = this;
			foreach (string part in n.Split('/'))
			{
				Transform next = null;
				foreach (Transform child in current.m_children)
				{
					if (child.name == part)
					{
						next = child;
						break;
					}
				}
				if (next == null)
				{
					return null;
				}
				current = next;
			}
			return current;
		}

		/// <summary>
		/// A root object gives 0 in this stub. Unity gives its index among the root objects of its
		/// scene.
		/// </summary>
		public int GetSiblingIndex() { return m_parent != null ? m_parent.m_children.IndexOf(this) : 0; }

		public void SetSiblingIndex(int index)
		{
			// This stub leaves an object with no parent where it is. Unity moves it among the root
			// objects of its scene.
			if (m_parent == null)
			{
				return;
			}
			List<Transform> list = m_parent.m_children;
			list.Remove(this);
			list.Insert(Mathf.Clamp(index, 0, list.Count), this);
		}

		public void SetAsFirstSibling() { SetSiblingIndex(0); }
		public void SetAsLastSibling() { SetSiblingIndex(int.MaxValue); }

		public IEnumerator GetEnumerator() { return m_children.ToArray().GetEnumerator(); }

		/// <summary>Puts another Transform (a RectTransform) in this one's place, with the same values and tree.</summary>
		internal void ReplaceWith(Transform other)
		{
			other.m_gameObject = m_gameObject;
			other.m_parent = m_parent;
			other.m_localPosition = m_localPosition;
			other.m_localRotation = m_localRotation;
			other.m_localScale = m_localScale;
			if (m_parent != null)
			{
				m_parent.m_children[m_parent.m_children.IndexOf(this)] = other;
			}
			foreach (Transform child in m_children)
			{
				child.m_parent = other;
				other.m_children.Add(child);
			}
			m_children.Clear();
			m_gameObject.m_components[m_gameObject.m_components.IndexOf(this)] = other;
			m_gameObject.m_transform = other;
			m_destroyed = true;
		}

		// -------------------------------------------------------------------------------------------------
		// Moves

		public void Rotate(Vector3 eulers) { Rotate(eulers, Space.Self); }

		public void Rotate(Vector3 eulers, Space relativeTo)
		{
			Quaternion q = Quaternion.Euler(eulers);
			if (relativeTo == Space.Self)
			{
				m_localRotation = m_localRotation * q;
			}
			else
			{
				rotation = q * rotation;
			}
		}

		public void Rotate(float xAngle, float yAngle, float zAngle) { Rotate(new Vector3(xAngle, yAngle, zAngle), Space.Self); }
		public void Rotate(float xAngle, float yAngle, float zAngle, Space relativeTo) { Rotate(new Vector3(xAngle, yAngle, zAngle), relativeTo); }
		public void Rotate(Vector3 axis, float angle) { Rotate(axis, angle, Space.Self); }

		public void Rotate(Vector3 axis, float angle, Space relativeTo)
		{
			Quaternion q = Quaternion.AngleAxis(angle, axis);
			if (relativeTo == Space.Self)
			{
				m_localRotation = m_localRotation * q;
			}
			else
			{
				rotation = q * rotation;
			}
		}

		public void Translate(Vector3 translation) { Translate(translation, Space.Self); }

		public void Translate(Vector3 translation, Space relativeTo)
		{
			position = position + (relativeTo == Space.Self ? TransformDirection(translation) : translation);
		}

		public void LookAt(Vector3 worldPosition) { LookAt(worldPosition, Vector3.up); }

		public void LookAt(Vector3 worldPosition, Vector3 worldUp)
		{
			Vector3 direction = worldPosition - position;
			if (direction != Vector3.zero)
			{
				rotation = Quaternion.LookRotation(direction, worldUp);
			}
		}

		// -------------------------------------------------------------------------------------------------
		// Space conversions (exact through the chain: world = parent(localPosition + localRotation * (localScale * p)))

		public Vector3 TransformPoint(Vector3 position)
		{
			Vector3 p = m_localPosition + m_localRotation * Scale(m_localScale, position);
			return m_parent != null ? m_parent.TransformPoint(p) : p;
		}

		public Vector3 InverseTransformPoint(Vector3 position)
		{
			Vector3 p = m_parent != null ? m_parent.InverseTransformPoint(position) : position;
			Vector3 r = Quaternion.Inverse(m_localRotation) * (p - m_localPosition);
			return new Vector3(Div(r.x, m_localScale.x), Div(r.y, m_localScale.y), Div(r.z, m_localScale.z));
		}

		public Vector3 TransformDirection(Vector3 direction) { return rotation * direction; }
		public Vector3 InverseTransformDirection(Vector3 direction) { return Quaternion.Inverse(rotation) * direction; }

		public Vector3 TransformVector(Vector3 vector)
		{
			Vector3 v = m_localRotation * Scale(m_localScale, vector);
			return m_parent != null ? m_parent.TransformVector(v) : v;
		}

		static Vector3 Scale(Vector3 a, Vector3 b) { return new Vector3(a.x * b.x, a.y * b.y, a.z * b.z); }
		static float Div(float a, float b) { return b != 0f ? a / b : 0f; }
	}
}
