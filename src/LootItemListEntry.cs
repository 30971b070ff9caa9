/*
 * Passes this object's wargear and reward entry components to the open-salvage screen's press
 * handler.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class LootItemListEntry : MonoBehaviour 
{
	public void OnPressed()
	{
		WargearItemListEntry wgie = GetComponent<WargearItemListEntry>();
		RewardItemListEntry rie = GetComponent<RewardItemListEntry>();
		UIScreen_OpenSalvage.GetInstance().OnListItemPressed( wgie, rie );
	}
}
