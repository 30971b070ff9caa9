/// <summary>
/// This is the top navigation bar for the frontend menu screens.
/// </summary>
using UnityEngine;

public class UIMainButtonBar : UISharedButtonBarBase
{
    // Properties ------------------------------------------------------
    // for static ref
    private static UIMainButtonBar s_Instance = null;


    /// <summary>
    /// Prepare the bar so that it can animate downwards
    /// </summary>
    private void Awake()
    {
        // The last bar to Awake becomes the instance, and it stays null until one has woken.
        s_Instance = this;
		this.gameObject.SetActive(false);
        m_vInitialPos = transform.localPosition;
    }


    /// <summary>
    /// Get access wrapper
    /// </summary>
    public static UIMainButtonBar GetInstance()
    {
        return s_Instance;
    }
}
