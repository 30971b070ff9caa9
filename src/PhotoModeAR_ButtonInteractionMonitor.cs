/*
 * Each frame, clears the static s_arKitButtonPressed flag and then sets it when any listed
 * UINavButton reports a press. The flag therefore reflects only the latest Update of this
 * component.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class PhotoModeAR_ButtonInteractionMonitor : MonoBehaviour
{
    [SerializeField] private List<UINavButton> m_buttons = new List<UINavButton>();

    public static bool s_arKitButtonPressed = false;

    private void Update()
    {
        s_arKitButtonPressed = false;
        for(int i=0; i<m_buttons.Count; ++i)
        {
            if(m_buttons[i].IsButtonPressed() == true)
            {
                s_arKitButtonPressed = true;
            }
        }
    }
}
