/*
 * Shows the number of completed pipelines on the crafting notifier, or switches the notifier off
 * when none are completed.
 */
using UnityEngine;

public class Crafting_ItemsToCollectNotification : MonoBehaviour
{
    [SerializeField]
    private UINavButtonNotifier m_craftingNotification;

    public void Refresh()
    {
        int numCompletedItems = GameData.GetInstance().GetCraftingData().GetNumCompletedPipelines();

        if (numCompletedItems > 0)
        {
            m_craftingNotification.SetState(true, numCompletedItems, true);
        }
        else
        {
            m_craftingNotification.SetState(false, 1, false);
        }
    }
}
