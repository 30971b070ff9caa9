/*
 * Steps through the news scenes loaded from the "NewsData" XML resource. Each scene is opened in a
 * custom layout, whose action button is shown only when the scene has an action. The prev and next
 * buttons are enabled to match the position in the list. The highest scene index viewed is kept in
 * the settings.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

public class UIScreen_News : UIFrontEndScreen
{
    #region Memeber variables
    [SerializeField]
    private PTUICustomLayoutGroup m_customLayoutContainer = null;
    [SerializeField]
    private Button m_nextButton = null;
    [SerializeField]
    private Button m_prevButton = null;

    private NewsData m_newsData = null;

    private int m_newsIndex = 0;
    #endregion

    #region Public methods
    public override void Enter()
    {
        m_newsData = (NewsData)PTXmlResources.Instance.Find("NewsData");
        m_newsIndex = 0;
        UpdateNewsScene();
    }

    /// <summary>
    /// Stops at the last scene, so the index stays within NewsSceneList.
    /// </summary>
    public void NextButtonPressed()
    {
        if (m_newsIndex < m_newsData.NewsSceneList.Count - 1)
        {
            m_newsIndex++;
            UpdateNewsScene();
        }
    }

    public void PreviousButtonPressed()
    {
        if (m_newsIndex > 0)
        {
            m_newsIndex--;
            UpdateNewsScene();
        }
    }



    public void ActionButtonPressed()
    {
        NewsScene scene = m_newsData.NewsSceneList[m_newsIndex];
        scene.DoAction();
    }
    #endregion

    #region Private methods
    /// <summary>
    /// With a single scene the first branch applies, so next stays enabled. NextButtonPressed's
    /// bound keeps the index at 0 anyway.
    /// </summary>
    private void UpdateNewsScene()
    {
        if (m_newsData != null)
        {
            NewsScene scene = m_newsData.NewsSceneList[m_newsIndex];

            m_customLayoutContainer.Open(scene.CustomScene);
			PTUICustomLayoutWithButton layout = (PTUICustomLayoutWithButton)m_customLayoutContainer.GetCurrentLayout();
			layout.SetButtonActive(scene.Action != NewsAction.None, scene.ButtonWidth);

            if (m_newsIndex == 0)
            {
                m_prevButton.interactable = false;
                m_nextButton.interactable = true;
            }
            else if (m_newsIndex == m_newsData.NewsSceneList.Count - 1)
            {
                m_prevButton.interactable = true;
                m_nextButton.interactable = false;
            }
            else
            {
                m_prevButton.interactable = true;
                m_nextButton.interactable = true;
            }

            // Only raises the stored value; for example, having read scene 2 and then going back
            // to scene 1 keeps 2.
            if (GameData.GetInstance().GetSettings().NewsIndexRead < scene.Index)
            {
                GameData.GetInstance().GetSettings().NewsIndexRead = scene.Index;
            }
        }
    }
    #endregion

}
