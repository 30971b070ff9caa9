// Stands in for the Unity engine: Random, the engine's random numbers (here from System.Random).
namespace UnityEngine
{
	public static class Random
	{
		private static System.Random s_Random = new System.Random();

		/// <summary>A float in 0..1, both ends included.</summary>
		public static float value
		{
			get { return (float)(s_Random.Next(0, 16777217) / 16777216.0); }
		}

		/// <summary>A float from min to max, both ends included.</summary>
		public static float Range(float min, float max)
		{
			return min + (max - min) * value;
		}

		/// <summary>An int from min up to max, max excluded (min when they are equal).</summary>
		public static int Range(int min, int max)
		{
			if (max > min)
			{
				return s_Random.Next(min, max);
			}
			if (max < min)
			{
				return max + 1 + s_Random.Next(0, min - max);
			}
			return min;
		}

		/// <summary>A point inside the sphere of radius 1, evenly spread.</summary>
		public static Vector3 insideUnitSphere
		{
			get
			{
				while (true)
				{
					Vector3 p = new Vector3(Range(-1f, 1f), Range(-1f, 1f), Range(-1f, 1f));
					if (p.sqrMagnitude <= 1f)
					{
						return p;
					}
				}
			}
		}
	}
}
