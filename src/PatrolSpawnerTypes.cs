/// <summary>
/// A series of predefined patrol spawner types
/// </summary>
public enum PatrolSpawnerTypes 
{
	/// <summary>
	/// Assault starts at 0 and the rest follow in order. Count is used as a loop bound, so add new
	/// types just before it.
	/// </summary>
	Human_Assault = 0,							// Human assault patrol
	Human_Rockets,								// Human rocket patrol
	Human_Grenades,								// Full Grenade launchers

  Human_Captain,								// Human captain

	Vehicle_APC,									// APCs
	Vehicle_Tanks,								// Tanks
	Vehicle_Fast,									// Fast vehicles
	Vehicle_Air,									// Flying machines

	Vehicle_DropPod,							// Drop pods

	Melee,										// Short range

	Melee_APC,									// Melee APC
	Melee_Air,									// Air-based melee

	Vehicle_Hover,								// Hover vehicle

	Melee_LongRange,							// Long-range melee

	/// <summary>
	/// Equals the number of real types (14).
	/// </summary>
	Count										// Count of all the types so we can loop and test.
}
