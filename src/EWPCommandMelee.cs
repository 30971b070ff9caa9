/// <summary>
/// Read from a waypoint command's float parameter, so 0 disables melee.
/// </summary>
public enum EWPCommandMelee
{
	Disable,
	Enable,
	Enable_CamB,
	Enable_CamC,
	ForceInitiate
}
