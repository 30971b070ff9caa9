/*
 * Dialog showing one VIP benefit: a zero-based index picks the icon sprite, and the index plus one
 * names the texts, so 0 gives STR_VIP_BENEFIT_1.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIDialog_VIPBenefit : PTUIDialogBase
{
	[SerializeField]
	private DrateLinMeshPro m_titleText;

	[SerializeField]
	private DrateLinMeshPro m_descriptionText;

	[SerializeField]
	private Sprite[] m_sprites;

	[SerializeField]
	private Image m_icon;

	public void SetUp(int benefit)
	{
		m_icon.sprite = m_sprites[benefit];
		m_titleText.text = GameText.Get("STR_VIP_BENEFIT_" + (benefit + 1), false);
		m_descriptionText.text = GameText.Get("STR_VIP_BENEFIT_DESC_" + (benefit + 1), false);
	}
}
