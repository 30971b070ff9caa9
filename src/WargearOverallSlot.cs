/*
 * Button for the overall gear view: pressing selects ItemSlot.None, and Refresh toggles its
 * selection marker and writes the player's gear score into a localised rating string.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class WargearOverallSlot : MonoBehaviour
{
	public TextMeshProUGUI m_gearRating;

	public Image m_selectedImage;

	public void OnPressed()
	{
		UIScreen_Wargear.GetInstance().OnSlotButtonPressed(ItemSlot.None);
	}

	public void Refresh(bool bSelected)
	{
		this.m_selectedImage.gameObject.SetActive(bSelected);
		int gearScore = GameData.GetInstance().GetPlayerData().GetGearScore();
		this.m_gearRating.text = string.Format(GameText.Get("STR_GEAR_RATING_X"), gearScore);
	}
}
