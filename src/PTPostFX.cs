/// <summary>
/// All the possible post effects that the system can add to the scene
/// </summary>
public enum PTPostFX
{
	/// <summary>
	/// Single bits, so effects combine with |. There is no 0x1 value, which leaves 0 to mean no
	/// effects.
	/// </summary>
	Bloom = 0x2,
	MaskedBlur = 0x4,
	LUT = 0x8,
	ChromaticAb = 0x10
}
