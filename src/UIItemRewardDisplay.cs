/*
 * Holds a canvas group, name and info labels, and icon and frame images for displaying one reward
 * item.
 */
using UnityEngine;
using TMPro;
using UnityEngine.UI;

public class UIItemRewardDisplay : MonoBehaviour {

	public CanvasGroup		m_canvasGroup;
	public TextMeshProUGUI	m_nameLabel;
	public TextMeshProUGUI	m_infoLabel;

	public Image			m_icon;
	public Image			m_iconFrame;

	public void ShowItem(RewardInstance itm, bool greyedOut = false)
	{

	}
}
