/*
 * Serializable struct of feature toggles, one bool per feature, each false by default.
 */
using System;
using UnityEngine;

[Serializable]
public struct GameFeaturesData
{
	public bool BasicWeapon;
	public bool BasicZoom;
	public bool CannonWeapon;
	public bool CarapaceWeapon;
	public bool Shield;
	public bool CombatDamageText;
}
