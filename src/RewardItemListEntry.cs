/*
 * Fills a list entry's label by branching on the runtime type of the reward's instance data.
 * Items, currency and consumables get formatted text, other data types show their type name, and
 * missing data shows the reward's type name.
 */
using UnityEngine;
using TMPro;

public class RewardItemListEntry : MonoBehaviour 
{
	public TextMeshProUGUI 		m_descriptionLabel;
	
	public void ShowReward( RewardInstance reward )
	{
		RewardInstanceData data = reward.GetInstanceData();
		
		// The colour is reset to white first so that only the item branch leaves a quality colour,
		// whatever an earlier call set.
		m_descriptionLabel.color = Color.white;
		
		if ( data != null )
		{
			if ( data is RewardInstanceDataItem )
			{
				RewardInstanceDataItem item = data as RewardInstanceDataItem;
				m_descriptionLabel.text = GameText.Get( item.m_nameStringID ) + "\n" + item.m_quality + ", GS:" + item.m_gearScore;
				m_descriptionLabel.color = InventoryItem.GetQualityColor( item.m_quality );
			}
			else if ( data is RewardInstanceDataCurrency )
			{
				RewardInstanceDataCurrency curr = data as RewardInstanceDataCurrency;
				m_descriptionLabel.text = GameText.GetCurrencyString( curr.m_curType, curr.m_count );
			}
			else if ( data is RewardInstanceDataConsumable )
			{
				RewardInstanceDataConsumable cons = data as RewardInstanceDataConsumable;
				// The consumable's display name comes from game data looked up by the consumable
				// id.
				GameDataConsumable gameData = GameData.GetInstance().GetConsumables().Get( cons.m_consumable );
				
				m_descriptionLabel.text = GameText.Get( gameData.GetNameStringId() ) + "\nx" + cons.m_count;
			}
			else
			{
				m_descriptionLabel.text = reward.GetInstanceData().GetType().ToString();
			}
		}
		else
		{
			m_descriptionLabel.text = reward.GetType().ToString() + "\n(not fully implemented)";
		}
	}
}
