/*
 * Shows one inventory row: an icon tinted by item quality, and the name followed by its gear
 * score, which the colour tag turns white.
 */
using UnityEngine;
using UnityEngine.UI;

public class PeriodicChallengeInventoryDescListItem : MonoBehaviour
{
    [SerializeField]
    private Image m_icon;
    [SerializeField]
    private DrateLinMeshPro m_desc;

    public void Init(Sprite sprite, string name, int gearScore, Color itemQualityColor)
    {
        string descString = name + " <#ffffff>" + GameText.GetGearScoreString(gearScore);

        m_icon.sprite = sprite;
        m_icon.color = itemQualityColor;
        m_desc.text = descString;
    }
}
