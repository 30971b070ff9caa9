/// <summary>
/// The possible crates that are hard-coded at the moment - new mechanics can be added here
/// </summary>
public enum SingleCrateScreen
{
	/// <summary>
	/// SupplyRun is 0 and is the default.
	/// </summary>
	SupplyRun,		// Supply run crates
	ValourCrates	// Valour crates
}
