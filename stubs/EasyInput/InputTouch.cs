// Stand-in for the EasyInput plug-in's touch; none arrives here.
using UnityEngine;

namespace EasyInput.Core
{
	public class InputTouch
	{
		/// <summary>
		/// On the remote's pad, from -1 to 1 on each axis.
		/// </summary>
		public Vector2 currentTouchPosition;
	}
}
