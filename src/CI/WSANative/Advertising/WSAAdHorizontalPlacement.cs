/*
 * Enum for where an ad sits horizontally: left, right or centre.
 */
using System;
using UnityEngine;
using Object = UnityEngine.Object;

namespace CI.WSANative.Advertising {
	public enum WSAAdHorizontalPlacement {
		Left,
		Right,
		Centre
	}
}
