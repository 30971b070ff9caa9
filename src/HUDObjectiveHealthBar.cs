/*
 * Objective entry with a text label and a fill bar; Refresh clamps the fraction to 0..1 before
 * setting the fill, so 1.3 shows a full bar.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class HUDObjectiveHealthBar : HUDObjective 
{
	[SerializeField]
	private TextMeshProUGUI m_infoLabel;

	[SerializeField]
	private Image  m_healthBar;
	
	public void Init(string strInfoID)
	{
		m_infoLabel.text = GameText.Get(strInfoID);
	}
		
	public void Refresh(float scale)
	{
		m_healthBar.fillAmount = Mathf.Clamp(scale, 0f, 1f);
	}
}
