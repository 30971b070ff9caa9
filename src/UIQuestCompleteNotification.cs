/*
 * Quest-complete notification view; SetUp fills the name label with the quest's formatted
 * description.
 */
using UnityEngine;
using TMPro;

public class UIQuestCompleteNotification : UINotification 
{
    [SerializeField]
    private TextMeshProUGUI   m_questTypeCompleteLabel;

    [SerializeField]
    private TextMeshProUGUI   m_questNameLabel;

	void Awake() 
    {
	}

    public void SetUp( QuestTypeBase quest, EQuestSlot slot )
    {
        m_questNameLabel.text = quest.GetFormattedDescription();

    }
}
