/*
 * Fills the advisor panel with the remaining requirements and the suggested actions. When
 * requirements remain, their rows are rebuilt and the first one is selected; otherwise a message
 * is shown that depends on whether the wargear screen is in Deploy mode. Selecting a row tells the
 * advisor which requirement is current before the action rows are rebuilt, so the actions read
 * afterwards match that requirement.
 */
using UnityEngine;
using UnityEngine.UI;

public class Crafting_AdvisorArea : MonoBehaviour
{
    [SerializeField]
    private DrateLinMeshPro   m_noRequirementsText;
    [SerializeField]
    private GameObject      m_requirementsScrollArea;
    [SerializeField]
    private GameObject      m_requirementsList;
    [SerializeField]
    private GameObject      m_requirementTemplate;

    [SerializeField]
    private GameObject      m_actionsScrollArea;
    [SerializeField]
    private GameObject      m_actionsList;
    [SerializeField]
    private GameObject      m_actionsTemplate;

    public void Refresh()
    {
        WargearAdvisor advisor = FrontEnd.GetInstance().GetWargearAdvisor();
        if (advisor.GetNumRequirementsRemaining() > 0)
        {
            m_requirementsScrollArea.SetActive(true);
            m_noRequirementsText.gameObject.SetActive(false);
            RefreshRequirements(advisor);
        }
        else
        {
            m_requirementsScrollArea.SetActive(false);
            m_noRequirementsText.gameObject.SetActive(true);
            // In Deploy mode, "no requirements" means they are all met, so a different message is
            // chosen.
            if (UIActions.GetInstance().GetWargearScreenMode() == WargearScreenMode.Deploy)
            {
                m_noRequirementsText.text = GameText.Get("STR_ADVISOR_REQUIREMENTS_DONE");
            }
            else
            {
                m_noRequirementsText.text = GameText.Get("STR_ADVISOR_NO_REQUIREMENTS");    
            }
        }

        RefreshActions();
    }

    private void RefreshRequirements(WargearAdvisor advisor)
    {
        int numRequirements = advisor.GetNumRequirementsRemaining();
        // Rebuilds the list to one child per requirement from the template; UpdateRequirementsList
        // reads children by index and relies on that count.
        PTUIObjectListHelper.RepopulateObjectList(numRequirements, m_requirementTemplate, m_requirementsList);

        // The first requirement, index 0, is selected whenever the list is rebuilt.
        int firstItemIndex = 0;
        if (numRequirements > 0)
        {
            UpdateRequirementsList(firstItemIndex);
        }

        // Scrolls the list back to its left edge after the rebuild.
        m_requirementsScrollArea.GetComponent<ScrollRect>().horizontalNormalizedPosition = 0.0f;
    }

    public void SelectRequirement(int requirementIndex)
    {
        // Updating the list also changes the advisor's current requirement, which must happen
        // before RefreshActions reads the actions.
        UpdateRequirementsList(requirementIndex);
        RefreshActions();
        m_actionsScrollArea.GetComponent<ScrollRect>().horizontalNormalizedPosition = 0.0f;
    }

    /// <summary>
    /// Marks only the row whose index equals selected, then records that index on the advisor.
    /// </summary>
    private void UpdateRequirementsList(int selected)
    {
        WargearAdvisor advisor = FrontEnd.GetInstance().GetWargearAdvisor();
        int count = advisor.GetNumRequirementsRemaining();
        for (int i = 0; i < count; i++)
        {
            GameObject go = m_requirementsList.transform.GetChild(i).gameObject;
            Crafting_AdvisorRequirement requirement = go.GetComponent<Crafting_AdvisorRequirement>();
            requirement.Refresh(advisor.GetRequirementItem(i), i, i == selected);
        }
        advisor.ChangeCurrentRequirement(selected, true);
    }

    /// <summary>
    /// Rebuilds one action row per advisor action, then refreshes each row from the action at the
    /// same index.
    /// </summary>
    private void RefreshActions()
    {
        WargearAdvisor advisor = FrontEnd.GetInstance().GetWargearAdvisor();
        int numActions = advisor.GetNumActions();
        PTUIObjectListHelper.RepopulateObjectList(numActions, m_actionsTemplate, m_actionsList);
        for (int i = 0; i < numActions; i++)
        {
            GameObject actionGo = m_actionsList.transform.GetChild(i).gameObject;
            Crafting_AdvisorAction action = actionGo.GetComponent<Crafting_AdvisorAction>();
            
            action.Refresh(advisor.GetAction(i));
        }
    }
}
