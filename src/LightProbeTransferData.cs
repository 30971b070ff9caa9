using UnityEngine;

/// <summary>
/// Data transfer object
/// </summary>
public struct LightProbeTransferData
{
	/// <summary>
	/// Number of coefficients per probe. coefficients should hold probePositions.Length times this
	/// value.
	/// </summary>
	public int coefficientPerProbe;
	public double[] coefficients;
	public Vector3[] probePositions;
}
