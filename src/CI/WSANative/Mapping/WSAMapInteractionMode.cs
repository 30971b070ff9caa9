/*
 * Enum for how far a user may interact with a map.
 */
using UnityEngine;

namespace CI.WSANative.Mapping {
	public enum WSAMapInteractionMode {
		Disabled,
		GestureOnly,
		GestureAndControl
	}
}
