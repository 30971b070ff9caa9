namespace PT
{
	/// <summary>
	/// What input the device offers and what the player is using now.
	/// </summary>
	public interface IControlsState
	{
		InputMethod CurrentInputMethod();

		bool TouchSupported();

		bool TouchInUse();

		bool TouchPressureActive();

		bool MouseKeyboardSupported();

		bool MouseInUse();

		bool StylusSupported();

		bool StylusInUse();

		/// <summary>
		/// True when the player can zoom the gun sight (by pressure or mouse).
		/// </summary>
		bool ZoomIsAvailable();

		/// <summary>
		/// True when the UI must be driven by an on-screen cursor (a remote with no pointer).
		/// </summary>
		bool VirtualMouseRequired();
	}
}
