// Stands in for the Unity engine: UnityEngine.Rendering.SphericalHarmonicsL2, 9 coefficients for each of red, green and blue.
using System;

namespace UnityEngine.Rendering
{
	public unsafe struct SphericalHarmonicsL2
	{
		private fixed float m_Coefficients[27];

		public float this[int rgb, int coefficient]
		{
			get
			{
				return m_Coefficients[Index(rgb, coefficient)];
			}
			set
			{
				m_Coefficients[Index(rgb, coefficient)] = value;
			}
		}

		private static int Index(int rgb, int coefficient)
		{
			if (rgb < 0 || rgb > 2 || coefficient < 0 || coefficient > 8)
			{
				throw new IndexOutOfRangeException("Invalid index!");
			}
			return rgb * 9 + coefficient;
		}
	}
}
