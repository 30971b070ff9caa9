using System;
using UnityEngine;

/// <summary>
/// Identifies what each color will be used for
/// </summary>
public enum WargearColorUsage {
	/// <summary>
	/// Primary is 0. Trim and Secondary are the second and third mask channels, in that order.
	/// </summary>
	Primary,		// Mainly used for color masking, this color is what's looked up by most images and effects.
	Trim,			// Secondary color mask value (struts, bolts, etc.)
	Secondary		// Tertiary color mask value (outlines, detailing)
};
