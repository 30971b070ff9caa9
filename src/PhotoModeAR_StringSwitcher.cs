/*
 * Each time the object is enabled, either shows the fixed override string with localisation
 * disabled (AR on) or re-enables localisation (AR off).
 */
using UnityEngine;

public class PhotoModeAR_StringSwitcher : MonoBehaviour 
{

	[SerializeField]
	private string m_override;
	[SerializeField]
	private DrateLinMeshPro m_text;
	[SerializeField]
	private DrateLinStringID m_loc;

	void OnEnable () 
	{
		if(PhotoModeAR.GetArEnabled())
		{
			m_loc.enabled = false;
			m_text.text = m_override;
		}
		else
		{
			m_loc.enabled = true;	
		}
	}
}
