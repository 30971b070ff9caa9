/// <summary>
/// The value indexes the four animation track slots of a melee sequence.
/// </summary>
public enum EMeleeTrack
{
	Hit_Continue,
	Hit_Kill,
	Miss_Continue,
	Miss_Die
}
