/*
 * Enum of the three gun subtypes: Stubber, Meta and Graviton.
 */
using UnityEngine;

public enum GunSubType
{
	Stubber,
	Meta,
	Graviton
}
