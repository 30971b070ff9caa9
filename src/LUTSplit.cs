/*
 * Serializable enum for how a dual LUT view is split: none, horizontal or vertical.
 */
using System;
using UnityEngine;
using Chromatica.Operators;

[Serializable]
public enum LUTSplit
{
	None,
	Horizontal,
	Vertical
}
