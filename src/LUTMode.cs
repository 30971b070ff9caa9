/*
 * Serializable enum that picks one LUT or two.
 */
using System;
using UnityEngine;
using Chromatica.Operators;

[Serializable]
public enum LUTMode
{
	Single,
	Dual
}
