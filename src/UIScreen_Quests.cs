/*
 * Quest list screen. Stats are recalculated before entering. Enter fills one pooled panel per
 * quest slot, cloning the hidden template when the pool runs short. It plays the quest NPC's
 * celebrate animation if any quest is completed, otherwise idle. Panels are refreshed when the
 * application resumes from pause.
 */
using UnityEngine;
using System.Collections.Generic;

public class UIScreen_Quests : UIFrontEndScreen
{
  static public UIScreen_Quests s_instance;
  public UIQuestPanel m_questPanelTemplate;                 // template for quest panels

  /// <summary>
  /// The pool only grows; panels left over from earlier visits are hidden at the start of each
  /// Enter.
  /// </summary>
  List<UIQuestPanel> m_questPanels = new List<UIQuestPanel>();

  public UIScreen_Quests()
  {
    s_instance = this;
  }

  public static UIScreen_Quests GetInstance()
  {
    return s_instance;
  }

  public override void Exit()
  {
    base.Exit();
  }

  public override void BeginEnter()
  {
    GameData.GetInstance().GetPlayerData().RecalcStats();

    base.BeginEnter();
  }

  public override void Enter()
  {
    m_questPanelTemplate.gameObject.SetActive(false);

    for (int i = 0; i < m_questPanels.Count; ++i)
    {
      m_questPanels[i].gameObject.SetActive(false);
    }

    List<QuestSlot> questSlots = GameData.GetInstance().GetQuestSystem().GetQuestSlots();
    int numQuestPanels = 0;
    bool hasCompletedQuest = false;

    foreach (QuestSlot slot in questSlots)
    {
      bool showQuest = true;

      if (showQuest)
      {
        // Clones only when the pool is used up; with 3 pooled panels and 5 slots, two clones are
        // made.
        if (numQuestPanels >= m_questPanels.Count)
        {
          GameObject newPanelGO = GameObject.Instantiate<GameObject>(m_questPanelTemplate.gameObject);
          // Passing false keeps the clone's local transform values under the template's parent.
          newPanelGO.transform.SetParent(m_questPanelTemplate.transform.parent, false);
          m_questPanels.Add(newPanelGO.GetComponent<UIQuestPanel>());
        }

        m_questPanels[numQuestPanels].Init(slot);
        m_questPanels[numQuestPanels].gameObject.SetActive(true);

        ++numQuestPanels;

        if (slot.IsCompleted())
        {
          hasCompletedQuest = true;
        }
      }
    }

    // Hide the last separator since it isnt needed
    m_questPanels[m_questPanels.Count - 1].HideSeparator();

    QuestsNPC npc = FrontEnd.GetInstance().GetQuestsNPC();
    npc.gameObject.SetActive(true);

    if (hasCompletedQuest)
    {
      npc.PlayAnimation(QuestsNPC.EAnimation.Celebrate);
    }
    else
    {
      npc.PlayAnimation(QuestsNPC.EAnimation.Idle);
    }

    base.Enter();
  }

  private void OnApplicationPause(bool isPaused)
  {
    // Unity sends this message on both pause and resume; only the resume case refreshes the
    // panels.
    if (isPaused)
    {
    return;
    }
  
    for (int i = 0; i < m_questPanels.Count; ++i)
    {
      m_questPanels[i].Refresh();
    }
  }
}
