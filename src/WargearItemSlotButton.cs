/*
 * Draws one equipped-item slot button: icon, frame, gear score and PVP flames from the equipped
 * item, or a locked look when the slot is empty, plus its selected or highlighted state and a
 * notification badge. Pressing it passes its slot to the wargear screen.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class WargearItemSlotButton : MonoBehaviour
{
	[SerializeField]
	private ItemSlot m_slot;

	[SerializeField]
	private Image m_icon;

	[SerializeField]
	private Image m_frame;

	[SerializeField]
	private DrateLinMeshPro m_gearScore;

	[SerializeField]
	private UINavButton m_button;

	[SerializeField]
	private Image m_locked;

	[SerializeField]
	private Image m_pvpFlames;

	[SerializeField]
	private WargearSlotNotification m_notification;

	private InventoryItem m_equippedItem;

	public ItemSlot GetSlotType()
	{
		return this.m_slot;
	}

	public void OnPressed()
	{
		UIScreen_Wargear.GetInstance().OnSlotButtonPressed(this.m_slot);
	}

	public void Refresh(ItemSlot slotSelected, bool suppressWarnings, bool autoEquipHighlighted)
	{
		// ItemSlot.None means no slot is selected, the value the overall slot button sends.
		bool isSelected = slotSelected == this.m_slot;
		bool noSlotSelected = slotSelected == ItemSlot.None;
		bool hasWarning = false;
		Inventory inventory = GameData.GetInstance().GetInventory();
		Color color = Color.white;
		this.m_equippedItem = inventory.GetEquippedItem(this.m_slot);
		if (this.m_equippedItem != null)
		{
			Color iconColor = InventoryItem.GetWarningColor();
			// An item failing the mission entry conditions gets the warning colour on icon and
			// frame unless suppressWarnings is set; the gear score text stays white either way.
			if (this.m_equippedItem.GetSatisfiesMissionEntryConditions() || suppressWarnings)
			{
				iconColor = this.m_equippedItem.GetQualityColor();
				this.m_frame.color = Color.white;
			}
			else
			{
				iconColor = InventoryItem.GetWarningColor();
				color = Color.white;
				this.m_frame.color = iconColor;
				hasWarning = true;
			}
			this.m_gearScore.gameObject.SetActive(true);
			this.m_gearScore.text = GameText.GetGearScoreString(this.m_equippedItem.CalcGearScore());
			this.m_gearScore.color = color;
			this.m_icon.color = iconColor;
			ItemSubType subType = this.m_equippedItem.GetSubType();
			this.m_icon.sprite = UIIcons.GetInstance().GetWargearIcon(subType, false);
			this.m_frame.sprite = UIIcons.GetInstance().GetWargearIcon(subType, true);
			this.m_pvpFlames.gameObject.SetActive(this.m_equippedItem.HasPVPStats());
			this.m_pvpFlames.material = UIIcons.GetInstance().GetItemQualityPVPFlameMaterial(this.m_equippedItem.GetQuality());
		}
		else
		{
			this.m_gearScore.gameObject.SetActive(false);
			this.m_icon.color = Color.gray;
			this.m_pvpFlames.gameObject.SetActive(false);
			// An empty slot shows the locked icons in gray, with score and flames hidden.
			this.m_icon.sprite = UIIcons.GetInstance().GetItemSlotLockedIcon(EWargearLocked.Normal);
			this.m_frame.sprite = UIIcons.GetInstance().GetItemSlotLockedIcon(EWargearLocked.Cutout);
		}
		int newItemCount = 0;
		ItemQuality newItemQuality = ItemQuality.Common;
		// A selected button shows no new-item count, since newItemCount stays 0; other buttons are
		// highlighted only for a warning when no slot is selected and no auto-equip highlight is
		// showing.
		if (isSelected)
		{
			this.m_button.SetHighlighted(false);
			this.m_button.SetSelected(true);
		}
		else
		{
			List<InventoryItem> newItemListForSlot = inventory.GetNewItemListForSlot(this.m_slot, out newItemQuality);
			newItemCount = newItemListForSlot.Count;
			bool highlight = hasWarning && !autoEquipHighlighted && noSlotSelected;
			this.m_button.SetHighlighted(highlight);
			this.m_button.SetSelected(false);
		}
		// Badge priority: a warning shows an exclamation mark at full scale, even on the selected
		// button; otherwise new items show their count at 0.75 scale with a glow in the colour of
		// newItemQuality; otherwise the badge is hidden.
		if (hasWarning)
		{
			this.m_notification.SetState(true, 1, false);
			this.m_notification.OverrideGlowColor(InventoryItem.GetWarningColor());
			this.m_notification.SetScale(1f);
			this.m_notification.SetText(GameText.Get("STR_EXCLAMATION_MARK"));
		}
		else if (newItemCount > 0)
		{
			this.m_notification.OverrideGlowColor(InventoryItem.GetQualityColor(newItemQuality));
			this.m_notification.SetScale(0.75f);
			this.m_notification.SetState(true, newItemCount, false);
		}
		else
		{
			this.m_notification.SetState(false, 1, false);
		}
	}
}
