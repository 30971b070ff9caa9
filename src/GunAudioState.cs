/*
 * Enum of the gun audio states, from idle through warm-up, loop and tail to overheat.
 */
using UnityEngine;

public enum GunAudioState
{
	Idle,
	WarmUp,
	Loop,
	Tail,
	Overheat,
}
