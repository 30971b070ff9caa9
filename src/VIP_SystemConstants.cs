/// <summary>
/// Constants of the VIP system.
/// </summary>
public static class VIP_SystemConstants
{
	/// <summary>
	/// VIP levels by their index in CoreValues.VIPBens; 0 is not VIP.
	/// </summary>
	public enum eVIPLevels
	{
		Initiate = 1
	}
}
