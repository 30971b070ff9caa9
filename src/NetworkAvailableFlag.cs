/// <summary>
/// Bit values for the network availability
/// </summary>
public enum NetworkAvailableFlag
{
	/// <summary>
	/// Single-bit values that can be OR'd together into an availability mask, for example
	/// GameSparks | Facebook = 0x5.
	/// </summary>
	GameSparks			= 0x1,
	GameCenter			= 0x2,
	Facebook			= 0x4,
	Google				= 0x8,
	SavedAuthToken		= 0x10,
	UsernamePassword	= 0x20,

	/// <summary>
	/// Mask that a login needs: only the GameSparks flag says the back end can be reached.
	/// </summary>
	Connectivity		= GameSparks,
}
