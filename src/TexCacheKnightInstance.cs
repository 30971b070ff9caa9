using System;

// Values are powers of 2 so they can be combined as flags
[Flags]
public enum TexCacheKnightInstance
{
	/// <summary>
	/// None is 1, not 0, so it is a real bit. Testing (value &amp; None) counts None as set, and
	/// (Player | None) is 3.
	/// </summary>
	None = 1,
	Player = 2,
	Opponent = 4
};
