/// <summary>
/// States in which a reflected type can be
/// </summary>
public enum ReflectionState
{
	/// <summary>
	/// Unreflected is 0 and is the default state.
	/// </summary>
	Unreflected,																			// Unreflected is set
	Reflected,																				// Reflected is set
}
