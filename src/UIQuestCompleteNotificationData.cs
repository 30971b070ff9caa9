/*
 * Holds a completed quest and its slot until the notification is shown. SetUpNotification then
 * casts the notification to UIQuestCompleteNotification and passes both on, so the notification
 * given must be of that type.
 */
using UnityEngine;

public class UIQuestCompleteNotificationData : PTUINotificationData
{
    private QuestTypeBase m_quest;
    private EQuestSlot m_slot;

    public UIQuestCompleteNotificationData( PTUINotification notification, QuestTypeBase quest, EQuestSlot slot )
            :base( notification )
    {
        m_quest = quest;
        m_slot = slot;
    }

    public override void SetUpNotification()
    {
        PTUINotification instance = GetNotification();
        UIQuestCompleteNotification notif = instance as UIQuestCompleteNotification;

        notif.SetUp( m_quest, m_slot );
    }
}
