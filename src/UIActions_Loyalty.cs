/*
 * Sends the UI to the "Shop" screen, calling StoreScreenPriorToShop first so the current screen is
 * recorded before the switch.
 */
using UnityEngine;

public class UIActions_Loyalty : MonoBehaviour
{
    public void GoToShop()
    {
        UIActions uiActions = UIActions.GetInstance();
        uiActions.StoreScreenPriorToShop();
        uiActions.GoToScreen("Shop");
    }
}
