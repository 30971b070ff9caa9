// Stands in for the Unity engine: Mesh, a holder of vertex arrays and submesh triangles.
using System.Collections.Generic;

namespace UnityEngine
{
	/// <summary>
	/// Keeps vertex arrays as set and triangles per submesh, starting with one empty submesh; Clear
	/// empties the arrays and each submesh's triangles but keeps the submesh count.
	/// </summary>
	public class Mesh : Object
	{
		private readonly List<int[]> m_SubMeshes = new List<int[]> { new int[0] };

		public Mesh()
		{
			name = string.Empty;
			Clear();
		}

		public Vector3[] vertices { get; set; }
		public Vector3[] normals { get; set; }
		public Vector2[] uv { get; set; }
		public Vector2[] uv2 { get; set; }
		public Color32[] colors32 { get; set; }
		public Bounds bounds { get; set; }

		public int subMeshCount
		{
			get
			{
				return m_SubMeshes.Count;
			}
			set
			{
				while (m_SubMeshes.Count < value)
				{
					m_SubMeshes.Add(new int[0]);
				}
				if (value >= 0 && m_SubMeshes.Count > value)
				{
					m_SubMeshes.RemoveRange(value, m_SubMeshes.Count - value);
				}
			}
		}

		/// <summary>All the submeshes' triangles; setting them leaves one submesh.</summary>
		public int[] triangles
		{
			get
			{
				List<int> all = new List<int>();
				foreach (int[] sub in m_SubMeshes)
				{
					all.AddRange(sub);
				}
				return all.ToArray();
			}
			set
			{
				m_SubMeshes.Clear();
				m_SubMeshes.Add(value ?? new int[0]);
			}
		}

		public void SetTriangles(int[] triangles, int submesh)
		{
			m_SubMeshes[submesh] = triangles ?? new int[0];
		}

		public void Clear()
		{
			vertices = new Vector3[0];
			normals = new Vector3[0];
			uv = new Vector2[0];
			uv2 = new Vector2[0];
			colors32 = new Color32[0];
			for (int i = 0; i < m_SubMeshes.Count; i++)
			{
				m_SubMeshes[i] = new int[0];
			}
		}

		public void MarkDynamic() { }

		/// <summary>The box round the vertices.</summary>
		public void RecalculateBounds()
		{
			Vector3[] v = vertices;
			if (v == null || v.Length == 0)
			{
				bounds = new Bounds(Vector3.zero, Vector3.zero);
				return;
			}
			Vector3 min = v[0];
			Vector3 max = v[0];
			for (int i = 1; i < v.Length; i++)
			{
				min = new Vector3(Mathf.Min(min.x, v[i].x), Mathf.Min(min.y, v[i].y), Mathf.Min(min.z, v[i].z));
				max = new Vector3(Mathf.Max(max.x, v[i].x), Mathf.Max(max.y, v[i].y), Mathf.Max(max.z, v[i].z));
			}
			bounds = new Bounds((min + max) * 0.5f, max - min);
		}
	}
}
