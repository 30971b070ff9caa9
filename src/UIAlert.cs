/*
 * Static alert entry point taking a title, message, button labels and optional index callback.
 */
#define DEMO
using UnityEngine;
using UnityEngine.UI;

public static class UIAlert
{
    public static void ShowAlert(string title, string message, string[] buttons, System.Action<int> onButtonPressed = null)
    {
    }
}
