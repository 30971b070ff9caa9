/*
 * Shows a finished item's name and quality-tinted icon in a notification; the data class holds the
 * item and passes it to its notification when SetUpNotification runs.
 */
using UnityEngine;
using UnityEngine.UI;

public class UICraftingCompleteNotification : UINotification
{
    [SerializeField]
    public DrateLinMeshPro m_nameText;

    [SerializeField]
    private Image m_iconBG;

    [SerializeField]
    private Image m_icon;

    public void SetUp(InventoryItem item)
    {
        m_nameText.text = item.GetNameText();

        ItemSubType subType = item.GetSubType();
        // Background and foreground icons come from the subtype, and the foreground is tinted by
        // quality.
        m_iconBG.sprite = UIIcons.GetInstance().GetWargearIconSmall(subType, true);
        m_icon.sprite = UIIcons.GetInstance().GetWargearIconSmall(subType, false);
        m_icon.color = item.GetQualityColor();
    }
}

public class UICraftingCompleteNotificationData : PTUINotificationData
{
    InventoryItem m_item = null;

    public UICraftingCompleteNotificationData(PTUINotification notification, InventoryItem item)
        : base(notification)
    {
        m_item = item;
    }

    public override void SetUpNotification()
    {
        // The notification given to the constructor must be a UICraftingCompleteNotification,
        // otherwise the as-cast yields null and SetUp is called on null.
        UICraftingCompleteNotification notificationCasted = GetNotification() as UICraftingCompleteNotification;
        notificationCasted.SetUp(m_item);
    }
}
