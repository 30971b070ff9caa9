using System;
using UnityEngine;



// Controls UI for a button that can display an ad.
public class UIAdButton : MonoBehaviour
{
    // Flag to toggle between having a call to action to watch an Ad and showing a countdown timer to the next available Ad
    [SerializeField] private GameObject m_videoImage;
    [SerializeField] private UINavButtonTimer m_timer;
    [SerializeField] private UINavButton m_button;
    [SerializeField] private DrateLinMeshPro m_textLabel;

    private bool m_isActive;


    /// <summary>
    /// The video icon and the button follow isActive. The timer, if assigned, shows the opposite
    /// state and counts down while no ad is available.
    /// </summary>
    public void SetAdActive(bool isActive)
    {
        m_isActive = isActive;
        m_videoImage.SetActive(isActive);

        if (m_timer != null)
        {
            m_timer.SetState(!isActive);
        }
        m_button.SetInteractable(isActive);
    }

    public void SetText(String text)
    {
        m_textLabel.text = text;
    }

    public void UpdateTimer(TimeSpan timeSpan)
    {
        // The timer stays visible only while the ad is inactive, matching SetAdActive.
        m_timer.SetState(!m_isActive, timeSpan);
    }
}
