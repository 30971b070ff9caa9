/*
 * Shows one loadout item's icon, glow icon and gear score, or hides itself when given null.
 */
using UnityEngine;
using UnityEngine.UI;

public class PeriodicChallengeLoadoutItem : MonoBehaviour
{ 
    public DrateLinMeshPro m_itemText = null;
    public Image m_itemIconMain = null;
    public Image m_itemIconGlow = null;

    public void Show(InventoryItem itm)
    {	
    	if(itm == null)
	    {
		    gameObject.SetActive(false);
	    }
	    else
	    {
            UIIcons uiIcons = UIIcons.GetInstance();

            // Only the main icon is tinted by quality; both sprites come from the item's sub type,
            // the true flag selecting the glow sprite.
            m_itemIconMain.color = itm.GetQualityColor();
		    m_itemIconMain.sprite = uiIcons.GetWargearIconSmall(itm.GetSubType(), false);
            m_itemIconGlow.sprite = uiIcons.GetWargearIconSmall(itm.GetSubType(), true);

		    m_itemText.text = GameText.GetGearScoreString(itm.CalcGearScore());

		    gameObject.SetActive(true);
	    }
    }
}
