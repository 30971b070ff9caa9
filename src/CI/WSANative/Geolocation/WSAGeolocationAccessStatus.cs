/*
 * Enum for the outcome of a location access request.
 */
using UnityEngine;

namespace CI.WSANative.Geolocation {
	public enum WSAGeolocationAccessStatus {
		Unspecified,
		Allowed,
		Denied
	}
}
