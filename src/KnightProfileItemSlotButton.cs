using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One wargear slot of a viewed knight's loadout: the item's icon in its quality colour and its
/// gear score, framed while the slot is selected. Pressing it selects the slot on the profile
/// screen.
/// </summary>
public class KnightProfileItemSlotButton : MonoBehaviour
{
	[SerializeField]
	private ItemSlot m_slot;

	[SerializeField]
	private Image m_icon;

	[SerializeField]
	private DrateLinMeshPro m_gearScore;

	[SerializeField]
	private GameObject m_selectedFrame;

	public ItemSlot GetSlotType()
	{
		return m_slot;
	}

	/// <summary>
	/// An empty slot shows no icon and no score.
	/// </summary>
	public void Refresh(InventoryItem item, ItemSlot selected)
	{
		m_icon.gameObject.SetActive(item != null);
		m_gearScore.gameObject.SetActive(item != null);
		if (item != null)
		{
			m_icon.sprite = UIIcons.GetInstance().GetWargearIconSmall(item.GetSubType(), false);
			m_icon.color = item.GetQualityColor();
			m_gearScore.text = GameText.GetGearScoreString(item.CalcGearScore());
		}

		m_selectedFrame.SetActive(m_slot == selected);
	}

	public void OnPressed()
	{
		UIScreen_KnightProfile.GetInstance().OnSlotTapped(m_slot);
	}
}
