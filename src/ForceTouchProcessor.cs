/// <summary>
/// Pressure input (3D Touch and a pressure-sensitive pencil), read as forces normalised to 0..1.
/// This device's touch screen reports no pressure and has no pencil, so nothing is available or
/// active and every force reads 0.
/// </summary>
public static class ForceTouchProcessor
{
	public static bool ForceTouchAvailable
	{
		get { return false; }
	}

	public static bool ForceTouchActive
	{
		get { return false; }
	}

	public static bool Is3DTouchActive
	{
		get { return false; }
	}

	public static bool IsPencilAvailable
	{
		get { return false; }
	}

	public static bool IsPencilInUse
	{
		get { return false; }
	}

	/// <summary>
	/// Pressure of the current touch, 0..1 (1 fires the cannon).
	/// </summary>
	public static float GetNormForce
	{
		get { return 0f; }
	}

	/// <summary>
	/// Zoom asked for by pressure, 0..1.
	/// </summary>
	public static float GetNormZoom
	{
		get { return 0f; }
	}
}
