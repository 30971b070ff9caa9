/*
 * Three enums for ads: where a banner sits vertically, and which provider serves banner and
 * interstitial ads.
 */
using UnityEngine;

namespace CI.WSANative.Advertising {
	public enum WSAAdVerticalPlacement {
		Top,
		Bottom,
		Centre
	}

	public enum WSABannerAdType {
		AdDuplex,
		Microsoft
	}

	public enum WSAInterstitialAdType {
		AdDuplex,
		Microsoft,
		Vungle
	}
}
