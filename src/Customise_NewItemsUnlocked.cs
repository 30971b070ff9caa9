using UnityEngine;

/// <summary>
/// Shows the number of customisation items unlocked since the customise screen was last visited
/// on the customise notifier, hidden when none.
/// </summary>
public class Customise_NewItemsUnlocked : MonoBehaviour
{
	[SerializeField]
	private UINavButtonNotifier m_customiseNotification;

	public void Refresh()
	{
		int numNewItems = GameData.GetInstance().GetUnlockDefs().GetNumUnlocksUnseen();

		if (numNewItems > 0)
		{
			m_customiseNotification.SetState(true, numNewItems, true);
		}
		else
		{
			m_customiseNotification.SetState(false, 1, false);
		}
	}
}
