using UnityEngine;

/// <summary>
/// One button of the customise screen's slot bar: the part of the knight (or, for None, the whole
/// knight) that the paint goes on.
/// </summary>
public class UICustomisationSlot : MonoBehaviour
{
	public ItemSlot m_slot;

	[SerializeField]
	private UINavButton m_button;

	public void SetSelected(bool selected)
	{
		m_button.SetSelected(selected);
	}

	/// <summary>
	/// The string id of the slot's name.
	/// </summary>
	public string GetSlotName()
	{
		return InventoryItem.GetSlotNameStringID(m_slot);
	}

	public void OnPressed()
	{
		UIScreen_Customisation.GetInstance().OnSlotButtonClicked(m_slot);
	}
}
