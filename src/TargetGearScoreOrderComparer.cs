using System.Collections.Generic;

/// <summary>
/// Orders forge ingredients by how close their gear score is to the target, closest first; with no
/// target (int.MaxValue) that is the highest gear score first.
/// </summary>
public class TargetGearScoreOrderComparer : IComparer<InventoryItem>
{
	private int m_targetGearScore;

	public TargetGearScoreOrderComparer(int targetGearScore)
	{
		m_targetGearScore = targetGearScore;
	}

	public int Compare(InventoryItem a, InventoryItem b)
	{
		long distanceA = System.Math.Abs((long)m_targetGearScore - a.CalcGearScore());
		long distanceB = System.Math.Abs((long)m_targetGearScore - b.CalcGearScore());
		return distanceA.CompareTo(distanceB);
	}
}
