/*
 * Enum naming the kind of pointer input: touch, pen or mouse.
 */
using UnityEngine;

namespace CI.WSANative.Input {
	public enum WSAInputType {
		Touch,
		Pen,
		Mouse
	}
}
