/// <summary>
/// This is the bottom navigation bar for the pre-ingame menu screens.
/// </summary>
using UnityEngine;

public class UIKnightMenusBar : UISharedButtonBarBase
{
    // for static ref
    private static UIKnightMenusBar s_Instance = null;

    private void Awake()
    {
        // The last bar to Awake becomes the instance, and it stays null until one has woken.
        s_Instance = this;
        // The bar starts hidden; the initial local position is kept as the base for the bar's
        // animation.
        this.gameObject.SetActive(false);
        m_vInitialPos = transform.localPosition;
    }

    public static UIKnightMenusBar GetInstance()
    {
        return s_Instance;
    }
}
