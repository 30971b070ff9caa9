using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One item's name, icon and stats, as on the forge's finished item.
/// </summary>
public class ItemInfoPanel : MonoBehaviour
{
	[SerializeField]
	private DrateLinMeshPro m_name;

	[SerializeField]
	private Image m_icon;

	[SerializeField]
	private DrateLinMeshPro m_info;

	public void ShowItem(InventoryItem item)
	{
		m_name.text = item.GetNameText();
		m_icon.sprite = UIIcons.GetInstance().GetWargearIconSmall(item.GetSubType(), false);
		m_icon.color = item.GetQualityColor();
		m_info.text = item.GetInfoPanelText();
	}
}
