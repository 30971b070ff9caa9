/*
 * Shows one timed item effect as an icon whose fill tracks the effect's normalized timer.
 */
using UnityEngine;
using TMPro;


//------------------------------------------------------------------------------------------------------------------------------
public class HUDBuff : MonoBehaviour
{
	[SerializeField]
	public UnityEngine.UI.Image				m_icon;
	[SerializeField]
	public UnityEngine.UI.Image				m_iconFill;

	public void Process( ItemEffect effect, Sprite iconImage = null )
	{
		// Both sprites are swapped only when the icon changes, so the same sprite is not
		// reassigned on every call.
		if( m_icon.sprite != iconImage )
		{
			m_icon.sprite = iconImage;
			m_iconFill.sprite = iconImage;
		}
	
		m_iconFill.fillAmount = effect.GetNormalizedTimer();
	}
}

//------------------------------------------------------------------------------------------------------------------------------
