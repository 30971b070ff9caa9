using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The stats of a compared item against the equipped one, one stat a line in four columns: the
/// stat, the compared item's value, the equipped item's value, and the difference, green where
/// the compared item is better and red where it is worse.
/// </summary>
public class ItemComparison : MonoBehaviour
{
	public DrateLinMeshPro m_headings;
	public DrateLinMeshPro m_comparedValues;
	public DrateLinMeshPro m_equippedValues;
	public DrateLinMeshPro m_differences;

	[SerializeField]
	private Color m_betterColour = Color.green;

	[SerializeField]
	private Color m_worseColour = Color.red;

	/// <summary>
	/// Every stat that either item has. With no equipped item, the differences are to nothing.
	/// </summary>
	public void Compare(InventoryItem comparedItem, InventoryItem equippedItem)
	{
		ItemStats comparedStats = comparedItem.GetStats();
		ItemStats equippedStats = (equippedItem != null) ? equippedItem.GetStats() : null;

		List<ItemStats.StatID> statIDs = comparedStats.AddUsedStatIDs(new List<ItemStats.StatID>());
		if (equippedStats != null)
		{
			equippedStats.AddUsedStatIDs(statIDs);
		}

		List<string> headings = new List<string>();
		List<string> comparedValues = new List<string>();
		List<string> equippedValues = new List<string>();
		List<string> differences = new List<string>();
		foreach (ItemStats.StatID statID in statIDs)
		{
			headings.Add(ItemStats.GetStatHeadingText(statID, comparedItem.GetSlot(), comparedItem.GetSubType()) ?? string.Empty);
			comparedValues.Add(comparedStats.GetValueText(statID, comparedItem));
			equippedValues.Add((equippedStats != null) ? equippedStats.GetValueText(statID, equippedItem) : string.Empty);

			float difference = comparedStats.GetValue(statID, comparedItem) - ((equippedStats != null) ? equippedStats.GetValue(statID, equippedItem) : 0.0f);
			differences.Add(GetDifferenceText(statID, difference));
		}

		m_headings.text = string.Join("\n", headings);
		m_comparedValues.text = string.Join("\n", comparedValues);
		m_equippedValues.text = string.Join("\n", equippedValues);
		m_differences.text = string.Join("\n", differences);
	}

	/// <summary>
	/// Signed, to one decimal place; empty when there is none. A shorter reload is the better.
	/// </summary>
	private string GetDifferenceText(ItemStats.StatID statID, float difference)
	{
		if (statID == ItemStats.StatID.Type || Mathf.Abs(difference) < 0.05f)
		{
			return string.Empty;
		}

		bool better = (statID == ItemStats.StatID.Reload) ? difference < 0.0f : difference > 0.0f;
		return GameText.GetTMProColorTag(better ? m_betterColour : m_worseColour) + difference.ToString("+0.#;-0.#") + "</color>";
	}
}
