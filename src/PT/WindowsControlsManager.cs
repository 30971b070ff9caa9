namespace PT
{
	/// <summary>
	/// Mouse, keyboard and touch on Windows. On this device there is no mouse or keyboard and no
	/// Windows touch input, so nothing is supported or in use and no zoom is asked for.
	/// </summary>
	public class WindowsControlsManager
	{
		public static WindowsControlsManager Instance = new WindowsControlsManager();

		public bool MouseKeyboardSupported
		{
			get { return false; }
		}

		public bool TouchSupported
		{
			get { return false; }
		}

		public bool MouseInUse
		{
			get { return false; }
		}

		/// <summary>
		/// Zoom asked for with the mouse wheel, 0..1.
		/// </summary>
		public float NormalisedZoomAmount
		{
			get { return 0f; }
		}
	}
}
