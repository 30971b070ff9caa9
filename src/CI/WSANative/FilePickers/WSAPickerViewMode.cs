/*
 * Enum for how a file picker shows its items: list or thumbnails.
 */
using System.Collections.Generic;
using UnityEngine;

namespace CI.WSANative.FilePickers {
	public enum WSAPickerViewMode {
		List,
		Thumbnail
	}
}
