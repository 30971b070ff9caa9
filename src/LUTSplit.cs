using System;
using UnityEngine;
using Chromatica.Operators;
using qualaVan.com.Utilities.Extensions;

/// <summary>
/// None (0) means the LUT is not split.
/// </summary>
[Serializable]
public enum LUTSplit
{
	None,
	Horizontal,
	Vertical
}
