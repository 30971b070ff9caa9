/// <summary>
/// A bool with a 'maybe' state - gives you protection against assumption
/// </summary>
public enum MaybeBool
{
	/// <summary>
	/// True is 0, so default(MaybeBool) is True, not Unknown. Set Unknown explicitly wherever the
	/// value can't be known.
	/// </summary>
	True,		// Known to be true
	False,		// Known to be false
	Unknown		// Cannot be determined
};
