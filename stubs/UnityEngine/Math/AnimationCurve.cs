// Stands in for the Unity engine: AnimationCurve, keyed values evaluated by straight lines between the keys.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	[Serializable]
	public class AnimationCurve
	{
		private readonly List<float> m_Times = new List<float>();
		private readonly List<float> m_Values = new List<float>();

		public static AnimationCurve Linear(float timeStart, float valueStart, float timeEnd, float valueEnd)
		{
			AnimationCurve curve = new AnimationCurve();
			curve.m_Times.Add(timeStart);
			curve.m_Values.Add(valueStart);
			curve.m_Times.Add(timeEnd);
			curve.m_Values.Add(valueEnd);
			return curve;
		}

		/// <summary>0 with no keys; the end values outside the keyed range.</summary>
		public float Evaluate(float time)
		{
			int count = m_Times.Count;
			if (count == 0)
			{
				return 0f;
			}
			if (time <= m_Times[0])
			{
				return m_Values[0];
			}
			for (int i = 1; i < count; i++)
			{
				if (time <= m_Times[i])
				{
					float span = m_Times[i] - m_Times[i - 1];
					float t = span > 0f ? (time - m_Times[i - 1]) / span : 1f;
					return m_Values[i - 1] + (m_Values[i] - m_Values[i - 1]) * t;
				}
			}
			return m_Values[count - 1];
		}
	}
}
