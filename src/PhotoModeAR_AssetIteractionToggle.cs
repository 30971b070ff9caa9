/*
 * Each frame, while AR is on and an enabled condition holds, greys out and locks a set of
 * photo-mode UI elements. The conditions are that the knight is not placed, that it is off screen
 * or clipped, or that a touch interaction happened this frame. Hide tints labels and images with
 * m_labelColor and makes the buttons non-interactable. Show sets them back to white and
 * interactable. The PhotoModeAR reference is fetched lazily through FrontEnd.
 */
using UnityEngine;
using System.Collections.Generic;

public class PhotoModeAR_AssetIteractionToggle : MonoBehaviour
{
    [SerializeField] private bool m_hideWhenKnightOffscreen;
    [SerializeField] private bool m_hideWhenKnightNotPlaced;
    [SerializeField] private bool m_hideWhenTouchInteraction;
    /// <summary>
    /// Tint used by Hide for both labels and images. Show always restores plain white, not any
    /// colour the elements were authored with.
    /// </summary>
    [SerializeField] private Color m_labelColor = Color.white;
    [SerializeField] private List<DrateLinMeshPro> m_labelList = new List<DrateLinMeshPro>();
    [SerializeField] private List<PTUIScreenButton> m_buttonList = new List<PTUIScreenButton>();
    [SerializeField] private List<UnityEngine.UI.Image> m_imageList = new List<UnityEngine.UI.Image>();

    private PhotoModeAR m_photoModeAr = null;
    
    /// <summary>
    /// Restores the UI when the component is disabled, so elements hidden on the last Update do not
    /// stay tinted and locked.
    /// </summary>
    private void OnDisable ()
    {
        Show();
    }

    private void Update()
    {       
        // Fetched on the first Update and again whenever the reference is null. The checks below
        // use it directly.
        if(m_photoModeAr == null)
        {
            SetPhotoModeArReference();
        }

        // When AR is off, every condition is skipped and the elements are shown.
        if(PhotoModeAR.GetArEnabled() == true)
        {
            // The checks run in this order and the first match hides and returns, so later
            // conditions are not evaluated that frame.
            if(m_hideWhenKnightNotPlaced == true && m_photoModeAr.GetProxyTransformPlaced() == false)
            {
                Hide();
                return;
            }

            if(m_hideWhenKnightOffscreen == true)
            {
                if(m_photoModeAr.IsKnightVisible() == false || m_photoModeAr.IsKnightHiddenDueToClipping() == true)
                {
                    Hide();
                    return;
                }
            }

            if(m_hideWhenTouchInteraction == true && m_photoModeAr.GetTouchInteractionThisFrame() == true)
            {
                Hide();
                return;
            }

            Show();
            return;
        }

        Show();
        return;
    }

    private void Hide()
    {
        // Hide Text Meshpros
        for(int i=0; i<m_labelList.Count; ++i)
        {
            m_labelList[i].color = m_labelColor;
        }

        // Disable buttons
        for(int i=0; i<m_buttonList.Count; ++i)
        {
            ((UnityEngine.UI.Selectable)m_buttonList[i]).interactable = false;
        }

        // Tint images
        for(int i=0; i<m_imageList.Count; ++i)
        {
            m_imageList[i].color = m_labelColor;
        }
    }

    /// <summary>
    /// Called every frame in which no hide condition matches, so it rewrites the colours and
    /// interactable flags each time.
    /// </summary>
    private void Show()
    {
        // Show Text Meshpros
        for(int i=0; i<m_labelList.Count; ++i)
        {
            m_labelList[i].color = Color.white;
        }

        // Enable buttons
        for(int i=0; i<m_buttonList.Count; ++i)
        {
            ((UnityEngine.UI.Selectable)m_buttonList[i]).interactable = true;
        }

        // Restore images
        for(int i=0; i<m_imageList.Count; ++i)
        {
            m_imageList[i].color = Color.white;
        }
    }

    private void SetPhotoModeArReference()
    {
        m_photoModeAr = FrontEnd.GetInstance().GetPhotoCapture().GetPhotoModeAR();
    }
}
