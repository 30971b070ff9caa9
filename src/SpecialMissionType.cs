/// <summary>
/// Enum of special mission types; None is 0, the default.
/// </summary>
public enum SpecialMissionType 
{
	None = 0,
	Overkill,
	Prologue
};
