/// <summary>
/// Implementations return the desired mode of control. Think of it as a low-level state of what's going on with the controls.
/// </summary>
public interface IControlsState 
{
	/// <summary>
	/// Which input method is currently being focused on?
	/// </summary>
	InputMethod CurrentInputMethod();

	/// <summary>
	/// The availability (or not) of a touch interface
	/// </summary>
	bool TouchSupported();

	/// <summary>
	/// Is the touch interface being used at the moment?
	/// </summary>
	bool TouchInUse();

	/// <summary>
	/// Is there currently a touch pressure being applied to a pressure-sensitive device?
	/// </summary>
	bool TouchPressureActive();

	/// <summary>
	/// Is zoom available for the user to assist in aiming?
	/// </summary>
	bool ZoomIsAvailable();

	/// <summary>
	/// The availability (or not) of a  mouse/keyboard interface
	/// </summary>
	bool MouseKeyboardSupported();

	/// <summary>
	/// Does this platform have a functional mouse input device?
	/// </summary>
	bool MousePresent();

	/// <summary>
	/// Is the mouse/keyboard interface being used at the moment?
	/// </summary>
	bool MouseInUse();

	/// <summary>
	/// Will the game add a virtual mouse cursor to compensate for a lack of physical one?
	/// </summary>
	bool VirtualMouseRequired();
	
	/// <summary>
	/// Is a physical keyboard present? This may be unknown.
	/// </summary>
	MaybeBool KeyboardPresent();
	
	/// <summary>
	/// The availability (or not) of a Stylus interface
	/// </summary>
	bool StylusSupported();

	/// <summary>
	/// Is the stylus in use?
	/// </summary>
	bool StylusInUse();

	/// <summary>
	/// Is a stylus physically present on the device, or not?
	/// </summary>
	MaybeBool StylusPresent();
}
