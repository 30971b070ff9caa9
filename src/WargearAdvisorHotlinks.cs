/*
 * Rebuilds the advisor's suggested wargear actions as one UI entry per action, refreshes each
 * entry from its action, names it by action type, then lights up the entries to push. Refresh also
 * returns the horizontal scroll to where it was at Awake, while RefreshHurryTimerOnly redraws the
 * same entries but keeps the current scroll.
 */
using UnityEngine;
using UnityEngine.UI;

public class WargearAdvisorHotlinks : MonoBehaviour
{

	[SerializeField]
	private ScrollRect m_actionsScrollArea;

	[SerializeField]
	private GameObject m_actionsList;

	[SerializeField]
	private GameObject m_actionsTemplate;

	/// <summary>
	/// Horizontal normalized scroll position captured in Awake and restored by each Refresh.
	/// </summary>
	private float m_scrollResetPosition;

	private void Awake()
	{
		m_scrollResetPosition = m_actionsScrollArea.horizontalNormalizedPosition;
	}

	public void Refresh()
	{
		RefreshActions();

		// Scroll back home
		m_actionsScrollArea.GetComponent<ScrollRect>().horizontalNormalizedPosition = m_scrollResetPosition;
	}

	public void RefreshHurryTimerOnly()
	{
		RefreshActions();
	}

	private void RefreshActions()
	{
		WargearAdvisor advisor = FrontEnd.GetInstance().GetWargearAdvisor();
		int numActions = advisor.GetNumActions();
		// Child i of m_actionsList is read for action i below, so the list must then hold at least
		// numActions children in action order.
		PTUIObjectListHelper.RepopulateObjectList(numActions, m_actionsTemplate, m_actionsList);
		Crafting_AdvisorAction actionBuildPipeline = null;
		Crafting_AdvisorAction actionUpgradeItems = null;
		Crafting_AdvisorAction actionTransferItems = null;
		Crafting_AdvisorAction actionCraftItems = null;
		for (int i = 0; i < numActions; i++)
		{
			GameObject gameObject = m_actionsList.transform.GetChild(i).gameObject;
			Crafting_AdvisorAction component = gameObject.GetComponent<Crafting_AdvisorAction>();
			WargearAdvisorAction action = advisor.GetAction(i);
			component.Refresh(action);
			// Every entry is unlit first so only the picks made after the loop stay highlighted.
			component.HighlightButton(false);
			WargearAdvisorActionType actionType = action.GetActionType();
			// The enum name is appended, e.g. a CraftNewItem action gives
			// "WargearAdvisorHotlink_CraftNewItem".
			gameObject.name = "WargearAdvisorHotlink_" + actionType;
			switch (actionType)
			{
			case WargearAdvisorActionType.CollectItem:
				actionTransferItems = component;
				break;
			case WargearAdvisorActionType.UpgradeItem:
				actionTransferItems = component;
				break;
			case WargearAdvisorActionType.CraftNewItem:
				actionCraftItems = component;
				break;
			case WargearAdvisorActionType.HurryPipeline:
				actionBuildPipeline = component;
				break;
			}
		}
		// At most one of the transfer, pipeline and upgrade entries is lit, taken in that order of
		// preference; the craft entry is lit on its own test, so two entries can be lit at once.
		// If several actions share a type, the last one in the list is the one kept.
		if (actionTransferItems != null)
		{
			actionTransferItems.HighlightButton(true);
		}
		else if (actionBuildPipeline != null)
		{
			actionBuildPipeline.HighlightButton(true);
		}
		else if (actionUpgradeItems != null)
		{
			actionUpgradeItems.HighlightButton(true);
		}
		if (actionCraftItems != null)
		{
			actionCraftItems.HighlightButton(true);
		}
	}
}
