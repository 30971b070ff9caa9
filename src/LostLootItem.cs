/*
 * Sets an item's icon by casting its quality to the crate-icon enum.
 */
using UnityEngine;
using UnityEngine.UI;

public class LostLootItem : MonoBehaviour 
{
    public Image m_Image;

    public void SetQuality(ItemQuality q)
    {
        m_Image.sprite = UIIcons.GetInstance().GetCrateIcon((EUICrateIcon)q);
    }
}
