// Stands in for the Unity engine: Gradient, colour and alpha keys over 0..1 (a new one is white throughout).
using System;

namespace UnityEngine
{
	[Serializable]
	public class Gradient
	{
		/// <summary>The colour at time: no keys are set here (scenes are built by code), so white throughout.</summary>
		public Color Evaluate(float time)
		{
			return Color.white;
		}
	}
}
