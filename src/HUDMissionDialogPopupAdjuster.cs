/*
 * Shows or hides the dialogue box and sets the width of two line objects to match: 600 when the
 * box is on, 100 when it is off. Only the x size of each line's RectTransform changes; the height
 * is kept.
 */
using UnityEngine;
using TMPro;

public class HUDMissionDialogPopupAdjuster : MonoBehaviour 
{

	[SerializeField]
	private GameObject m_dialogueEdge;

	[SerializeField]
	private GameObject m_line1;

	[SerializeField]
	private GameObject m_line2;

	[SerializeField]
	private GameObject m_dialogueBox;
	

	public void SetDialogueOn(bool on)
	{
		float targetSize = 600f;

		if(on)
		{	
			//set the dialog on, change the line size
			m_dialogueBox.SetActive(true);
		}
		else
		{	
			targetSize = 100f; //no dialog
			m_dialogueBox.SetActive(false);
		}	
		
		RectTransform loc1 = m_line1.GetComponent<RectTransform>();		
		Vector2 sizeDelta = loc1.sizeDelta;
		sizeDelta.x = targetSize;
		loc1.sizeDelta = sizeDelta;

		RectTransform loc2 =  m_line2.GetComponent<RectTransform>();		
		sizeDelta = loc2.sizeDelta;
		sizeDelta.x = targetSize;
		loc2.sizeDelta = sizeDelta;
	}
}
