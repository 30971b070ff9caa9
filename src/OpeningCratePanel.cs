/*
 * Shows progress by setting the bar image's fill amount (0 to 1).
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class OpeningCratePanel : MonoBehaviour 
{
	public Image	m_barFill;

	public void SetProgress( float percent )
	{
		m_barFill.fillAmount = percent;
	}
}
