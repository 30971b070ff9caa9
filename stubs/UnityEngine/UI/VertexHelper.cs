// Stands in for the Unity engine: UnityEngine.UI.VertexHelper, the vertices and triangles of a UI mesh being built.
using System.Collections.Generic;

namespace UnityEngine.UI
{
	public class VertexHelper
	{
		private readonly List<UIVertex> m_Vertices = new List<UIVertex>();
		private readonly List<int> m_Indices = new List<int>();

		public void Clear()
		{
			m_Vertices.Clear();
			m_Indices.Clear();
		}

		public void AddVert(UIVertex v)
		{
			m_Vertices.Add(v);
		}

		public void AddTriangle(int idx0, int idx1, int idx2)
		{
			m_Indices.Add(idx0);
			m_Indices.Add(idx1);
			m_Indices.Add(idx2);
		}

		/// <summary>Adds a list of triangles given as three vertices each.</summary>
		public void AddUIVertexTriangleStream(List<UIVertex> verts)
		{
			for (int i = 0; i + 2 < verts.Count; i += 3)
			{
				int start = m_Vertices.Count;
				m_Vertices.Add(verts[i]);
				m_Vertices.Add(verts[i + 1]);
				m_Vertices.Add(verts[i + 2]);
				AddTriangle(start, start + 1, start + 2);
			}
		}

		/// <summary>Writes the triangles into stream as three vertices each.</summary>
		public void GetUIVertexStream(List<UIVertex> stream)
		{
			stream.Clear();
			foreach (int index in m_Indices)
			{
				stream.Add(m_Vertices[index]);
			}
		}
	}
}
