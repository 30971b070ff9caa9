// Stand-in for the EasyInput plug-in's constants.
using UnityEngine;

namespace EasyInput.Core
{
	public static class EasyInputConstants
	{
		/// <summary>
		/// The touch position while nothing touches the pad; outside the pad's -1 to 1 range.
		/// </summary>
		public static readonly Vector2 NOT_TOUCHING = new Vector2(-9999f, -9999f);
	}
}
