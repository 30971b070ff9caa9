/*
 * Enum for where a popup menu opens relative to its anchor.
 */
using UnityEngine;

namespace CI.WSANative.Dialogs {
	public enum WSAPopupMenuPlacement {
		Above,
		Below,
		Left,
		Right
	}
}
