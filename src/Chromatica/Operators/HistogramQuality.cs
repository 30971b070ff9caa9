/*
 * Serializable enum whose members carry explicit integers (140, 220, 400), so casting a member to
 * int gives that number.
 */
using System;

namespace Chromatica.Operators
{
	[Serializable]
	public enum HistogramQuality
	{
		Low = 140,
		Medium = 220,
		High = 400
	}
}
