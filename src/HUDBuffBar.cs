/*
 * Each Process call shows or hides every configured consumable icon to match whether the game data
 * reports that consumable as currently active.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using TMPro;


//------------------------------------------------------------------------------------------------------------------------------
public class HUDBuffBar : MonoBehaviour
{
	//------------------------------------------------------------------------------------------------------------------------------
	public HUDConsumable[] m_consumables;


	//------------------------------------------------------------------------------------------------------------------------------
	public void Reset()
	{

	}


	//------------------------------------------------------------------------------------------------------------------------------
	public void Process( float timeStep )
	{		
		for( int i = 0; i < m_consumables.Length; ++i )
		{
			EConsumable consumableItem = m_consumables[i].m_consumable;

			// The state is looked up fresh on each call, so the bar keeps no state of its own and
			// simply follows the game data.
			GameDataConsumable consumable = GameData.GetInstance().GetConsumables().Get( consumableItem );
			bool isActive = consumable.IsCurrentlyActive();

			// The comparison is against activeInHierarchy, so SetActive is called only when the
			// shown state differs from the reported one.
			if( isActive != m_consumables[i].gameObject.activeInHierarchy )
			{
				m_consumables[i].gameObject.SetActive( isActive );
			}
		}
	}
}

//------------------------------------------------------------------------------------------------------------------------------
