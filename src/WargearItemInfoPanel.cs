/*
 * Shows an item's info text in a frame that resizes to fit the text, with a title picked by
 * TitleModes; a null item shows the carapace weapon unlock message and slot name instead.
 */
using UnityEngine;

public class WargearItemInfoPanel : MonoBehaviour
{
	public enum TitleModes
	{
		SlotName,
		Equipped,
		Selected
	}

	public RectTransform Frame;

	public DrateLinMeshPro BodyText;

	public DrateLinMeshPro Label;

	private InventoryItem m_item;

	public void ShowItem(InventoryItem itm, WargearItemInfoPanel.TitleModes titleMode = WargearItemInfoPanel.TitleModes.SlotName)
	{
		this.m_item = itm;
		if (this.m_item == null)
		{
			this.BodyText.text = GameText.Get("STR_CARAPACE_WEAPON_UNLOCK_MSG");
			this.Label.text = GameText.Get("STR_ITEMSLOTNAME_CARAPACEWPN");
		}
		else
		{
			this.BodyText.text = itm.GetInfoPanelText();
			if (this.Label != null)
			{
				switch (titleMode)
				{
				case WargearItemInfoPanel.TitleModes.SlotName:
					this.Label.text = InventoryItem.GetSlotName(this.m_item.GetSlot());
					break;
				case WargearItemInfoPanel.TitleModes.Equipped:
					this.Label.text = GameText.Get("STR_EQUIPPED");
					break;
				case WargearItemInfoPanel.TitleModes.Selected:
					this.Label.text = GameText.Get("STR_SELECTED");
					break;
				}
			}
		}
		this.UpdateBounds();
	}

	public void ShowEmpty()
	{
		// Three blank lines keep the frame a few lines tall; m_item is left as it was, so
		// GetShownItem still returns the last item.
		this.BodyText.text = "\n\n\n";
		this.UpdateBounds();
	}

	private void UpdateBounds()
	{
		// The text mesh is rebuilt so bounds reflect the text just set; the frame height then
		// becomes the text height plus 32 units.
		this.BodyText.ForceMeshUpdate();
		Vector2 sizeDelta = this.Frame.sizeDelta;
		sizeDelta.y = this.BodyText.bounds.size.y + 32f;
		this.Frame.sizeDelta = sizeDelta;
	}

	public InventoryItem GetShownItem()
	{
		return this.m_item;
	}
}
