using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A HUD element which is one of multiple revealed to the player to show shield charge amount.
/// </summary>
public class HUDShieldCharge : MonoBehaviour
{
    public Image m_fill;

    public void SetState(float fill)
    {
        // A 0 to 1 value, read as the Image fill amount.
        m_fill.fillAmount = fill;
    }
}
