// Stands in for the Unity engine: Rect, a 2D rectangle from its corner (x, y) and its size.
using System;

namespace UnityEngine
{
	public struct Rect
	{
		private float m_XMin;
		private float m_YMin;
		private float m_Width;
		private float m_Height;

		public Rect(float x, float y, float width, float height)
		{
			m_XMin = x;
			m_YMin = y;
			m_Width = width;
			m_Height = height;
		}

		public float x { get { return m_XMin; } set { m_XMin = value; } }
		public float y { get { return m_YMin; } set { m_YMin = value; } }
		public float width { get { return m_Width; } set { m_Width = value; } }
		public float height { get { return m_Height; } set { m_Height = value; } }

		public Vector2 center { get { return new Vector2(m_XMin + m_Width / 2f, m_YMin + m_Height / 2f); } }

		/// <summary>
		/// For a negative width this gives x + width; Unity returns x itself and puts x + width in
		/// xMax.
		/// </summary>
		public float xMin { get { return Math.Min(m_XMin, m_XMin + m_Width); } }
		public float yMin { get { return Math.Min(m_YMin, m_YMin + m_Height); } }
		public float xMax { get { return Math.Max(m_XMin, m_XMin + m_Width); } }
		public float yMax { get { return Math.Max(m_YMin, m_YMin + m_Height); } }
		public Vector2 min { get { return new Vector2(xMin, yMin); } }
		public Vector2 max { get { return new Vector2(xMax, yMax); } }
	}
}
