/*
 * Opens the layout whose LayoutName matches the scene's Layout after deactivating every layout.
 * The current scene and index are static, so they are shared by all groups. When nothing matches,
 * GetCurrentLayout returns the previously recorded index, initially 0.
 */
using UnityEngine;

public class PTUICustomLayoutGroup : MonoBehaviour
{
    [SerializeField]
    private PTUICustomLayout[] m_groups;

    private static PTUICustomLayoutScene m_currentScene;
    private static int m_currentSceneIndex;

    public virtual void Open(PTUICustomLayoutScene scene)
    {
        m_currentScene = scene;

        for (int i = 0; i < m_groups.Length; i++)
        {
            m_groups[i].gameObject.SetActive(false);
            if (m_groups[i].LayoutName == m_currentScene.Layout)
            {
                // With duplicate names, each match is opened and the last one becomes current.
                m_currentSceneIndex = i;
                m_groups[i].Open(m_currentScene);
            }
        }
    }

    public PTUICustomLayout GetLayout(int index)
    {
        return m_groups[index];
    }

    public PTUICustomLayout GetCurrentLayout()
    {
        return m_groups[m_currentSceneIndex];
    }
}
