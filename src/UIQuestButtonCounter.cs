/*
 * Each frame, sets a nav button badge from the quest system: hidden when there are no quests,
 * showing the completed count with its flag on when any are done, otherwise the active count.
 */
using UnityEngine;

public class UIQuestButtonCounter : MonoBehaviour
{
	public UINavButtonNotifier m_notifier;

	void Awake()
	{
		// Keeps the badge hidden until the first Update.
		m_notifier.SetState(false);
	}

	void Update()
	{
		QuestSystem questSystem = GameData.GetInstance().GetQuestSystem();
		int activeQuests = questSystem.GetNumActiveQuests();
		int completedQuests = questSystem.GetNumCompletedQuests();
		int totalQuests = activeQuests + completedQuests;

		if (totalQuests == 0)
		{
			m_notifier.SetState(false);
		}
		else if (completedQuests > 0)
		{
			m_notifier.SetState(true, completedQuests, true);
		}
		else
		{
			m_notifier.SetState(true, activeQuests, false);
		}
	}
}
