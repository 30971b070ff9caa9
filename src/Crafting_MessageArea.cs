/*
 * Shows why crafting cannot go ahead and lists the advisor's actions. If any pipeline is free, the
 * problem is a shortage of items and the actions area is shown; otherwise no pipeline is available
 * and the actions area is hidden. The action rows are rebuilt in both cases. GoToSuggestedMission
 * uses the same campaign-map steps as the mission actions in Crafting_AdvisorAction.
 */
using UnityEngine;
using UnityEngine.UI;

public class Crafting_MessageArea : MonoBehaviour
{
    [SerializeField]
    private DrateLinMeshPro   m_messageText;

    [SerializeField]
    private GameObject      m_actionsAreaParent;

    [SerializeField]
    private GameObject      m_actionsScrollArea;
    [SerializeField]
    private GameObject      m_actionsList;
    [SerializeField]
    private GameObject      m_actionsTemplate;

    public void Refresh()
    {
        WargearAdvisor advisor = FrontEnd.GetInstance().GetWargearAdvisor();
        GameDataCrafting crafting = GameData.GetInstance().GetCraftingData();

        int freePipeline = crafting.GetFirstFreePipeline();

        // GetFirstFreePipeline gives a negative index when no pipeline is free.
        if (freePipeline >= 0)
        {
            m_messageText.text = GameText.Get("STR_NOT_ENOUGH_ITEMS_FOR_CRAFTING");
            m_actionsAreaParent.SetActive(true);
        }
        else
        {
            m_messageText.text = GameText.Get("STR_NO_PIPELINES_AVAILABLE");
            m_actionsAreaParent.SetActive(false);
        }

        RefreshActions();
    }

    private void RefreshActions()
    {
        WargearAdvisor advisor = FrontEnd.GetInstance().GetWargearAdvisor();
        int numActions = advisor.GetNumActions();
        // One child per action is created from the template, and the loop below reads those
        // children by index.
        PTUIObjectListHelper.RepopulateObjectList(numActions, m_actionsTemplate, m_actionsList);
        for (int i = 0; i < numActions; i++)
        {
            GameObject actionGo = m_actionsList.transform.GetChild(i).gameObject;
            Crafting_AdvisorAction action = actionGo.GetComponent<Crafting_AdvisorAction>();

            action.Refresh(advisor.GetAction(i));
        }
    }

    public void GoToPatrols()
    {
    }

    public void GoToChapter()
    {
    }

    /// <summary>
    /// Sets the mission and resets the challenge to 0, then deactivates the advisor before going to
    /// the campaign map. After that, the map's back screen is set to Home.
    /// </summary>
    private void GoToSuggestedMission(int suggestedMission)
    {
        UIActions_Missions.GetInstance().SetCurrentMission(suggestedMission);
        UIActions_Missions.GetInstance().SetSelectedChallengeIndex(0);
        FrontEnd.GetInstance().GetWargearAdvisor().Deactivate();
        UIActions.GetInstance().GoToScreen("CampaignMap");
        PTUIScreenManager.GetInstance().SetBackScreen("CampaignMap", "Home");
    }
}
