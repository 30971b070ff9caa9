// Stands in for the Unity engine: Gradient, colour and alpha keys over 0..1 (a new one is white throughout).
using System;

namespace UnityEngine
{
	[Serializable]
	public class Gradient
	{
		private float[] m_ColorTimes = { 0f, 1f };
		private Color[] m_Colors = { Color.white, Color.white };
		private float[] m_AlphaTimes = { 0f, 1f };
		private float[] m_Alphas = { 1f, 1f };

		/// <summary>The colour at time, blended linearly between the neighbouring keys.</summary>
		public Color Evaluate(float time)
		{
			int i = FindSpan(m_ColorTimes, time, out float t);
			Color c = Color.Lerp(m_Colors[i], m_Colors[Math.Min(i + 1, m_Colors.Length - 1)], t);
			int j = FindSpan(m_AlphaTimes, time, out float ta);
			c.a = Mathf.Lerp(m_Alphas[j], m_Alphas[Math.Min(j + 1, m_Alphas.Length - 1)], ta);
			return c;
		}

		private static int FindSpan(float[] times, float time, out float t)
		{
			for (int i = 0; i < times.Length - 1; i++)
			{
				if (time < times[i + 1])
				{
					float span = times[i + 1] - times[i];
					t = span > 0f ? (time - times[i]) / span : 0f;
					return i;
				}
			}
			t = 1f;
			return Math.Max(0, times.Length - 2);
		}
	}
}
