/*
 * Enum of the audio states for the gatling cannon, covering idle, aiming, firing and dry fire.
 */
using UnityEngine;

public enum GatlingCannonAudioState
{
	Idle,
	AimStart,
	AimLoop,
	FireLoop,
	FireTail,
	DryFire,
}
