/*
 * Fills a dragged copy of an inventory list entry with that entry's gear score, quality colour and
 * wargear icons, then starts the drag. Drag end and drops on a receiver are passed to the entry
 * before the base behaviour runs, and the border turns white or grey for highlight.
 */
using UnityEngine;
using UnityEngine.UI;

public class DraggableInventoryItem : PTUIDraggable
{
	[SerializeField]
	private Image m_border;

	[SerializeField]
	private DrateLinMeshPro m_gearScoreLabel;

	[SerializeField]
	private Image m_iconBackground;

	[SerializeField]
	private Image m_icon;

	/// <summary>
	/// Set only by Show, so GetItem, End and RespondToDrop need Show to have run first.
	/// </summary>
	private InventoryItemListEntry m_itemListEntry;

	public void Show(InventoryItemListEntry entry, bool showRequirementsWarning)
	{
		m_itemListEntry = entry;
		InventoryItem item = entry.GetItem();
		Color color;
		Color color2;
		// The warning colour is used only when the caller asks for it and the item fails the
		// mission entry conditions; then icon and label both take it, otherwise the label stays
		// white.
		if (item.GetSatisfiesMissionEntryConditions() || !showRequirementsWarning)
		{
			color = item.GetQualityColor();
			color2 = Color.white;
		}
		else
		{
			color = InventoryItem.GetWarningColor();
			color2 = color;
		}
		m_gearScoreLabel.text = GameText.GetGearScoreString(item.CalcGearScore());
		m_gearScoreLabel.color = color2;
		m_iconBackground.color = Color.white;
		m_iconBackground.sprite = UIIcons.GetInstance().GetWargearIconSmall(item.GetSubType(), true);
		m_icon.color = color;
		m_icon.sprite = UIIcons.GetInstance().GetWargearIconSmall(item.GetSubType(), false);
		if (!WargearTutorialsChecker.IsWargearDragEquipTutorialComplete())
		{
			PTInterventionSystem.Refresh();
		}
		// The drag starts only after every visual has been set.
		ActivateAndBeginDrag();
	}

	public InventoryItem GetItem()
	{
		return m_itemListEntry.GetItem();
	}

	public override void End()
	{
		m_itemListEntry.OnDragEnd();
		base.End();
	}

	public override void RespondToDrop(PTUIDragReceiver receiver)
	{
		m_itemListEntry.OnDragEquip();
		base.RespondToDrop(receiver);
	}

	public override void Highlight(bool highlight)
	{
		if (highlight)
		{
			m_border.color = Color.white;
		}
		else
		{
			m_border.color = Color.grey;
		}
	}
}
