using System.Collections.Generic;

/// <summary>
/// Orders crates for opening: lower quality first, so the best crate is opened last, and by gear
/// score within a quality.
/// </summary>
public class CrateOpeningOrderComparer : IComparer<InventoryItem>
{
	public int Compare(InventoryItem a, InventoryItem b)
	{
		int byQuality = a.GetQuality().CompareTo(b.GetQuality());
		return (byQuality != 0) ? byQuality : a.CalcGearScore().CompareTo(b.CalcGearScore());
	}
}
