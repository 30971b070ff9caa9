/*
 * Public parameterless methods that turn the static PhotoModeAR AR-enabled flag on or off.
 */
using UnityEngine;

public class PhotoModeAR_ButtonActivation : MonoBehaviour
{
    public void EnableArMode()
    {
        PhotoModeAR.SetArEnabled(true);
    }

    public void DisableArMode()
    {
        PhotoModeAR.SetArEnabled(false);
    }
}
