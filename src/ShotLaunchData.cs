/*
 * Pairs a shot origin transform with its optional muzzle flash for NPCWeapon.
 */
using System;
using UnityEngine;

[Serializable]
public class ShotLaunchData
{
	public Transform LaunchTransform;
	public MuzzleFlash MuzzleFlash;
}
