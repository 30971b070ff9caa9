/*
 * Opens the custom layout for the StoryScene stored by SetUp, so SetUp must run before Enter reads
 * that static scene.
 */
using UnityEngine;

public class UIScreen_Story : UIFrontEndScreen
{
    [SerializeField]
    private PTUICustomLayoutGroup m_customLayoutContainer;

    private static StoryScene m_currentScene;

    public static void SetUp(StoryScene scene)
    {
        m_currentScene = scene;
    }

    public override void Enter()
    {
        m_customLayoutContainer.Open(m_currentScene.CustomScene);
        base.Enter();
    }
}
